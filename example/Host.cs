// The host's part, which Unity does for a real build: it builds the scenes in code (scenes are
// not written; art is a blank placeholder), runs the frames, and turns typed commands into a
// player's input. One command a line; after each, one line of state.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEditor;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public static class Host
{
    private const int groundLayer = 8;
    private static readonly Dictionary<string, InputAction> actions = new Dictionary<string, InputAction>();

    public static void Main()
    {
        Start();
        string line;
        while (!Application.quitRequested && (line = System.Console.ReadLine()) != null)
        {
            try { System.Console.WriteLine(Command(line)); }
            catch (System.Exception e) { System.Console.WriteLine("error: " + e.Message); }
        }
    }

    /// <summary>Resets the engine and loads MainMenu.</summary>
    public static void Start()
    {
        Engine.Reset();
        SceneManager.buildList = new[] { "MainMenu", "LevelSelectMenu", "Level1", "Level2" };
        SceneManager.builder = Build;
        SceneManager.LoadScene("MainMenu");
        Engine.Step();
    }

    /// <summary>Carries out one command, runs its frames, and returns the state.</summary>
    public static string Command(string line)
    {
        string[] w = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        int frames = 1;
        switch (w[0])
        {
            case "click":
                MonoBehaviour menu = GameObject.Find("Menu").GetComponent<MonoBehaviour>();
                menu.GetType().GetMethod(w[1]).Invoke(menu, w.Skip(2).Select(a => (object)int.Parse(a)).ToArray());
                break;
            case "move": actions["move"].SetValue(F(w[1])); break;
            case "jump": case "dash": case "drop": case "restart": actions[w[0]].Perform(); break;
            case "escape": Keyboard.current.escapeKey.wasPressedThisFrame = true; break;
            case "touch": Engine.Touch(GameObject.Find(w[1]), GameObject.Find(w[2])); break;
            case "contact": Engine.Contact(GameObject.Find(w[1]), new Vector2(F(w[2]), F(w[3])), GameObject.Find(w[4])); frames = 0; break;
            case "place": GameObject.Find(w[1]).transform.position = new Vector2(F(w[2]), F(w[3])); break;
            case "wait": frames = int.Parse(w[1]); break;
            case "readme":
                string[] parts = line.Substring(line.IndexOf(' ') + 1).Split('|');
                ReadmeBE2 readme = ScriptableObject.CreateInstance<ReadmeBE2>();
                readme.name = "Readme";
                readme.comment = parts[0].Trim();
                readme.description = parts.ElementAtOrDefault(1)?.Trim();
                Editor editor = Editor.CreateEditor(readme);
                editor.DrawHeader();
                editor.OnInspectorGUI();
                break;
            default: return "unknown command " + w[0];
        }
        for (int i = 0; i < frames && !Application.quitRequested; i++) Engine.Step();
        return State();
    }

    private static string State()
    {
        string state = "scene=" + SceneManager.GetActiveScene().name;
        PlayerController player = Object.FindFirstObjectByType<PlayerController>();
        if (!player) return state;
        IEnumerable<string> worn = Object.FindObjectsByType<Mask>(FindObjectsSortMode.None).Where(m => m.transform.parent == player.transform).Select(m => m.gameObject.name);
        return state + $" time={Text("Stopwatch")} deaths={Text("DeathText")} paused={Time.timeScale == 0f}"
            + $" health={player.health} velocity={V(player.GetComponent<Rigidbody2D>().linearVelocity)} facing={(player.isMovingRight ? "right" : "left")}"
            + $" extraJumps={player.extraJumpsValue} masks={string.Join(",", worn)} bat={V(GameObject.Find("Bat").GetComponent<Rigidbody2D>().linearVelocity)}";
    }

    private static string Text(string name) => GameObject.Find(name).GetComponent<TMP_Text>().text;
    private static string V(Vector2 v) => string.Format(CultureInfo.InvariantCulture, "({0:F2},{1:F2})", v.x, v.y);
    private static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    private static void Build(string scene)
    {
        actions.Clear();
        if (scene == "MainMenu") new GameObject("Menu").AddComponent<MainMenuController>();
        else if (scene == "LevelSelectMenu") new GameObject("Menu").AddComponent<LevelSelectController>();
        else BuildLevel();
    }

    // Level1 and Level2 share one layout.
    private static void BuildLevel()
    {
        GameObject audio = new GameObject("AudioController");
        AudioController audioController = audio.AddComponent<AudioController>();
        audioController.musicSource = audio.AddComponent<AudioSource>();
        audioController.musicSource.clip = new AudioClip { name = "music" };
        audioController.effectSource = audio.AddComponent<AudioSource>();
        audioController.soundEffects = new[] { "pickup", "gravity", "death" }.Select(n => new AudioClip { name = n }).ToArray();

        new GameObject("GameController").AddComponent<GameController>().restartAction = Bind("restart");
        GameObject ui = new GameObject("UI");
        At("DeathScreen", 0, 0, ui);
        At("PauseScreen", 0, 0, ui);
        At("Stopwatch", 0, 0, ui).AddComponent<TMP_Text>();
        At("DeathText", 0, 0, ui).AddComponent<TMP_Text>();
        // The level's menu button returns to the main menu.
        At("Menu", 0, 0, ui).AddComponent<LevelSelectController>();

        GameObject player = Body("Player", 0, 1);
        player.tag = "Player";
        PlayerController controller = player.AddComponent<PlayerController>();
        controller.groundCheck = At("GroundCheck", 0, -0.5f, player).transform;
        controller.leftWallCheck = At("LeftWallCheck", -0.5f, 0, player).transform;
        controller.rightWallCheck = At("RightWallCheck", 0.5f, 0, player).transform;
        Set(controller, "groundLayer", (LayerMask)(1 << groundLayer));
        controller.moveAction = Bind("move");
        controller.jumpAction = Bind("jump");
        controller.dropAction = Bind("drop");
        controller.DashAction = Bind("dash");

        Body("Ground", 0, 0, groundLayer).GetComponent<BoxCollider2D>().size = new Vector2(40, 1);
        Body("LeftWall", -20, 5, groundLayer).GetComponent<BoxCollider2D>().size = new Vector2(1, 10);
        Body("RightWall", 20, 5, groundLayer).GetComponent<BoxCollider2D>().size = new Vector2(1, 10);
        MaskAt<JumpMask>(2);
        MaskAt<DashMask>(4);
        MaskAt<GravityMask>(6);
        MaskAt<GoldenMask>(8);

        GameObject bat = Body("Bat", 0, 4);
        bat.AddComponent<Animator>();
        Set(bat.AddComponent<Bat_moving>(), "groundLayer", (LayerMask)(1 << groundLayer));

        GameObject finish = Body("Finish", 15, 1);
        finish.GetComponent<BoxCollider2D>().isTrigger = true;
        finish.AddComponent<Finish>();
    }

    private static void MaskAt<T>(float x) where T : Mask, new()
    {
        // Built inactive, so that it wakes with its fields set, as a loaded scene's objects do.
        GameObject obj = Body(typeof(T).Name, x, 1);
        obj.SetActive(false);
        T mask = obj.AddComponent<T>();
        mask.collect = At("collect", 0, 0, obj).AddComponent<ParticleSystem>();
        mask.action = At("action", 0, 0, obj).AddComponent<ParticleSystem>();
        mask.collectTimer = mask.actionTimer = 1f;
        Set<Mask>(mask, "equippedOffset", new Vector2(0.2f, 0.341f));
        obj.SetActive(true);
    }

    private static InputAction Bind(string name) => actions[name] = new InputAction();

    private static GameObject At(string name, float x, float y, GameObject parent = null)
    {
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(parent?.transform, false);
        obj.transform.localPosition = new Vector2(x, y);
        return obj;
    }

    private static GameObject Body(string name, float x, float y, int layer = 0)
    {
        GameObject obj = At(name, x, y);
        obj.layer = layer;
        obj.AddComponent<Rigidbody2D>();
        obj.AddComponent<BoxCollider2D>();
        obj.AddComponent<SpriteRenderer>();
        return obj;
    }

    // Sets a serialized field of T, as the scene would.
    private static void Set<T>(T target, string field, object value) =>
        typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
