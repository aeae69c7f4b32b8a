/*
 * A ScriptableObject asset that stores one dialogue sequence in its own serializable types.
 * ToDialogueSequence copies it field by field into the runtime DialogueSequence that DialogueText
 * plays.
 */
using UnityEngine;
using WelbeVel.UI;
namespace WelbeVel.UI.Examples
{
    [System.Serializable]
    public class DialogueData : ScriptableObject
    {
        [System.Serializable]
        public class DialogueInfo
        {
            public string Name;
            [Multiline(3)]
            public string Text;
            public Sprite Sprite;
        }

        [System.Serializable]
        public class DialogueSequenceData
        {
            public DialogueInfo[] Dialogues;
        }

        public DialogueSequenceData Dialogue;


        /// <summary>
        /// Each call builds new Dialogue objects, so the result shares only string and Sprite
        /// references with the asset. A null Dialogue or Dialogues array throws.
        /// </summary>
        public DialogueSequence ToDialogueSequence()
        {
            var newDialogue = new DialogueSequence();

            newDialogue.Dialogues = new Dialogue[Dialogue.Dialogues.Length];

            for (int i = 0; i < newDialogue.Dialogues.Length; i++)
            {
                newDialogue.Dialogues[i] = new Dialogue();
                newDialogue.Dialogues[i].Name = Dialogue.Dialogues[i].Name;
                newDialogue.Dialogues[i].Sprite = Dialogue.Dialogues[i].Sprite;
                newDialogue.Dialogues[i].Text = Dialogue.Dialogues[i].Text;
            }

            return newDialogue;
        }

    }
}
