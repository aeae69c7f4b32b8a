namespace WelbeVel.Pool.Api
{
    public interface IPool
    {
        int Count { get; }
        int AliveCount { get; }

        IPoolableItem Pop();

        /// <summary>
        /// With handleAutomatic the item pushes itself back when it is ready.
        /// </summary>
        IPoolableItem Pop(bool handleAutomatic);

        void Push(IPoolableItem item);
    }
}
