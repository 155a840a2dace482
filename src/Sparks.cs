using UnityEngine;
using System.Collections;

// This will kill the particle object after one second
public class Sparks : MonoBehaviour {
	/// <summary>
	/// The one second counts from Start, after the object is created.
	/// </summary>
	IEnumerator KillTimer() {
		// Wait for 1 second
		yield return new WaitForSeconds(1);
		// Destroy self
		Destroy(gameObject);
	}

	// Use this for initialization
	void Start () {
		StartCoroutine(KillTimer());
	}
}
