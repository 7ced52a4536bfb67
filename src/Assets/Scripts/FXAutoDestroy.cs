using UnityEngine;

public class FXAutoDestroy : MonoBehaviour {
	
	// PRIVATE
	private ParticleSystem ps;
	
	// Use this for initialization
	void Awake () {
		ps = GetComponent<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () {
		// Removes the effect object once all its particles have finished.
		if(!ps.IsAlive()) {
			Destroy(gameObject);
		}
	}
}
