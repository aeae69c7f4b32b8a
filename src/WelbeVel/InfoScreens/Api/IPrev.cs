/*
 * Marker interface with no members, used only by being implemented.
 */
namespace WelbeVel.InfoScreens.Api
{
    public interface IPrev
    {
    }
}
