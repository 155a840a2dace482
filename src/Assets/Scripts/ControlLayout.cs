// In the order of the layout button's states: "split.png", "sameside.png", "stacked.png"
public enum ControlLayout {
	Split,
	SameSide,
	Stacked
}
