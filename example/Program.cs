// The start does the engine's part for one run on the stand-in (stubs/): it connects both controllers, builds the
// scene, runs frames and, in place of physics, sends OnTriggerEnter to a hand or the player that a projectile reaches.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR;
using static UnityEngine.XR.InputDeviceCharacteristics;

// Reach is how close a projectile must come to a hand or the player to hit it; the hands drop at
// HandsUpFor seconds, and the run stops at MaxTime seconds at the latest.
const float Reach = 0.25f, HandsUpFor = 20, MaxTime = 120;

Connect(Left, 0.8f, 0.4f);
Connect(Right, 0.3f, 1);

var player = new GameObject("Player");
player.transform.position = new Vector3(0, 1.5f, 0);
var camera = player.AddComponent<Camera>();
player.AddComponent<CapsuleCollider>();
player.AddComponent<Death>();

// The hands are held up across the spawners' paths to the player.
var left = Hand("left hand", new Vector3(0.23f, 1.44f, 0.55f));
var leftAnimation = left.AddComponent<HandAnimationLeft>();
leftAnimation.handPresent = left.AddComponent<HandPresentLeft>();
leftAnimation.speed = 5;
var right = Hand("right hand", new Vector3(0.49f, 1.53f, 0.33f));
var rightAnimation = right.AddComponent<HandAnimationRight>();
rightAnimation.handPresent = right.AddComponent<HandPresentRight>();
rightAnimation.speed = 5;

for (int i = 0; i < 4; i++)
{
    var spawner = new GameObject("Spawner " + i) { tag = "Spawner" };
    spawner.AddComponent<AudioSource>();
    spawner.AddComponent<ProjectileSpawner>();
}
var projectiles = Enumerable.Range(0, 8).Select(i => new GameObject("Projectile " + i) { tag = "Projectile" }).ToArray();
foreach (var projectile in projectiles)
{
    projectile.AddComponent<Collider>();
    projectile.AddComponent<Projectile>().velocity = 5;
}
new GameObject("Spawner controller").AddComponent<ProjectileSpawnerController>().player = camera;

GameObject[] targets = { left, right, player };
// The run ends once FinalScene is active or after 120 s, which is 6000 frames of 0.02 s.
while (SceneManager.GetActiveScene().name != "FinalScene" && Time.time < MaxTime)
{
    Engine.Frame(0.02f);
    // Time.time grows by float steps of 0.02 and never lands exactly on 20, so the hands drop on
    // the one frame within 0.01 s of it, near the 1000th.
    if (Math.Abs(Time.time - HandsUpFor) < 0.01f)
    {
        left.transform.position = new Vector3(-0.3f, 0.8f, 0);
        right.transform.position = new Vector3(0.3f, 0.8f, 0);
        Console.WriteLine($"{Time.time:0.00} s: the player lowers both hands");
    }
    foreach (var projectile in projectiles.Where(p => p.activeSelf))
    {
        // Targets are tried in array order, so a projectile within 0.25 of a hand goes to that
        // hand even when the player is also in reach.
        var target = targets.FirstOrDefault(t => (t.transform.position - projectile.transform.position).magnitude < Reach);
        target?.SendMessage("OnTriggerEnter", projectile.GetComponent<Collider>());
        // Once FinalScene is active, the break leaves the projectile loop and the while condition
        // then ends the run.
        if (SceneManager.GetActiveScene().name == "FinalScene")
        {
            Console.WriteLine($"{Time.time:0.00} s: {projectile.name} reached the player: FinalScene loaded, the run is over");
            break;
        }
        // A projectile that was active before the message and is inactive after it was blocked, so
        // target is not null here.
        if (!projectile.activeSelf)
        {
            Console.WriteLine($"{Time.time:0.00} s: {projectile.name} blocked by the {target.name}");
        }
    }
}

static void Connect(InputDeviceCharacteristics side, float trigger, float grip)
{
    // The returned struct shares its value dictionary with the device in the connected list, so
    // the values set below reach that device.
    var controller = InputDevices.Connect(Controller | side);
    controller.SetFeatureValue(CommonUsages.trigger, trigger);
    controller.SetFeatureValue(CommonUsages.grip, grip);
}

static GameObject Hand(string name, Vector3 position)
{
    var hand = new GameObject(name);
    hand.transform.position = position;
    hand.AddComponent<Animator>();
    hand.AddComponent<CapsuleCollider>();
    hand.AddComponent<OnColl>();
    return hand;
}
