namespace WelbeVel.InfoScreens.Api
{
    /// <summary>
    /// One page an overlay shows or hides.
    /// </summary>
    public interface IScreen : IShowable
    {
    }
}
