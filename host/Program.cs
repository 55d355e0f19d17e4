// The example that does the engine's part: it builds the game's levels in code, as a scene would hold
// them, runs frames, and takes the commands listed in the README from standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Levels
{
    public static void Register()
    {
        // Levels are built by name; Engine.Load clears the scene and then runs the builder. Main
        // starts with "Splash" unless the first argument names another level.
        Engine.Register("Splash", () => Obj("Splash").AddComponent<Splash>());
        Engine.Register("Game", Game);
        Engine.Register("Paint", Paint);
    }

    /// <summary>
    /// A new GameObject adds itself to the scene, so every object built here is live at once. It
    /// sits at (x, y, 0) and becomes a child of parent when one is given.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.position = new Vector3(x, y, 0);
        if (parent is not null) gameObject.transform.parent = parent.transform;
        return gameObject;
    }

    /// <summary>
    /// Engine.Prefab takes the object and all its children out of the scene. Frames then skip it
    /// and GameObject.Find misses it, but Instantiate can still clone it.
    /// </summary>
    static GameObject Prefab(GameObject prefab)
    {
        Engine.Prefab(prefab);
        return prefab;
    }

    // Adds a component and sets its inspector fields by name.
    static T Add<T>(GameObject gameObject, params (string field, object value)[] fields) where T : Component, new()
    {
        var component = gameObject.AddComponent<T>();
        // GetField gives null for a misspelled field, so SetValue then throws. A value of the
        // wrong type throws as well, and either error ends the level build.
        foreach (var (field, value) in fields) typeof(T).GetField(field).SetValue(component, value);
        return component;
    }

    static GameObject Text(string name)
    {
        // The SpriteText makes the object show up in the "texts" command and in every snapshot as
        // "text NAME".
        var text = Obj(name);
        text.AddComponent<SpriteText>();
        return text;
    }

    static void Game()
    {
        var menus = Obj("Menus");
        var menu = menus.AddComponent<UIPanelManager>();
        foreach (var panel in new[] { "Main Menu", "Pause Menu", "GameOverMenu", "Shop" }) Obj(panel, menus).AddComponent<UIPanel>();

        // There are 6 + 5 + 6 = 17 obstacles, named t1ob0 to t3ob5, plus Mine0 to Mine2. Each
        // (name, prefab) pair becomes a field of that name on every Tunnel.
        var obstacles = new List<(string, object)>();
        foreach (var (theme, count) in new[] { (1, 6), (2, 5), (3, 6) })
            for (int i = 0; i < count; i++)
            {
                var obstacle = Obj($"t{theme}ob{i}");
                // The Bar and Ring children carry the ObsticleScript components.
                Obj("Bar", obstacle).AddComponent<ObsticleScript>();
                Obj("Ring", obstacle).AddComponent<ObsticleScript>();
                Obj("Obsticle Colliders", obstacle);
                if (obstacle.name == "t1ob1") obstacle.tag = "T1O1";
                obstacles.Add((obstacle.name, Prefab(obstacle)));
            }
        for (int i = 0; i < 3; i++) obstacles.Add(("mine" + i, Prefab(Obj("Mine" + i))));
        var shade = Obj("BlackShade");
        Add<Renderer>(shade, ("sharedMaterial", new Material()));

        var spawnFields = new List<(string, object)>();
        // There are 4 + 3 + 7 = 14 tunnels, named t1t0 to t3t6. Their names are SpawnManager field
        // names, and every tunnel gets the same obstacle prefabs.
        foreach (var (theme, count) in new[] { (1, 4), (2, 3), (3, 7) })
            for (int i = 0; i < count; i++)
            {
                var tunnel = Obj($"t{theme}t{i}");
                Add<Tunnel>(tunnel, obstacles.ToArray());
                if (tunnel.name == "t2t2") tunnel.tag = "T2TH2";
                spawnFields.Add((tunnel.name, Prefab(tunnel)));
            }
        // prevTunnel reads spawnFields[0] before AddRange adds anything, so it is the prefab of
        // t1t0.
        spawnFields.AddRange(new (string, object)[]
        {
            ("prevTunnel", spawnFields[0].Item2), ("gamePlayMenu", menu), ("MenuBackgroundLayerBright", Obj("MenuBackground")),
            ("leftRightText", Text("ControlSideText")), ("currScoreTextGamePlay", Text("ScoreText")),
            ("GameOverHighestScore", Text("BestScoreText")), ("currScoreTextGameOver", Text("GameOverScoreText")),
            ("flashingShip", new Material()), ("blackShadePrefabRef", Prefab(shade)), ("power2", Prefab(Obj("PowerUp"))),
            ("musicOnButton", Obj("MusicButton").AddComponent<UIStateToggleBtn>().gameObject),
            ("sfxOnButton", Obj("SoundButton").AddComponent<UIStateToggleBtn>().gameObject), ("MenuMusic", Obj("MenuMusic").AddComponent<AudioSource>()),
        });
        // The object must be named "GamePlay", because CountDown and PlayerScript reach
        // SpawnManager through GameObject.Find("GamePlay").
        Add<SpawnManager>(Obj("GamePlay"), spawnFields.ToArray());

        var player = Obj("Player");
        // Eight ship models sit under Player, and SetShip leaves only the one at the given index
        // active.
        var ships = Enumerable.Range(0, 8).Select(i => Obj("Model" + i, player)).ToArray();
        // SetJoyStick keeps only |x|, so the 300 here becomes -300 when controllerLeft is set.
        Add<PlayerScript>(player, ("ships", ships), ("joyStick", Obj("JoyStick", null, 300, -150)));
        // CountDown must be on the same object as PlayerScript, since OnCollisionEnter fetches it
        // with its own GetComponent("CountDown").
        var countDown = Add<CountDown>(player, ("GameMusic", Obj("GameMusic").AddComponent<AudioSource>()));
        player.AddComponent<Rigidbody>();
        Obj("ScreenHeight").AddComponent<ScreenHeightAdjustment>();
        countDown.tutorialHand = Obj("TutorialHand").AddComponent<TutorialAnm>();

        var items = Enumerable.Range(0, 8).Select(i =>
        {
            // Crafts sit 40 apart on x, and each costs 500 * i. Craft1 costs 0 and Craft8 costs
            // 3500.
            var item = Obj("Craft" + (i + 1), null, 40 * i, 100);
            Add<ItemUnlock>(item, ("id", i), ("costCoins", 500 * i));
            Obj("Icon", item);
            Obj("Lock", item);
            return item;
        }).ToArray();
        // GPaymnetManagerExample finds this object by the name "UnlockManager". GamePlayGlobal,
        // built below, is found the same way.
        Add<UnlockManager>(Obj("UnlockManager"), ("ItemsToUnlock", items), ("currentnameText", Text("ShipNameText")),
            ("currentCostText", Text("CostText")), ("currentlySelectedItemFrame", Obj("Frame")),
            ("totalPointsTextUnlockMenu", Text("MyPointsText")), ("totalPointsTextGameOverMenu", Text("TotalPointsText")),
            ("currentPointsGameOverMenu", Text("PointsText")), ("latestUnlockTickObject", Obj("Tick")), ("unlockButton", Obj("UnlockButton")));

        var highScore = Obj("HighScore");
        highScore.AddComponent<JHighScore>();
        highScore.AddComponent<PlayServiceExample>();
        var global = Obj("GamePlayGlobal");
        Add<GamePlayGlobal>(global, ("jHighScoreScript", highScore));
        var adsMenu = Obj("AddsMenu");
        // The ads menu starts inactive, so GameObject.Find cannot return it. jAddsReader gets it
        // through its field instead.
        adsMenu.SetActive(false);
        var movie = Obj("MovieTexture");
        Add<Renderer>(movie, ("sharedMaterial", new Material()));
        Add<jAddsReader>(Obj("AddsManger", global), ("jAddsMenu", adsMenu), ("MovieTextureObject", movie));
        Obj("Billing").AddComponent<jBillingNoAdds>();

        var sun = Obj("Sun");
        sun.AddComponent<Light>();
        sun.AddComponent<Sun>();
        Add<HUDFPS>(Obj("HUDFPS"), ("fpss", Text("FPSText")));
        Add<TunnelCollider>(Obj("TunnelCollider"), ("target", player.transform));
    }

    static void Paint()
    {
        var properties = new[]
        {
            new ProceduralPropertyDescription { name = "Select_Model", type = ProceduralPropertyType.Float, hasRange = true, minimum = 1, maximum = 6 },
            new ProceduralPropertyDescription { name = "Parts_Color", type = ProceduralPropertyType.Color4 },
            new ProceduralPropertyDescription { name = "Glass_Color", type = ProceduralPropertyType.Color4 },
            new ProceduralPropertyDescription { name = "Pattern", type = ProceduralPropertyType.Enum, enumOptions = new[] { "Plain", "Stripes", "Flames" } },
        };
        // Each craft has its own ProceduralMaterial, but all six share one property-description
        // array.
        var crafts = new Transform[6];
        var icons = new GUITexture[6];
        for (int i = 0; i < 6; i++)
        {
            var substance = new ProceduralMaterial { name = "Spacecraft0" + (i + 1), properties = properties };
            // The cast to float is needed because GetProceduralFloat unboxes with (float). A boxed
            // int there would throw InvalidCastException, and Pattern is stored as int for the
            // same reason.
            substance.values["Select_Model"] = (float) (i + 1);
            substance.values["Parts_Color"] = new Color(1, 0.5f, 0);
            substance.values["Glass_Color"] = new Color(0.2f, 0.6f, 1);
            substance.values["Pattern"] = 0;
            var craft = Obj("Craft" + (i + 1));
            Add<Renderer>(Obj("Spacecraft0" + (i + 1), craft), ("sharedMaterial", substance));
            // Only Craft3 starts active.
            craft.SetActive(i == 2);
            crafts[i] = craft.transform;
            icons[i] = Obj("Icon" + (i + 1)).AddComponent<GUITexture>();
        }
        var preview = Obj("Preview");
        // GetChild(0) is Spacecraft03. The preview's renderer gets that same material object, and
        // the two share it until one of them reads Renderer.material, which copies.
        Add<Renderer>(preview, ("sharedMaterial", crafts[2].GetChild(0).GetComponent<Renderer>().sharedMaterial));
        Add<SubstanceGUI>(Obj("PaintScreen"), ("previewMaterial", preview.transform), ("spacecrafts", crafts),
            ("craftIcons", icons), ("colorPicker", new Texture2D(64, 64)));
    }
}

