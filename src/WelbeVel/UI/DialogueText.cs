/*
 * A typewriter dialogue box run as a singleton that plays a DialogueSequence one entry at a time,
 * revealing one character every TextRate seconds of real time. ShowDialogue resets the indices and
 * starts a coroutine that fades the panel in through the DOTween animation. SetDialogue then shows
 * the current entry, and AnimateTextCoroutine restarts itself until the whole text is visible.
 * OnClick either skips ahead, advances to the next entry, or, after the last entry, fades out and
 * fires OnDialogueComplete. The flags newDialogueAvailable, textComplete and dialogueActive decide
 * which of these a click does.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.UI
{
    [Serializable]
    public class Dialogue
    {
        public string Name;
        [Multiline(3)]
        [Space(5)]
        public string Text;
        public Sprite Sprite;
    }

    [Serializable]
    public class DialogueSequence
    {
        public Dialogue[] Dialogues;
    }

    public class DialogueText : MonoBehaviour
    {

        public static DialogueText Instance;

        public Action OnDialogueComplete;

        [SerializeField] Text Name;
        [SerializeField] Text Text;
        [SerializeField] float TextRate = 0.04f;
        [SerializeField] Image characterImage;
        [SerializeField] GameObject TextboxPanel;
        [SerializeField] GameObject textCompleteIcon;
        [SerializeField] DOTweenAnimation fadeTween;


        private DialogueSequence currentDialogue;
        private int currentIndex;
        private int currentDialogueIndex;
        private bool newDialogueAvailable;
        private bool textComplete;
        private bool dialogueActive;

        private void Awake()
        {
            // A second instance destroys its own GameObject, so Instance keeps the first one.
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;

            TextboxPanel.SetActive(false);
        }

        public void ShowDialogue(DialogueSequence newDialogue)
        {
            // Cancels any running reveal or fade so that a new sequence interrupts the current
            // one.
            StopAllCoroutines();

            currentDialogue = newDialogue;

            currentDialogueIndex = 0;
            currentIndex = 0;

            TextboxPanel.SetActive(true);

            StartCoroutine(StartDialogueSequence());
        }

        IEnumerator StartDialogueSequence()
        {
            dialogueActive = false;

            currentDialogueIndex = 0;

            textComplete = false;

            textCompleteIcon.SetActive(false);
            characterImage.enabled = true;
            characterImage.sprite = currentDialogue.Dialogues[0].Sprite;

            Text.text = string.Empty;
            Name.text = currentDialogue.Dialogues[0].Name;


            fadeTween.DORewind();
            fadeTween.DOPlayForward();

            // Waits the full tween duration, loops included, in real time, so the reveal starts
            // after the fade even when timeScale is 0.
            yield return new WaitForSecondsRealtime(fadeTween.tween.Duration(true));
            dialogueActive = true;
            SetDialogue();
        }

        void SetDialogue()
        {

            textCompleteIcon.SetActive(false);

            currentIndex = 0;
            newDialogueAvailable = false;
            characterImage.enabled = true;
            characterImage.sprite = currentDialogue.Dialogues[currentDialogueIndex].Sprite;

            Name.text = currentDialogue.Dialogues[currentDialogueIndex].Name;
            UpdateText();
            StartCoroutine(AnimateTextCoroutine());
        }

        void UpdateText()
        {

            // The unrevealed remainder stays in the string inside a color tag, so layout is
            // computed from the full text; e.g. "Hello" with currentIndex 2 becomes
            // "He<color=#0000>llo</color>".
            Text.text = currentDialogue.Dialogues[currentDialogueIndex].Text.Substring(0, currentIndex) + "<color=#0000>" + currentDialogue.Dialogues[currentDialogueIndex].Text.Substring(currentIndex) + "</color>";
        }
        void TextComplete()
        {
            textCompleteIcon.SetActive(true);
            // With 3 entries, entries 0 and 1 set newDialogueAvailable and entry 2 sets
            // textComplete.
            if (currentDialogueIndex < currentDialogue.Dialogues.Length - 1)
            {
                newDialogueAvailable = true;
            }
            else
            {
                textComplete = true;
            }
        }

        IEnumerator AnimateTextCoroutine()
        {
            yield return new WaitForSecondsRealtime(TextRate);

            // Clamped to the text length: a 5-character text reaches 5 after five steps and then
            // completes, and an empty text completes after a single wait.
            currentIndex = Mathf.Min(currentIndex + 1, currentDialogue.Dialogues[currentDialogueIndex].Text.Length);
            UpdateText();

            if (currentIndex < currentDialogue.Dialogues[currentDialogueIndex].Text.Length)
            {
                // Each step starts a fresh coroutine instead of looping, so StopAllCoroutines ends
                // the chain.
                StartCoroutine(AnimateTextCoroutine());
            }
            else
            {
                TextComplete();
            }
        }

        public void OnClick()
        {
            if (!dialogueActive)
                return;

            if (newDialogueAvailable)
            {
                currentDialogueIndex++;
                SetDialogue();
            }
            else if (textComplete)
            {
                // dialogueActive is cleared before the fade, so clicks during the fade-out are
                // ignored.
                textComplete = false;
                dialogueActive = false;
                StartCoroutine(FadeOutText());
            }
            else
            {
                // Jumps to one character before the end; the coroutine that is still running
                // reveals the last character on its next step and then calls TextComplete.
                currentIndex = currentDialogue.Dialogues[currentDialogueIndex].Text.Length - 1;
            }
        }
        /// <summary>
        /// Plays the fade in reverse, waits its real-time duration, then hides the panel before
        /// notifying listeners.
        /// </summary>
        IEnumerator FadeOutText()
        {
            fadeTween.DOPlayBackwards();
            yield return new WaitForSecondsRealtime(fadeTween.tween.Duration(true));
            TextboxPanel.SetActive(false);
            OnDialogueComplete?.Invoke();
        }
    }
}
