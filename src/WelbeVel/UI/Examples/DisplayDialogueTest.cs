/*
 * Test driver: each Space key press converts the assigned DialogueData asset and passes it to the
 * DialogueText singleton.
 */
using UnityEngine;
using WelbeVel.UI;

namespace WelbeVel.UI.Examples
{
    public class DisplayDialogueTest : MonoBehaviour
    {
        public DialogueData Dialogue;

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                DialogueText.Instance.ShowDialogue(Dialogue.ToDialogueSequence());
            }
        }
    }
}
