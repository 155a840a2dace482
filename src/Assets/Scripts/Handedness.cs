// In the order of the handedness button's states: "righty.png", "lefty.png"
public enum Handedness {
	Right,
	Left
}
