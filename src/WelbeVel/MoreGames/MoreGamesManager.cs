// The game's more-games screen: the list of other games is a service that is not here, so it is logged.
using UnityEngine;

namespace WelbeVel.MoreGames
{
    public class MoreGamesManager : Singleton<MoreGamesManager>
    {
        public void Show()
        {
            Debug.Log("MoreGamesManager: would show the more-games list (service not available)");
        }
    }
}