public static class Commands
{
    // Runs one command and prints what it changed on screen.
    public static void Run(string line)
    {
        // Snapshots taken before and after the command are compared, and only the keys whose value
        // changed are printed.
        var before = Snapshot();
        // The line splits into at most four words, so the fourth keeps the rest of the line with
        // its spaces. For "press Obj Method two words", words[3] is "two words".
        var words = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
        string Word(int i) => words.Length > i ? words[i] : null;
        switch (Word(0))
        {
            case "frames":
                // The count defaults to 1, and the loop stops early once a frame sets Engine.quit.
                for (int i = int.Parse(Word(1) ?? "1"); i > 0 && !Engine.quit; i--) Engine.Frame();
                break;
            case "press":
                // GameObject.Find only sees active objects that are in the scene.
                var target = GameObject.Find(Word(1) ?? "");
                var text = words.Length > 3 ? words[3] : null;
                if (target is null) Console.WriteLine("no active object " + Word(1));
                else target.SendMessage(Word(2), int.TryParse(text, out var number) ? number : text);
                break;
            case "key":
                // Only V and Escape parse; any other name throws and Main prints the error.
                // Engine.Frame swaps the queued key in, so GetKeyUp sees it during this frame
                // only.
                Engine.Key(Enum.Parse<KeyCode>(Word(1)));
                Engine.Frame();
                break;
            case "answer":
                // When AndroidDialog.open is null, nothing happens.
                AndroidDialog.open?.Answer(Word(1) == "yes" ? AndroidDialogResult.YES : AndroidDialogResult.NO);
                break;
            case "crash":
                // The crash calls OnCollisionEnter on the flying ship as a hit would, with an
                // empty Collision.
                if (SpawnManager.player && SpawnManager.player.activeSelf) SpawnManager.player.SendMessage("OnCollisionEnter", new Collision());
                else Console.WriteLine("the ship is not flying");
                break;
            case "gui":
                // Joining words 2 and up rebuilds a value that has spaces. The frame that follows
                // is the one whose OnGUI sees it.
                Engine.Gui(Word(1), words.Length > 2 ? string.Join(" ", words.Skip(2)) : null);
                Engine.Frame();
                break;
            case "show":
                // The 5 characters cut off are "show ", so "show" alone throws and Main reports
                // it.
                Show(line.Trim().Substring(5));
                break;
            case "texts":
                foreach (var gameObject in Engine.Scene)
                {
                    if (gameObject.GetComponent<SpriteText>() is SpriteText spriteText) Console.WriteLine($"{gameObject.name}: {spriteText.Text}");
                    if (gameObject.GetComponent<UIPanelManager>() is UIPanelManager manager) Console.WriteLine($"{gameObject.name}: {Name(manager.CurrentPanel)}");
                }
                break;
            case "load":
                // In the first frame the new level's Awake, Start, Update and OnGUI run. A level
                // requested during that frame is loaded at its end, and the second frame then
                // starts it.
                Engine.Load(Word(1));
                Engine.Frame();
                Engine.Frame();
                break;
            case "screen":
                // Splitting into five parts keeps spaces in the device model name.
                var screen = line.Trim().Split(' ', 5, StringSplitOptions.RemoveEmptyEntries);
                (Screen.width, Screen.height, Screen.dpi) = (int.Parse(screen[1]), int.Parse(screen[2]), float.Parse(screen[3]));
                SystemInfo.deviceModel = screen.Length > 4 ? screen[4] : "PC";
                break;
            case "quit":
                Engine.quit = true;
                break;
            default:
                Console.WriteLine("commands: frames N, press OBJECT METHOD [ARG], key V|Escape, answer yes|no, crash, gui LABEL [VALUE], show OBJECT, texts, load LEVEL, screen W H DPI [MODEL], quit");
                break;
        }
        var after = Snapshot();
        // The union of keys also catches entries that appear or vanish. A key missing afterwards
        // prints "(gone)".
        foreach (var key in before.Keys.Union(after.Keys))
            if (before.GetValueOrDefault(key) != after.GetValueOrDefault(key)) Console.WriteLine($"  {key}: {after.GetValueOrDefault(key) ?? "(gone)"}");
    }

