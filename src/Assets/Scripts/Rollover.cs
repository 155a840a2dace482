/*
 * When the object is not right side up and enters a trigger tagged rock or dirt, it sets
 * wasColliding and starts a coroutine that clears it after three seconds. Further matching entries
 * within that window are ignored. Event handlers are added on enable and removed on disable.
 */
using UnityEngine;
using System.Collections;

public class Rollover : MonoBehaviour {
	
	bool wasColliding;
	
	/// <summary>
	/// Splitting on the space character gives the two tags "rock" and "dirt".
	/// </summary>
	string[] tags = ("rock dirt").Split(" "[0]);
	
	void OnEnable()
	{
		EventManager.OnTurnAround += Reset;
		EventManager.OnReset += Reset;
	}
	
	void OnDisable()
	{
		EventManager.OnTurnAround -= Reset;
		EventManager.OnReset -= Reset;
	}
	
	void Start()
	{
		wasColliding = false;
	}

	void OnTriggerEnter(Collider col)
	{
		if (!transform.IsRightSideUp())
		{
			foreach (string tag in tags)
			{
				if (!wasColliding && col.tag == tag)
				{
					wasColliding = true;
					StopCoroutine("DoTriggerStuff");
					StartCoroutine(DoTriggerStuff());
					
					break;
				}
			} 
		}
	}
	
	void OnTriggerExit(Collider col)
	{
		
	}
	
	IEnumerator DoTriggerStuff()
	{
		yield return new WaitForSeconds(3.0f);
		
		wasColliding = false;
	}
	
	void Reset()
	{
		
	}
	
	void Reset(bool buttonWasPressed)
	{

	}
}
