/*
 * Any collider entering this object's trigger fires EventManager's finished event.
 */
using UnityEngine;

public class Finish_Trigger : MonoBehaviour {

	void OnTriggerEnter () {
		EventManager.FireFinished();
	}
}
