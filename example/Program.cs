// The start (see README): does the engine's part, builds the scenes, runs the frames and takes typed commands.
using System.Globalization;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.Splines;

// Loads the first scene and runs two frames before the first status line, then runs each typed
// line as one command.
Host.Start();
Host.Status();
// ReadLine gives null at the end of input, which ends the loop just as 'quit' does, and
// surrounding spaces are ignored.
while (Console.ReadLine() is { } line && line.Trim() != "quit") {
    // A failing command, such as an unknown word, a missing argument or an absent object, prints
    // its message instead of ending the session, and the status line is printed either way.
    try {
        Host.Command(line);
    }
    catch (Exception e) {
        Console.WriteLine($"error: {e.Message}");
    }
    Host.Status();
}
// Sends OnApplicationQuit to every object left in the scene, so scripts can save before the
// process ends.
Engine.Quit();

public static class Host {
    /// <summary>
    /// Seconds per simulated frame, so 'wait 1' runs 50 frames.
    /// </summary>
    const float frame = 0.02f;
    /// <summary>
    /// These flags also reach private instance members, so commands can set serialized private
    /// fields and call private context-menu methods.
    /// </summary>
    const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// Build runs on every load, after the previous scene's objects have been destroyed, so each
    /// load starts from a freshly built set; index 0 is Level.
    /// </summary>
    static Host() {
        SceneManager.scenes = new[] { "Level", "Intro" };
        SceneManager.sceneLoaded += scene => {
            Console.WriteLine($"scene loaded: {scene.name}");
            Build(scene.name);
        };
    }

    /// <summary>
    /// LoadScene only marks Level as pending. The first Step builds it, but that Step listed its
    /// scripts before the load, so only the second Step runs their Start and first Update.
    /// </summary>
    public static void Start() {
        SceneManager.LoadScene(0);
        Engine.Step(frame);
        Engine.Step(frame);
    }

    public static void Command(string line) {
        // An empty line or a missing argument throws an index error, which the main loop reports.
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (w[0]) {
            case "move":
                Send("Move", new() { performed = true, value = new Vector2(Number(w[1]), Number(w[2])) });
                break;
            case "jump":
                // A press sends started and then performed in the same frame, and interact also
                // sends canceled, so a handler sees each phase before the frame runs.
                Send("Jump", new() { started = true });
                Send("Jump", new() { performed = true });
                break;
            case "interact":
                Send("Interact", new() { started = true });
                Send("Interact", new() { performed = true });
                Send("Interact", new() { canceled = true });
                break;
            case "wait":
                // Runs whole frames only, so 'wait 0.98' gives 49 frames. It returns instead of
                // breaking, so no extra frame follows.
                for (var i = 0; i < Math.Round(Number(w[1]) / frame); i++) Engine.Step(frame);
                return;
            case "hit":
                Find(w[1]).GetComponent<IDamageable>().Damage(Number(w[2]));
                break;
            case "click":
                Find("Menu").GetComponent<SceneLoader>().LoadScene(w[1]);
                break;
            case "set":
                // Takes the first script on the object that has a field of that name, public or
                // not; First throws when no script has one.
                var (script, field) = Find(w[1]).GetComponents<MonoBehaviour>().Select(s => (s, f: s.GetType().GetField(w[2], all))).First(p => p.f != null);
                // The text is converted with the invariant culture, so only types that
                // Convert.ChangeType can make from a string, such as numbers, bool and string, can
                // be set.
                field.SetValue(script, Convert.ChangeType(w[3], field.FieldType, CultureInfo.InvariantCulture));
                // Sent as the editor does after an inspector edit, so the script can react to the
                // new value.
                script.gameObject.SendMessage("OnValidate");
                break;
            case "menu":
                // The item name is every word after the object name, so 'menu Player Power Up'
                // looks for 'Power Up'. Each script runs its first matching method with no
                // arguments, and no match does nothing.
                var item = string.Join(' ', w[2..]);
                foreach (var s in Find(w[1]).GetComponents<MonoBehaviour>())
                    s.GetType().GetMethods(all).FirstOrDefault(m => m.GetCustomAttribute<UnityEngine.ContextMenu>()?.menuItem == item)?.Invoke(s, null);
                break;
            case "show":
                Show(Find(w[1]));
                break;
            default:
                throw new ArgumentException($"unknown command '{w[0]}'");
        }
        // Every command except wait ends with one frame, so Update has seen its effect before the
        // status line is printed.
        Engine.Step(frame);
    }

