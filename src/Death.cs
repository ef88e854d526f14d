/*
 * Loads the scene named FinalScene as soon as any collider tagged Projectile enters this object's
 * trigger.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Death : MonoBehaviour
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
            SceneManager.LoadScene("FinalScene");
        }
    }

}
