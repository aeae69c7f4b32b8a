/// <summary>
/// Marks a component that moves its object along a direction (MoveInDirection).
/// </summary>
public interface IDirectionMover
{
}
