/*
 * Holds game-wide settings in static fields that persist across scene loads: control layout,
 * handedness, sound, medal times, suspension limits and a global scale whose setter also writes
 * the value to a second static field.
 */
using UnityEngine;

public static class GameManager {
	
	public static ControlLayout controlLayout;
	//default value for handedness is right
	public static Handedness handedness = Handedness.Right;
	public static bool soundIsOff;
	
	public static float goldTime, silverTime, bronzeTime;
	
	public static SoftJointLimit front, rear;
	
	public static bool tuningFromGameplay;
	
	private static int globalScale;
	public static int GlobalScale{
		get{
			return globalScale;
		}
		set{
			globalScale = value;
			UI.scaleFactor = globalScale;
		}
	}
}
