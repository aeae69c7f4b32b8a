/*
 * Toggles scene objects in two stages at the end of a mission. A MissionEvents completion or
 * failure switches the first group of objects at once. The public AnimationFinished methods then
 * raise EventManager's completion or failure event and its show-screen event. The EventManager
 * handlers here switch the second group and hand the last registered mission data to any
 * MissionFinishUI on the activated objects.
 */
using UnityEngine;

public class MissionFinishEvents : MonoBehaviour 
{
	public GameObject[] enableOnMissionComplete;
	public GameObject[] disableOnMissionComplete;
	public GameObject[] enableOnMissionFail;
	public GameObject[] disableOnMissionFail;

	public GameObject[] enableAfterMissionCompleteAnimation;
	public GameObject[] disableAfterMissionCompleteAnimation;
	public GameObject[] enableAfterMissionFailAnimation;
	public GameObject[] disableAfterMissionFailAnimation;

	/// <summary>
	/// Holds the data from the most recent OnRegisterMissionData received while this component is
	/// enabled.
	/// </summary>
	protected Mission.MissionData _missionData;
	
	private void OnEnable ()
	{
		MissionEvents.OnMissionComplete += MissionEvents_OnMissionComplete;
		MissionEvents.OnMissionFail += MissionEvents_OnMissionFail;
		EventManager.OnMissionComplete += EventManager_OnMissionComplete;
		EventManager.OnMissionFail += EventManager_OnMissionFail;

		// Completion objects start hidden so they appear only when the mission completes; the fail
		// objects are not reset here.
		for (int i = 0; i < enableOnMissionComplete.Length; i++) 
		{
			enableOnMissionComplete[i].SetActive(false);
		}

		MissionEvents.OnRegisterMissionData += GetMissionData;
	}

	private void OnDisable ()
	{
		MissionEvents.OnMissionComplete -= MissionEvents_OnMissionComplete;
		MissionEvents.OnMissionFail -= MissionEvents_OnMissionFail;
		EventManager.OnMissionComplete -= EventManager_OnMissionComplete;
		EventManager.OnMissionFail -= EventManager_OnMissionFail;
		MissionEvents.OnRegisterMissionData -= GetMissionData;
	}

	
	private void GetMissionData(Mission.MissionData MissionData)
	{
		_missionData = MissionData;
	}

	/// <summary>
	/// Raising MissionComplete here is what runs EventManager_OnMissionComplete below, as long as
	/// this component is subscribed.
	/// </summary>
	public void MissionCompleteAnimationFinished()
	{
		EventManager.MissionComplete();
		EventManager.ShowWinScreen();
	}

	public void MissionFailAnimationFinished()
	{
		EventManager.MissionFail();
		EventManager.ShowFailScreen();
	}

	void MissionEvents_OnMissionComplete ()
	{
		for (int i = 0; i < enableOnMissionComplete.Length; i++) 
		{
			enableOnMissionComplete[i].SetActive(true);
		}

		for (int i = 0; i < disableOnMissionComplete.Length; i++) 
		{
			disableOnMissionComplete[i].SetActive(false);
		}
	}

	void MissionEvents_OnMissionFail ()
	{
		for (int i = 0; i < enableOnMissionFail.Length; i++) 
		{
			enableOnMissionFail[i].SetActive(true);
		}

		for (int i = 0; i < disableOnMissionFail.Length; i++) 
		{
			disableOnMissionFail[i].SetActive(false);
		}
	}

	void EventManager_OnMissionFail ()
	{
		for (int i = 0; i < enableAfterMissionFailAnimation.Length; i++) 
		{
			enableAfterMissionFailAnimation[i].SetActive(true);

			// Here the object is activated before its MissionFinishUI fills in the screen, which
			// also sets Time.timeScale to 0.
			var missionFinish = enableAfterMissionFailAnimation[i].GetComponent<MissionFinishUI>();
			
			if(missionFinish != null)
				missionFinish.ShowMissionFinishScreen(_missionData);
		}
		
		for (int i = 0; i < disableAfterMissionFailAnimation.Length; i++) 
		{
			disableAfterMissionFailAnimation[i].SetActive(false);
		}
	}
	
	void EventManager_OnMissionComplete ()
	{
		for (int i = 0; i < enableAfterMissionCompleteAnimation.Length; i++) 
		{
			// Here the screen is filled before its object is activated, the reverse of the fail
			// handler.
			var missionFinish = enableAfterMissionCompleteAnimation[i].GetComponent<MissionFinishUI>();

			if(missionFinish != null)
				missionFinish.ShowMissionFinishScreen(_missionData);

			enableAfterMissionCompleteAnimation[i].SetActive(true);
		}

		for (int i = 0; i < disableAfterMissionCompleteAnimation.Length; i++) 
		{
			disableAfterMissionCompleteAnimation[i].SetActive(false);
		}
	}
}
