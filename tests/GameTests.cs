/*
 * Drives the game through Player and Engine the way a player would. The helpers click buttons by
 * label or by position, press Space, or load a scene, and each then advances Engine by
 * Player.secondsPerCommand so the scene can react before the next assertion. ToQuestion1 and
 * Answer chain these steps into the route from the main scene through the questions. The tests
 * then read Player.Screen, Player.scene, the gauge components and the MusicManager instance. xUnit
 * builds a new GameTests for each test, so Player.Start runs before every one of them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The game keeps static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays through the console player's scenes and buttons, as a person would.
public class GameTests
{
    public GameTests()
    {
        Player.Start();
    }

    private static void Click(string label)
    {
        // First picks the earliest button whose label matches exactly and throws if none does, so
        // a mistyped label fails the test at once.
        Player.Buttons().First(button => Player.Label(button) == label).Click();
        // Running Engine after the click gives the scene time to react; without it the next
        // assertion would read the screen before the click took effect.
        Engine.Run(Player.secondsPerCommand);
    }

    private static void Space(int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            Engine.Press(KeyCode.Space);
            Engine.Run(Player.secondsPerCommand);
        }
    }

    private static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Run(Player.secondsPerCommand);
    }

    private static void ToQuestion1()
    {
        // Continue and "Go ahead." pass the instructions and the choice, the two Spaces finish the
        // dialogue, and Next opens question 1.
        Load("main");
        Click("Continue");
        Click("Go ahead.");
        Space(2);
        Click("Next");
    }

    // P clicks the pollution button, M the money button.
    private static void Decide(char decision)
    {
        // Buttons are chosen by position, not label, because question five shows Deny before
        // Approve. 'P' gives index 0, and any other character, not only 'M', gives index 1.
        Player.Buttons()[decision == 'P' ? 0 : 1].Click();
        Engine.Run(Player.secondsPerCommand);
    }

    // After questions 1 and 2 the reply plays.
    private static void Answer(string decisions)
    {
        for (int i = 0; i < decisions.Length; i++)
        {
            Decide(decisions[i]);
            // For "PMPP", the first two decisions each play a reply and then Next, and the last
            // two go straight on, which leaves question five showing. Five letters reach an
            // ending.
            if (i < 2)
            {
                Space(2);
                Click("Next");
            }
        }
    }

    private static T Find<T>() where T : Component
    {
        // Single throws on zero or several matches, so every lookup also checks that exactly one
        // such component exists.
        return Object.FindObjectsOfType<T>().Single();
    }

    [Fact]
    public void PlayLoadsTheCutsceneAfterItsClickAndTheMusicCarriesOn()
    {
        MusicManager music = MusicManager.GetInstance();
        // A test of != instead of Assert.NotNull, because Unity's overloaded == treats a destroyed
        // object as null and a plain reference check would miss that.
        Assert.True(music != null);
        Player.Buttons().Single().Click();
        // The title scene still shows after 0.1 s and the cutscene has loaded by 0.4 s, so the
        // scene change is delayed by a time between the two.
        Engine.Run(0.1);
        Assert.Equal("TitleScreen", Player.scene);
        Engine.Run(0.3);
        Assert.Equal("Opening Cutscene", Player.scene);
        Assert.Same(music, MusicManager.GetInstance());
        Assert.True(music != null);
    }

    [Fact]
    public void CutsceneTagsSetSpeakerAndPortraitAndSpaceGoesOnToTheNextButton()
    {
        Click("Play");
        string screen = Player.Screen();
        Assert.Contains("Speaker: Adviser", screen);
        Assert.Contains("Dialogue: Good morning, Mayor! Welcome to your first day in office.", screen);
        Assert.Contains("Portrait: adviser_neutral", screen);
        // No buttons show while a line of the cutscene is being read; Space moves it on.
        Assert.Empty(Player.Buttons());
        Space();
        Assert.Contains("Speaker: Mayor", Player.Screen());
        Assert.Contains("Portrait: mayor", Player.Screen());
        Space(2);
        Assert.Equal("Next", Player.Label(Player.Buttons().Single()));
        Click("Next");
        Assert.Equal("main", Player.scene);
    }

    [Fact]
    public void ChoicesShowTheirTextsAndTheSecondFollowsItsBranch()
    {
        Load("main");
        Click("Continue");
        Space();
        // One Space after Continue brings up the choice, and its two texts appear in this order.
        Assert.Equal(new[] { "Go ahead.", "Not now." }, Player.Buttons().Select(Player.Label));
        Click("Not now.");
        Assert.Contains("Dialogue: Very well. Just keep an eye on both gauges.", Player.Screen());
        Assert.Contains("Portrait: adviser_upset", Player.Screen());
        Assert.Empty(Player.Buttons());
    }

    [Fact]
    public void StagesRunFromTheInstructionsToQuestionFiveWithItsLabelsSwapped()
    {
        Load("main");
        Assert.Contains("Instructions: You are the mayor", Player.Screen());
        Click("Continue");
        Click("Go ahead.");
        Assert.Contains("Dialogue: Every choice moves both gauges", Player.Screen());
        Space(2);
        Click("Next");
        Assert.Contains("Question: Fun Fact! Driving", Player.Screen());
        Assert.Equal(new[] { "Approve", "Deny" }, Player.Buttons().Select(Player.Label));
        // The four decisions get past questions 1 to 4 and stop at question five.
        Answer("PMPP");
        Assert.Contains("Question: Globally, residential", Player.Screen());
        Assert.Equal(new[] { "Deny", "Approve" }, Player.Buttons().Select(Player.Label));
    }

    [Fact]
    public void DecisionsMoveTheGaugesAndTheBarsShowOnlyDuringQuestions()
    {
        ToQuestion1();
        PollutionBar pollution = Find<PollutionBar>();
        MoneyBar money = Find<MoneyBar>();
        // Before any decision the gauge reads fill 0.50 with 5 points. The enabled points equal
        // the value divided by ten, as 30 to 3 and 40 to 4 show below.
        Assert.Contains("Pollution gauge: fill 0.50, 5 points", Player.Screen());
        Click("Approve");
        Assert.Equal(30, pollution.ReturnPollutionVal());
        Assert.Equal(40, money.ReturnMoneyVal());
        Assert.Equal(0.3f, pollution.pollutionBar.fillAmount, 3);
        Assert.Equal(3, pollution.pollutionPoints.Count(point => point.enabled));
        Assert.Equal(4, money.moneyPoints.Count(point => point.enabled));
        // The gauges are hidden while the reply plays and return at the next question.
        Assert.DoesNotContain("gauge", Player.Screen());
        Space(2);
        Click("Next");
        string screen = Player.Screen();
        Assert.Contains("Pollution Text: Pollution: 30%", screen);
        Assert.Contains("Money Text: Money: 40%", screen);
        Assert.Contains("Money gauge: fill 0.40, 4 points", screen);
        Click("Deny");
        // Deny on question 2 moves pollution from 30 to 40 and money from 40 to 60.
        Assert.Equal(40, pollution.ReturnPollutionVal());
        Assert.Equal(60, money.ReturnMoneyVal());
        Assert.Equal("Money: 60%", money.moneyText.text);
    }

    [Theory]
    [InlineData("PP", "Electric transport!", "Two green choices in a row!")]
    [InlineData("MP", "You turned it down?", "One step forward, one step back")]
    [InlineData("MM", "You turned it down?", "Two denials...")]
    public void RepliesFollowTheDecisions(string decisions, string afterQuestion1, string afterQuestion2)
    {
        ToQuestion1();
        // The reply to question 1 depends on the first decision alone. The reply to question 2
        // depends on both, since MP and MM differ only in the first letter.
        Decide(decisions[0]);
        Assert.Contains("Dialogue: " + afterQuestion1, Player.Screen());
        Space(2);
        Click("Next");
        Decide(decisions[1]);
        Assert.Contains("Dialogue: " + afterQuestion2, Player.Screen());
    }

    [Theory]
    [InlineData("PPPPP", "Ending2", "The air is clean, but the treasury is empty.")]
    [InlineData("MMMMM", "Ending1", "The town is rich, but the smog never lifts.")]
    [InlineData("PMPMP", "Ending3", "Clean air and a healthy budget. Well done, Mayor!")]
    public void TheGaugesPickTheEndingWhichDestroysTheMusic(string decisions, string ending, string firstLine)
    {
        ToQuestion1();
        Answer(decisions);
        Assert.Equal(ending, Player.scene);
        Assert.Contains("Dialogue: " + firstLine, Player.Screen());
        Assert.True(MusicManager.GetInstance() == null);
    }

    [Fact]
    public void CreditsTypeOneSentenceAtATimeAndBackStartsNewMusic()
    {
        MusicManager first = MusicManager.GetInstance();
        Load("Ending3");
        Space(3);
        Click("Next");
        Assert.Equal("Credits", Player.scene);
        Assert.Contains("Credits: Thank you for playing!", Player.Screen());
        // After 0.2 s the second sentence is still missing and Continue is hidden, and one more
        // command interval shows it, so sentences type in one at a time.
        Player.Buttons()[0].Click();
        Engine.Run(0.2);
        Assert.DoesNotContain("Continue", Player.Screen());
        Assert.DoesNotContain("Credits: Five questions, two gauges, one town.", Player.Screen());
        Engine.Run(Player.secondsPerCommand);
        Assert.Contains("Credits: Five questions, two gauges, one town.", Player.Screen());
        Click("Continue");
        Click("Continue");
        Assert.Equal(new[] { "Back" }, Player.Buttons().Select(Player.Label));
        Assert.DoesNotContain("Credits:", Player.Screen());
        Click("Back");
        Assert.Equal("TitleScreen", Player.scene);
        // Back creates a MusicManager distinct from the one at the start.
        Assert.True(MusicManager.GetInstance() != null && MusicManager.GetInstance() != first);
    }

    [Theory]
    [InlineData(25, 25, "Ending1")]
    [InlineData(24, 25, "Ending2")]
    public void PollutionOf75WinsOverLowMoney(float pollutionGain, float moneyLoss, string ending)
    {
        Load("main");
        // From the starting 50, a gain of 25 reaches 75 and, with a money loss of 25, leads to
        // Ending1. A gain of 24 reaches 74 and, with the same loss, leads to Ending2. So 75 is
        // where pollution decides over low money.
        Find<PollutionBar>().PollutionGainChoice(pollutionGain);
        Find<MoneyBar>().MoneyLossChoice(moneyLoss);
        // stageNum is static; setting it to 10 makes GameManager pick an ending within 0.1 s.
        GameManager.stageNum = 10;
        Engine.Run(0.1);
        Assert.Equal(ending, Player.scene);
    }

    [Fact]
    public void TheClampReachesTheBarsAndMoneyFreezesAtZero()
    {
        Load("main");
        PollutionBar pollution = Find<PollutionBar>();
        MoneyBar money = Find<MoneyBar>();
        // With a gain of 40, UpdateMoney must hold money at the cap of 100.
        money.MoneyGainChoice(40);
        Find<GameManager>().UpdateMoney();
        Assert.Equal(100, money.ReturnMoneyVal());
        pollution.PollutionDecreaseChoice(60);
        money.MoneyLossChoice(90);
        Find<GameManager>().UpdatePollution();
        Assert.Equal(0, pollution.ReturnPollutionVal());
        Assert.Equal(0, money.ReturnMoneyVal());
        Assert.Equal("Pollution: 0%", pollution.pollutionText.text);
        Find<GameManager>().UpdateMoney();
        Assert.Equal(0, money.ReturnMoneyVal());
        Assert.Equal(10, pollution.ReturnPollutionVal());
    }

    [Fact]
    public void ATagThatIsNotKeyAndValueIsSkipped()
    {
        // Play comes first so the cutscene's dialogue is running with Adviser as speaker.
        Click("Play");
        DialogueManagementInk.GetInstance().EnterDialogueMode(new TextAsset(
            "{\"inkVersion\":21,\"root\":[[\"^Hi.\",\"#\",\"^speaker: Dr: Who\",\"/#\",\"#\",\"^portrait: mayor\",\"/#\",\"\\n\",\"end\",null],\"done\",null]}"));
        Engine.Run(0.5);
        Assert.Contains("Dialogue: Hi.", Player.Screen());
        Assert.Contains("Speaker: Adviser", Player.Screen());
        Assert.Contains("Portrait: mayor", Player.Screen());
    }

    [Fact]
    public void TheStageCountStopsAtTen()
    {
        Load("main");
        GameManager.stageNum = 10;
        // IncreaseStageNum at 10 leaves the count at 10.
        Find<GameManager>().IncreaseStageNum();
        Assert.Equal(10, GameManager.stageNum);
    }

    [Fact]
    public void ASecondMusicManagerDestroysItself()
    {
        MusicManager first = MusicManager.GetInstance();
        // Reloading TitleScreen brings up another MusicManager, and the single match shows that
        // only the first one remains.
        Load("TitleScreen");
        Assert.Same(first, Find<MusicManager>());
    }
}
