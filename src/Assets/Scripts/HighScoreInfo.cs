/// <summary>
/// Holds a time value together with the text shown for it.
/// </summary>
public class HighScoreInfo {
	public float time;
	public string timeString;
}
