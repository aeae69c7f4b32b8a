/*
 * Fills the mission details panel with the episode title, mission number, title, description and
 * rewards. OnEnable subscribes to the campaign and mission selection events and shows episode 0 at
 * once. Choosing an episode shows its first mission, and choosing a mission looks it up in the
 * Database.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using WelbeVel;

public class MissionDescriptions : MonoBehaviour 
{
	[System.Serializable]
	public class MissionReward
	{
		public int moneyReward;
		public int goldReward;
	}

	[System.Serializable]
	public class missiondata
	{
		public string missionNumber;
		public string missionTitle;
		[TextArea]
		public string description;
		[TextArea]
		public string missionOverview;
		public MissionReward Normal;
		public MissionReward Hard;
		public MissionReward Veteran;
	}

	[System.Serializable]
	public class Components
	{
		public Text episodeTitle;

		//tittle
		public Text missionNumber;
		public Text missionTitle;
		public Text missionDescription;

		//map
		public Text missionOverview;

		//rewards
		public Text gold;
		public Text money;
	}

	[SerializeField]
	public List<string> episodeTitlesData = new List<string>();

	[SerializeField]
	public Components DescriptionComponents;
	Localize localise;

	void OnEnable()
	{
		EventManager.OnSetCampaign += EventManager_SetCampaign;
		EventManager.OnSetMission += EventManager_SetMission;
		// Fills the panel as soon as it opens, with the first episode and mission 1, before any
		// selection event arrives.
		EventManager_SetCampaign(0);
	}

	void OnDisable()
	{
		EventManager.OnSetCampaign -= EventManager_SetCampaign;
		EventManager.OnSetMission -= EventManager_SetMission;
	}

	void Awake()
	{
		localise = GetComponent<Localize>();
	}

	void EventManager_SetMission(int item)
	{
		MissionDataObject data = Singleton<Database>.Instance.GetMission (item);

		// The localised label has % replaced by the mission number.
		DescriptionComponents.missionNumber.text = ScriptLocalization.Get ("Missions Screen/Mission Text").Replace ("%", item.ToString());

		// Localised text is used when an ID is set; otherwise the raw SubTitle or Description from
		// the mission data is shown. The description follows the same rule.
		if (string.IsNullOrEmpty(data.TitleLocalisationID))
		{
			DescriptionComponents.missionTitle.text = data.SubTitle;
		}
		else
		{
			DescriptionComponents.missionTitle.text = ScriptLocalization.Get(data.TitleLocalisationID);
		}

		if (string.IsNullOrEmpty(data.DescriptionLocalisationID))
		{
			DescriptionComponents.missionDescription.text = data.Description;
		}
		else
		{
			DescriptionComponents.missionDescription.text = ScriptLocalization.Get(data.DescriptionLocalisationID);
		}

		DescriptionComponents.missionOverview.text = string.Empty;

        //Rewards are retrieved depending on completion status
		int reward1, reward2;
		data.GetReward (LoadInScenes.Instance.Difficulty, out reward1, out reward2);
		// A mission already completed at this difficulty pays half money and no gold. The halving
		// uses integer division, so 301 becomes 150. reward1 goes to money and reward2 to gold.
		if (LevelManager.IsLevelCompleted (item, LoadInScenes.Instance.Difficulty))
		{
			reward1 = reward1/2;
			reward2 = 0;
		}

		DescriptionComponents.gold.text = reward2.ToString();
		DescriptionComponents.money.text = reward1.ToString();
	}

	void EventManager_SetCampaign(int item)
	{
		DescriptionComponents.episodeTitle.text = episodeTitlesData[item];
		// Maps the episode index to its first mission: 0→1, 1→4, 2→9, 3→14, 4→19. Any other index
		// updates only the episode title.
		switch(item + 1)
		{
		case 1:
			EventManager_SetMission(1);
			break;
		case 2:
			EventManager_SetMission(4);
			break;
		case 3:
			EventManager_SetMission(9);
			break;
		case 4:
			EventManager_SetMission(14);
			break;
		case 5:
            EventManager_SetMission(19);
			break;
		}
	}
}
