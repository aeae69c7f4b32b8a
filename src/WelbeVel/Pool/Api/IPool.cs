/*
 * Pool that takes items back; QueuePool's Push resets, disables and requeues them.
 */
namespace WelbeVel.Pool.Api
{
    public interface IPool
    {
        void Push(IPoolableItem item);
    }
}
