/// <summary>
/// A load that an aircraft fires; IsFiring is true from the launch until the reload is done.
/// </summary>
public interface IFireLoad
{
    bool IsFiring { get; }
}
