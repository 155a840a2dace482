/*
 * Scales the shock along local z by the current axle-to-chassis distance over the mesh's starting
 * z length, and points it at the axle.
 */
using UnityEngine;

public class Shock : MonoBehaviour {
	public Transform axlePoint;
	public Transform chassisPoint;
	
	public GameObject shock;
	
	private float startLength;
	
	public GUIText valueTester;

	// Use this for initialization
	void Start () {
		startLength = shock.GetComponent<MeshFilter>().mesh.bounds.size.z;
	}
	
	// Update is called once per frame
	void Update () {
		float currentLength = Vector3.Distance(axlePoint.position, chassisPoint.position);
		
		// Dividing by 1.15 keeps the scale below the raw length ratio.
		float ratio = (currentLength / startLength) / 1.15f;
		
		transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, ratio);
		
		transform.LookAt(axlePoint);
	}
}
