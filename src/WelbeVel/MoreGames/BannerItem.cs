/*
 * Holds references to the UI parts of one game banner. OnClicked opens GameURL through the
 * platform's URL handler, and bundleID is kept out of the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;


namespace WelbeVel.MoreGames
{
    public class BannerItem : MonoBehaviour
    {
        public string GameURL;

        //Hooks 
        public Text NameField;
        public RawImage Face;
        public RawImage Icon;
        public Text MessageText;
        public Image InstallButtonImage;
        public Text InstallButtonText;


        [HideInInspector]
        public string bundleID;

        public void OnClicked()
        {
            Application.OpenURL(GameURL);
        }
    }
}
