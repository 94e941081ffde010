/*
 * Runs an Ink story in a dialogue panel: EnterDialogueMode builds a Story from compiled JSON, and
 * each ContinueStory call pulls the next line, types it out letter by letter, shows one button per
 * offered choice and applies speaker and portrait tags. The Space key advances only while no
 * choices are shown; MakeChoice selects a choice and continues. When the story cannot continue,
 * the panel closes and the shared next button is shown, which DialogueTrigger and GameManager read
 * as the sign that the dialogue is finished. A static instance gives other scripts access.
 */
using System.Collections;
using System.Collections.Generic;
using Ink.Runtime;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DialogueManagementInk : MonoBehaviour
{
   [SerializeField] private GameObject dialoguePanel;
    [SerializeField] private TextMeshProUGUI dialogueText;
    [SerializeField] private TextMeshProUGUI displayNameText;
    [SerializeField] private Animator portraitAnimator;

    [SerializeField] private GameObject[] choices;
    [SerializeField] private GameObject nextButton;
    [SerializeField] private GameObject continueHint;
    private TextMeshProUGUI[] choicesText;

    private Story currentStory;

    public float typingSpeed;

    public bool dialogueIsPlaying { get; private set; }
    /// <summary>
    /// Set in Awake; a later manager replaces an earlier one, with only a log message about the
    /// duplicate.
    /// </summary>
    private static DialogueManagementInk instance;

    private const string SPEAKER_TAG = "speaker";
    private const string PORTRAIT_TAG = "portrait";


    private void Awake()
    {
        if(instance!= null)
        {
            Debug.Log("Found more than one Dialogue Manager in the scene");
        }
        instance = this;
    }

    public static DialogueManagementInk GetInstance()
    {
        return instance;
    }

    // Start is called before the first frame update
    void Start()
    {
        dialogueIsPlaying = false;
        dialoguePanel.SetActive(false);

        // choicesText[i] is the label of choices[i], so a button's index matches the story choice
        // index passed to MakeChoice.
        choicesText = new TextMeshProUGUI[choices.Length];
        int btnNumber = 0;

        foreach(GameObject choice in choices)
        {
            choicesText[btnNumber] = choice.GetComponentInChildren<TextMeshProUGUI>();
            btnNumber++;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // if story isnt playing don't care whats happening
        if (!dialogueIsPlaying)
        {
            return;
        }

        // replacing enter to help update the story logic with call of continue story
        // (choices that are showing wait for a click)
        if (Input.GetKeyDown(KeyCode.Space) && currentStory.currentChoices.Count == 0)
        {
            ContinueStory();
        }


    }

    public void EnterDialogueMode(TextAsset inkJSON)
    {
        currentStory = new Story(inkJSON.text);
        dialogueIsPlaying = true;
        dialoguePanel.SetActive(true);

        continueHint.SetActive(false);
        ContinueStory();
    }

    private void ExitDialogueMode()
    {
        dialogueIsPlaying = false;
        dialoguePanel.SetActive(false);
        dialogueText.text = "";

        continueHint.SetActive(false);
        // Showing the next button is what stops DialogueTrigger and GameManager from starting the
        // dialogue again on the following frame.
        ShowNextButton();
    }

    private void ContinueStory()
    {
        continueHint.SetActive(false);

        // Stops a line that is still being typed, so two coroutines never append into the same
        // text.
        StopAllCoroutines();

        if (currentStory.canContinue)
        {
            string textDialogue = currentStory.Continue();
            StartCoroutine(TypeSentence(textDialogue));
            Debug.Log(dialogueText.text);

            // Choices appear at once, while the new line is still being typed.
            DisplayChoices();
            HandleTags(currentStory.currentTags);
        }
        else
        {
            ExitDialogueMode();

        }
    }

    private void HandleTags(List<string> currentTags)
    {
        foreach (string tag in currentTags)
        {
            // Example: "speaker: Guide" splits into "speaker" and " Guide", which are trimmed to
            // key and value; a tag with no colon or with two colons is logged and skipped.
            string[] splitTag = tag.Split(':');
            if (splitTag.Length != 2)
            {
                Debug.Log("Tag not parsed correctly " + tag);
                continue;
            }
            string tagKey = splitTag[0].Trim();
            string tagValue = splitTag[1].Trim();

            switch (tagKey)
            {
                case SPEAKER_TAG:
                    displayNameText.text = tagValue;
                    break;
                case PORTRAIT_TAG:
                    // The tag value is used as an Animator state name on the portrait.
                    portraitAnimator.Play(tagValue);
                    break;
                default:
                    break;

            }
        }
    }

    private void DisplayChoices()
    {
        List<Choice> currentChoices = currentStory.currentChoices;
        if (currentChoices.Count > choices.Length)
        {
            Debug.LogError("More choices than the UI can support: " + currentChoices.Count);
        }

        int btnNumber = 0;
        foreach(Choice choice in currentChoices)
        {
            choices[btnNumber].gameObject.SetActive(true);
            choicesText[btnNumber].text = choice.text;
            btnNumber++;
        }

        // disable the rest of the choices you dont use
        for (int i = btnNumber; i < choices.Length; i++)
        {
            choices[i].gameObject.SetActive(false);
        }
    }


    // i -> x , index in the choices object
    public void MakeChoice(int choiceIndex)
    {
        Debug.Log("A choice is made " + choiceIndex);
        currentStory.ChooseChoiceIndex(choiceIndex);
        Debug.Log("after choice");
        // will not catch invalid choices
        ContinueStory();
    }

    private IEnumerator TypeSentence(string sentence)
    {
        this.dialogueText.text = "";
        // Each character waits typingSpeed seconds, so a 20-letter line at 0.05 takes about one
        // second before the hint shows.
        foreach(char letter in sentence.ToCharArray())
        {
            dialogueText.text += letter;
            yield return new WaitForSeconds(typingSpeed);
        }

        // The hint appears only when the whole line has been typed and ContinueStory has not
        // stopped this coroutine.
        continueHint.SetActive(true);
    }

    public void ShowNextButton()
    {
        nextButton.SetActive(true);
    }

   
}
