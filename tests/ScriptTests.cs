/*
 * Each test builds by hand the objects a scene would hold, sets their fields, then advances a
 * simulated loop with Run, which calls Engine.Frame in fixed steps. The tests assert on positions,
 * states, sounds and the active scene. Input, Time, Application, SceneManager and Engine.objects
 * are static and shared by every test, so parallel runs are turned off below. The constructor
 * resets that state before each test.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test for each thing the scripts do: the objects a scene would hold, wired as the fields say, run through the loop.
public class ScriptTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this runs before every test. It reloads the
    /// "test" scene and clears axes, buttons, time scale and the quitting flag, so values set in
    /// one test do not carry into the next.
    /// </summary>
    public ScriptTests()
    {
        SceneManager.LoadScene("test");
        Input.axes.Clear();
        Input.buttons.Clear();
        Time.timeScale = 1;
        Application.isQuitting = false;
    }

    // Inactive, so that fields are set before Awake, as a loaded scene does.
    static GameObject Make(string name, Vector3 position = default, Transform parent = null)
    {
        var o = new GameObject(name);
        o.SetActive(false);
        o.transform.parent = parent;
        o.transform.localPosition = position;
        return o;
    }

    // A box one deep, on the named layer and tagged with it, as the ground is.
    static BoxCollider Box(string layer, Vector3 position, float size = 1)
    {
        var box = new GameObject(layer) { layer = LayerMask.NameToLayer(layer), tag = layer }.AddComponent<BoxCollider>();
        box.transform.position = position;
        box.size = new Vector3(size, size, 1);
        return box;
    }

    /// <summary>
    /// The loop starts at half a frame, so the frame count is seconds divided by frame, rounded,
    /// even with float error in t. The default runs one frame; Run(0.5f) runs 25 frames; Run(0.3f,
    /// 0.1f) runs frames at 0.05, 0.15 and 0.25, which is three.
    /// </summary>
    static void Run(float seconds = 0.02f, float frame = 0.02f)
    {
        for (float t = frame / 2; t < seconds; t += frame)
            Engine.Frame(frame);
    }

    /// <summary>
    /// Compares by the length of the difference, within 1e-4, and prints both vectors when it
    /// fails.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-4f, $"{expected} != {actual}");

    /// <summary>
    /// The driving test turns Camera.main and expects the drive direction to follow it, so a camera
    /// tagged MainCamera is created first.
    /// </summary>
    static CartyController Cart()
    {
        new GameObject("camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var carty = new GameObject("cart").AddComponent<CartyController>();
        carty.body = carty.gameObject.AddComponent<Rigidbody>();
        carty.animator = carty.gameObject.AddComponent<Animator>();
        carty.oof = carty.gameObject.AddComponent<AudioSource>();
        return carty;
    }

    /// <summary>
    /// The roller stays inactive, so the caller can set engine fields before activating it.
    /// </summary>
    static SteamrollerEngine Roller()
    {
        var roller = Make("roller");
        roller.AddComponent<Rigidbody>();
        var engine = roller.AddComponent<SteamrollerEngine>();
        engine.animator = roller.AddComponent<Animator>();
        engine.sound = roller.AddComponent<AudioSource>();
        return engine;
    }

    [Fact]
    public void DriveGoesTheCameraWayAndNotBelowTheDeadzone()
    {
        var carty = Cart();
        Vector3 Drive(float vertical)
        {
            Input.axes["Vertical"] = vertical;
            Run();
            var from = carty.transform.position;
            Run();
            return carty.transform.position - from;
        }
        // Drive runs one frame to take up the input, then returns the movement over exactly one
        // more frame, so 0.014 is a step per frame, not a speed.
        Near(new Vector3(0, 0, 0.014f), Drive(1));
        Near(Vector3.forward, carty.transform.forward);
        // The camera is yawed 90 degrees and pitched 30 degrees down. The expected move is (0.014,
        // 0, 0): it turns with the yaw and stays level with no loss from the pitch.
        Camera.main.transform.rotation = Quaternion.AngleAxis(90, Vector3.up) * Quaternion.AngleAxis(30, Vector3.right);
        Near(new Vector3(0.014f, 0, 0), Drive(1));
        Near(Vector3.right, carty.transform.forward);
        Camera.main.transform.rotation = Quaternion.identity;
        // An input of 0.05 gives no movement. The facing set by the last drive is kept.
        Near(Vector3.zero, Drive(0.05f));
        Near(Vector3.right, carty.transform.forward);
    }

    [Fact]
    public void HitKnocksDownThenKillsUnlessNoKill()
    {
        var carty = Cart();
        carty.knockdownBaseTime = 1;
        // A Player-tagged box on the cart gives the hitbox something to overlap. The hitbox is
        // parked 50 units down so nothing touches until Hit moves it in.
        var player = Box("Default", Vector3.zero).gameObject;
        player.transform.parent = carty.transform;
        player.tag = "Player";
        var hitbox = Box("Default", Vector3.down * 50).gameObject.AddComponent<Hitbox>();
        hitbox.GetComponent<BoxCollider>().isTrigger = true;
        hitbox.rammingBody = new GameObject("roller").AddComponent<Rigidbody>();
        hitbox.baseLaunch = new Vector3(0, 0, 10);
        Vector3 Hit()
        {
            // From rest, so the cart is still inside the hitbox after the step.
            carty.body.velocity = Vector3.zero;
            hitbox.transform.position = player.transform.position;
            Run();
            hitbox.transform.position = Vector3.down * 50;
            Run();
            return carty.body.velocity;
        }
        // From rest, the first hit launches the cart at exactly baseLaunch and starts the
        // knockdown sound and the tumbling animation.
        Near(new Vector3(0, 0, 10), Hit());
        Assert.Equal(CartyState.Knockdown, carty.state);
        Assert.True(carty.oof.isPlaying);
        Assert.True(carty.animator.GetBool("tumbling"));
        // With knockdownBaseTime 1, one second returns the cart to Normal.
        Run(1);
        Assert.Equal(CartyState.Normal, carty.state);
        Hit();
        // The first Hit knocks the cart down. A second hit while knocked down kills it, and the
        // launch is 8 rather than 10.
        Near(new Vector3(0, 0, 8), Hit());
        Assert.Equal(CartyState.Dead, carty.state);
        Assert.True(carty.animator.GetBool("dead"));

        carty.state = CartyState.Normal;
        // instantDeath kills from Normal in one hit.
        hitbox.instantDeath = true;
        Hit();
        Assert.Equal(CartyState.Dead, carty.state);
        carty.state = CartyState.Normal;
        // noKill leaves the cart in Knockdown even after two hits in a row.
        hitbox.noKill = true;
        Hit();
        Hit();
        Assert.Equal(CartyState.Knockdown, carty.state);
        // A dead cart stays dead when hit.
        carty.state = CartyState.Dead;
        Hit();
        Assert.Equal(CartyState.Dead, carty.state);
    }

    [Fact]
    public void EscapeQuits()
    {
        new GameObject("menu").AddComponent<EscToQuit>();
        Run();
        Assert.False(Application.isQuitting);
        // With no key down the frame leaves the flag false. Escape sets it in the next frame.
        Input.keysDown.Add(KeyCode.Escape);
        Run();
        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void GangPicksVictimsAmongTheTargets()
    {
        var gang = new GameObject("gang").AddComponent<Gang>();
        gang.steamrollers = new[] { Make("a").AddComponent<IntelligentSteamroller>(), Make("b").AddComponent<IntelligentSteamroller>() };
        gang.targets = new[] { new GameObject("x").transform, new GameObject("y").transform };
        // Before timeToFuck has passed (0.5 s here) no steamroller has a victim. After 1.8 s each
        // has one, taken from targets.
        gang.timeToFuck = 1;
        Run(0.5f);
        Assert.All(gang.steamrollers, s => Assert.Null(s.victim));
        Run(1.3f);
        Assert.All(gang.steamrollers, s => Assert.Contains(s.victim, gang.targets));
    }

    [Fact]
    public void ThreeSixesLoadTheSecretSceneAndAnotherKeyStartsOver()
    {
        var hell = new GameObject("menu").AddComponent<GoToHell>();
        hell.loader = hell.gameObject.AddComponent<SceneLoader>();
        // Six, six, Escape breaks the sequence, so the scene is still "test" before every key.
        // Only the last three sixes in a row load "nooo".
        foreach (var key in new[] { KeyCode.Alpha6, KeyCode.Alpha6, KeyCode.Escape, KeyCode.Alpha6, KeyCode.Alpha6, KeyCode.Alpha6 })
        {
            Assert.Equal("test", SceneManager.GetActiveScene().name);
            Input.keysDown.Add(key);
            Run();
        }
        Assert.Equal("nooo", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void IncidentCameraFollowsPanicsAndHoldsItsHeightOnDeath()
    {
        var target = new GameObject("cart").transform;
        // The camera starts 2 units up and 5 back from the target. That offset is what the follow
        // check expects after the target moves.
        var camera = Make("camera", new Vector3(0, 2, -5));
        camera.AddComponent<BoxCollider>().isTrigger = true;
        var incident = camera.AddComponent<IncidentCamera>();
        incident.target = target;
        // This value is large enough that one frame closes the whole gap, as the follow assertion
        // expects.
        incident.lerpFactor = 50;
        camera.SetActive(true);
        Run();
        target.position = new Vector3(3, 0, 0);
        Run();
        Near(new Vector3(3, 2, -5), camera.transform.position);

        // A Steamroller-tagged box half a unit in front overlaps the camera's trigger collider,
        // which switches it to Panic. Moving the box away returns the camera to Follow.
        var roller = Box("Default", new Vector3(3, 2, -4.5f));
        roller.gameObject.tag = "Steamroller";
        Run(0.04f);
        Assert.Equal(CameraMode.Panic, incident.mode);
        Near(new Vector3(0, 2, -4.5f).normalized, camera.transform.forward);
        roller.transform.position = Vector3.down * 50;
        Run();
        Assert.Equal(CameraMode.Follow, incident.mode);

        // After Death the camera keeps (3, 2, -5). This holds while the target rises to y 5 and
        // the roller overlaps again, so Death wins over Panic.
        incident.Death();
        target.position = new Vector3(3, 5, 0);
        roller.transform.position = new Vector3(3, 2, -4.5f);
        Run(0.04f);
        Assert.Equal(CameraMode.Death, incident.mode);
        Near(new Vector3(3, 2, -5), camera.transform.position);
    }

    [Fact]
    public void SteamrollerChasesWhatItSeesAndImaginesPastWallsAndScreams()
    {
        var victim = new GameObject("cart").transform;
        victim.position = new Vector3(0, 0, 10);
        var engine = Roller();
        var brain = engine.gameObject.AddComponent<IntelligentSteamroller>();
        brain.steamroller = engine;
        brain.victim = victim;
        brain.patience = 1;
        brain.screamingFrequency = 1;
        brain.mario = engine.gameObject.AddComponent<Mario>();
        brain.mario.source = engine.sound;
        var scream = new AudioClip();
        brain.mario.screams = new[] { new MarioScream { clip = scream, probability = 1 } };
        engine.gameObject.SetActive(true);
        Run();
        // With a clear line, the brain reports Seeing and aims the engine straight at the victim.
        Assert.Equal(SteamrollerBrainStatus.Seeing, brain.brainStatus);
        Near(victim.position, engine.target);

        // A 4-wide wall at z 5 stands between roller and victim. After patience (1 s) the brain
        // switches to Imagining.
        Box("Walls", new Vector3(0, 0, 5), 4);
        Run(1.01f);
        Assert.Equal(SteamrollerBrainStatus.Imagining, brain.brainStatus);
        // While Imagining, the target stays at the last seen position (0, 0, 10) even though the
        // victim has moved.
        victim.position = new Vector3(3, 0, 10);
        Run();
        Near(new Vector3(0, 0, 10), engine.target);

        // With screamingFrequency 1, about three seconds in total give two to five screams. Each
        // one is the only clip, whose weight is 1.
        Run(2);
        Assert.InRange(engine.sound.oneShots.Count, 2, 5);
        Assert.All(engine.sound.oneShots, c => Assert.Same(scream, c));
    }

    [Fact]
    public void ScreamPicksByWeight()
    {
        AudioClip a = new AudioClip(), b = new AudioClip();
        MarioScream[] Screams(float wa, float wb) => new[] { new MarioScream { clip = a, probability = wa }, new MarioScream { clip = b, probability = wb } };
        AudioClip[] Picks(MarioScream[] screams, float total) => Enumerable.Range(0, 100).Select(_ => MarioScream.ScreamSelect(screams, total).clip).ToArray();
        // A clip with weight 0 is never picked when the total matches the sum of the weights.
        Assert.DoesNotContain(a, Picks(Screams(0, 1), 1));
        // These two lines pin down cases where total is 0 or larger than the sum. The second clip
        // still appears in both, including with weight 0.
        Assert.Contains(b, Picks(Screams(1, 1), 0));
        Assert.Contains(b, Picks(Screams(1, 0), 10));
    }

    [Fact]
    public void MusicFadesInAndOutAndMixes()
    {
        var music = new GameObject("music").AddComponent<MusicHelper>();
        var source = music.source = music.gameObject.AddComponent<AudioSource>();
        music.clips = new[] { new AudioClip() };
        // Play sets the clip and starts it at volume 0, then fades in over the given second: about
        // half at 0.5 s and full after 1.1 s.
        music.Play(1);
        Assert.Same(music.clips[0], source.clip);
        Assert.True(source.isPlaying);
        Assert.Equal(0, source.volume);
        Run(0.5f);
        Assert.InRange(source.volume, 0.4f, 0.6f);
        Run(0.6f);
        Assert.Equal(1, source.volume);
        // Stop fades back to 0 over the second, then stops the source.
        music.Stop(1);
        Run(1.1f);
        Assert.Equal(0, source.volume);
        Assert.False(source.isPlaying);
        // With nclip set to 1 and a single clip, Play leaves the source stopped.
        music.nclip = 1;
        music.Play(1);
        Assert.False(source.isPlaying);

        music.mixer = new AudioMixer();
        var calm = new AudioMixerSnapshot { name = "calm" };
        music.mixer.snapshots.AddRange(new[] { new AudioMixerSnapshot { name = "loud" }, calm });
        // MixFade picks the snapshot by name, not by position in the list.
        music.MixFade("calm");
        Assert.Same(calm, music.mixer.current);
    }

    [Fact]
    public void OuchOnlyAboveTheImpulseThreshold()
    {
        Box("Walls", Vector3.zero);
        // Both boxes are one unit deep, so the cart starts 0.05 from the wall. At speed 1 the
        // impact stays under impulseThreshold 3 and makes no sound.
        var cart = Box("Default", new Vector3(0, 0, -1.05f)).gameObject;
        var body = cart.AddComponent<Rigidbody>();
        var ouch = cart.AddComponent<Ouch>();
        ouch.impulseThreshold = 3;
        ouch.ouch = new AudioClip();
        ouch.mario = cart.AddComponent<Mario>();
        ouch.mario.source = cart.AddComponent<AudioSource>();
        body.velocity = new Vector3(0, 0, 1);
        Run(0.1f);
        Assert.Empty(ouch.mario.source.oneShots);
        // From 0.5 away at speed 5 the impact passes the threshold, and exactly one ouch clip is
        // played.
        cart.transform.position = new Vector3(0, 0, -1.5f);
        body.velocity = new Vector3(0, 0, 5);
        Run(0.2f);
        Assert.Equal(new[] { ouch.ouch }, ouch.mario.source.oneShots);
    }

    [Fact]
    public void PileStacksCopiesOfThePrefabs()
    {
        var pile = new GameObject("pile").AddComponent<PileOfCarts>();
        pile.transform.position = new Vector3(2, 0, 3);
        // The prefab is inactive and 50 units away, so the copies' positions come from the pile
        // alone.
        pile.cartPrefabs = new[] { Make("cart", Vector3.right * 50) };
        pile.baseOffset = 1;
        pile.verticalSeparation = 0.5f;
        pile.minCarts = 2;
        pile.maxCarts = 3;
        Run();
        var copies = Engine.objects.Where(o => o.name == "cart(Clone)").ToArray();
        // The number of copies lies between minCarts and maxCarts. Copy i sits at the pile
        // position raised by baseOffset + verticalSeparation × i; copy 2 is at y 2.
        Assert.InRange(copies.Length, 2, 3);
        for (int i = 0; i < copies.Length; i++)
            Near(new Vector3(2, 1 + 0.5f * i, 3), copies[i].transform.position);
    }

    [Fact]
    public void CutsceneHooksSwitchObjectsAndTriggerAnimators()
    {
        var sacred = new GameObject("god").AddComponent<SacredGarbage>();
        sacred.godAnimator = sacred.gameObject.AddComponent<Animator>();
        sacred.cameraAnimator = sacred.canvasAnimator = new GameObject("camera").AddComponent<Animator>();
        sacred.carty = Make("cart").AddComponent<CartyController>();
        // a and c start inactive, b and d active. Go changes only its own two lists, and Die
        // changes only the other two.
        var objects = new[] { Make("a"), new GameObject("b"), Make("c"), new GameObject("d") };
        (sacred.activateOnGo, sacred.deactivateOnGo, sacred.activateOnDie, sacred.deactivateOnDie) = (objects[..1], objects[1..2], objects[2..3], objects[3..]);
        sacred.Go();
        Assert.Equal(new[] { true, false, false, true }, objects.Select(o => o.activeSelf));
        sacred.Die();
        Assert.Equal(new[] { true, false, true, false }, objects.Select(o => o.activeSelf));

        Run();
        // The die trigger is set only after carty is Dead. Once reset, the next frame does not set
        // it again, so it fires once per death.
        Assert.False(sacred.godAnimator.GetBool("die"));
        sacred.carty.state = CartyState.Dead;
        Run();
        Assert.True(sacred.godAnimator.GetBool("die"));
        sacred.godAnimator.ResetTrigger("die");
        Run();
        Assert.False(sacred.godAnimator.GetBool("die"));

        sacred.ActivateCamera("zoom");
        sacred.ActivateCanvas("fade");
        Assert.True(sacred.cameraAnimator.GetBool("zoom") && sacred.canvasAnimator.GetBool("fade"));
    }

    [Fact]
    public void MenuButtonsLoadAndQuit()
    {
        var loader = new GameObject("menu").AddComponent<SceneLoader>();
        loader.Load("menu");
        Assert.Equal("menu", SceneManager.GetActiveScene().name);
        loader.Quit();
        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void CameraPullsInFrontOfWallsAndGoesBackOut()
    {
        // The camera is a child of the cart, 5 units behind it. Positions are checked in local
        // space.
        var camera = Make("camera", new Vector3(0, 0, -5), new GameObject("cart").transform);
        camera.AddComponent<SolidCamera>().radius = 0.1f;
        camera.SetActive(true);
        // The wall is one unit deep around z -2, so its near face is at -1.5. With radius 0.1 the
        // camera stops at -1.4.
        var wall = Box("Walls", new Vector3(0, 0, -2), 4);
        Run();
        Near(new Vector3(0, 0, -1.4f), camera.transform.localPosition);
        wall.gameObject.SetActive(false);
        // A Ground box gives -1, not the face-plus-radius position seen with the wall.
        var ground = Box("Ground", new Vector3(0, 0, -1), 4);
        Run();
        Near(new Vector3(0, 0, -1), camera.transform.localPosition);
        // With nothing in the way, the camera returns to its starting -5.
        ground.gameObject.SetActive(false);
        Run();
        Near(new Vector3(0, 0, -5), camera.transform.localPosition);
    }

    [Theory]
    [InlineData(5)]
    [InlineData(-5)]
    public void StabilizerTurnsBackTowardsUpright(float tilt)
    {
        var stabilizer = new GameObject("cart").AddComponent<Stabilizer>();
        stabilizer.transform.rotation = Quaternion.AngleAxis(tilt, Vector3.forward);
        stabilizer.body = stabilizer.gameObject.AddComponent<Rigidbody>();
        stabilizer.power = 1;
        Run(0.1f);
        // Multiplying by the sign of the tilt makes the check work for both directions. After 0.1
        // s the tilt must be smaller, with no overshoot past upright.
        Assert.InRange(Mathf.DeltaAngle(0, stabilizer.transform.rotation.eulerAngles.z) * Math.Sign(tilt), 0, 4.9f);
    }

    [Fact]
    public void RollerRevsUpSteersAndBacksOffWalls()
    {
        var engine = Roller();
        var body = engine.GetComponent<Rigidbody>();
        // Power 2 with revUpTime 1 reaches about half, 1, at 0.5 s and the full 2 after 1.1 s.
        // Meanwhile torque turns the nose towards (5, 0, 5).
        engine.power = 2;
        engine.revUpTime = 1;
        engine.torque = 1;
        engine.target = new Vector3(5, 0, 5);
        engine.wallDetectCenter = Vector3.forward;
        engine.wallDetectHalfExtents = new Vector3(0.5f, 0.5f, 0.5f);
        engine.gameObject.SetActive(true);
        Run(0.5f);
        Assert.InRange(engine.power, 0.9f, 1.1f);
        Assert.True(engine.transform.forward.x > 0);
        var forwardSpeed = engine.transform.InverseTransformVector(body.velocity).z;
        Assert.True(forwardSpeed > 0);
        // The animator's power tracks forward speed, and volume follows speed/3 + 0.3 clamped to
        // 0..1. At rest that gives 0.3.
        Assert.Equal(forwardSpeed, engine.animator.GetFloat("power"), 2);
        Assert.Equal(Mathf.Clamp01(body.velocity.magnitude / 3 + 0.3f), engine.sound.volume, 4);
        Run(0.6f);
        Assert.Equal(2, engine.power);

        // The roller is stopped and squared up, so only the wall box can cause backward motion.
        body.velocity = body.angularVelocity = Vector3.zero;
        engine.transform.rotation = Quaternion.identity;
        // The wall sits inside the detect box, which is centered one unit forward with half
        // extents 0.5. The roller flags wallInFront and moves backwards.
        Box("Walls", engine.transform.position + Vector3.forward);
        Run();
        Assert.True(engine.wallInFront && body.velocity.z < 0);
    }

    [Fact]
    public void JumblerOffsetIsAWholeCell()
    {
        var jumbler = new GameObject("trash").AddComponent<UVJumbler>();
        var material = jumbler.gameObject.AddComponent<Renderer>().material;
        // With swaps (2, 4), offsets are whole multiples of 1/2 across and 1/4 down, so the
        // texture shifts by whole cells.
        jumbler.swaps = new Vector2Int(2, 4);
        Run();
        var offset = material.GetTextureOffset("_MainTex");
        Assert.Contains(offset.x, new[] { 0, 0.5f });
        Assert.Contains(offset.y, new[] { 0, 0.25f, 0.5f, 0.75f });
    }

    [Fact]
    public void DeathFreezesJumpsAndExplodesOnTheGroundOnlyWhenReady()
    {
        var garbage = new GameObject("cart").AddComponent<UltimateGarbage>();
        garbage.hitPausing = 0.5f;
        // DeathFreeze drops the time scale to near 0 for hitPausing. After 0.3 s it is still
        // frozen; after 0.7 s it is back to 1.
        garbage.DeathFreeze();
        Run(0.3f, 0.1f);
        Assert.True(Time.timeScale < 1e-6f);
        Run(0.4f, 0.1f);
        Assert.Equal(1, Time.timeScale);

        var body = garbage.body = garbage.gameObject.AddComponent<Rigidbody>();
        body.velocity = new Vector3(1, 0, 1);
        garbage.bodyCollider = Box("Default", Vector3.zero).gameObject;
        garbage.bodyCollider.transform.parent = garbage.transform;
        garbage.incident = Make("camera").AddComponent<IncidentCamera>();
        garbage.jumpPower = 5;
        garbage.DeathJump();
        Run();
        // The jump clears the earlier (1, 0, 1) velocity. One 0.02 s frame at jumpPower 5 rises
        // 0.1 straight up.
        Near(new Vector3(0, 0.1f, 0), garbage.transform.position);
        // The jump also puts the incident camera in Death mode and moves bodyCollider to layer 10.
        Assert.Equal(CameraMode.Death, garbage.incident.mode);
        Assert.Equal(10, garbage.bodyCollider.layer);

        var trash = garbage.deathTrash = new GameObject("trash");
        trash.transform.position = Vector3.right * 50;
        foreach (var x in new[] { 1, -1 })
            Make("piece", Vector3.right * x, trash.transform).AddComponent<Rigidbody>().gameObject.SetActive(true);
        garbage.explode = 10;
        var ground = Box("Ground", Vector3.down * 50).transform;
        body.velocity = Vector3.zero;
        garbage.transform.position = ground.position;
        // Touching the ground before ReadyExplosion leaves the cart active. The cart then leaves
        // the ground for one frame before landing again.
        Run();
        Assert.True(garbage.gameObject.activeSelf);
        garbage.transform.position = Vector3.zero;
        Run();
        garbage.ReadyExplosion();
        garbage.transform.position = ground.position;
        Run();
        // Once ready, landing deactivates the cart. A copy of deathTrash appears at the ground
        // position.
        Assert.False(garbage.gameObject.activeSelf);
        var copy = Engine.objects.Single(o => o.name == "trash(Clone)");
        Near(ground.position, copy.transform.position);
        // Each piece's velocity has the same sign along x as its local offset, so the pieces fly
        // apart from the center.
        Assert.All(copy.GetComponentsInChildren<Rigidbody>(), piece => Assert.True(piece.velocity.x * piece.transform.localPosition.x > 0));
    }

    [Fact]
    public void HoldingJumpSpeedsUpTheText()
    {
        var text = new GameObject("text").AddComponent<VeryFastText>();
        text.animator = text.gameObject.AddComponent<Animator>();
        text.param = "speed";
        text.up = 4;
        // Holding Jump sets the animator float named by param to up, 4 here. Releasing it returns
        // the float to 1.
        Input.buttons.Add("Jump");
        Run();
        Assert.Equal(4, text.animator.GetFloat("speed"));
        Input.buttons.Clear();
        Run();
        Assert.Equal(1, text.animator.GetFloat("speed"));
    }
}
