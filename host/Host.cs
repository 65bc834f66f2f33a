// Does the Unity engine's part for the game: lays out the MainMenu and GameScene scenes in code, runs
// frames on the engine stand-in and reads typed commands for the mouse and clicks.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    /// <summary>
    /// Root objects made by Make since the last Finish; they stay inactive until Finish switches
    /// them all on and empties the list for the next scene.
    /// </summary>
    static readonly List<GameObject> roots = new List<GameObject>();

    public static void Main()
    {
        Start();
        string line;
        // Reading stops at the end of input, when ReadLine gives null; every other line, blank
        // ones too, goes to Command.
        while ((line = Console.ReadLine()) != null)
            Command(line);
    }

    /// <summary>
    /// Registers the two scenes, puts the mouse in the middle of the screen and loads the menu: the
    /// frame of the load, then the menu's first frame, in which its scripts start.
    /// </summary>
    public static void Start()
    {
        // The builders must be in place before the loading frame, because the engine looks the
        // scene name up only at the end of that frame.
        SceneManager.sceneBuilders["MainMenu"] = BuildMainMenu;
        SceneManager.sceneBuilders["GameScene"] = BuildGameScene;
        Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0f);
        SceneManager.LoadScene("MainMenu");
        Run(2);
    }

    public static void Command(string line)
    {
        // Splits once at the first space, so a label keeps its inner spaces: "click Main Menu"
        // gives the word click and the rest "Main Menu", and numbers drops repeated spaces, so
        // "mouse 400  300" still gives two.
        string[] words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1].Trim() : "";
        string[] numbers = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A command whose guard fails, such as mouse with one number or with text that is not a
        // number, falls through to the usage line, as does an empty line.
        switch (words[0])
        {
            case "mouse" when numbers.Length == 2 && float.TryParse(numbers[0], out float x) && float.TryParse(numbers[1], out float y):
                Input.mousePosition = new Vector3(x, y, 0f);
                break;
            case "click" when rest != "":
                Click(rest);
                break;
            case "wait" when float.TryParse(rest, out float seconds):
                // Seconds become whole frames of 0.02 s: wait 1 runs 50 frames, wait 0.005 rounds
                // to none, and a negative time runs none.
                Run((int)Math.Round(seconds / Engine.frameTime));
                break;
            case "screen":
                Show();
                break;
            default:
                Console.WriteLine("Commands: mouse X Y | click LABEL | wait SECONDS | screen");
                break;
        }
    }

    static void Run(int frames)
    {
        for (int frame = 0; frame < frames; frame++)
            Engine.Frame();
    }

    /// <summary>
    /// Clicks the active button whose first text reads the label, with the click sound, in a frame of
    /// its own after the Start of new scripts; a scene that it loads has had its first frame when it returns.
    /// </summary>
    static void Click(string label)
    {
        Engine.Frame(() =>
        {
            // Only buttons on active objects are searched, the first made first, so a duplicate
            // label reaches only the first button; the label is the first text found depth first,
            // which on a copied UpgradeButton is its Title.
            Button button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.GetComponentInChildren<TextMeshProUGUI>()?.text == label);
            if (button == null)
            {
                Console.WriteLine("No button reads \"" + label + "\".");
                return;
            }
            // The click sound comes before the listeners run, so its printed line precedes theirs.
            if (AudioManager.Instance != null)
                AudioManager.Instance.PlayClick();
            button.onClick.Invoke();
        });
        // A LoadScene from a listener only marks the scene, which is built at the end of the frame
        // above; this frame gives its behaviours Start and Update.
        Engine.Frame();
    }

    static void Show()
    {
        // Only objects active in the hierarchy are listed, in the order they were made, with text,
        // sprite name or world position by component kind.
        foreach (Component component in Object.FindObjectsOfType<Component>())
        {
            if (component is TextMeshProUGUI text)
                Console.WriteLine(component.gameObject.name + ": " + text.text);
            else if (component is Image image)
                Console.WriteLine(component.gameObject.name + ": " + (image.sprite == null ? "no sprite" : image.sprite.name));
            else if (component is SpriteRenderer)
                Console.WriteLine(component.gameObject.name + " at " + component.transform.position);
        }
    }

    static void BuildMainMenu()
    {
        AddCamera();
        AudioManager audio = Make("AudioManager").AddComponent<AudioManager>();
        audio.backgroundMusic = new AudioClip { name = "music" };
        audio.clickSound = new AudioClip { name = "click" };
        audio.purchaseSound = new AudioClip { name = "purchase" };
        audio.virusDeathSound = new AudioClip { name = "virus death" };
        GameObject canvas = Make("Canvas");
        MainMenu menu = canvas.AddComponent<MainMenu>();
        // Fields are set while the root is still inactive, so they are in place when Finish wakes
        // MainMenu.
        menu.highestWaveText = AddText("HighestWaveText", canvas);
        AddButton("Play", canvas, menu.StartGame);
        Finish();
    }

    static void BuildGameScene()
    {
        AddCamera();
        // Prefabs is made without Make, so Finish never activates it: the templates below get no
        // messages and are not found by searches, while copies made from them without a parent
        // come out active.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        GameObject virus = AddBody("Virus", prefabs, "Virus", 0.3f);
        virus.AddComponent<VirusScript>();
        GameObject eliteVirus = AddBody("EliteVirus", prefabs, "Virus", 0.3f);
        eliteVirus.AddComponent<VirusScript>();
        GameObject redCell = AddBody("RedBloodCell", prefabs, "PlayerCell", 0.3f);
        redCell.AddComponent<BloodScript>().myRigidbody = redCell.GetComponent<Rigidbody2D>();
        GameObject bullet = AddBody("Bullet", prefabs, "Untagged", 0.1f);
        // A trigger on either side makes a contact a trigger contact, so both sides get
        // OnTriggerEnter2D instead of OnCollisionEnter2D.
        bullet.GetComponent<CircleCollider2D>().isTrigger = true;
        bullet.AddComponent<Bullet>();
        GameObject whiteCell = AddBody("WhiteCell", prefabs, "PlayerCell", 0.3f);
        whiteCell.AddComponent<WhiteBloodCell>().bulletPrefab = bullet;
        GameObject upgradeButton = Make("UpgradeButton", prefabs);
        upgradeButton.AddComponent<Button>();
        UpgradeOptionButton option = upgradeButton.AddComponent<UpgradeOptionButton>();
        option.titleText = AddText("Title", upgradeButton);
        option.descriptionText = AddText("Description", upgradeButton);
        option.priceText = AddText("Price", upgradeButton);
        option.upgradeImage = Make("Image", upgradeButton).AddComponent<Image>();

        GameObject canvas = Make("Canvas");
        GameObject gameOverPanel = Make("GameOverPanel", canvas);
        AddText("HighestWaveText", gameOverPanel);
        GameManager manager = Make("GameManager").AddComponent<GameManager>();
        manager.gameOverPanel = gameOverPanel;
        AddButton("Restart", gameOverPanel, manager.RestartGame);
        AddButton("Main Menu", gameOverPanel, manager.GoToMainMenu);

        GameObject shopPanel = Make("ShopPanel", canvas);
        GameObject upgrades = Make("Upgrades", shopPanel);
        VirusSpawner spawner = Make("VirusSpawner").AddComponent<VirusSpawner>();
        spawner.virusPrefab = virus;
        spawner.eliteVirusPrefab = eliteVirus;
        spawner.shopPanel = shopPanel;
        // These texts hang from the canvas, outside the shop panel, so they stay active whatever
        // the panel's state.
        spawner.waveText = AddText("WaveText", canvas);
        spawner.moneyText = AddText("MoneyText", canvas);
        spawner.lifeText = AddText("LivesText", canvas);
        AddButton("Next Wave", shopPanel, spawner.StartNextWave);
        Make("BloodSpawner").AddComponent<BloodSpawner>().bloodCellPrefab = redCell;
        Make("WhiteBloodSpawner").AddComponent<WhiteBloodSpawner>().whiteBloodCellPrefab = whiteCell;
        ShopManager shop = Make("ShopManager").AddComponent<ShopManager>();
        shop.upgradeButtonPrefab = upgradeButton;
        shop.upgradeParent = upgrades.transform;
        Finish();
    }

    /// <summary>
    /// A root starts inactive until Finish, so that the scripts' fields are set before their Awake runs.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null)
    {
        GameObject g = new GameObject(name);
        // Children are not listed: activating their root wakes each active child with it.
        if (parent == null)
        {
            g.SetActive(false);
            roots.Add(g);
        }
        else
        {
            g.transform.SetParent(parent.transform);
        }
        return g;
    }

    static void Finish()
    {
        // Behaviours get Awake in the order their roots were made, each after all fields of its
        // scene are set.
        foreach (GameObject root in roots)
            root.SetActive(true);
        roots.Clear();
    }

    static void AddCamera()
    {
        GameObject camera = Make("Main Camera");
        // Camera.main finds the camera by this tag, and its position is the centre that screen
        // points map around.
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0f, 0f, -10f);
        camera.AddComponent<Camera>();
    }

    static TextMeshProUGUI AddText(string name, GameObject parent, string text = "")
    {
        TextMeshProUGUI added = Make(name, parent).AddComponent<TextMeshProUGUI>();
        added.text = text;
        return added;
    }

    static void AddButton(string label, GameObject parent, Action onClick)
    {
        // Play gives an object PlayButton with a Label child reading Play, the text Click looks
        // for.
        GameObject button = Make(label + "Button", parent);
        AddText("Label", button, label);
        button.AddComponent<Button>().onClick.AddListener(onClick);
    }

    static GameObject AddBody(string name, GameObject parent, string tag, float radius)
    {
        GameObject body = Make(name, parent);
        body.tag = tag;
        body.AddComponent<Rigidbody2D>();
        // The contact reach is this radius times the larger of the object's x and y scale, 0.3 at
        // the default scale.
        body.AddComponent<CircleCollider2D>().radius = radius;
        body.AddComponent<SpriteRenderer>();
        return body;
    }
}
