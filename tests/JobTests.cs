using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test a job (../shared/JOBS.md): the objects a scene would hold, wired as the fields say, run through the loop.
public class JobTests
{
    public JobTests()
    {
        SceneManager.LoadScene("test");
        Input.axes.Clear();
        Input.buttons.Clear();
        Input.keysDown.Clear();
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

    static BoxCollider Box(string layer, Vector3 position, Vector3 size)
    {
        var box = new GameObject(layer) { layer = LayerMask.NameToLayer(layer) }.AddComponent<BoxCollider>();
        box.transform.position = position;
        box.size = size;
        return box;
    }

    static void Run(float seconds, float frame = 0.02f)
    {
        for (float t = frame / 2; t < seconds; t += frame)
            Engine.Frame(frame);
    }

    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-4f, $"{expected} != {actual}");

    static CartyController Cart()
    {
        new GameObject("camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var carty = new GameObject("cart").AddComponent<CartyController>();
        carty.body = carty.gameObject.AddComponent<Rigidbody>();
        carty.animator = carty.gameObject.AddComponent<Animator>();
        carty.oof = carty.gameObject.AddComponent<AudioSource>();
        return carty;
    }

    [Fact]
    public void DriveGoesTheCameraWayAndNotBelowTheDeadzone()
    {
        var carty = Cart();
        Vector3 Drive(float vertical)
        {
            Input.axes["Vertical"] = vertical;
            Engine.Frame(0.02f);
            var from = carty.transform.position;
            Engine.Frame(0.02f);
            return carty.transform.position - from;
        }
        Near(new Vector3(0, 0, 0.7f * 0.02f), Drive(1));
        Near(Vector3.forward, carty.transform.forward);
        Camera.main.transform.rotation = Quaternion.AngleAxis(90, Vector3.up) * Quaternion.AngleAxis(30, Vector3.right);
        Near(new Vector3(0.7f * 0.02f, 0, 0), Drive(1));
        Near(Vector3.right, carty.transform.forward);
        Camera.main.transform.rotation = Quaternion.identity;
        Near(Vector3.zero, Drive(0.05f));
        Near(Vector3.right, carty.transform.forward);
    }

    [Fact]
    public void HitKnocksDownThenKillsUnlessNoKill()
    {
        var carty = Cart();
        carty.knockdownBaseTime = 1;
        var player = Make("player", default, carty.transform);
        player.tag = "Player";
        player.AddComponent<BoxCollider>();
        player.SetActive(true);
        var hitbox = Box("Default", new Vector3(0, -50, 0), Vector3.one).gameObject.AddComponent<Hitbox>();
        hitbox.GetComponent<BoxCollider>().isTrigger = true;
        hitbox.rammingBody = new GameObject("roller").AddComponent<Rigidbody>();
        hitbox.baseLaunch = new Vector3(0, 0, 10);
        Vector3 Hit()
        {
            var before = carty.body.velocity;
            hitbox.transform.position = player.transform.position;
            Engine.Frame(0.02f);
            hitbox.transform.position = new Vector3(0, -50, 0);
            Engine.Frame(0.02f);
            return carty.body.velocity - before;
        }
        Near(new Vector3(0, 0, 10), Hit());
        Assert.Equal(CartyState.Knockdown, carty.state);
        Assert.True(carty.oof.isPlaying);
        Assert.True(carty.animator.GetBool("tumbling"));
        Run(1);
        Assert.Equal(CartyState.Normal, carty.state);
        Hit();
        Near(new Vector3(0, 0, 8), Hit());
        Assert.Equal(CartyState.Dead, carty.state);
        Assert.True(carty.animator.GetBool("dead"));

        carty.state = CartyState.Normal;
        hitbox.instantDeath = true;
        Hit();
        Assert.Equal(CartyState.Dead, carty.state);
        carty.state = CartyState.Normal;
        hitbox.noKill = true;
        Hit();
        Hit();
        Assert.Equal(CartyState.Knockdown, carty.state);
    }

    [Fact]
    public void EscapeQuits()
    {
        new GameObject("menu").AddComponent<EscToQuit>();
        Engine.Frame(0.02f);
        Assert.False(Application.isQuitting);
        Input.keysDown.Add(KeyCode.Escape);
        Engine.Frame(0.02f);
        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void GangPicksVictimsAmongTheTargets()
    {
        var gang = new GameObject("gang").AddComponent<Gang>();
        gang.steamrollers = new[] { Make("a").AddComponent<IntelligentSteamroller>(), Make("b").AddComponent<IntelligentSteamroller>() };
        gang.targets = new[] { new GameObject("x").transform, new GameObject("y").transform };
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
        foreach (var key in new[] { KeyCode.Alpha6, KeyCode.Alpha6, KeyCode.Escape, KeyCode.Alpha6, KeyCode.Alpha6 })
        {
            Input.keysDown.Add(key);
            Engine.Frame(0.02f);
        }
        Assert.Equal("test", SceneManager.GetActiveScene().name);
        Input.keysDown.Add(KeyCode.Alpha6);
        Engine.Frame(0.02f);
        Assert.Equal("nooo", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void IncidentCameraFollowsPanicsAndHoldsItsHeightOnDeath()
    {
        var target = new GameObject("cart").transform;
        var camera = Make("camera", new Vector3(0, 2, -5));
        camera.AddComponent<BoxCollider>().isTrigger = true;
        var incident = camera.AddComponent<IncidentCamera>();
        incident.target = target;
        incident.lerpFactor = 50;
        camera.SetActive(true);
        Engine.Frame(0.02f);
        target.position = new Vector3(3, 0, 0);
        Engine.Frame(0.02f);
        Near(new Vector3(3, 2, -5), camera.transform.position);

        var roller = Box("Default", new Vector3(3, 2, -4.5f), Vector3.one);
        roller.gameObject.tag = "Steamroller";
        Run(0.04f);
        Assert.Equal(CameraMode.Panic, incident.mode);
        Near(new Vector3(0, 2, -4.5f).normalized, camera.transform.forward);
        roller.transform.position = new Vector3(0, -50, 0);
        Engine.Frame(0.02f);
        Assert.Equal(CameraMode.Follow, incident.mode);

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
        var roller = Make("roller");
        roller.AddComponent<Rigidbody>();
        var engine = roller.AddComponent<SteamrollerEngine>();
        engine.animator = roller.AddComponent<Animator>();
        engine.sound = roller.AddComponent<AudioSource>();
        var brain = roller.AddComponent<IntelligentSteamroller>();
        brain.steamroller = engine;
        brain.victim = victim;
        brain.patience = 1;
        brain.screamingFrequency = 1;
        brain.mario = roller.AddComponent<Mario>();
        brain.mario.source = engine.sound;
        var scream = new AudioClip();
        brain.mario.screams = new[] { new MarioScream { clip = scream, probability = 1 } };
        roller.SetActive(true);
        Engine.Frame(0.02f);
        Assert.Equal(SteamrollerBrainStatus.Seeing, brain.brainStatus);
        Near(victim.position, engine.target);

        Box("Walls", new Vector3(0, 0, 5), new Vector3(4, 4, 1));
        Run(1.01f);
        Assert.Equal(SteamrollerBrainStatus.Imagining, brain.brainStatus);
        victim.position = new Vector3(3, 0, 10);
        Engine.Frame(0.02f);
        Near(new Vector3(0, 0, 10), engine.target);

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
        var mario = new GameObject("mario").AddComponent<Mario>();
        mario.source = mario.gameObject.AddComponent<AudioSource>();
        mario.screams = Screams(0, 1);
        mario.Scream();
        mario.Scream(a);
        Assert.Equal(new[] { b, a }, mario.source.oneShots);

        Assert.DoesNotContain(a, Picks(Screams(0, 1), 1));
        Assert.Contains(a, Picks(Screams(1, 1), 0));
        Assert.Contains(b, Picks(Screams(1, 1), 0));
        Assert.Contains(b, Picks(Screams(1, 0), 10));
    }

    [Fact]
    public void MusicFadesInAndOutAndMixes()
    {
        var music = new GameObject("music").AddComponent<MusicHelper>();
        var source = music.source = music.gameObject.AddComponent<AudioSource>();
        music.clips = new[] { new AudioClip() };
        music.Play(1);
        Assert.Same(music.clips[0], source.clip);
        Assert.True(source.isPlaying);
        Assert.Equal(0, source.volume);
        Run(0.5f);
        Assert.InRange(source.volume, 0.4f, 0.6f);
        Run(0.6f);
        Assert.Equal(1, source.volume);
        music.Stop(1);
        Run(0.5f);
        Assert.InRange(source.volume, 0.4f, 0.6f);
        Assert.True(source.isPlaying);
        Run(0.6f);
        Assert.Equal(0, source.volume);
        Assert.False(source.isPlaying);
        music.nclip = 1;
        music.Play(1);
        Assert.False(source.isPlaying);

        music.mixer = new AudioMixer();
        var calm = new AudioMixerSnapshot { name = "calm" };
        music.mixer.snapshots.AddRange(new[] { new AudioMixerSnapshot { name = "loud" }, calm });
        music.MixFade("calm");
        Assert.Same(calm, music.mixer.current);
    }

    [Fact]
    public void OuchOnlyAboveTheImpulseThreshold()
    {
        Box("Walls", Vector3.zero, Vector3.one);
        var cart = Box("Default", new Vector3(0, 0, -1.05f), Vector3.one).gameObject;
        var body = cart.AddComponent<Rigidbody>();
        var ouch = cart.AddComponent<Ouch>();
        ouch.impulseThreshold = 3;
        ouch.ouch = new AudioClip();
        ouch.mario = cart.AddComponent<Mario>();
        ouch.mario.source = cart.AddComponent<AudioSource>();
        body.velocity = new Vector3(0, 0, 1);
        Run(0.1f);
        Assert.Empty(ouch.mario.source.oneShots);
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
        pile.cartPrefabs = new[] { Make("cart", new Vector3(50, 0, 0)) };
        pile.baseOffset = 1;
        pile.verticalSeparation = 0.5f;
        pile.minCarts = 2;
        pile.maxCarts = 3;
        Engine.Frame(0.02f);
        var copies = Engine.objects.Where(o => o.name == "cart(Clone)").ToArray();
        Assert.InRange(copies.Length, 2, 3);
        for (int i = 0; i < copies.Length; i++)
            Near(new Vector3(2, 1 + 0.5f * i, 3), copies[i].transform.position);
    }

    [Fact]
    public void CutsceneHooksSwitchObjectsAndTriggerAnimators()
    {
        var sacred = new GameObject("god").AddComponent<SacredGarbage>();
        sacred.godAnimator = sacred.gameObject.AddComponent<Animator>();
        sacred.cameraAnimator = new GameObject("camera").AddComponent<Animator>();
        sacred.canvasAnimator = new GameObject("canvas").AddComponent<Animator>();
        sacred.carty = Make("cart").AddComponent<CartyController>();
        sacred.activateOnGo = new[] { Make("a") };
        sacred.deactivateOnGo = new[] { new GameObject("b") };
        sacred.activateOnDie = new[] { Make("c") };
        sacred.deactivateOnDie = new[] { new GameObject("d") };
        sacred.Go();
        Assert.True(sacred.activateOnGo[0].activeSelf);
        Assert.False(sacred.deactivateOnGo[0].activeSelf);
        Assert.False(sacred.activateOnDie[0].activeSelf);
        sacred.Die();
        Assert.True(sacred.activateOnDie[0].activeSelf);
        Assert.False(sacred.deactivateOnDie[0].activeSelf);

        Engine.Frame(0.02f);
        Assert.False(sacred.godAnimator.GetBool("die"));
        sacred.carty.state = CartyState.Dead;
        Engine.Frame(0.02f);
        Assert.True(sacred.godAnimator.GetBool("die"));
        sacred.godAnimator.ResetTrigger("die");
        Engine.Frame(0.02f);
        Assert.False(sacred.godAnimator.GetBool("die"));

        sacred.ActivateCamera("zoom");
        sacred.ActivateCanvas("fade");
        Assert.True(sacred.cameraAnimator.GetBool("zoom"));
        Assert.True(sacred.canvasAnimator.GetBool("fade"));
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
    public void CameraPullsInFrontOfWalls()
    {
        var camera = Make("camera", new Vector3(0, 0, -5), new GameObject("cart").transform);
        camera.AddComponent<SolidCamera>().radius = 0.1f;
        camera.SetActive(true);
        var wall = Box("Walls", new Vector3(0, 0, -2), new Vector3(4, 4, 1));
        Engine.Frame(0.02f);
        Near(new Vector3(0, 0, -1.4f), camera.transform.localPosition);
        wall.gameObject.SetActive(false);
        var ground = Box("Ground", new Vector3(0, 0, -1), new Vector3(4, 4, 1));
        Engine.Frame(0.02f);
        Near(new Vector3(0, 0, -1), camera.transform.localPosition);
    }

    [Theory]
    [InlineData(5)]
    public void StabilizerTurnsBackTowardsUpright(float tilt)
    {
        var stabilizer = new GameObject("cart").AddComponent<Stabilizer>();
        stabilizer.transform.rotation = Quaternion.AngleAxis(tilt, Vector3.forward);
        stabilizer.body = stabilizer.gameObject.AddComponent<Rigidbody>();
        stabilizer.power = 1;
        Run(0.1f);
        Assert.InRange(Mathf.DeltaAngle(0, stabilizer.transform.rotation.eulerAngles.z) * Math.Sign(tilt), 0, 4.9f);
    }

    [Fact]
    public void RollerRevsUpSteersAndBacksOffWalls()
    {
        var roller = Make("roller");
        var body = roller.AddComponent<Rigidbody>();
        var engine = roller.AddComponent<SteamrollerEngine>();
        engine.animator = roller.AddComponent<Animator>();
        engine.sound = roller.AddComponent<AudioSource>();
        engine.power = 2;
        engine.revUpTime = 1;
        engine.torque = 1;
        engine.target = new Vector3(5, 0, 5);
        engine.wallDetectCenter = new Vector3(0, 0, 1);
        engine.wallDetectHalfExtents = new Vector3(0.5f, 0.5f, 0.5f);
        roller.SetActive(true);
        Run(0.5f);
        Assert.InRange(engine.power, 0.9f, 1.1f);
        Assert.True(roller.transform.forward.x > 0);
        var forwardSpeed = roller.transform.InverseTransformVector(body.velocity).z;
        Assert.True(forwardSpeed > 0);
        Assert.Equal(forwardSpeed, engine.animator.GetFloat("power"), 2);
        Assert.Equal(Mathf.Clamp01(body.velocity.magnitude / 3 + 0.3f), engine.sound.volume, 4);
        Run(0.6f);
        Assert.Equal(2, engine.power);

        body.velocity = body.angularVelocity = Vector3.zero;
        roller.transform.rotation = Quaternion.identity;
        Box("Walls", roller.transform.position + Vector3.forward, Vector3.one);
        Engine.Frame(0.02f);
        Assert.True(engine.wallInFront);
        Assert.True(roller.transform.InverseTransformVector(body.velocity).z < 0);
    }

    [Fact]
    public void JumblerOffsetIsAWholeCell()
    {
        var jumbler = new GameObject("trash").AddComponent<UVJumbler>();
        var material = jumbler.gameObject.AddComponent<Renderer>().material;
        jumbler.swaps = new Vector2Int(2, 4);
        Engine.Frame(0.02f);
        var offset = material.GetTextureOffset("_MainTex");
        Assert.Contains(offset.x, new[] { 0, 0.5f });
        Assert.Contains(offset.y, new[] { 0, 0.25f, 0.5f, 0.75f });
    }

    [Fact]
    public void DeathFreezesJumpsAndExplodesOnTheGroundOnlyWhenReady()
    {
        var garbage = new GameObject("cart").AddComponent<UltimateGarbage>();
        garbage.hitPausing = 0.5f;
        garbage.DeathFreeze();
        Run(0.3f, 0.1f);
        Assert.True(Time.timeScale < 1e-6f);
        Run(0.4f, 0.1f);
        Assert.Equal(1, Time.timeScale);

        var body = garbage.body = garbage.gameObject.AddComponent<Rigidbody>();
        body.velocity = new Vector3(1, 0, 1);
        var bodyCollider = garbage.bodyCollider = Make("body", default, garbage.transform);
        bodyCollider.AddComponent<BoxCollider>();
        bodyCollider.SetActive(true);
        garbage.incident = Make("camera").AddComponent<IncidentCamera>();
        garbage.jumpPower = 5;
        garbage.DeathJump();
        Engine.Frame(0.02f);
        Near(new Vector3(0, 0.1f, 0), garbage.transform.position);
        Assert.Equal(CameraMode.Death, garbage.incident.mode);
        Assert.Equal(10, bodyCollider.layer);

        var trash = garbage.deathTrash = new GameObject("trash");
        trash.transform.position = new Vector3(50, 0, 0);
        foreach (var x in new[] { 1, -1 })
            Make("piece", new Vector3(x, 0, 0), trash.transform).AddComponent<Rigidbody>().gameObject.SetActive(true);
        garbage.explode = 10;
        var ground = Box("Ground", new Vector3(0, -50, 0), Vector3.one);
        ground.gameObject.tag = "Ground";
        body.velocity = Vector3.zero;
        void Touch()
        {
            garbage.transform.position = ground.transform.position;
            Engine.Frame(0.02f);
        }
        Touch();
        Assert.True(garbage.gameObject.activeSelf);
        garbage.transform.position = Vector3.zero;
        Engine.Frame(0.02f);
        garbage.ReadyExplosion();
        Touch();
        Assert.False(garbage.gameObject.activeSelf);
        var copy = Engine.objects.Single(o => o.name == "trash(Clone)");
        Near(ground.transform.position, copy.transform.position);
        Assert.All(copy.GetComponentsInChildren<Rigidbody>(), piece => Assert.True(piece.velocity.x * piece.transform.localPosition.x > 0));
    }

    [Fact]
    public void HoldingJumpSpeedsUpTheText()
    {
        var text = new GameObject("text").AddComponent<VeryFastText>();
        text.animator = text.gameObject.AddComponent<Animator>();
        text.param = "speed";
        text.up = 4;
        Input.buttons.Add("Jump");
        Engine.Frame(0.02f);
        Assert.Equal(4, text.animator.GetFloat("speed"));
        Input.buttons.Clear();
        Engine.Frame(0.02f);
        Assert.Equal(1, text.animator.GetFloat("speed"));
    }
}
