using UnityEngine;

public class OnColl : MonoBehaviour
{
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnTriggerEnter(Collider collision)
    {
        if (collision.gameObject.tag == "Projectile")
        {
            // Deactivating stops Projectile.Update, so the object stays where it is placed next: past the
            // controller's recycling distance (sqrMagnitude 250), so that it goes back to the pool.
            collision.gameObject.SetActive(false);
            collision.gameObject.transform.position = new Vector3(0,-20,0);
            
        }
    }

}
