/*
 * Drives the game as a stage machine held in the static stageNum: OnGUI shows instructions, Ink
 * dialogue or one of five climate questions for the current stage, and Update mirrors the
 * pollution and money bars, shows or hides them, and at stage 10 loads one of three ending scenes.
 * Answer buttons call UpdatePollution or UpdateMoney to shift both bars, AddCCDecision or
 * AddMoneyDecision to count the answer, and IncreaseStageNum to advance. The decision counts pick
 * which follow-up dialogue plays, and the dialogue manager's visible next button marks a dialogue
 * stage as finished.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class GameManager : MonoBehaviour
{

    /// <summary>
    /// Local copies of the bar values, refreshed from the bars every frame in Update; both start at
    /// 50 on a 0 to 100 scale.
    /// </summary>
    private float pollution = 50;
    private float money = 50;

    [SerializeField] private GameObject questionPanel;
    [SerializeField] private TextMeshProUGUI questionText;
    [SerializeField] private GameObject instructionsPanel;
    [SerializeField] private TextMeshProUGUI instructionsText;

    [SerializeField] private GameObject pollutionButton;
    [SerializeField] private TextMeshProUGUI pollButtonText;
    [SerializeField] private GameObject moneyButton;
    [SerializeField] private TextMeshProUGUI moneyButtonText;
    [SerializeField] private GameObject defaultButton;

    [SerializeField] private GameObject dialogueNextButton;
    // for background stuff
    [SerializeField] private GameObject mainBackground;
    [SerializeField] private GameObject skyBackground;

    // JSON Dialogue File
    [SerializeField] private TextAsset preQ1inkJSON;
    [SerializeField] private TextAsset postQ1HappyinkJSON;
    [SerializeField] private TextAsset postQ1UpsetinkJSON;

    [SerializeField] private TextAsset postQ2HappyinkJSON;
    [SerializeField] private TextAsset postQ2NeutralinkJSON;
    [SerializeField] private TextAsset postQ2UpsetinkJSON;


    public PollutionBar pBar;
    public MoneyBar mBar;
    /// <summary>
    /// These statics are shared with the bars, which read reset, and they keep their values across
    /// scene loads.
    /// </summary>
    public static bool pollutionCh = false;
    public static bool moneyCh = false;
    public static bool reset = false;
    public static bool barsActive = false;
    public static bool dialogueActive = false;
    /// <summary>
    /// Stage map: 1 instructions; 2, 4 and 6 dialogue; 3, 5, 7, 8 and 9 questions; 10 ending.
    /// </summary>
    public static int stageNum = 1;
    public static int numCCDecisions = 0; // used for checking which dialogue to play after
    public static int numMoneyDecisions = 0; // used for checking which dialogue to play after


    //for sound things
    public AudioSource source;
    public AudioClip defaultClick;
    public AudioClip natureButton;
    public AudioClip industrialButton;


    // refernce to music manager 
    public MusicManager mManager;


    // Start is called before the first frame update
    void Start()
    {
        // Static fields outlive a scene reload, so without this a replay would start at the old
        // stage with the old decision counts.
        pollutionCh = false;
        moneyCh = false;
        reset = false;
        barsActive = false;
        stageNum = 1;
        pollution = 50;
        money = 50;
        numCCDecisions = 0;
        numMoneyDecisions = 0;

        // Hiding the dialogue next button lets stage 2 start its story; the dialogue manager shows
        // it again when a story ends.
        dialogueNextButton.SetActive(false);
        mainBackground.SetActive(false);
        skyBackground.SetActive(false);

        DisablePanels();
    }

    /// <summary>
    /// OnGUI can run several times per frame, so each branch only sets UI state and starts a
    /// dialogue only when none is playing and the next button is hidden.
    /// </summary>
    void OnGUI()
    {
        // Stage 1 keeps the instructions panel and default button up until something raises
        // stageNum.
        if (stageNum == 1)
        {

            instructionsPanel.SetActive(true);
            defaultButton.SetActive(true);
        }

        else if(stageNum ==2)
        {
            // disable pRar n stuff
            DisablePanels();
            // Dialogue stages hide the question UI and the bars and show the backgrounds behind
            // the dialogue panel.
            barsActive = false;
            mainBackground.SetActive(true);
            skyBackground.SetActive(true);

            // Once the story has ended the next button is visible, and this branch only logs until
            // the stage moves on.
            if (dialogueNextButton.activeInHierarchy)
            {
                Debug.Log("dialogue over");
            }

            else 
            {
                // The dialogueIsPlaying guard means the story is created once rather than on every
                // OnGUI call.
                if (!DialogueManagementInk.GetInstance().dialogueIsPlaying)
                {
                    DialogueManagementInk.GetInstance().EnterDialogueMode(preQ1inkJSON);

                }

            }

            
        }
        
        // QUESTION 1
        else if (stageNum == 3)
        {
            // Question stages hide the backgrounds and the next button; hiding that button here is
            // what lets the following dialogue stage start its story.
            mainBackground.SetActive(false);
            skyBackground.SetActive(false);
            dialogueNextButton.SetActive(false);
            defaultButton.SetActive(false);
            instructionsPanel.SetActive(false);
            questionPanel.SetActive(true);
            questionText.text = "Fun Fact! Driving contributes to 1.7 billion tons of greenhouse gasses every year. Just consuming 1 gallon of gasoline generates 20 pounds of greenhouse gasses. Anway sir, you have an opportunity to help decrease the use of gasoline in your town and introduce electric transportation but it will cost a large amount of money(rumor is some gas companies are providing monetary incentives to those who refuse)";
            pollutionButton.SetActive(true);
            pollButtonText.text = "Approve";
            moneyButton.SetActive(true);
            moneyButtonText.text = "Deny";
            // The bars become visible only while a question is on screen.
            barsActive = true;
            dialogueNextButton.SetActive(false);
        }

        

        else if(stageNum == 4)
        {
            // disable the panels still
            // disable pRar n stuff
            DisablePanels();
            barsActive = false;
            mainBackground.SetActive(true);
            skyBackground.SetActive(true);

            if (dialogueNextButton.activeInHierarchy)
            {
                Debug.Log("dialogue over");
            }

            else
            {
                // set condition for what dialogue is being played
                if(!DialogueManagementInk.GetInstance().dialogueIsPlaying)
                {
                    // After question 1 exactly one counter should be 1; if neither was
                    // incremented, no dialogue starts and the stage waits.
                    if(numCCDecisions == 1)
                    {
                        DialogueManagementInk.GetInstance().EnterDialogueMode(postQ1HappyinkJSON);

                    }

                    else if (numMoneyDecisions == 1)
                    {
                        DialogueManagementInk.GetInstance().EnterDialogueMode(postQ1UpsetinkJSON);

                    }
                }
            }
            
        }

        else if(stageNum==5) 
        {
            // Question 2
            mainBackground.SetActive(false);
            skyBackground.SetActive(false);
            dialogueNextButton.SetActive(false);
            defaultButton.SetActive(false);
            instructionsPanel.SetActive(false);
            questionPanel.SetActive(true);
            questionText.text = "Hello sir, did you know carbon dioxide emissions from the electric power sector accounted for 34% of total US CO2 emissions, with the vast majority coming from fossil fuel combustion?We've been offered a deal with a trusted solar power company to help us transfer our power supply to solar! Its still very pricey however...";
            pollutionButton.SetActive(true);
            pollButtonText.text = "Approve";
            moneyButton.SetActive(true);
            moneyButtonText.text = "Deny";
            barsActive = true;
        }


        else if (stageNum == 6)
        {
            // disable the panels still
            // disable pRar n stuff
            DisablePanels();
            barsActive = false;
            mainBackground.SetActive(true);
            skyBackground.SetActive(true);

            if (dialogueNextButton.activeInHierarchy)
            {
                Debug.Log("dialogue over");
            }

            else
            {
                if (!DialogueManagementInk.GetInstance().dialogueIsPlaying)
                {
                    // Example: approve then deny gives 1 and 1 and the neutral story; two counted
                    // CC decisions give the happy story; two money decisions give the upset one.
                    if (numCCDecisions == 1 && numMoneyDecisions == 1)
                    {
                        DialogueManagementInk.GetInstance().EnterDialogueMode(postQ2NeutralinkJSON);
                    }

                    else if (numCCDecisions == 2)
                    {
                        DialogueManagementInk.GetInstance().EnterDialogueMode(postQ2HappyinkJSON);

                    }

                    else if (numMoneyDecisions == 2)
                    {
                        DialogueManagementInk.GetInstance().EnterDialogueMode(postQ2UpsetinkJSON);

                    }


                }
            }

        }


        // QUESTION 3
        else if (stageNum == 7)
        {
            mainBackground.SetActive(false);
            skyBackground.SetActive(false);
            dialogueNextButton.SetActive(false);
            defaultButton.SetActive(false);
            instructionsPanel.SetActive(false);
            questionPanel.SetActive(true);
            questionText.text = "Did you know the production and transportation of food can contribute to climate change by producing greenhouse gases? The production alone can help create carbon dioxide, methane and nitrous oxide and even soil degradation. It was found in 2015 that food systems produce 25% to 42% of global greenhouse gases.There is currently a farm that is creating a great amount of greenhouse gases.You can shut it down and switch to another food source, but the problem is that this farm is the town’s main supply to switch it would cost a lot of money to complete the change.";
            pollutionButton.SetActive(true);
            pollButtonText.text = "Approve";
            moneyButton.SetActive(true);
            moneyButtonText.text = "Deny";
            barsActive = true;
        }

        // QUESTION 4
        else if (stageNum == 8)
        {
            // Stages 8 and 9 leave the backgrounds as stage 7 set them and run no dialogue between
            // questions.
            dialogueNextButton.SetActive(false);
            defaultButton.SetActive(false);
            instructionsPanel.SetActive(false);
            questionPanel.SetActive(true);
            questionText.text = "The manufacturing of goods accounts for about a third of global greenhouse gas emissions. This is due to a combination of the burning of fuel to make the product as well the melting of the materials used to make it.Our towns main export is very profitable as it costs almost nothing to make and sells well, however the process to make it releases a lot of gases. Should we invest money into making this process less hamrful?";
            pollutionButton.SetActive(true);
            pollButtonText.text = "Approve";
            moneyButton.SetActive(true);
            moneyButtonText.text = "Deny";
            barsActive = true;
        }

        // QUESTION 5
        else if (stageNum == 9)
        {
            dialogueNextButton.SetActive(false);
            defaultButton.SetActive(false);
            instructionsPanel.SetActive(false);
            questionPanel.SetActive(true);
            questionText.text = "Globally, residential and commercial buildings consume over half of all electricity. Because they draw power from sources such as coal and fossil fuels, they emit a significant amount of greenhouse gases.There are currently plans to build a large shopping center. The shopping center would generate a lot of money, however it would use a lot of energy to stay active.";
            pollutionButton.SetActive(true);
            // Labels are swapped compared with the other questions: the pollution button reads
            // Deny and the money button reads Approve.
            pollButtonText.text = "Deny";
            moneyButton.SetActive(true);
            moneyButtonText.text = "Approve";
            barsActive = true;
        }
      
        

    }

    void Update()
    {
        

        // The bars own the real values; these copies feed the ending check below.
        pollution = pBar.ReturnPollutionVal();
        money = mBar.ReturnMoneyVal();
        

        if(barsActive)
        {
            // Visibility goes through CanvasGroup alpha, so the bars stay active and keep running
            // while hidden.
            mBar.GetComponent<CanvasGroup>().alpha = 1;
            mBar.moneyText.GetComponent<CanvasGroup>().alpha = 1;
            pBar.GetComponent<CanvasGroup>().alpha = 1;
            pBar.pollutionText.GetComponent<CanvasGroup>().alpha = 1;
        }

        else if (barsActive == false)
        {
            mBar.GetComponent<CanvasGroup>().alpha = 0;
            pBar.GetComponent<CanvasGroup>().alpha = 0;
            mBar.moneyText.GetComponent<CanvasGroup>().alpha = 0;
            pBar.pollutionText.GetComponent<CanvasGroup>().alpha = 0;
        }


        // if statement for each ending
        if (stageNum == 10)
        {
            // The order sets priority: pollution 80 with money 20 loads Ending1; pollution 60 with
            // money 20 loads Ending2; the last test holds whenever the first two fail, so any
            // other case loads Ending3.
            if (pollution >= 75)
            {
                SceneManager.LoadScene("Ending1");
            }

            else if (money <= 25)
            {
                SceneManager.LoadScene("Ending2");
            }

            else if(money > 25 && pollution < 75)
            {
                SceneManager.LoadScene("Ending3");
            }

           
        }
                  
        
    }

    /// <summary>
    /// Restores the shared flags, counters and both local values to their start state and returns
    /// to stage 1; each bar redraws from its own value, while its label is written from the local
    /// copy as 50%.
    /// </summary>
    private void ResetData()
    {
        pollutionCh = false;
        moneyCh = false;
        reset = false;
        barsActive = false;
        dialogueActive = false;
        numCCDecisions = 0;
        numMoneyDecisions = 0;

        pollution = 50;
        if (pollution < 0)
        {
            pollution = 50;
        }

        else if (pollution > 100)
        {
            pollution = 50;
        }
        pBar.PollutionBarChanger();
        pBar.pollutionText.text = "Pollution: " + pollution + "%";

        money = 50;
        if (money > 100)
        {
            money = 50;
        }

        else if (money < 0)
        {
            money = 50;
        }
        mBar.MoneyBarChanger();
        mBar.moneyText.text = "Money: " + money + "%"; ;

        stageNum = 1;
    }

    // will be called in each question method made ( all the buttons)
    public void UpdatePollution()
    {
        // Lowers pollution by 20 and money by 10, each clamped to 0 to 100. From 50 and 50 this
        // gives pollution 30 and money 40; from pollution 10 the raw 10 − 20 = −10 is clamped to
        // 0.
        pBar.PollutionDecreaseChoice(20);
        pollution = pBar.ReturnPollutionVal();
        // The clamped value goes back to the bar, so the bar and the text stay within 0 to 100.
        if (pollution < 0)
        {
            pollution = 0;
        }

        else if(pollution > 100)
        {
            pollution = 100;
        }

        pBar.SetPollutionVal(pollution);
        pBar.PollutionBarChanger();
        pBar.pollutionText.text = "Pollution: " + pollution + "%";

        // MoneyLossChoice subtracts only while money is above 0; for example 5 becomes −5 and is
        // clamped back to 0 below.
        mBar.MoneyLossChoice(10);
        money = mBar.ReturnMoneyVal();
        if (money > 100)
        {
            money = 100;
        }

        else if (money < 0)
        {
            money = 0;
        }


        mBar.SetMoneyVal(money);
        mBar.MoneyBarChanger();
        mBar.moneyText.text = "Money: " + money + "%";

    }

    public void UpdateMoney()
    {
        // Raises money by 20 and pollution by 10, clamped to 0 to 100; from 50 and 50 this gives
        // money 70 and pollution 60, and from money 90 the raw 110 becomes 100. At money 0,
        // MoneyGainChoice adds nothing.
        mBar.MoneyGainChoice(20);
        money = mBar.ReturnMoneyVal();
        if (money > 100)
        {
            money = 100;
        }

        else if(money < 0)
        {
            money = 0;
        }

        mBar.SetMoneyVal(money);
        mBar.MoneyBarChanger();
        mBar.moneyText.text = "Money: " + money + "%";

        pBar.PollutionGainChoice(10);
        pollution = pBar.ReturnPollutionVal();

        if (pollution < 0)
        {
            pollution = 0;
        }

        else if (pollution > 100)
        {
            pollution = 100;
        }

        pBar.SetPollutionVal(pollution);
        pBar.PollutionBarChanger();
        pBar.pollutionText.text = "Pollution: " + pollution + "%"; ;
    }

    // for changing state
    public void IncreaseStageNum()
    {
        // Only stages 1 to 9 advance, so the highest reachable value is 10, the ending stage; a
        // call at 10 only logs.
        if (stageNum > 0 && stageNum <= 9) 
        {
            stageNum = stageNum + 1;
        }

        else
        {
            Debug.Log("InvalidStageNum");
        }
    }

    // helper function disable panels for new scripts
    private void DisablePanels()
    {

        // Texts are cleared as well as objects hidden, so no stale question or label text is left
        // behind.
        questionPanel.SetActive(false);
        questionText.text = "";
        instructionsPanel.SetActive(false);
        pollutionButton.SetActive(false);
        pollButtonText.text = "";
        moneyButton.SetActive(false);
        moneyButtonText.text = "";

        defaultButton.SetActive(false);

    }

    /// <summary>
    /// These two counters decide which post-question dialogue stages 4 and 6 play.
    /// </summary>
    public void AddCCDecision()
    {
        numCCDecisions++;
    }

    public void AddMoneyDecision()
    {
        numMoneyDecisions++;
    }

}
