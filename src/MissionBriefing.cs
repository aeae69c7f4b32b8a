/*
 * Fills the briefing screen with the briefing text, mission name and bulleted objective list of
 * the mission chosen through SetMissionLevel. OnEnable copies the static mission number and builds
 * the UI. Mission numbers start at 1 and index the serialized lists; 0 means none was chosen, and
 * then the UI is left unchanged.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine.UI;

public class MissionBriefing : MonoBehaviour
{
    [SerializeField] private List<DialogueData> briefing;
    [SerializeField] private List<MissionDataObjective> missionData;

    /// <summary>
    /// Static, so the value is shared by every instance and outlives the scene; 0 means no mission
    /// was set.
    /// </summary>
    public static int staticCurrentMission = 0;

    public Text briefingText;

    int currentMission;
    /// <summary>
    /// When true, SetBriefing shows placeholder menu text and the hint instead of mission data.
    /// </summary>
    static bool loadToMenu;

    public GameObject hint;
    public Text missionName;
    public Text missionObjectives;

    public static void SetMissionLevel(int level)
    {
        loadToMenu = false;
        staticCurrentMission = level;
    }

    void OnEnable()
    {
        currentMission = staticCurrentMission;
        this.SetBriefing();
    }

    void SetBriefing()
    {
        if(currentMission == 0)
        {
            Debug.LogWarning("missionNumber not set, start from the startupscene to set this");
            return;
        }

        if (!loadToMenu)
        {
            // Mission 3 reads missionData[2] and briefing[2], so both lists need an entry for each
            // mission number.
            MissionDataObjective mi = missionData[currentMission - 1];

            StringBuilder _stringBuilder = new StringBuilder();

            // Only the first dialogue line of the mission's briefing is shown.
            briefingText.text = briefing[currentMission - 1].Dialogue.Dialogues[0].Text;
            missionName.text = mi.MissionName;

            for (int i = 0; i < mi.Objectives.Length; i++)
            {
                // Each objective becomes a line starting with "- " and ending in a newline.
                _stringBuilder.Append("- " + mi.Objectives[i] + Environment.NewLine);
            }

            missionObjectives.text = _stringBuilder.ToString();

            hint.SetActive(false);
        }
        else
        {
            briefingText.text = "going to the menu";
            missionName.text = "going to menu";
            missionObjectives.text = string.Empty;

            hint.SetActive(true);
        }
    }
}
