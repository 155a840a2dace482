// Scene indexes: the splash is 0, the main menu 1
public enum Level {
	MainMenu = 1
}