    /// <summary>
    /// Goes through the Player's PlayerInput, so input is dropped while that component is disabled
    /// and fails in a scene with no Player.
    /// </summary>
    static void Send(string action, InputAction.CallbackContext context) => Find("Player").GetComponent<PlayerInput>().Send(action, context);

    /// <summary>
    /// Only active objects are found, and a missing one becomes an error that names it.
    /// </summary>
    static GameObject Find(string name) => GameObject.Find(name) ?? throw new ArgumentException($"no object '{name}'");

    /// <summary>
    /// The invariant culture keeps '0.5' meaning one half whatever the machine's locale is.
    /// </summary>
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Show(GameObject o) {
        Console.WriteLine($"{o.name} at {o.transform.position}");
        if (o.GetComponent<Animator>() is { } anim) Console.WriteLine("  Animator: " + string.Join(" ", anim.values.Select(p => $"{p.Key}={p.Value}")));
        if (o.GetComponent<LineRenderer>() is { } points) Console.WriteLine("  LineRenderer: " + string.Join(" ", Enumerable.Range(0, points.positionCount).Select(points.GetPosition)));
        foreach (var s in o.GetComponents<MonoBehaviour>()) {
            // DeclaredOnly keeps only properties that the script's own class declares, which
            // leaves out inherited ones such as enabled.
            var properties = s.GetType().GetProperties(all | BindingFlags.DeclaredOnly);
            Console.WriteLine($"  {s.GetType().Name}: {JsonUtility.ToJson(s)} " + string.Join(" ", properties.Select(p => $"{p.Name}={p.GetValue(s)}")));
        }
    }

    /// <summary>
    /// Prints 'no player' when there is no active Player, as in Intro. Otherwise it reads
    /// materials[0], so the eye renderer needs at least one material.
    /// </summary>
    public static void Status() {
        var player = GameObject.Find("Player")?.GetComponent<Player>();
        Console.WriteLine($"t={Time.time:0.00} scene={SceneManager.GetActiveScene().name} " + (player is null ? "no player"
            : $"player={player.transform.position} grounded={player.controller.isGrounded} tooltip='{player.tooltip}' eyes={player.eyeRenderer.materials[0].name}"));
    }