    // What a player sees: the current panel, the texts, the tunnels and the objects switched off.
    static Dictionary<string, string> Snapshot()
    {
        var seen = new Dictionary<string, string>();
        var scene = Engine.Scene.ToList();
        foreach (var gameObject in scene)
        {
            if (gameObject.GetComponent<SpriteText>() is SpriteText text) seen["text " + gameObject.name] = text.Text;
            // If several UIPanelManagers exist, the last one in scene order fills "panel".
            if (gameObject.GetComponent<UIPanelManager>() is UIPanelManager manager) seen["panel"] = Name(manager.CurrentPanel);
        }
        // Tunnel z positions are sorted, so the same set of tunnels always prints the same way.
        seen["tunnels at z"] = string.Join(", ", scene.Where(g => g.GetComponent<Tunnel>() is not null).Select(g => g.transform.position.z).OrderBy(z => z));
        // This goes by activeSelf, so children of an inactive object are not listed unless they
        // are off themselves.
        seen["off"] = string.Join(", ", scene.Where(g => !g.activeSelf).Select(g => g.name));
        return seen;
    }

    /// <summary>
    /// The implicit bool makes destroyed objects print "none" as well as null ones.
    /// </summary>
    static string Name(UnityEngine.Object o) => o ? o.name : "none";

