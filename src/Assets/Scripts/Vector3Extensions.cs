/*
 * Dot products against world axes test facing +z and being upright; perpendicular counts as false.
 */
using UnityEngine;

public static class Vector3Extensions {
	// Forward is down the course, +z
	public static bool IsFacingForward(Transform transform){
		return Vector3.Dot(transform.forward, Vector3.forward) > 0;
	}
	
	public static bool IsRightSideUp(this Transform transform){
		return Vector3.Dot(transform.up, Vector3.up) > 0;
	}
}