    /// <summary>
    /// Every scene gets App, Settings, the mixer and Menu; only Level goes on to build the player
    /// and the props.
    /// </summary>
    static void Build(string name) {
        var app = new GameObject("App");
        var mixer = new AudioMixer();
        mixer.exposed["Volume"] = -10;
        app.AddComponent<Settings>().sound = new[] { new AudioMixerGroup { audioMixer = mixer } };
        app.AddComponent<App>();
        new GameObject("Menu").AddComponent<SceneLoader>();
        if (name != "Level") return;

        var player = new GameObject("Player") { layer = LayerMask.NameToLayer("Player") };
        var p = player.AddComponent<Player>();
        p.controller = player.AddComponent<CharacterController>();
        p.anim = player.AddComponent<Animator>();
        p.eyeRenderer = player.AddComponent<SkinnedMeshRenderer>();
        p.eyeRenderer.materials = new[] { p.eyeMaterial = new Material("Eye") };
        p.eyeGlowMaterial = new Material("EyeGlow");
        p.EyeLeft = Place("EyeLeft", new Vector3(-.1f, .5f, .3f), player).transform;
        p.EyeRight = Place("EyeRight", new Vector3(.1f, .5f, .3f), player).transform;
        p.UsbPort = Place("UsbPort", new Vector3(0, .3f, -.3f), player).transform;
        p.tooltipText = Place("Tooltip", Vector3.up, player).AddComponent<TMP_Text>();
        // Only Default (layer 0) is in the mask, so an interactible on another layer, such as
        // Water, is not offered.
        p.mask = LayerMask.GetMask("Default");
        var input = player.AddComponent<PlayerInput>();
        // The keys must match the action names that Send uses.
        input.actionEvents["Move"] = p.MovementInput;
        input.actionEvents["Jump"] = p.JumpInput;
        input.actionEvents["Interact"] = p.InteractInput;
        Report(player);

        var plug = Place("USB", new Vector3(2, 0, 0)).AddComponent<usb>();
        plug.collider = plug.gameObject.AddComponent<Collider>();
        plug.lineRenderer = plug.gameObject.AddComponent<LineRenderer>();

        var socket = Place("Socket", new Vector3(5, 0, 0));
        socket.AddComponent<Collider>();
        // The park point is placed relative to the socket at (5, 0, 0), so it sits at (4.5, 0, 0)
        // in the world.
        socket.AddComponent<Plug>().plyerTransLocaiton = Place("Park", new Vector3(-.5f, 0, 0), socket).transform;

        var rat = Place("Rat", new Vector3(0, 0, -5));
        // With 0.02 s frames, drag 4 keeps 1 - 4 × 0.02 = 92 percent of the velocity each frame in
        // this engine.
        rat.AddComponent<Rigidbody>().drag = 4;
        rat.AddComponent<Animator>();
        var r = rat.AddComponent<RatController>();
        r.range = 3;
        r.attackPoint = Place("AttackPoint", Vector3.forward, rat).transform;

        // A 2-unit box centred at x = -4 covers x from -5 to -3.
        var pit = Place("Pit", new Vector3(-4, 0, 0)).AddComponent<BoxCollider>();
        pit.size = new Vector3(2, 2, 2);
        pit.isTrigger = true;
        pit.gameObject.AddComponent<Killer>();

        var cable = Place("Cable", new Vector3(0, 0, 8));
        // The knots are local to Cable at z = 8, and resolution 5 samples t = 0, 0.25, 0.5, 0.75
        // and 1.
        cable.AddComponent<SplineContainer>().knots = new[] { Vector3.zero, new Vector3(1, 1, 0), new Vector3(2, 0, 0) };
        cable.AddComponent<LineRenderer>();
        cable.AddComponent<SplineToLine>().resolution = 5;

        var morph = Place("Morph", new Vector3(0, 0, 10));
        var line = morph.AddComponent<LineRenderer>();
        var to = Place("Spline2", Vector3.zero, morph).AddComponent<SplineContainer>();
        to.knots = new[] { Vector3.zero, new Vector3(2, 2, 0) };
        var animate = morph.AddComponent<SplineLineAnimate>();
        animate.resolution = 5;
        // These fields are not public, so they are set through reflection.
        Set(animate, "spline1", cable.GetComponent<SplineContainer>());
        Set(animate, "spline2", to);
        Set(animate, "lineRenderer", line);

        var crate = Place("Crate", new Vector3(0, 0, 4));
        // A JSON name that matches no serialized Damageable field is skipped.
        JsonUtility.FromJsonOverwrite("{\"maxHealth\":3,\"health\":3,\"destroyOnDeath\":true}", crate.AddComponent<Damageable>());
        Report(crate);
    }

    /// <summary>
    /// A field name that does not exist makes GetField return null, which then throws a
    /// NullReferenceException.
    /// </summary>
    static void Set(object script, string field, object value) => script.GetType().GetField(field, all).SetValue(script, value);

    static GameObject Place(string name, Vector3 at, GameObject parent = null) {
        var o = new GameObject(name);
        // The object is parented before localPosition is set, which makes 'at' relative to the
        // parent, or to the world when there is no parent.
        o.transform.SetParent(parent?.transform);
        o.transform.localPosition = at;
        return o;
    }

    static void Report(GameObject o) {
        foreach (var s in o.GetComponents<MonoBehaviour>()) {
            // GetFields with no flags covers public fields only. Each iteration captures its own
            // f, so each listener prints its own field name.
            foreach (var f in s.GetType().GetFields()) {
                if (f.GetValue(s) is UnityEvent e) e.AddListener(() => Console.WriteLine($"{o.name}: {f.Name}"));
            }
        }
    }
}
