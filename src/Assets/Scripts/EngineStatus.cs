/// <summary>
/// Bundles an engine rpm value with whether the throttle is down.
/// </summary>
public struct EngineStatus {
	public float rpm;
	public bool isThrottleDown;
}
