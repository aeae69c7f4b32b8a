/*
 * State whose Enter shows the held screen; SetScreen replaces that screen, and a null screen makes
 * Enter do nothing.
 */
using UnityEngine;
using WelbeVel.InfoScreens.Api;
using WelbeVel.States.Impl;

public class ShowState : StateBase
{
    private IScreen _screen;

    public ShowState(IScreen screen)
    {
        SetScreen(screen);
    }

    public void SetScreen(IScreen screen)
    {
        _screen = screen;
    }

    public override void Enter()
    {
        if (_screen != null)
        {
            _screen.Show();
        }
    }
}
