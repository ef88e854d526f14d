/*
 * Sorts the spawners tagged Spawner by the number in their names, places them on a quarter circle,
 * and pools every projectile inactive. A coroutine fires volleys at the player camera from
 * distinct spawners. Update returns distant projectiles to the pool and, every 15 seconds, raises
 * one difficulty setting at random.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using UnityEngine;

public class ProjectileSpawnerController : MonoBehaviour
{
    private List<GameObject> projectileSpawner;
    /// <summary>
    /// These are inclusive bounds on shots per volley, and Update keeps min no greater than max.
    /// </summary>
    private int min = 1;
    private int max = 1;
    private Queue<GameObject> projectilePool;
    private Queue<GameObject> activeProjectiles;
    private float shotDelay = 0.5f;
    private float salveDelay = 1.5f;
    private System.Random rnd;
    public Camera player;
    private Coroutine _shootingRoutine;
    private float timer;
    private const float diffIncreaseDelay = 15f;     //Time interval in seconds between difficulty increase


    void Start()
    {
        projectileSpawner = new List<GameObject>(GameObject.FindGameObjectsWithTag("Spawner"));
        // Sorts by the first run of digits in each name, with a name holding no digits counting as
        // 0, so Spawner2 comes before Spawner10.
        projectileSpawner.Sort(delegate (GameObject a, GameObject b)
        {
            Regex reg = new Regex("\\d+");
            Match matchA = reg.Match(a.name);
            Match matchB = reg.Match(b.name);
            int numA = matchA.Success ? Convert.ToInt32(matchA.Value) : 0;
            int numB = matchB.Success ? Convert.ToInt32(matchB.Value) : 0;
            if (numA < numB)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        });

        //change spawn positions
        int i = 0;
        foreach (GameObject spawner in projectileSpawner)
        {
            // Spawners sit on a radius-5 quarter circle at heights 1, 1.5, 2 in turn; with 4
            // spawners, i=1 gives angle π/8, about (4.62, 1.5, 1.91).
            spawner.transform.position = new Vector3(5 * MathF.Cos(MathF.PI / 2 * i / projectileSpawner.Count), 1 + (i % 3) * 0.5f, 5 * MathF.Sin(MathF.PI / 2 * i / projectileSpawner.Count));
            i++;
        }

        //setup projectile pool
        projectilePool = new Queue<GameObject>(GameObject.FindGameObjectsWithTag("Projectile"));
        foreach (GameObject projectile in projectilePool)
        {
            projectile.SetActive(false);
        }
        activeProjectiles = new Queue<GameObject>();
        rnd = new System.Random();
        // The coroutine starts only after the pool is filled, because every shot dequeues from it.
        _shootingRoutine = StartCoroutine(ShootingRoutine());
    }

    void Update()
    {
        timer += Time.deltaTime;
        if (timer >= diffIncreaseDelay) 
        {
            // Roll whether to raise the min value (15%), the max value (20%), shot frequency (5%) or wave frequency (60%)
            double chance = rnd.NextDouble();
            if (chance < 0.15) {
                // Raising min past max lifts max too, so min=1, max=1 becomes 2, 2 and
                // rnd.Next(min, max + 1) stays valid.
                if(min + 1 > max) {
                    max += 1;
                }
                min += 1;
            } else if (chance < 0.35) {
                // Next(1, 3) excludes 3, so max grows by 1 or 2.
                max += rnd.Next(1, 3);
            } else if (chance < 0.4) {
                if(shotDelay > 0.05f){
                    shotDelay -= 0.05f;
                }
            } else {
                if(salveDelay > 0.25f){
                    // Starting from 1.5, this reaches about 0.18 after twelve steps and then
                    // stops.
                    salveDelay -= 0.11f;
                }
            }
            timer = 0;
        }

        //deactivation of off-screen projectiles
        while (activeProjectiles.Count != 0 && activeProjectiles.Peek().transform.position.sqrMagnitude > 250)
        {
            GameObject projectile = activeProjectiles.Dequeue();
            projectile.SetActive(false);
            projectilePool.Enqueue(projectile);
        }
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    private IEnumerator ShootingRoutine()
    {
        while (true)
        {
            // Adding 1 makes max inclusive, and the cap keeps the volley within the distinct
            // indices 1 to Count-1 drawn below.
            int number = Math.Min(rnd.Next(min, max + 1), projectileSpawner.Count - 1);
            List<int> usedSpawner = new();
            for (int shotsFired = 0; shotsFired < number; shotsFired++)
            {
                int r = rnd.Next(1, projectileSpawner.Count);
                if (usedSpawner.Contains(r))
                {
                    // A repeated index is redrawn, so each shot in a volley comes from a different
                    // spawner.
                    shotsFired--;
                    continue;
                }
                else
                {
                    usedSpawner.Add(r);
                }
                // With the pool empty, the shot waits a frame at a time until a projectile comes back.
                while (projectilePool.Count == 0)
                {
                    yield return null;
                }
                projectileSpawner[r].GetComponent<ProjectileSpawner>().Shoot(player.transform.position, GetInactiveProjectile());
                yield return new WaitForSeconds(shotDelay);
            }
            yield return new WaitForSeconds(salveDelay);
        }
    }

    private GameObject GetInactiveProjectile()
    {
        GameObject projectile = projectilePool.Dequeue();
        activeProjectiles.Enqueue(projectile);
        return projectile;
    }
}
