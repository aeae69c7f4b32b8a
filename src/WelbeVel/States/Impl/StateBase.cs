using WelbeVel.States.Api;

namespace WelbeVel.States.Impl
{
    /// <summary>
    /// State that does nothing unless a subclass overrides a step.
    /// </summary>
    public abstract class StateBase : IState
    {
        public virtual void Enter()
        {
        }

        public virtual void Execute()
        {
        }

        public virtual void Exit()
        {
        }
    }
}
