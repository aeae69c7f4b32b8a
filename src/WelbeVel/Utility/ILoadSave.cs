namespace WelbeVel.Utility
{
    /// <summary>
    /// Keyed store for saved values.
    /// </summary>
    public interface ILoadSave
    {
        int GetInt(string key, int defaultValue);
        void SetInt(string key, int value);
        string GetString(string key, string defaultValue);
        void SetString(string key, string value);
    }
}
