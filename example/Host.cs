// Example host: does Unity's part. It builds the "Menu" and "Game" scenes the scripts load, runs
// frames at a fixed step and turns typed commands into the clicks, taps and moves a player gives.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    public const float Step = 0.02f;
    static readonly string[] Items = { "Milk", "Bread", "Eggs", "Apples", "Rice" };

    /// <summary>
    /// Reads commands from standard input until it ends. Each command is echoed after "&gt; "
    /// before it runs, so every output line follows the command that caused it.
    /// </summary>
    public static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Run(line);
        }
    }

    /// <summary>
    /// A first run: empty PlayerPrefs, online, and the "Menu" scene started.
    /// </summary>
    public static void Start()
    {
        // Builders are registered by name so that Engine.Load, and any scene load a script starts,
        // rebuild a scene from nothing.
        Engine.Scenes["Menu"] = Menu;
        Engine.Scenes["Game"] = Game;
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Engine.Load("Menu");
        // One frame right after loading runs the menu scripts' Awake and Start, so the first
        // command already finds them started.
        Engine.Frame(Step);
    }

    /// <summary>
    /// Gives the first object of the current scene with exactly this name, or null if there is
    /// none. The shelf items are made before the cart's same-named copies, so Find("Milk") gives
    /// the one on the shelf.
    /// </summary>
    public static GameObject Find(string name)
    {
        return GameObject.all.FirstOrDefault(g => g.name == name);
    }

    /// <summary>
    /// Carries out one typed command; what it can't carry out is written out and skipped.
    /// </summary>
    public static void Run(string line)
    {
        // Empty entries are dropped, so runs of spaces never become empty arguments.
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            // A line of two or more words whose first word names a type in this assembly is a
            // script call. For example, "T M 2" calls M on the first component that is a T or
            // derives from it.
            var type = w.Length > 1 ? typeof(Host).Assembly.GetType(w[0]) : null;
            var target = type == null ? null : GameObject.all.SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);
            var method = type?.GetMethod(w[1]);
            // Only two-word lines get an object, so on, off, walk and show each take exactly one
            // name.
            var go = w.Length == 2 ? Find(w[1]) : null;
            // A script call is tried first, so a type name wins over the built-in command words.
            if (target != null && method != null)
            {
                // Each parameter takes the word at its position after the method name, converted
                // to its type. Too few words give IndexOutOfRangeException, and a word that won't
                // convert gives FormatException or InvalidCastException; both are caught below.
                // Extra words are ignored.
                Engine.Call(target, method, method.GetParameters().Select((p, i) => Convert.ChangeType(w[2 + i], p.ParameterType)).ToArray());
            }
            else if (w[0] == "wait")
            {
                // Seconds are rounded to whole frames: "wait 1" runs 1 / 0.02 = 50 frames, and
                // "wait 0" or a negative value runs none.
                for (int i = (int)Math.Round(float.Parse(w[1]) / Step); i > 0; i--)
                {
                    Engine.Frame(Step);
                }
            }
            else if (w[0] == "tap")
            {
                // Both coordinates are needed; with fewer the tap lands at the screen centre (400,
                // 300), which the camera turns into a ray straight along its forward.
                Engine.Click(w.Length > 2 ? float.Parse(w[1]) : 400, w.Length > 2 ? float.Parse(w[2]) : 300);
                // The click flag is cleared at the end of the frame, so only this one frame sees
                // the tap.
                Engine.Frame(Step);
            }
            else if (w[0] == "offline")
            {
                // No command brings the network back; only Start resets it.
                Application.internetReachability = NetworkReachability.NotReachable;
            }
            else if (w[0] == "prefs")
            {
                Console.WriteLine(string.Join(" ", new[] { "Level", "Unlock", "Cash", "CashAtm" }.Select(k => k + "=" + PlayerPrefs.GetInt(k))));
            }
            else if (go != null && (w[0] == "on" || w[0] == "off"))
            {
                // Only the object's own flag changes; its children drop out through
                // activeInHierarchy.
                go.SetActive(w[0] == "on");
            }
            else if (go != null && w[0] == "walk")
            {
                // Only the Player's position changes. The next frame's trigger check sends
                // OnTriggerEnter if the Player's box then overlaps a trigger there.
                Find("Player").transform.position = go.transform.position;
            }
            else if (go != null && w[0] == "show")
            {
                Console.WriteLine(go.name + " active=" + go.activeInHierarchy + " position=" + go.transform.position + " forward=" + go.transform.forward
                    + string.Concat(go.components.Where(c => !(c is Transform)).Select(c => " " + c.GetType().Name + "{" + string.Join(", ",
                        c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => f.Name + "=" + Show(f.GetValue(c)))) + "}")));
            }
            else
            {
                Console.WriteLine("can't carry out: " + line + " (unknown command, object, type or method)");
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is InvalidCastException)
        {
            Console.WriteLine("can't carry out: " + line + " (" + e.Message + ")");
        }
    }

    /// <summary>
    /// Unity objects print by name. Collections other than strings print as bracketed lists,
    /// recursively. Anything else uses ToString, and null prints as an empty string.
    /// </summary>
    static string Show(object v)
    {
        if (v is UnityEngine.Object o)
        {
            return o.name;
        }
        return v is IEnumerable e && !(v is string) ? "[" + string.Join(", ", e.Cast<object>().Select(Show)) + "]" : v + "";
    }

    /// <summary>
    /// The active flag is the object's own, and the position is a world position that does not
    /// follow the parent.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, bool active = true, Vector3 at = default(Vector3))
    {
        var g = new GameObject(name, parent);
        g.SetActive(active);
        g.transform.position = at;
        return g;
    }

    /// <summary>
    /// The size is the box's full edge lengths. The trigger flag decides whether the box acts as
    /// the trigger side in the engine's overlap check.
    /// </summary>
    static GameObject Box(GameObject g, Vector3 size, bool trigger)
    {
        var box = g.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return g;
    }

    /// <summary>
    /// One value per level, where index 0 is Level 1.
    /// </summary>
    static T[] Ten<T>(Func<int, T> f)
    {
        return Enumerable.Range(0, 10).Select(f).ToArray();
    }

    /// <summary>
    /// Makes each object the script only shows, hides or writes to, named after its field: hidden
    /// for a GameObject, shown for a Text, Image, Slider or Transform; clips are named placeholders.
    /// </summary>
    static void Fill(MonoBehaviour script)
    {
        // Only public fields still null are filled, so anything assigned before the call is kept.
        // Strings, arrays and numbers are left alone.
        foreach (var f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.GetValue(script) == null))
        {
            if (f.FieldType == typeof(GameObject))
            {
                // Made hidden, so the script must show the object itself.
                f.SetValue(script, Make(f.Name, null, false));
            }
            else if (f.FieldType == typeof(Transform))
            {
                f.SetValue(script, Make(f.Name).transform);
            }
            else if (typeof(Component).IsAssignableFrom(f.FieldType))
            {
                // Each component field gets its own shown object carrying just that one component.
                f.SetValue(script, Make(f.Name).AddComponent(f.FieldType));
            }
            else if (f.FieldType == typeof(AudioClip))
            {
                // A clip carries only a name, which the AudioSource writes out when the clip is
                // played.
                f.SetValue(script, new AudioClip { name = f.Name });
            }
        }
    }

    static void Menu()
    {
        // LetsGobuttons is assigned before Fill so it is hidden and has a Button; Fill would have
        // made a bare hidden object.
        var menu = Make("LevelSelect").AddComponent<loadLvls>();
        menu.descriptions = Ten(i => "Level " + (i + 1) + ": the shopping trip");
        menu.LevelImages = Ten(i => new Sprite { name = "Level image " + (i + 1) });
        menu.LetsGobuttons = Make("LetsGobuttons", null, false);
        menu.LetsGobuttons.AddComponent<Button>();
        Fill(menu);
        // Fill created LevelSelection hidden, so it is shown here for the menu to start on the
        // level list.
        menu.LevelSelection.SetActive(true);
    }

    /// <summary>
    /// Every level shares one layout: the cart drives along +z through one stop per item to the
    /// checkout, and each item's waypoint faces along +x down the row of shelf items.
    /// </summary>
    static void Game()
    {
        var game = Make("GamePlay").AddComponent<GamePlay>();
        // Integer division sets the item count per level: Levels 1–3 need 2 items, 4–6 need 3, 7–9
        // need 4, and Level 10 needs 5.
        game.Number_Of_Items_in_Level = Ten(i => 2 + i / 3);
        game.ItemsPrice = Ten(i => 300 + 100 * i);
        game.RewardCash = Ten(i => 500 + 100 * i);
        game.descriptions = Ten(i => "Level " + (i + 1) + ": buy the " + game.Number_Of_Items_in_Level[i] + " items on the list");
        game.Tips = Ten(i => "Drive the cart to each marker and tap the item on the shelf");
        // The list names the first that many items, e.g. Level 4 gives "Milk, Bread, Eggs".
        game.ListItems = Ten(i => string.Join(", ", Items.Take(game.Number_Of_Items_in_Level[i])));
        game.BillImages = Ten(i => new Sprite { name = "Bill " + (i + 1) });
        game.levels = Make("levels").transform;
        for (int l = 0; l < 10; l++)
        {
            // Every level root starts hidden, so its stops, markers and spawn take no part until
            // the root is shown.
            var level = Make("Level " + (l + 1), game.levels, false).transform;
            Make("Spawn", level, true, new Vector3(-20, 0, 0));
            var stops = Make("Stops", level).transform;
            var waypoints = Make("Waypoints", level).transform;
            var markers = Make("Markers", level).transform;
            Make("CheckoutPose", level, true, new Vector3(0, 3, 115));
            for (int i = 0; i < Items.Length; i++)
            {
                // Stops sit at z = 20, 40, …, 100. Each is a hidden 4-unit trigger tagged "stop",
                // with a renderer the scripts can switch.
                var stop = Box(Make("Stop " + (i + 1), stops, false, new Vector3(0, 0, 20 * (i + 1))), new Vector3(4, 4, 4), true);
                stop.tag = "stop";
                stop.AddComponent<MeshRenderer>();
                // A yaw of 90 degrees turns forward from +z to +x, so from (50, 1, 10) each
                // waypoint faces the shelf items at x = 56 to 60.
                Make("Waypoint " + (i + 1), waypoints, true, new Vector3(50, 1, 10)).transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
                Make("Marker " + (i + 1), markers, false, new Vector3(0, 3, 20 * (i + 1))).tag = "food";
            }
        }
        for (int i = 0; i < Items.Length; i++)
        {
            // The items stand 1 apart on x with boxes 0.8 wide, so neighbours never overlap. They
            // are solid and on layer 8, the only layer the click raycast checks.
            var item = Box(Make(Items[i], null, true, new Vector3(56 + i, 1, 10)), new Vector3(0.8f, 1, 3), false);
            item.layer = 8;
            item.AddComponent<MapMarker>();
        }

        // The cart is a trigger with a kinematic body, so it is the trigger side for the Player
        // and the body side for other triggers.
        var cart = Box(Make("CART"), new Vector3(2, 2, 2), true);
        cart.AddComponent<Rigidbody>().isKinematic = true;
        cart.AddComponent<MapMarker>();
        game.cart = cart.transform;
        // By index the parts are 1 CameraMount, 5 Grabbed, 6 Held and 7 ShelfHint; later lines
        // reach them by these indexes.
        var parts = new[] { "Body", "CameraMount", "Handle", "Wheels", "Basket", "Grabbed", "Held", "ShelfHint" }.Select(n => Make(n, cart.transform).transform).ToArray();
        parts[1].position = new Vector3(50, 1, 0);
        parts[7].gameObject.SetActive(false);
        foreach (var n in Items)
        {
            Make(n, parts[5], false);
            Make(n, parts[6], false);
        }
        var cartMove = cart.AddComponent<CartMove>();
        cartMove.Arrow = Make("CartArrow");
        cartMove.cartPlayerSwapn = Make("CartSwap", null, true, new Vector3(3, 0, 0)).transform;

        var cam = Make("CartCam", null, false, parts[1].position);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        var clicks = cam.AddComponent<ClickableObjects>();
        clicks.rayLength = 100;
        // 1 << 8 selects layer 8 alone, the shelf items.
        clicks.layermask = 1 << 8;
        clicks.CameraIntialpostion = parts[1];
        game.CartCam = cam;
        game.PlayerCam = Make("PlayerCam");

        // A Rigidbody with a solid box makes the Player the body side of trigger checks. At (-10,
        // 0, -10) it starts clear of the cart and the car door.
        game.Player = Box(Make("Player", null, true, new Vector3(-10, 0, -10)), new Vector3(1, 2, 1), false);
        game.Player.AddComponent<Rigidbody>();
        game.Player.AddComponent<Animator>();
        game.Player.AddComponent<playerConditioner>();
        game.PlayerCar = Make("PlayerCar", null, true, new Vector3(-40, 0, 0));
        game.PlayerCar.AddComponent<Rigidbody>().isKinematic = true;
        game.PlayerCar.AddComponent<MapMarker>();
        Box(Make("CarDoorOpenObject", null, true, new Vector3(-40, 0, 3)), new Vector3(2, 2, 2), true);
        game.CarPlayerTransform = Make("CarPlayerTransform", null, true, new Vector3(-40, 0, 6));
        Make("ParkingSpot", null, true, new Vector3(-60, 0, 0)).tag = "Parking";
        game.CartCashWalaSpawn = Make("CartCashWalaSpawn", null, true, new Vector3(0, 0, 100));
        // The pay point starts hidden.
        game.LastPoint = Box(Make("PayCheck", null, false, new Vector3(0, 0, 120)), new Vector3(4, 4, 4), true);
        game.MiniMap = Make("MiniMap");
        game.MiniMap.AddComponent<MapCanvasController>();
        game.TLController = Make("TLController");
        // One timeline per Cutscene name, in enum order, so a Cutscene value cast to int indexes
        // its timeline.
        game.TLController.AddComponent<TimelineController>().timelines = Enum.GetNames(typeof(Cutscene)).Select(n => Make(n, game.TLController.transform, false)).ToArray();
        game.Groceriespanel = Make("Groceriespanel");
        game.Tipspanel = Make("Tipspanel");
        game.Casheir = Make("Casheir");
        game.ATmRewardButton = Make("ATmRewardButton");
        game.ATmRewardButton.AddComponent<Button>();
        // Runs after the named fields are set, so it creates only the ones still missing.
        Fill(game);
        foreach (var g in new[] { game.Groceriespanel, game.Tipspanel, game.Casheir })
        {
            // The three panels get Animators after Fill, since Fill gives them none.
            g.AddComponent<Animator>();
        }
    }
}
