/*
 * Raises the tutorial event with its tip number when something enters the trigger, then
 * deactivates itself so it fires only once.
 */
using UnityEngine;

public class Tutorial_Trigger : MonoBehaviour {
	
	public int triggerNumber;

	void OnTriggerEnter () {
		EventManager.FireTutorial(triggerNumber);
		gameObject.SetActive(false);
	}
}
