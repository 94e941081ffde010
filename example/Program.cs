// The console player: does the host's part that Unity would do. It builds each scene's objects in
// code, sets the scripts' fields as Unity's serializer would, joins each button to its handlers as
// the inspector would, and plays from "TitleScreen": a number clicks that button, "space" presses
// Space. After each command it runs a few seconds of game time and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs the game as a text console: it builds each scene's objects in code, wires each button to
/// its handlers, and steps the engine in fixed chunks of game time between the user's commands.
/// </summary>
public static class Player
{
    /// <summary>
    /// Engine.Run turns this into Math.Round(3 * 60) = 180 frames of 1/60 s each. That is enough
    /// for the typing coroutines to finish and for a scene load asked for during the step to be
    /// built.
    /// </summary>
    public const float secondsPerCommand = 3;
    /// <summary>
    /// Written by Build before the scene's objects are made, and printed as the header by Screen.
    /// </summary>
    public static string scene;

    /// <summary>
    /// The root that most of a scene's objects hang under. Build replaces it on each load; the old
    /// one is not kept, so EndOfFrame removes it with its children before calling the builder.
    /// </summary>
    private static GameObject canvas;
    // Blank placeholder clips, with the length of a click.
    private static AudioClip click = new AudioClip(0.25f);

    public static void Main()
    {
        // Start must run before the first Screen. LoadScene only records the scene as pending, and
        // the title scene is built at the end of the first frame of Engine.Run.
        Start();
        Console.Write(Screen());
        string command;
        // ReadLine gives null at the end of input, which ends the loop and the program.
        while ((command = Console.ReadLine()) != null)
        {
            command = command.Trim();
            // The list is taken before the command so that its numbering matches the list the last
            // Screen printed. Both use Visible over FindObjectsOfType, which returns objects in
            // the order they were made.
            List<Button> buttons = Buttons();
            if (command == "space")
            {
                // The key reads as down only in the first frame of the Engine.Run below.
                Engine.Press(KeyCode.Space);
            }
            else if (int.TryParse(command, out int number) && number >= 1 && number <= buttons.Count)
            {
                buttons[number - 1].Click();
            }
            else
            {
                Console.WriteLine("Commands: a button's number clicks that button; space presses Space; end of input quits.");
                // No time runs and nothing is reprinted, so a bad command leaves the game where it
                // was.
                continue;
            }
            Engine.Run(secondsPerCommand);
            Console.Write(Screen());
        }
    }

    public static void Start()
    {
        // Clear removes even objects marked to be kept across loads, so Start always begins from
        // an empty world.
        Engine.Clear();
        // The builder must be set before the first frame runs, because EndOfFrame calls it to
        // carry out the pending load.
        SceneManager.builder = Build;
        SceneManager.LoadScene("TitleScreen");
        Engine.Run(secondsPerCommand);
    }

    // The scene's name, each visible text, the portrait, the gauges, the music and the buttons.
    public static string Screen()
    {
        StringBuilder screen = new StringBuilder("== " + scene + " ==\n");
        // Walks the Behaviours of active objects in creation order. Screen lines therefore follow
        // the order in which Build made the objects.
        foreach (Behaviour shown in UnityEngine.Object.FindObjectsOfType<Behaviour>())
        {
            if (!Visible(shown.gameObject))
            {
                continue;
            }
            // Only Text and TextMeshProUGUI carry text; any other Behaviour gives null here and
            // prints no text line.
            string text = shown is Text legacy ? legacy.text : (shown as TextMeshProUGUI)?.text;
            // A text whose parent holds a Button is that button's label. It is left out here and
            // printed once, numbered, in the button list below.
            bool label = shown.gameObject.parent != null && shown.gameObject.parent.GetComponent<Button>() != null;
            if (!string.IsNullOrWhiteSpace(text) && !label)
            {
                screen.AppendLine(shown.gameObject.name + ": " + text.Trim());
            }
            // A portrait is printed only after something has called Play on the Animator; a fresh
            // Animator has a null state.
            if (shown is Animator portrait && portrait.state != null)
            {
                screen.AppendLine("Portrait: " + portrait.state);
            }
            if (shown is PollutionBar pollution)
            {
                screen.AppendLine(Gauge("Pollution", pollution.pollutionBar, pollution.pollutionPoints));
            }
            if (shown is MoneyBar money)
            {
                screen.AppendLine(Gauge("Money", money.moneyBar, money.moneyPoints));
            }
            if (shown is MusicManager music && music.isPlayingMusic)
            {
                screen.AppendLine("Music: playing");
            }
        }
        List<Button> buttons = Buttons();
        for (int i = 0; i < buttons.Count; i++)
        {
            // Numbers start at 1, the same numbers Main accepts.
            screen.AppendLine("[" + (i + 1) + "] " + Label(buttons[i]));
        }
        return screen.ToString();
    }

