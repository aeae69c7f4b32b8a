/*
 * Shared display for one commander from the Database list at index: stat bonuses, name, avatar and
 * rank go into optional UI fields, and subclasses choose between Avatar and AvatarBW through
 * UnLocked.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;

public abstract class CommanderBase : MonoBehaviour
{
    public int index;

    [Space]
    public Text PrimaryGunText;
    public GameObject PrimaryGunObject;
    [Space]
    public Text AutomaticGunText;
    public GameObject AutomaticGunObject;
    [Space]
    public Text ArmorText;
    public GameObject ArmorObject;
    [Space]
    public Text Speed;
    public GameObject SpeedObject;

    [Space]
    public Text Name;
    public Image Avatar;
    public Text Rank;

    public CommanderDataObject CommanderData
    {
        get
        {
            // index must be a valid position in the Commanders list; it is read again on every
            // access, so changing index switches commander.
            return Singleton<Database>.Instance.Commanders[index];
        }
    }

    protected virtual void SetCommanderUI(CommanderDataObject commanderData)
    {
        if (PrimaryGunObject != null)
            PrimaryGunObject.SetActive(commanderData.PrimaryGun != 0);
        if (PrimaryGunText != null)
            PrimaryGunText.text = "+ " + Mathf.Round(commanderData.PrimaryGun * 5);

        if (AutomaticGunObject != null)
            AutomaticGunObject.SetActive(commanderData.AutomaticGun != 0);
        if (AutomaticGunText != null)
            AutomaticGunText.text = "+ " + Mathf.Round(commanderData.AutomaticGun * 5);

        if (ArmorObject != null)
            ArmorObject.SetActive(commanderData.Armor != 0);
        if (ArmorText != null)
            ArmorText.text = "+ " + Mathf.Round(commanderData.Armor * 5);

        if (SpeedObject != null)
            SpeedObject.SetActive(commanderData.Speed != 0);
        if (Speed != null)
            Speed.text = "+ " + Mathf.Round(commanderData.Speed * 5);

        if (Name != null)
            Name.text = commanderData.Name;
        if (Avatar != null)
            Avatar.sprite = commanderData.Avatar;
        if (Rank != null)
            Rank.text = commanderData.Rank.ToString();
    }
    protected virtual void UnLocked(bool value, CommanderDataObject commanderData)
    {
        // true shows Avatar and false shows AvatarBW; subclasses override this to toggle extra
        // controls as well.
        if (Avatar != null)
            Avatar.sprite = value ? commanderData.Avatar : commanderData.AvatarBW;
    }
}
