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
			float hypotenuse1 = transform.localPosition.y - suspension.localPosition.y;
			
			float arc1 = 57.29578f * Mathf.Atan2(hypotenuse1, 1);
			
			transform.localRotation = Quaternion.Euler(new Vector3(0, 0, - arc1));
			
			shockBottom.localPosition = new Vector3(shockBottom.localPosition.x, suspension.localPosition.y, shockBottom.localPosition.z);
			
			valueTester.text = "Pos: " + new Vector3(shockBottom.localPosition.x, suspension.localPosition.y, shockBottom.localPosition.z);
		}
}
