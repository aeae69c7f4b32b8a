/// <summary>
/// Name and objective lines of one mission, shown by MissionBriefing.
/// </summary>
[System.Serializable]
public class MissionDataObjective
{
    public string MissionName;
    public string[] Objectives;
}
