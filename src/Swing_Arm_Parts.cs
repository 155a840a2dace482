/*
 * Each frame this rotates the arm about z by the arctangent of its height above the suspension
 * over a fixed run of 1. It moves the shock bottom to the suspension's height and shows that
 * position in a GUI text.
 */
using UnityEngine;

public class Swing_Arm_Parts : MonoBehaviour {
		public Transform suspension;
		public Transform tire;
		
		public Transform shockBottom;
		
		public Transform vehicleMain;
		
		public GUIText valueTester;
	
		// Use this for initialization
		void Start () {
		
		}
		
		// Update is called once per frame
		void Update () {		
			float heightDifference = transform.localPosition.y - suspension.localPosition.y;
			
			// For example, a height difference of 1 gives 45°, which is applied as -45.
			float angle = Mathf.Rad2Deg * Mathf.Atan2(heightDifference, 1);
			
			transform.localRotation = Quaternion.Euler(new Vector3(0, 0, - angle));
			
			shockBottom.localPosition = new Vector3(shockBottom.localPosition.x, suspension.localPosition.y, shockBottom.localPosition.z);
			
			valueTester.text = "Pos: " + new Vector3(shockBottom.localPosition.x, suspension.localPosition.y, shockBottom.localPosition.z);
		}
}
