/*
 * Tracks which levels are unlocked and stores that state in PlayerPrefs as one comma-separated
 * string under "LevelStates". Its keys are 1-based level numbers, one bool for each level. Levels
 * must be assigned before Init runs, because NumberOfLevels is taken from its count. UnlockLevel
 * and IsLevelUnlocked read and write the dictionary that Init fills, and every change is written
 * back to PlayerPrefs straight away.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public static class LevelManager {
	
	public static int LevelToLoad = (int)Level.MainMenu;
	public static int NumberOfLevels;
	public static int RegionMultiplier = 0;
	public static List<GameObject> Levels;
	public static int[] leaderboardId = new int[6];

	private static Dictionary<int, bool> Level_States;

	private static Dictionary<string, int> Current_Level_Scene_Index;
	
	/// <summary>
	/// Index 0 of leaderboardId is never set, so it stays 0; SaveManager indexes this array by
	/// LevelToLoad.
	/// </summary>
	public static void Init(){
		leaderboardId[1] = 7217;
		leaderboardId[2] = 7219;
		leaderboardId[3] = 7221;
		leaderboardId[4] = 7223;
		leaderboardId[5] = 7225;
		
		Level_States = new Dictionary<int, bool>();
		NumberOfLevels = Levels.Count;
		if(PlayerPrefs.HasKey("LevelStates")){
			if(PlayerPrefs.GetString("LevelStates").Length > 0){
				char[] split = {','};
				string[] levelStateStrings = PlayerPrefs.GetString("LevelStates").Split(split);
				// The first stored entry becomes level 1.
				for(int i = 1; i <= levelStateStrings.Length; i ++){
					Level_States.Add(i, bool.Parse(levelStateStrings[i - 1]));
				}
				// Levels added after the string was saved are padded as unlocked. For example, a
				// stored "True,False" with 4 levels becomes True,False,True,True and is saved
				// again. A longer stored string is kept as it is.
				if(Level_States.Count < NumberOfLevels){
					for(int i = Level_States.Count + 1; i <= NumberOfLevels; i++){
						Level_States.Add(i, true);
					}
					StringBuilder levelStrings = new StringBuilder();
					for (int i = 1; i <= Level_States.Count; i++) {
						// A bool concatenated with a string gives "True" or "False", which
						// bool.Parse accepts when the string is read back.
						levelStrings.Append(IsLevelUnlocked(i) + ",");
					}
					levelStrings.Remove(levelStrings.Length - 1, 1); // Strip trailing comma delimiter
					PlayerPrefs.SetString("LevelStates", levelStrings.ToString());
				}
			}else{
				BuildNew(NumberOfLevels);
			}
		}else{
			BuildNew(NumberOfLevels);
		}
	}

	/// <summary>
	/// Only level 1 starts unlocked. For 3 levels it writes "True,False,False".
	/// </summary>
	public static void BuildNew(int totalLevelCount){
		StringBuilder levelStrings = new StringBuilder();
		for (int i = 1; i <= totalLevelCount; i++) {
			if (i == 1){
				levelStrings.Append(true + ",");
				Level_States.Add(i, true);
			}
			else{
				levelStrings.Append(false + ",");
				Level_States.Add(i, false);
			}
		}

		levelStrings.Remove(levelStrings.Length - 1, 1); // Strip trailing comma delimiter
		
		PlayerPrefs.SetString("LevelStates", levelStrings.ToString());
	}
	
	public static void UnlockLevel(int levelNumber){
		if(levelNumber > NumberOfLevels){
			return;
		}
		StringBuilder levelStrings = new StringBuilder();
		Level_States[levelNumber] = true;
		for (int i = 1; i <= Level_States.Count; i++) {
			levelStrings.Append(IsLevelUnlocked(i) + ",");
		}

		levelStrings.Remove(levelStrings.Length - 1, 1); // Strip trailing comma delimiter
		
		PlayerPrefs.SetString("LevelStates", levelStrings.ToString());
	}
	
	/// <summary>
	/// TryGetValue sets state to false for a missing key, so an unknown level counts as locked.
	/// </summary>
	public static bool IsLevelUnlocked(int levelNumber){
		bool state = false;
		Level_States.TryGetValue(levelNumber, out state);
		return state;
	}
	
	/// <summary>
	/// Any other region name leaves RegionMultiplier at its previous value.
	/// </summary>
	public static void ChangeRegion(string regionNumber){
		switch(regionNumber){
		case "Region1":
			RegionMultiplier = 0;
			break;

		case "Region2":
			RegionMultiplier = 4;
			break;

		case "Region3":
			RegionMultiplier = 8;
			break;
		}
	}
	
	/// <summary>
	/// Returns the live dictionary, not a copy, so changes a caller makes alter the state but are
	/// not saved to PlayerPrefs.
	/// </summary>
	public static Dictionary<int, bool> GetLevelStates(){
		return Level_States;
	}
}
