/*
 * Keeps a running point total for the current run and shares it in three ways: a static mirror
 * field, the OnPoints event, and a message sent to a GUI object found by name.
 */
using UnityEngine;

public static class PointsStatic {
	public static int points = 0;
}

public class Points : MonoBehaviour {
	private int points;
	
	
	void OnEnable(){
		EventManager.OnAddPoints += AddPoints;
	}
	
	void OnDisable(){
		EventManager.OnAddPoints -= AddPoints;
	}
	
	// Use this for initialization
	void Start () {
		// Resets the total at scene start, but PointsStatic.points keeps its old value until the
		// first addition.
		points = 0;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void AddPoints(int newPoints){
		points += newPoints;
		PointsStatic.points = points;
		EventManager.FirePoints(points);
		// GameObject.Find searches by name and returns null if no object has that name;
		// SendMessage calls GetPoints on that object's components.
		GameObject.Find("GUI Start Finish").SendMessage("GetPoints", points);
	}
}
