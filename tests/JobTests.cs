/*
 * Drives the example scenes through Host just as the console does, one behaviour per test, and
 * checks positions, tooltips, materials, animator flags and scene loads. Each constructor points
 * saved settings at a fresh temporary folder and calls Host.Start, which reloads Level and
 * rebuilds every object. It then clears the recorded loads, so only loads caused by the test
 * remain. Host, the engine clock and the loads list are static and shared, so the tests run one at
 * a time.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests {
    static readonly List<string> loads = new();
    readonly Player player;

    static JobTests() => SceneManager.sceneLoaded += scene => loads.Add(scene.name);

    public JobTests() {
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Host.Start();
        loads.Clear();
        player = Find<Player>("Player");
    }

    string Eyes => player.eyeRenderer.materials[0].name;

    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    static void Run(params string[] commands) {
        foreach (var command in commands) Host.Command(command);
    }

    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < .01f, $"{expected} != {actual}");

    class Recorder : MonoBehaviour, IInteractible {
        public readonly List<string> calls = new();
        public string ToolTip { get; set; } = "";
        public void InteractStart(Player player) => calls.Add("start");
        public void InteractPerform(Player player) => calls.Add("perform");
        public void InteractCancel(Player player) => calls.Add("cancel");
    }

    [Fact]
    public void WalkMovesAlongTheTurnedInputFacingTheWayWithTheEyesAgainstIt() {
        var eye = player.EyeLeft.localPosition;
        Run("move 1 1", "wait 0.98");
        Near(new Vector3(2, 0, 0), player.transform.position);
        Near(new Vector3(1, 0, 0), player.transform.forward);
        Near(eye + new Vector3(-.2f, .2f, 0), player.EyeLeft.localPosition);
        Assert.True(player.anim.GetBool("IsWalking"));
        Run("move 0 0");
        Assert.False(player.anim.GetBool("IsWalking"));
    }

    [Fact]
    public void JumpRisesFallsBackAndWaitsForTheGroundToJumpAgain() {
        // The second jump arrives in mid-air. The samples must fall steadily to the first 0, and a
        // final height above 0 shows a new jump after landing. If the player never lands, IndexOf
        // gives -1, fall is empty and the count check fails.
        Run("jump", "wait 0.48", "jump");
        var heights = Enumerable.Range(0, 30).Select(_ => {
            Run("wait 0.02");
            return player.transform.position.y;
        }).ToList();
        var fall = heights.Take(heights.IndexOf(0) + 1).ToList();
        Assert.Equal(fall.OrderDescending(), fall);
        Assert.True(fall.Count > 1 && heights.Last() > 0);
    }

    [Fact]
    public void InteractibleInReachOnTheMaskShowsItsTooltipAndGetsEachPhase() {
        var thing = new GameObject("Thing");
        thing.AddComponent<Collider>();
        var recorder = thing.AddComponent<Recorder>();
        // At 0.9 units ahead of the player at the origin, the thing is within reach.
        thing.transform.position = new Vector3(0, 0, .9f);
        Run("wait 0.02");
        Assert.False(player.tooltipText.gameObject.activeSelf);
        recorder.ToolTip = "open";
        Run("wait 0.02");
        Assert.Equal("open", player.tooltip);
        Assert.True(player.tooltipText.gameObject.activeSelf);
        Run("interact");
        Assert.Equal(new[] { "start", "perform", "cancel" }, recorder.calls);
        // Water is outside the player's Default-only mask, so the tooltip clears.
        thing.layer = LayerMask.NameToLayer("Water");
        Run("wait 0.02");
        Assert.Equal("", player.tooltip);
    }

    [Fact]
    public void UsbParksInThePortGlowsBrieflyAndDrawsItsCableWhereverCarried() {
        var plug = Find<usb>("USB");
        // This puts the player 0.8 units from the plug at (2, 0, 0).
        player.transform.position = new Vector3(1.2f, 0, 0);
        Run("wait 0.02");
        Assert.Equal("Connect to usb", player.tooltip);
        Run("interact");
        Near(player.UsbPort.position, plug.transform.position);
        Assert.False(plug.collider.enabled);
        Assert.True(player.hasUSB);
        Assert.Equal("EyeGlow", Eyes);
        Run("wait 0.04");
        Assert.Equal("Eye", Eyes);
        Run("move 0 1", "wait 0.4");
        var at = plug.transform.position;
        Near(at, plug.lineRenderer.GetPosition(0));
        Near(at + plug.transform.up, plug.lineRenderer.GetPosition(1));
        // The cable runs from the plug, to one unit along its up direction, to 20 units straight
        // above it.
        Near(at + Vector3.up * 20, plug.lineRenderer.GetPosition(2));
    }

    [Fact]
    public void SocketTakesAPlayerWithTheUsbAndLoadsTheSceneASecondLater() {
        var plug = Find<Plug>("Socket");
        // Without the USB, no tooltip is shown and interacting loads nothing.
        player.transform.position = new Vector3(4.2f, 0, .3f);
        Run("wait 0.02");
        Assert.Equal("", player.tooltip);
        Run("interact", "wait 1.2");
        Assert.Empty(loads);
        player.hasUSB = true;
        Run("wait 0.02");
        Assert.Equal("connect", player.tooltip);
        Run("interact");
        Near(plug.plyerTransLocaiton.position, player.transform.position);
        Assert.False(player.GetComponent<PlayerInput>().enabled);
        Assert.False(player.controller.enabled);
        Assert.Equal("EyeGlow", Eyes);
        // The interact frame plus 45 frames is 0.92 s, too early for the load; ten more frames
        // reach 1.12 s and the Intro load.
        Run("wait 0.9");
        Assert.Empty(loads);
        Run("wait 0.2");
        Assert.Equal(new[] { "Intro" }, loads);
    }

    [Fact]
    public void RatGetsAgroLeapsAtAPlayerInRangeAndKillsOneByItsAttackPoint() {
        var rat = Find<RatController>("Rat");
        var anim = rat.GetComponent<Animator>();
        var body = rat.GetComponent<Rigidbody>();
        // This is 3.4 units from the rat at (0, 0, -5): outside its range of 3, yet close enough
        // to make it agro.
        player.transform.position = new Vector3(0, 0, -1.6f);
        Run("wait 0.02");
        Assert.True(anim.GetBool("Agro"));
        // The offset (1.5, 0, 2) is 2.5 units long and so inside the range. Its direction (0.6, 0,
        // 0.8) must match both the rat's facing and its leap.
        player.transform.position = new Vector3(1.5f, 0, -3);
        Run("wait 0.02");
        Assert.True(anim.GetBool("Jumping"));
        Near(new Vector3(.6f, 0, .8f), rat.transform.forward);
        Near(new Vector3(.6f, 0, .8f), body.velocity.normalized);
        Assert.True(body.velocity.magnitude > 4);
        Assert.Empty(loads);
        Run("wait 1.2");
        Assert.False(anim.GetBool("Jumping"));
        Assert.False(anim.GetBool("Agro"));
        Run("wait 4");
        Assert.Equal(new[] { "Level" }, loads);
    }

    [Fact]
    public void DamageKillsTheRatAndBouncesThePlayer() {
        var anim = Find<Animator>("Rat");
        // The Animator reference outlives the destroyed Rat, so its Kill flag can still be read.
        Run("hit Rat 0.1");
        Assert.True(anim.GetBool("Kill"));
        Assert.Null(GameObject.Find("Rat"));
        Run("wait 0.08");
        Assert.True(player.transform.position.y > 0.3f);
    }

    [Fact]
    public void KillZoneReloadsTheSceneForThePlayerOrTheRigidbodyHoldingItAndSparesOthers() {
        player.transform.position = new Vector3(-2.9f, 0, 0);
        // Moving toward -x from -2.9 crosses x = -3, the edge of the pit.
        Run("move -1 -1", "wait 0.08");
        Assert.Equal(new[] { "Level" }, loads);
        var pit = GameObject.Find("Pit");
        // A collider with no Rigidbody on itself or a parent is spared, so the load count stays at
        // one.
        pit.SendMessage("OnTriggerEnter", new GameObject("Stone").AddComponent<Collider>());
        Run("wait 0.02");
        Assert.Single(loads);
        var hand = new GameObject("Hand");
        hand.transform.SetParent(GameObject.Find("Player").transform);
        // The Rigidbody sits on the hand's parent, the new Player, so attachedRigidbody finds it
        // and the pit reloads again.
        hand.transform.parent.gameObject.AddComponent<Rigidbody>();
        pit.SendMessage("OnTriggerEnter", hand.AddComponent<Collider>());
        Run("wait 0.02");
        Assert.Equal(2, loads.Count);
    }

    [Fact]
    public void PlayerHealthReportsLossAndGainIsCappedAndKillsAtZero() {
        var events = new List<string>();
        player.OnLoseHealth.AddListener(() => events.Add("lose"));
        player.OnGainHealth.AddListener(() => events.Add("gain"));
        player.MaxHealth = 3;
        // Healing by 5 is capped at MaxHealth 3 but still reports a gain.
        Run("hit Player -5");
        Assert.Equal(3, player.Health);
        Run("hit Player 1");
        Assert.Equal(new[] { "gain", "lose" }, events);
        Run("hit Player 2");
        Assert.Equal(new[] { "Level" }, loads);
    }

    [Fact]
    public void DamageableReportsDamageDiesOnceAtZeroAndAnInvincibleOneKeepsItsHealth() {
        var crate = Find<Damageable>("Crate");
        int damaged = 0, deaths = 0;
        crate.OnDamage.AddListener(() => damaged++);
        crate.OnDeath.AddListener(() => deaths++);
        Run("hit Crate 1");
        Assert.Equal(2, crate.Health);
        Run("hit Crate 5");
        Assert.Null(GameObject.Find("Crate"));
        // Hitting the destroyed crate still counts as damage and leaves health at 0, but death is
        // reported only once.
        crate.Damage(1);
        Assert.Equal(0, crate.Health);
        Assert.Equal((3, 1), (damaged, deaths));
        var rock = new GameObject("Rock").AddComponent<Damageable>();
        JsonUtility.FromJsonOverwrite("{\"isInvincible\":true}", rock);
        // The invincible rock keeps its health of 1.
        Run("hit Rock 5");
        Assert.Equal(1, rock.Health);
    }

    [Fact]
    public void MenuButtonLoadsTheNamedScene() {
        Run("click Intro");
        Assert.Equal(new[] { "Intro" }, loads);
    }

    [Fact]
    public void SettingsLoadOverTheFieldsReadTheMixerAndSaveOnQuit() {
        Assert.Equal(1, App.settings.MasterVolume);
        var file = Path.Combine(Application.persistentDataPath, "settings.json");
        // The file is written before the reload, so the new scene's Settings reads 0.5.
        File.WriteAllText(file, "{\"MasterVolume\":0.5}");
        Run("click Intro", "wait 0.02");
        Assert.Equal(0.5f, App.settings.MasterVolume);
        // -10 is the Volume value that Build exposes on the mixer.
        Assert.Equal(new[] { -10f }, App.settings.soundValues);
        App.settings.MusicVolume = 0.25f;
        Engine.Quit();
        // The trailing comma shows MusicVolume is not the last field written.
        Assert.Contains("\"MusicVolume\":0.25,", File.ReadAllText(file));
    }

    [Fact]
    public void SplineToLineDrawsResolutionPointsAlongTheSpline() {
        var line = Find<LineRenderer>("Cable");
        Assert.Equal(5, line.positionCount);
        // Each of the two segments is root 2 long. Point 1 at t = 0.25 lies half of root 2 along
        // the first segment, giving (0.5, 0.5, 8).
        Near(new Vector3(.5f, .5f, 8), line.GetPosition(1));
        Near(new Vector3(2, 0, 8), line.GetPosition(4));
    }

    [Fact]
    public void MorphLineRunsFromTheFirstSplineToTheSecondWithProgress() {
        var morph = Find<SplineLineAnimate>("Morph");
        var line = Find<LineRenderer>("Morph");
        // At progress 0, the middle of five points is the first spline's midpoint; at progress 1,
        // it becomes the second spline's midpoint (1, 1, 10).
        Near(new Vector3(1, 1, 8), line.GetPosition(2));
        morph.progress = 1;
        Run("wait 0.02");
        Near(new Vector3(1, 1, 10), line.GetPosition(2));
        Run("set Morph progress 0.5", "set Morph resolution 3");
        // With 3 points, point 2 is each spline's end, (2, 0, 8) and (2, 2, 10), and progress 0.5
        // gives (2, 1, 9).
        Near(new Vector3(2, 1, 9), line.GetPosition(2));
        Assert.Equal(3, line.positionCount);
    }

    [Fact]
    public void PowerUpMakesTheEyesGlowAndPoweringDownSwapsThemBack() {
        // Calls the Player's method marked with the context-menu item 'Power Up'.
        Run("menu Player Power Up");
        Assert.Equal("EyeGlow", Eyes);
        player.IsPoweredUp = false;
        Assert.Equal("Eye", Eyes);
    }
}
