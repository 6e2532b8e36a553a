using UnityEngine;

//Destroy the gameobject if all the particle systems are stopped.
public class ParticleAutoDestruction : MonoBehaviour {
    ParticleSystem[] particleSystems;

	// Use this for initialization
	void Start () 
	{
		particleSystems = GetComponentsInChildren<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () {
        // Stays true only when every system is stopped. With no child systems the object is
        // destroyed on the first Update.
        bool alive = true;
        foreach (ParticleSystem ps in particleSystems)
        {
            if (!ps.isStopped)
            {
                alive = false;
            }
        }
        if (alive)
        {
            GameObject.Destroy(gameObject);
        }
	}
}
