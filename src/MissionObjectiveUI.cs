using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class MissionObjectiveUI : MonoBehaviour
{
	public class Objective
	{
		public List<Text> texts;
		public List<string> prefix;
		public int amount;
		public ObjectiveCondition condition;
	}
	
    public Text ObjectiveText;

	public GameObject ObjectiveTextPrefab;

	public float DistanceTweak;
	
	List<Objective> objectives = new List<Objective>();
	protected Mission _mission;
	protected List<Text> _objective = new List<Text>();
	protected Transform _player;

	protected int _textIndex;
	
	protected virtual void Awake()
	{
		MissionEvents.OnNewObjectiveBegin += MissionEvents_OnObjectiveComplete;
		EventManager.OnRegisterPlayer += OnRegisterPlayer;
		EventManager.OnWaveStart += EventManager_OnWaveStart;
	}

	protected void OnDestroy()
	{
		MissionEvents.OnNewObjectiveBegin -= MissionEvents_OnObjectiveComplete;
		EventManager.OnRegisterPlayer -= OnRegisterPlayer;
        EventManager.OnWaveStart -= EventManager_OnWaveStart;
    }

	protected void OnRegisterPlayer(Transform trans)
	{
		_player = trans;
	}
	
	private void EventManager_OnWaveStart(int index)
	{
		EndlessWave(index);
	}

	protected Text GetTextField()
	{
		Text textField = GetTextField(_textIndex);
		_textIndex++;
		return textField;
	}

	protected Text GetTextField(int index)
	{
		Text textField;

		if(index < _objective.Count)
		{
			textField = _objective[index];
			textField.gameObject.SetActive(true);
		}
		else
		{
			GameObject go = Instantiate(ObjectiveTextPrefab, transform) as GameObject;
			go.transform.position = Vector3.zero;
			go.transform.localScale = Vector3.one;
			textField = go.GetComponent<Text>();
			_objective.Add(textField);
		}

		return textField;
	}

	protected void TurnOffAllTextField()
	{
		foreach(Text textfield in _objective)
		{
			if(textfield != null)
			{
				textfield.gameObject.SetActive(false);
			}
		}

		_textIndex = 0;
	}

	void MissionEvents_OnObjectiveComplete()
	{
		OnObjectiveBegin();
	}
	
	protected virtual void OnObjectiveBegin()
	{
		if(_mission == null)
		{
			_mission = FindObjectOfType<Mission>();
		}

		TurnOffAllTextField();

		List<ObjectiveConditionData> conditionData = _mission.CurrentMissionObjective.ObjectiveConditionData;
		
		if (ObjectiveText != null)
		{
            ObjectiveText.text = ScriptLocalization.Get("Objectives/Objectives Text") + " " + (_mission.CurrentObjectiveIndex + 1) + "/" + _mission.TotalObjectives;
		}
		
		objectives.Clear();
        
		for(int i = 0; i < conditionData.Count; ++i)
		{
			Objective obj = new Objective();
			obj.texts = new List<Text>();
			obj.condition = _mission.CurrentMissionObjective.objectiveConditions[i];
			obj.condition.SetConditionUpdatedCallback(OnConditionUpdated, i);

			obj.amount = obj.condition.GetConditionAmount();

			for(int v = 0; v < obj.amount; ++v)
			{
				obj.texts.Add (GetTextField());
			}

			obj.prefix = obj.condition.GetPrefixes();

			objectives.Add(obj);

			OnConditionUpdated(i);
		}
	}

	private void OnConditionUpdated(int index)
	{
#if UNITY_EDITOR
		if(Application.isPlaying == false)
		{
			return;
		}
#endif
		Objective obj = objectives[index];
		ObjectiveConditionData data = _mission.CurrentMissionObjective.ObjectiveConditionData[index];
		List<string> suffix = obj.condition.GetSuffix();

		for(int i = 0; i < obj.amount; ++i)
		{
			obj.texts[i].text = obj.prefix[i] + suffix[i];
		}
	}

	void EndlessWave(int index)
	{
		TurnOffAllTextField();
		Text textfield = GetTextField();
		textfield.text = ScriptLocalization.Get("Objectives/Endless Objective") + " " + index;
	}

	void DestroyTargets(int index)
	{
		TurnOffAllTextField();

		ObjectiveCondition condition_ = _mission.CurrentMissionObjective.objectiveConditions[index];
		DestroyTargetsCondition condition = (DestroyTargetsCondition) condition_;

		Text textField = null;
		
		for(int i = 0; i < condition.destructibles.Length; ++i)
		{
			MissionDestructibles destructible = condition.destructibles[i];

			textField = GetTextField();

			string alertMessage = destructible.Description == string.Empty ? "Destroy the targets: " : destructible.Description + ": ";
			uint requireAmount = condition.requiredTargets;

			if(condition.useSeperateRequiredTargets && i < condition.groupRequiredTargets.Length)
			{
				requireAmount = condition.groupRequiredTargets[i];
			}

			uint scoreAmount = ! condition.useSeperateRequiredTargets ? condition.destroyedTargets : condition.groupDestroyedTargets[i];
			string kind = scoreAmount >= requireAmount ? "<color=green>" : "<color=orange>";

			textField.text = alertMessage + kind + Mathf.Min(scoreAmount, requireAmount) + "/" + requireAmount + "</color>";
		}
	}

	void ReachDestination(int index)
	{
		TurnOffAllTextField();
		
		ObjectiveCondition condition_ = _mission.CurrentMissionObjective.objectiveConditions[index];
		ReachDestinationCondition condition = (ReachDestinationCondition) condition_;
		Text textField = GetTextField();

		textField.text = ScriptLocalization.Get("Objectives/Reach Destination Objective");
	}

	void ProtectTargets(int index)
	{
		TurnOffAllTextField();

		ObjectiveConditionData data = _mission.CurrentMissionObjective.ObjectiveConditionData[index];

		ObjectiveCondition condition_ = _mission.CurrentMissionObjective.objectiveConditions[index];
		ProtectTargetsCondition condition = (ProtectTargetsCondition) condition_;

		for(int i = 0; i < data.Destructibles.Length; ++i)
		{
			MissionDestructibles destructible = data.Destructibles[i];
			Text textField = GetTextField();
			
            string localizationString = string.Empty;

            if (!string.IsNullOrEmpty(destructible.LocalisedID))
            {
                localizationString = ScriptLocalization.Get(destructible.LocalisedID) + " ";
            }
            
            //If still empty use english title
            if ((!string.IsNullOrEmpty(destructible.Description)) && string.IsNullOrEmpty(localizationString))
            {
                localizationString = destructible.Description + " ";
            }

            if (string.IsNullOrEmpty(localizationString))
            {
                localizationString = ScriptLocalization.Get("Objectives/Protect Targets Objective");
            }

			textField.text = localizationString + " <color=orange>" + condition.aliveTargets + "/" + condition.requiredAliveTargets + "</color>";
		}
	}

    void TimeLimit(int index)
    {
        TurnOffAllTextField();
        
		ObjectiveCondition condition_ = _mission.CurrentMissionObjective.objectiveConditions[index];
		TimeLimitCondition condition = (TimeLimitCondition) condition_;

        DateTime myDateTime = new DateTime();
        myDateTime = myDateTime.AddSeconds((long)condition.RemainingTime);

        Text textField = GetTextField();

        string localizationString = ScriptLocalization.Get("Objectives/Time Limit Objective");

        if (condition.RemainingTime < 15.0f)
        {
            textField.text = localizationString + " <color=red>" + string.Format("{0:D2}:{1:D2}", myDateTime.Minute, myDateTime.Second) + "</color>";
        }
        else
        {
            textField.text = localizationString + " <color=orange>" + string.Format("{0:D2}:{1:D2}", myDateTime.Minute, myDateTime.Second) + "</color>";
        }
    }

	 void EnableGameObjects(int index)
	{
		ObjectiveCondition condition_ = _mission.CurrentMissionObjective.objectiveConditions[index];
		EnableGameObjectsCondition condition = (EnableGameObjectsCondition)condition_;
		
		Text textField = GetTextField();
		textField.text = condition.ObjectiveDescriptionKey;
	}
}
