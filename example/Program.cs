// The start: plays the engine's part, as a loaded scene and the player loop would (see README.md).
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

// Loading first names the active scene, which the loop compares against to notice a scene change.
SceneManager.LoadScene("main");

// Centred at y = -1 with height 1, its top is at y = -0.5, the bottom of the cart's unit box at
// the origin.
Make("ground", Vector3.down, "Ground", "Ground").AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
Make("wall", new Vector3(-4, 0, 4), "Untagged", "Walls").AddComponent<BoxCollider>().size = new Vector3(4, 2, 1);

var cart = Make("cart", Vector3.zero, "Player");
var carty = cart.AddComponent<CartyController>();
carty.body = cart.AddComponent<Rigidbody>();
carty.animator = cart.AddComponent<Animator>();
carty.oof = cart.AddComponent<AudioSource>();
carty.speed = 3;
cart.AddComponent<BoxCollider>();
cart.AddComponent<Stabilizer>().body = carty.body;

var camera = Make("camera", new Vector3(0, 3, -6), "MainCamera");
camera.AddComponent<Camera>();
// As a trigger, this box is left out of raycasts and box checks, and its overlaps arrive as
// OnTrigger messages.
camera.AddComponent<BoxCollider>().isTrigger = true;
var incident = camera.AddComponent<IncidentCamera>();
incident.target = cart.transform;

var roller = Make("roller", new Vector3(-8, 0, -8), "Steamroller");
var engine = roller.AddComponent<SteamrollerEngine>();
var body = roller.AddComponent<Rigidbody>();
engine.animator = roller.AddComponent<Animator>();
engine.sound = roller.AddComponent<AudioSource>();
engine.torque = 1;
engine.revUpTime = 2;
roller.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1, 2);
var mario = roller.AddComponent<Mario>();
mario.source = engine.sound;
mario.screams = new[] { new MarioScream { clip = new AudioClip { name = "scream" }, probability = 1 } };
var brain = roller.AddComponent<IntelligentSteamroller>();
brain.steamroller = engine;
brain.victim = cart.transform;
brain.mario = mario;
brain.patience = 1;
// The parent is set before the local position, so the ram sits 1.2 ahead along the roller's +Z and
// moves with it.
var ram = Make("ram", new Vector3(0, 0, 1.2f), "Untagged", "Default", roller.transform);
ram.AddComponent<BoxCollider>().isTrigger = true;
var hitbox = ram.AddComponent<Hitbox>();
hitbox.rammingBody = body;
hitbox.baseLaunch = new Vector3(0, 2, 4);

// Awake runs only now, after every field is set. The array copy is needed because any GameObject
// made during Awake adds itself to Engine.objects.
foreach (var o in Engine.objects.ToArray())
    o.SetActive(true);
Menu();

string line;
for (int second = 1; !Application.isQuitting && (line = Console.ReadLine()) != null; second++)
{
    // For example "w d space" gives Vertical 1, Horizontal 1 and Jump, while "w s" cancels to
    // Vertical 0.
    var keys = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    float Held(string key) => Array.IndexOf(keys, key) >= 0 ? 1 : 0;
    Input.axes["Vertical"] = Held("w") - Held("s");
    Input.axes["Horizontal"] = Held("d") - Held("a");
    // Buttons hold for this line's second only, while 6 and Esc count just in its first frame,
    // since each frame clears keysDown.
    Input.buttons.Clear();
    if (Held("space") > 0)
        Input.buttons.Add("Jump");
    if (Held("6") > 0)
        Input.keysDown.Add(KeyCode.Alpha6);
    if (Held("esc") > 0)
        Input.keysDown.Add(KeyCode.Escape);
    var scene = SceneManager.GetActiveScene().name;
    // 60 frames of 1/60 s at the 0.02 s fixed step give 50 fixed updates a second.
    for (int frame = 0; frame < 60 && !Application.isQuitting; frame++)
        Engine.Frame(1 / 60f);
    Console.WriteLine($"{second}s cart {cart.transform.position} {carty.state}, roller {roller.transform.position} {brain.brainStatus}, camera {incident.mode}, scene {SceneManager.GetActiveScene().name}");
    // A load drops every object, the menu with them, so the menu is rebuilt here; nothing else is.
    if (scene != SceneManager.GetActiveScene().name)
        Menu();
}

// The object with EscToQuit, GoToHell and its SceneLoader, in every scene.
void Menu()
{
    var menu = new GameObject("menu");
    menu.AddComponent<EscToQuit>();
    // The receiver is evaluated first, so GoToHell is attached and awoken before the SceneLoader
    // exists and is assigned to it.
    menu.AddComponent<GoToHell>().loader = menu.AddComponent<SceneLoader>();
}

// Inactive, so that fields are set before Awake.
GameObject Make(string name, Vector3 position, string tag, string layer = "Default", Transform parent = null)
{
    var o = new GameObject(name) { tag = tag, layer = LayerMask.NameToLayer(layer) };
    o.SetActive(false);
    o.transform.parent = parent;
    o.transform.localPosition = position;
    return o;
}
