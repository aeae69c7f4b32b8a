/*
 * Abort button handler: aborts the current mission, then returns to the menu.
 */
using UnityEngine;

public class AbortMission : MonoBehaviour {

    public void OnAbortButton()
    {
        MissionEvents.AbortMission();
        EventManager.LoadMenu();
    }
}
