using UnityEngine;

public class ProjectileSpawner : MonoBehaviour
{
    AudioSource source;
    // Start is called before the first frame update
    void Awake()
    {
        source = GetComponentInChildren<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Shoot(Vector3 target, GameObject projectile)
    {
        Projectile p = projectile.GetComponent<Projectile>();
        p.direction = Vector3.Normalize(target - transform.position);
        // The projectile is moved before activation, so it never shows at its old position.
        projectile.transform.position = transform.position;
        projectile.SetActive(true);
        source.Play();
    }
}
