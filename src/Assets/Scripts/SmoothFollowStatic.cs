// Read by the follow camera, which PlayerCar1 eases between 1 and 2
public static class SmoothFollowStatic {
	public static float distanceModifier = 1;
}
