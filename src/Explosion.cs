using UnityEngine;

public class Explosion : MonoBehaviour {

    ParticleSystem ps;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        if (ps == null)
        {
            ps = GetComponent<ParticleSystem>();
        }
        // Removes the object once all particles have ended.
        if (!ps.IsAlive())
        {
            Destroy(gameObject);
        }
    }
}
