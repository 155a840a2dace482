/// <summary>
/// Formats seconds as minutes:seconds.milliseconds; for example, 75.5 gives 1:15.500.
/// </summary>
public static class Utilities {
	// m:ss.fff
	public static string CalcTimeString(float seconds){
		System.TimeSpan time = System.TimeSpan.FromSeconds(seconds);
		return string.Format("{0:D1}:{1:D2}.{2:D3}", (int)time.TotalMinutes, time.Seconds, time.Milliseconds);
	}
}
