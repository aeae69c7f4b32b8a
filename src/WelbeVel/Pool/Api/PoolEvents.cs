/*
 * Delegates for pool events: filled, cleaned, item popped, item pushed, debug toggled.
 */
namespace WelbeVel.Pool.Api
{
    public delegate void OnInstantiatedEvent();
    public delegate void OnCleanedEvent();
    public delegate void OnPoppedEvent(IPoolableItem poolableItem);
    public delegate void OnPushedEvent(IPoolableItem poolableItem);
    public delegate void OnDebugStateChangedEvent(bool state);
}
