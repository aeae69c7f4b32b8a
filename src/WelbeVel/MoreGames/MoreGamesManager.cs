// Stand-in for the more-games (cross-promotion) list service, which is not here: Show only logs.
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
