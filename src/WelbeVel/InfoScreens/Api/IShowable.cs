/*
 * Something that can be shown and hidden; IScreen builds on it.
 */
namespace WelbeVel.InfoScreens.Api
{
    public interface IShowable
    {
        void Show();
        void Hide();
    }
}