    public static List<Button> Buttons()
    {
        List<Button> buttons = new List<Button>();
        foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>())
        {
            if (Visible(button.gameObject))
            {
                buttons.Add(button);
            }
        }
        return buttons;
    }

    public static string Label(Button button)
    {
        // Finds the first TextMeshProUGUI depth first. Every button built here gets one from
        // MakeButton's Label child, possibly with empty text.
        return button.gameObject.GetComponentInChildren<TextMeshProUGUI>().text;
    }

    // Active, with no CanvasGroup at alpha 0 on it or above it.
    private static bool Visible(GameObject shown)
    {
        // Only CanvasGroups are checked here. Both callers already get their objects from
        // FindObjectsOfType, which leaves out inactive ones. Only an alpha of exactly 0 hides; 0.5
        // still counts as shown.
        for (GameObject above = shown; above != null; above = above.parent)
        {
            CanvasGroup group = above.GetComponent<CanvasGroup>();
            if (group != null && group.alpha == 0)
            {
                return false;
            }
        }
        return true;
    }

    private static string Gauge(string name, Image fill, Image[] points)
    {
        // Counts the enabled points. With 4 of the 10 points enabled and a fill of 0.5, the line
        // reads "fill 0.50, 4 points".
        int shown = 0;
        foreach (Image point in points)
        {
            shown += point.enabled ? 1 : 0;
        }
        return name + " gauge: fill " + fill.fillAmount.ToString("0.00") + ", " + shown + " points";
    }

    // Makes the scene with that name, as Unity's loader would.
    private static void Build(string name)
    {
        // Set first so that Screen's header names the scene that is being built.
        scene = name;
        canvas = new GameObject("Canvas");
        if (name == "TitleScreen")
        {
            BuildTitle();
        }
        else if (name == "Opening Cutscene")
        {
            // The opening cutscene's PlayGame gets the shared dialogue UI; DialogueUI also writes
            // its manager into play.instance through the out parameter.
            PlayGame play = canvas.AddComponent<PlayGame>();
            play.source = canvas.AddComponent<AudioSource>();
            play.buttonClick = click;
            play.musicManager = MusicManager.GetInstance();
            play.nextButton = DialogueUI(play.goNext, out play.instance);
            // Reads Ink/Cutscene.json for the trigger's story.
            Trigger("Cutscene", play.nextButton);
        }
        else if (name == "main")
        {
            BuildMain();
        }
        else if (name.StartsWith("Ending"))
        {
            ToCredits toCredits = canvas.AddComponent<ToCredits>();
            toCredits.source = canvas.AddComponent<AudioSource>();
            toCredits.buttonClick = click;
            toCredits.nextButton = DialogueUI(toCredits.goNext, out toCredits.instance);
            Trigger(name, toCredits.nextButton);
        }
        else if (name == "Credits")
        {
            BuildCredits();
        }
    }

    private static void BuildTitle()
    {
        AddText("Title", canvas, "Climate Choices: a mayor's five decisions");
        GameObject music = new GameObject("Music");
        // Made as a root of its own, not under the canvas. EndOfFrame spares an object across a
        // load only when its root is marked kept, so this object can outlive the title scene while
        // the canvas cannot.
        music.AddComponent<AudioSource>();
        music.AddComponent<MusicManager>();
        ToCutScene toCutScene = canvas.AddComponent<ToCutScene>();
        toCutScene.source = canvas.AddComponent<AudioSource>();
        toCutScene.buttonClick = click;
        toCutScene.playButton = MakeButton("Play", canvas, toCutScene.goNext);
    }

    private static void BuildMain()
    {
        GameManager game = canvas.AddComponent<GameManager>();
        game.source = canvas.AddComponent<AudioSource>();
        game.defaultClick = click;
        game.natureButton = click;
        game.industrialButton = click;
        game.mManager = MusicManager.GetInstance();
        // Set writes these private serialized fields through reflection, as Unity fills them from
        // a scene file.
        Set(game, "mainBackground", Placeholder("Main Background"));
        Set(game, "skyBackground", Placeholder("Sky Background"));

        game.pBar = new GameObject("Pollution Bar", canvas).AddComponent<PollutionBar>();
        game.pBar.pollutionText = GaugeParts(game.pBar, "Pollution", out game.pBar.pollutionBar, out game.pBar.pollutionPoints);
        game.mBar = new GameObject("Money Bar", canvas).AddComponent<MoneyBar>();
        game.mBar.moneyText = GaugeParts(game.mBar, "Money", out game.mBar.moneyBar, out game.mBar.moneyPoints);
        // Each bar gets a reference to the other, both set here before the first frame runs their
        // Awake.
        game.pBar.moneybar = game.mBar;
        game.mBar.pollutionBar = game.pBar;

        GameObject instructions = new GameObject("Instructions Panel", canvas);
        Set(game, "instructionsPanel", instructions);
        Set(game, "instructionsText", AddText("Instructions", instructions, "You are the mayor of a small town. Your adviser brings you five climate questions: approve or deny each one. Every choice moves the pollution and money gauges, and the gauges decide how your term ends."));
        GameObject question = new GameObject("Question Panel", canvas);
        Set(game, "questionPanel", question);
        Set(game, "questionText", AddText("Question", question, ""));

        // The empty label leaves the text blank; the GameManager gets that label's TextMeshProUGUI
        // through pollButtonText below. The lambda's calls stand in for the inspector's handler
        // list, in its order.
        GameObject pollutionButton = MakeButton("", canvas, () =>
        {
            game.source.PlayOneShot(game.natureButton);
            game.UpdatePollution();
            game.AddCCDecision();
            game.IncreaseStageNum();
        });
        GameObject moneyButton = MakeButton("", canvas, () =>
        {
            game.source.PlayOneShot(game.industrialButton);
            game.UpdateMoney();
            game.AddMoneyDecision();
            game.IncreaseStageNum();
        });
        Set(game, "pollutionButton", pollutionButton);
        Set(game, "pollButtonText", pollutionButton.GetComponentInChildren<TextMeshProUGUI>());
        Set(game, "moneyButton", moneyButton);
        Set(game, "moneyButtonText", moneyButton.GetComponentInChildren<TextMeshProUGUI>());
        Set(game, "defaultButton", MakeButton("Continue", canvas, () =>
        {
            game.source.PlayOneShot(game.defaultClick);
            game.IncreaseStageNum();
        }));
        // The dialogue next button advances the stage. The dialogue manager itself is not needed
        // here, so it is discarded.
        Set(game, "dialogueNextButton", DialogueUI(game.IncreaseStageNum, out _));

        // All six stories are read while building, so a missing file fails at the scene load
        // rather than later.
        Set(game, "preQ1inkJSON", Story("PreQ1"));
        Set(game, "postQ1HappyinkJSON", Story("PostQ1Happy"));
        Set(game, "postQ1UpsetinkJSON", Story("PostQ1Upset"));
        Set(game, "postQ2HappyinkJSON", Story("PostQ2Happy"));
        Set(game, "postQ2NeutralinkJSON", Story("PostQ2Neutral"));
        Set(game, "postQ2UpsetinkJSON", Story("PostQ2Upset"));
    }

    private static void BuildCredits()
    {
        Dialog dialog = canvas.AddComponent<Dialog>();
        dialog.textDisplay = AddText("Credits", canvas, "");
        dialog.sentences = new string[] { "Thank you for playing!", "Five questions, two gauges, one town.", "Every choice has a cost." };
        dialog.typingSpeed = 0.02f;
        dialog.continueButton = MakeButton("Continue", canvas, dialog.NextSentence);
        // Made inactive, so the button is neither found by FindObjectsOfType nor listed until
        // something activates it.
        dialog.continueButton.SetActive(false);
        BackToTitle back = canvas.AddComponent<BackToTitle>();
        back.source = canvas.AddComponent<AudioSource>();
        back.buttonClick = click;
        MakeButton("Back", canvas, back.goNext);
    }

    // The dialogue panel with its texts, portrait, three choice buttons and continue hint; the next
    // button stands outside the panel. Returns the next button.
    private static GameObject DialogueUI(Action next, out DialogueManagementInk manager)
    {
        DialogueManagementInk dialogue = new GameObject("Dialogue Manager", canvas).AddComponent<DialogueManagementInk>();
        dialogue.typingSpeed = 0.02f;
        GameObject panel = new GameObject("Dialogue Panel", canvas);
        Set(dialogue, "dialoguePanel", panel);
        Set(dialogue, "displayNameText", AddText("Speaker", panel, ""));
        Set(dialogue, "dialogueText", AddText("Dialogue", panel, ""));
        Set(dialogue, "portraitAnimator", new GameObject("Portrait", panel).AddComponent<Animator>());
        GameObject[] choices = new GameObject[3];
        for (int i = 0; i < choices.Length; i++)
        {
            // Each lambda captures its own copy of i. Capturing i itself would make all three
            // choices call MakeChoice(3), its value after the loop.
            int index = i;
            choices[i] = MakeButton("", panel, () => dialogue.MakeChoice(index));
        }
        Set(dialogue, "choices", choices);
        Set(dialogue, "continueHint", AddText("Hint", panel, "Press Space to continue").gameObject);
        // Placed under the canvas, outside the panel, so the panel's CanvasGroup or active state
        // does not hide it.
        GameObject nextButton = MakeButton("Next", canvas, next);
        Set(dialogue, "nextButton", nextButton);
        manager = dialogue;
        return nextButton;
    }

    private static void Trigger(string story, GameObject nextButton)
    {
        DialogueTrigger trigger = canvas.AddComponent<DialogueTrigger>();
        Set(trigger, "inkJSON", Story(story));
        Set(trigger, "nextButton", nextButton);
    }

    // The gauge's text, with a CanvasGroup of its own, its fill and its ten points; the bar's object
    // has a CanvasGroup too.
    private static Text GaugeParts(Component bar, string name, out Image fill, out Image[] points)
    {
        // The bar's CanvasGroup covers the fill and points, which are the bar's children.
        bar.gameObject.AddComponent<CanvasGroup>();
        fill = new GameObject(name + " Fill", bar.gameObject).AddComponent<Image>();
        points = new Image[10];
        for (int i = 0; i < points.Length; i++)
        {
            points[i] = new GameObject(name + " Point", bar.gameObject).AddComponent<Image>();
        }
        // The text hangs under the canvas, not the bar, so only its own CanvasGroup can hide it.
        GameObject text = new GameObject(name + " Text", canvas);
        text.AddComponent<CanvasGroup>();
        Text shown = text.AddComponent<Text>();
        shown.text = name + ": 50%";
        return shown;
    }

    private static GameObject MakeButton(string label, GameObject parent, Action onClick)
    {
        // The object is named after the label, e.g. "Play Button"; an empty label gives " Button".
        GameObject button = new GameObject(label + " Button", parent);
        button.AddComponent<Button>().onClick += onClick;
        // The child named "Label" is what Label reads and what Screen skips as a button label.
        AddText("Label", button, label);
        return button;
    }

    private static TextMeshProUGUI AddText(string name, GameObject parent, string text)
    {
        TextMeshProUGUI shown = new GameObject(name, parent).AddComponent<TextMeshProUGUI>();
        shown.text = text;
        return shown;
    }

    private static GameObject Placeholder(string name)
    {
        GameObject placeholder = new GameObject(name, canvas);
        placeholder.AddComponent<Image>();
        return placeholder;
    }

    private static TextAsset Story(string name)
    {
        // The path is the program's base directory, then Ink, then the name with .json. A missing
        // file makes File.ReadAllText throw.
        return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Ink", name + ".json")));
    }

    // Sets a serialized field, private ones too, as Unity's serializer does.
    private static void Set(object target, string field, object value)
    {
        // GetField finds only fields declared on the target's type or its public base fields. A
        // misspelled name gives null and SetValue then throws a NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
