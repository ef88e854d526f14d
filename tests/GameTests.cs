/*
 * Tests the game scripts with xUnit. Each test builds its own objects, connects controllers where
 * it needs them, steps Engine.Frame at 0.25 s a frame, and then asserts on positions, animator
 * values, the active scene name or private ProjectileSpawnerController fields reached by
 * reflection. The constructor unloads the previous test's objects and controllers, but Time.time
 * is never reset, so the timing checks use differences. Arena builds the shared setup and keeps
 * spawners and projectiles in fields, which Watch scans each frame for projectiles that have just
 * become active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR;
using Xunit;
using static UnityEngine.XR.InputDeviceCharacteristics;

// One class, as the stand-in's scene is static; each test has a scene of its own.
public class GameTests
{
    GameObject[] spawners;
    Projectile[] projectiles;
    bool[] wasActive;

    public GameTests()
    {
        SceneManager.LoadScene("Test");
        InputDevices.DisconnectAll();
    }

    /// <summary>
    /// At 0.25 s a frame, four frames make a second and 60 frames make 15 s.
    /// </summary>
    static void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame(0.25f);
        }
    }

    static void Connect(InputDeviceCharacteristics side, float trigger, float grip)
    {
        var device = InputDevices.Connect(Controller | side);
        device.SetFeatureValue(CommonUsages.trigger, trigger);
        device.SetFeatureValue(CommonUsages.grip, grip);
    }

    static Projectile MakeProjectile(string name, float velocity)
    {
        var projectile = new GameObject(name) { tag = "Projectile" };
        projectile.AddComponent<Collider>();
        var script = projectile.AddComponent<Projectile>();
        script.velocity = velocity;
        return script;
    }

    static void AssertNear(Vector3 expected, Vector3 actual) => Assert.InRange((expected - actual).magnitude, 0, 1e-4f);

    static FieldInfo Field(string name) => typeof(ProjectileSpawnerController).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);

    /// <summary>
    /// wasActive starts all false, so a projectile already active in the first watched frame counts
    /// as fired.
    /// </summary>
    ProjectileSpawnerController Arena(int poolSize, float velocity, params string[] spawnerNames)
    {
        spawners = spawnerNames.Select(name => new GameObject(name) { tag = "Spawner" }).ToArray();
        foreach (var spawner in spawners)
        {
            spawner.AddComponent<AudioSource>();
            spawner.AddComponent<ProjectileSpawner>();
        }
        projectiles = Enumerable.Range(0, poolSize).Select(i => MakeProjectile("Projectile " + i, velocity)).ToArray();
        wasActive = new bool[poolSize];
        var camera = new GameObject("Player").AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 1, 0);
        var controller = new GameObject("Controller").AddComponent<ProjectileSpawnerController>();
        controller.player = camera;
        return controller;
    }

    // Hands on each projectile fired in a frame; none flies on past sqrMagnitude 250.
    void Watch(int frames, Action<Projectile> onFired)
    {
        // wasActive lives in a field, so a second Watch call carries on from the first, and a
        // projectile still in flight between the calls is not counted again.
        for (int frame = 0; frame < frames; frame++)
        {
            Run(1);
            for (int i = 0; i < projectiles.Length; i++)
            {
                bool active = projectiles[i].gameObject.activeSelf;
                Assert.True(!active || projectiles[i].transform.position.sqrMagnitude <= 250);
                if (active && !wasActive[i])
                {
                    onFired(projectiles[i]);
                }
                wasActive[i] = active;
            }
        }
    }

    [Fact]
    public void EachHandReadsTheFirstControllerOfItsSideAndZeroForAValueNeverSet()
    {
        var hands = new GameObject("Hands");
        var left = hands.AddComponent<HandPresentLeft>();
        var right = hands.AddComponent<HandPresentRight>();
        // One frame runs with no controller connected, so the hands must pick up controllers that
        // appear after they have started.
        Run(1);
        Connect(Left, 0.75f, 0.5f);
        InputDevices.Connect(Controller | Right).SetFeatureValue(CommonUsages.trigger, 0.25f);
        // A second left controller, connected after the first, must not replace it; the right grip
        // is never set and must read 0.
        Connect(Left, 0.125f, 0.125f);
        Run(1);
        Assert.Equal((0.75f, 0.5f, 0.25f, 0f), (left.GetTrigger(), left.GetGrip(), right.GetTrigger(), right.GetGrip()));
    }

    [Fact]
    public void HandAnimationsEaseTowardTheLastFramesValuesAtMostSpeedTimesDeltaTime()
    {
        Connect(Left, 1, 0.25f);
        Connect(Right, 0.25f, 1);
        var left = new GameObject("Left hand");
        var leftAnimation = left.AddComponent<HandAnimationLeft>();
        leftAnimation.handPresent = left.AddComponent<HandPresentLeft>();
        leftAnimation.speed = 2;
        var right = new GameObject("Right hand");
        var rightAnimation = right.AddComponent<HandAnimationRight>();
        rightAnimation.handPresent = right.AddComponent<HandPresentRight>();
        rightAnimation.speed = 2;
        var animators = new[] { left.AddComponent<Animator>(), right.AddComponent<Animator>() };
        var seen = new List<float>();
        // With speed 2 and 0.25 s frames a value moves at most 0.5 a frame: frame one shows all
        // zeros, one frame behind, then the left trigger goes 0→0.5→1 and the right grip 0→0.5→1,
        // while the 0.25 values are reached in one step.
        for (int frame = 0; frame < 3; frame++)
        {
            Run(1);
            seen.AddRange(animators.SelectMany(a => new[] { a.GetFloat("Trigger"), a.GetFloat("Grip") }));
        }
        Assert.Equal(new[] { 0, 0, 0, 0, 0.5f, 0.25f, 0.25f, 0.5f, 1, 0.25f, 0.25f, 1 }, seen);
    }

    [Fact]
    public void ProjectilesFlyAlongTheirDirectionAndAZeroDirectionBecomesPlusX()
    {
        var zero = MakeProjectile("Zero", 2);
        zero.transform.position = new Vector3(1, 2, 3);
        var aimed = MakeProjectile("Aimed", 4);
        aimed.direction = new Vector3(0, 0, -1);
        // Two frames are 0.5 s: Zero moves 2 × 0.5 = 1 along +x to (2, 2, 3), and Aimed moves 4 ×
        // 0.5 = 2 along -z.
        Run(2);
        AssertNear(new Vector3(2, 2, 3), zero.transform.position);
        AssertNear(new Vector3(0, 0, -2), aimed.transform.position);
    }

    [Fact]
    public void ShootAimsAtTheTargetFromTheSpawnerAndPlaysTheSpawnersSound()
    {
        var spawner = new GameObject("Spawner");
        spawner.transform.position = new Vector3(5, 1, 0);
        var speaker = new GameObject("Speaker");
        // The AudioSource sits on a child, so the test expects the spawner's sound to be found
        // below it; the direction is (0, 1, 0) − (5, 1, 0) normalized, which gives (−1, 0, 0).
        speaker.transform.SetParent(spawner.transform);
        var sound = speaker.AddComponent<AudioSource>();
        var projectile = MakeProjectile("Projectile", 1);
        projectile.gameObject.SetActive(false);
        spawner.AddComponent<ProjectileSpawner>().Shoot(new Vector3(0, 1, 0), projectile.gameObject);
        AssertNear(new Vector3(-1, 0, 0), projectile.direction);
        AssertNear(new Vector3(5, 1, 0), projectile.transform.position);
        Assert.True(projectile.gameObject.activeSelf && sound.isPlaying);
    }

    [Fact]
    public void AHandBlocksOnlyProjectilesAndParksThemPastTheRecyclingDistance()
    {
        var hand = new GameObject("Hand");
        hand.AddComponent<OnColl>();
        var ball = new GameObject("Ball").AddComponent<Collider>();
        var projectile = MakeProjectile("Projectile", 1);
        hand.SendMessage("OnTriggerEnter", ball);
        hand.SendMessage("OnTriggerEnter", projectile.GetComponent<Collider>());
        Assert.True(ball.gameObject.activeSelf && !projectile.gameObject.activeSelf);
        // This parks it at distance 20 from the origin, past the radius √250 ≈ 15.8 that Watch
        // checks; the ball has no Projectile script and must stay active.
        AssertNear(new Vector3(0, -20, 0), projectile.transform.position);
    }

    [Fact]
    public void OnlyAProjectileReachingThePlayerLoadsFinalScene()
    {
        var player = new GameObject("Player");
        player.AddComponent<Death>();
        player.SendMessage("OnTriggerEnter", new GameObject("Ball").AddComponent<Collider>());
        Assert.Equal("Test", SceneManager.GetActiveScene().name);
        player.SendMessage("OnTriggerEnter", MakeProjectile("Projectile", 1).GetComponent<Collider>());
        Assert.Equal("FinalScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SpawnersAreSortedByTheNumberInTheirNamesAndLaidOnAQuarterCircle()
    {
        // Spawners go in numeric order: "Spawner", with no number, comes first, then 2, 3 and 10,
        // where string order would put 10 before 2. They sit on radius 5 at 0°, 22.5°, 45° and
        // 67.5°, for example 5 × cos 67.5° ≈ 1.9134 for Spawner 10.
        Arena(1, 0, "Spawner 10", "Spawner 2", "Spawner", "Spawner 3");
        Run(1);
        AssertNear(new Vector3(1.9134f, 1, 4.6194f), spawners[0].transform.position);
        AssertNear(new Vector3(4.6194f, 1.5f, 1.9134f), spawners[1].transform.position);
        AssertNear(new Vector3(5, 1, 0), spawners[2].transform.position);
        AssertNear(new Vector3(3.5355f, 2, 3.5355f), spawners[3].transform.position);
    }

    [Fact]
    public void WavesFireFromDistinctSpawnersButTheFirstAtTheCameraThenWaitSalveDelay()
    {
        var controller = Arena(8, 0, "Spawner 0", "Spawner 1", "Spawner 2", "Spawner 3");
        // Velocity 0 leaves each fired projectile at its spawner, which lets the check below find
        // the shooting spawner by position.
        Field("min").SetValue(controller, 3);
        Field("max").SetValue(controller, 5);
        var shots = new List<(float time, int spawner)>();
        Watch(20, p =>
        {
            Assert.True(shots.Count > 0 || projectiles.Count(q => q.gameObject.activeSelf) == 1);
            shots.Add((Time.time, Array.FindIndex(spawners, s => (s.transform.position - p.transform.position).magnitude < 1e-4f)));
            AssertNear(Vector3.Normalize(controller.player.transform.position - p.transform.position), p.direction);
        });
        // Chunk(3) cuts the shots into waves of three; each wave, once sorted, must use spawners
        // 1, 2 and 3 and never spawner 0.
        Assert.Equal(new[] { 1, 2, 3, 1, 2, 3 }, shots.Chunk(3).SelectMany(wave => wave.Select(s => s.spawner).Order()));
        // Times are taken relative to the first shot: shots within a wave are 0.5 s (two frames)
        // apart, and the next wave comes 2 s after the last shot of the one before.
        Assert.Equal(new[] { 0, 0.5f, 1, 3, 3.5f, 4 }, shots.Select(s => s.time - shots[0].time));
    }

    // Scripts the difficulty rolls.
    class Rolls(params double[] rolls) : System.Random
    {
        readonly Queue<double> queue = new Queue<double>(rolls);
        public override double NextDouble() => queue.Dequeue();
    }

    [Fact]
    public void EveryFifteenSecondsTheRolledDifficultyValueChangesAndMinStaysAtMostMax()
    {
        var controller = Arena(8, 20, "Spawner 0", "Spawner 1", "Spawner 2", "Spawner 3");
        Run(1);
        Field("rnd").SetValue(controller, new Rolls(0.1, 0.3, 0.1, 0.38, 0.9));
        string Values() => string.Join(" ", new[] { "min", "max", "shotDelay", "salveDelay" }.Select(name => Field(name).GetValue(controller)));
        var seen = new List<string>();
        for (int period = 0; period < 5; period++)
        {
            // Each 15 s period must change exactly one value: max to 3 or 4, then min to 3,
            // shotDelay to 0.45 and salveDelay to 1.39.
            Run(60);
            seen.Add(Values());
        }
        string max = seen[1].Split(' ')[1];
        Assert.Contains(max, new[] { "3", "4" });
        Assert.Equal(new[] { "2 2 0.5 1.5", $"2 {max} 0.5 1.5", $"3 {max} 0.5 1.5", $"3 {max} 0.45 1.5", $"3 {max} 0.45 1.39" }, seen);
    }

    [Fact]
    public void FarAndBlockedProjectilesGoBackToThePoolSoTheWavesGoOn()
    {
        // With one projectile in the pool, a new shot can fire only once it is back; at velocity
        // 20 it moves 5 a frame and leaves the √250 radius within a few frames.
        var controller = Arena(1, 20, "Spawner 0", "Spawner 1", "Spawner 2");
        Field("min").SetValue(controller, 2);
        Field("max").SetValue(controller, 2);
        var hand = new GameObject("Hand");
        hand.AddComponent<OnColl>();
        int fired = 0;
        Watch(40, p => fired++);
        Assert.True(fired >= 4);
        Watch(40, p =>
        {
            fired++;
            // Blocking each shot at once parks it, so the pool must also refill through the hand.
            hand.SendMessage("OnTriggerEnter", p.GetComponent<Collider>());
        });
        Assert.True(fired >= 8);
    }
}