    static void Show(string name)
    {
        // Unlike GameObject.Find, this also finds inactive objects that are still in the scene.
        var gameObject = Engine.Scene.FirstOrDefault(g => g.name == name);
        if (gameObject is null)
        {
            Console.WriteLine("no object " + name);
            return;
        }
        Console.WriteLine($"{name}: active {gameObject.activeInHierarchy}, position {gameObject.transform.position}");
        // Only public instance fields are listed. Filtering out Component's declaring type drops
        // the gameObject field, and properties such as position are not fields.
        foreach (var component in gameObject.GetComponents<Component>())
            foreach (var field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.DeclaringType != typeof(Component)))
                Console.WriteLine($"  {component.GetType().Name}.{field.Name} = {Format(field.GetValue(component))}");
    }

    /// <summary>
    /// ProceduralMaterial must come before Material, which it derives from, and both before
    /// UnityEngine.Object. Arrays print only their length.
    /// </summary>
    static string Format(object value) => value switch
    {
        null => "null",
        ProceduralMaterial substance => string.Join(", ", substance.values.Select(pair => pair.Key + " " + pair.Value)),
        Material material => $"color {material.color}" + (material.mainTexture ? $", texture {material.mainTexture.width}x{material.mainTexture.height}" : ""),
        UnityEngine.Object o => Name(o),
        Array array => $"[{array.Length}]",
        _ => value.ToString(),
    };
}

public static class Program
{
    // Saves go to SAVE_DIR, by default the folder "save", which git ignores.
    public static void Setup()
    {
        // Save files and screenshots go under this path.
        Application.persistentDataPath = Environment.GetEnvironmentVariable("SAVE_DIR") ?? "save";
        Levels.Register();
    }

    public static void Main(string[] args)
    {
        Setup();
        // The first level is loaded through Commands.Run, so what it shows after its two frames is
        // printed.
        Commands.Run("load " + (args.Length > 0 ? args[0] : "Splash"));
        string line;
        // The loop ends on "quit", on Application.Quit or at the end of input.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                Commands.Run(line);
            }
            catch (Exception e)
            {
                // A failing command, such as bad numbers or an unknown level, is reported here,
                // and reading goes on.
                Console.WriteLine("cannot run '" + line + "': " + e.Message);
            }
        }
    }
}
