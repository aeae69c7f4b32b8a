namespace WelbeVel.States.Api
{
    /// <summary>
    /// A state of a state machine: Enter on switching to it, Execute each frame while current,
    /// Exit on leaving it.
    /// </summary>
    public interface IState
    {
        void Enter();
        void Execute();
        void Exit();
    }
}
