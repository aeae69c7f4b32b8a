/*
 * DialogueData is an asset that lists character IDs with their lines. ToDialogueSequence resolves
 * each ID through the Database into a name and sprite. For OnStart, DisplayDialogueText waits
 * StartDelay, freezes time and shows the sequence. When the dialogue completes, it invokes its
 * UnityEvent, unsubscribes and restores the saved time scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using WelbeVel;
using WelbeVel.UI;

[CreateAssetMenu(fileName = "DialogueText", menuName = "Warships/DialogueText", order = 1)]
[System.Serializable]
public class DialogueData : ScriptableObject
{
    public DialogueSequenceData Dialogue;

    public DialogueSequence ToDialogueSequence()
    {
        var sequence = new DialogueSequence();
        // The sequence has one Dialogue per entry, kept in the same order, so an empty array gives
        // an empty sequence.
        sequence.Dialogues = new Dialogue[Dialogue.Dialogues.Length];
        for (int i = 0; i < sequence.Dialogues.Length; i++)
        {
            // Only Name and Sprite are taken from the character record, and the text comes from
            // the asset.
            var characterData = Singleton<Database>.Instance.GetDialogueCharacter(Dialogue.Dialogues[i].Character);
            sequence.Dialogues[i] = new Dialogue();
            sequence.Dialogues[i].Name = characterData.Name;
            sequence.Dialogues[i].Sprite = characterData.Sprite;
            sequence.Dialogues[i].Text = Dialogue.Dialogues[i].Text;
        }
        return sequence;
    }

    [System.Serializable]
    public class DialogueInfo
    {
        public DialogueCharacterID Character;
        [Multiline(3)]
        public string Text;
    }

    [System.Serializable]
    public class DialogueSequenceData
    {
        public DialogueInfo[] Dialogues;
    }
}

public class DisplayDialogueText : MonoBehaviour
{
    [SerializeField]
    private DialogueType dialogueType;

    public float StartDelay = 1.0f;
    public DialogueData Dialogue;
    private float currentTimeScale;

    public UnityEvent OnDialogueCompleteEvent;

    private IEnumerator Start()
    {
        if(dialogueType == DialogueType.OnStart)
        {
            // WaitForSeconds runs on scaled time. If Time.timeScale is already 0 here, the delay
            // never ends.
            yield return new WaitForSeconds(StartDelay);
            // The current scale is saved so that OnDialogueComplete can restore it rather than
            // forcing 1.
            currentTimeScale = Time.timeScale;
            Time.timeScale = 0f;
            DialogueText.Instance.ShowDialogue(Dialogue.ToDialogueSequence());
            // The handler removes itself when it runs, so it fires once for this dialogue.
            DialogueText.Instance.OnDialogueComplete += OnDialogueComplete;
        }
        
    }

    private void OnDialogueComplete()
    {
        if (OnDialogueCompleteEvent != null)
        {
            OnDialogueCompleteEvent.Invoke();
        }
        DialogueText.Instance.OnDialogueComplete -= OnDialogueComplete;
        Time.timeScale = currentTimeScale; 
    }

    public enum DialogueType
    {
        OnStart,
    };
}
