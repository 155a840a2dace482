/*
 * Reads and writes per-level saved data through PlayerPrefs: suspension tuning, record times, and
 * name and car strings. It also syncs record times with the Swarm cloud service. Keys are built as
 * a prefix plus the level index, such as "RecordTime3". A record counts as present when its
 * "RecordTimeString" key exists. Times are stored as integer milliseconds, and GetTime and SetTime
 * convert to and from seconds.
 */
using UnityEngine;
using System;

public static class SaveManager {
	/// <summary>
	/// Keys are cleared to empty or zero rather than deleted. Afterwards GetTime returns 0 rather
	/// than -1, and GetTimeString returns an empty string, because the RecordTimeString keys still
	/// exist.
	/// </summary>
	public static void ResetPlayerPrefs(){
		for(int i = 1; i <= LevelManager.NumberOfLevels; i++){
			PlayerPrefs.SetString(string.Format("Tuning{0}", i), string.Empty);
			string recordTimeString = string.Format("RecordTime{0}", i);
			PlayerPrefs.SetInt(recordTimeString, 0);
			recordTimeString = string.Format("RecordTimeString{0}", i);
			PlayerPrefs.SetString(recordTimeString, string.Empty);
		}
	}

	/// <summary>
	/// The expected format is four comma-separated floats, as written by SetTuning. If no tuning is
	/// saved for this index, it uses the previous index's tuning, and failing that the fixed
	/// defaults.
	/// </summary>
	public static TuningValues GetTuning(int tuningIndex){
		if(PlayerPrefs.GetString(string.Format("Tuning{0}", tuningIndex)).Length > 0){
			string saveTuningString = string.Format("Tuning{0}", tuningIndex);
			string tuningSaveString = PlayerPrefs.GetString(saveTuningString);
			
			char[] split = {','};
			string[] values = tuningSaveString.Split(split);
			
			TuningValues tuning = new TuningValues();
			
			tuning.frontStiffness = float.Parse(values[0]);
			tuning.frontDampening = float.Parse(values[1]);
			tuning.rearStiffness = float.Parse(values[2]);
			tuning.rearDampening = float.Parse(values[3]);
			
			return tuning;			
		}else if(PlayerPrefs.GetString(string.Format("Tuning{0}", tuningIndex - 1)).Length > 0){
			string saveTuningString = string.Format("Tuning{0}", tuningIndex - 1);
			string tuningSaveString = PlayerPrefs.GetString(saveTuningString);
			
			char[] split = {','};
			string[] values = tuningSaveString.Split(split);
			
			TuningValues tuning = new TuningValues();
			
			tuning.frontStiffness = float.Parse(values[0]);
			tuning.frontDampening = float.Parse(values[1]);
			tuning.rearStiffness = float.Parse(values[2]);
			tuning.rearDampening = float.Parse(values[3]);
			
			return tuning;			
		}else{
			TuningValues tuning = new TuningValues();
			
			tuning.frontStiffness = 1800;
			tuning.frontDampening = 37;
			tuning.rearStiffness = 1800;
			tuning.rearDampening = 37;
			
			return tuning;
		}
	}

	public static bool GetPlayedBefore(){
		if(PlayerPrefs.HasKey("PlayedBefore")){
			return true;
		}else{
			return false;
		}
	}

	public static void LoadScoresFromCloud() {
		for (int i = 1; i <= LevelManager.NumberOfLevels; i++) {
			// The copy is needed because a for loop has a single variable i shared by all
			// iterations, and each callback must keep its own level number.
			int levelIndex = i;
			string cloudTimeName = "level" + levelIndex + "time";
			SwarmActiveUser.getUserData(cloudTimeName, (responseData) => {
				if(responseData != null){
					float newTime = float.Parse (responseData);
					float currentTime = GetTime(levelIndex);
					// The cloud time replaces the local one when it is faster or when no local
					// time exists, that is when GetTime gave -1 or, after a reset, 0.
					if(newTime < currentTime || currentTime <= 0){
						SetTime(levelIndex, newTime);
						SetTimeString(levelIndex, Utilities.CalcTimeString(newTime));
					}
				}
			});
		}
	}

	public static float GetTime(int recordIndex){
		string recordTimeString = string.Format("RecordTimeString{0}", recordIndex);
		if(PlayerPrefs.HasKey(recordTimeString)){
			string recordString = string.Format("RecordTime{0}", recordIndex);
			// For example, a stored 83456 becomes 83.456 seconds.
			float recordTime = PlayerPrefs.GetInt(recordString)/1000f;
			return recordTime;
		}else{
			// -1 means no record, and callers treat any value of 0 or below as empty.
			return -1;
		}
	}

	public static string GetTimeString(int recordIndex){
		string recordTimeString = string.Format("RecordTimeString{0}", recordIndex);
		if(PlayerPrefs.HasKey(recordTimeString)){
			return PlayerPrefs.GetString(recordTimeString);
		}else{
			return "-:--.---";
		}
	}

	public static string GetNameString(int recordIndex){
		string recordTimeString = string.Format("RecordTimeString{0}", recordIndex);
		if(PlayerPrefs.HasKey(recordTimeString)){
			string recordString = string.Format("NameString{0}", recordIndex);
			return PlayerPrefs.GetString(recordString);
		}else{
			return "--------";
		}
	}

	public static string GetCarString(int recordIndex){
		string recordTimeString = string.Format("RecordTimeString{0}", recordIndex);
		if(PlayerPrefs.HasKey(recordTimeString)){
			string recordString = string.Format("CarString{0}", recordIndex);
			return PlayerPrefs.GetString(recordString);
		}else{
			return "--------";
		}
	}

	/// <summary>
	/// Fills only the time fields; name and car strings are read separately.
	/// </summary>
	public static HighScoreInfo GetHighScoreInfo(int recordIndex){
		HighScoreInfo scoreInfo = new HighScoreInfo();
		scoreInfo.time = GetTime(recordIndex);
		scoreInfo.timeString = GetTimeString(recordIndex);
		return scoreInfo;
	}
	
	/// <summary>
	/// Returns true when the "Donated" key exists or when any of the four item-quantity callbacks
	/// has set hasDonated before the final check runs.
	/// </summary>
	public static bool GetPlayerDonated(){
		bool hasDonated = false;
		SwarmUserInventory.getItemQuantity(869, (responseData) => {
			if(responseData > 0){
				hasDonated = true;
			}
		});
		SwarmUserInventory.getItemQuantity(871, (responseData) => {
			if(responseData > 0){
				hasDonated = true;
			}
		});
		SwarmUserInventory.getItemQuantity(873, (responseData) => {
			if(responseData > 0){
				hasDonated = true;
			}
		});
		SwarmUserInventory.getItemQuantity(875, (responseData) => {
			if(responseData > 0){
				hasDonated = true;
			}
		});
		if(PlayerPrefs.HasKey("Donated") || hasDonated){
			return true;
		}
		return false;
		
	}
	
	public static void SetPlayedBefore(){
		PlayerPrefs.SetInt("PlayedBefore", 1);
	}
	
	public static void SetTuning(int tuningIndex, float frontStiffness, float frontDampening, float rearStiffness, float rearDampening){
		string saveTuningString = string.Format("Tuning{0}", tuningIndex);
		string tuningSaveString = string.Format("{0},{1},{2},{3}", frontStiffness, frontDampening, rearStiffness, rearDampening);
		PlayerPrefs.SetString(saveTuningString, tuningSaveString);
	}
	
	public static void SetTime(int recordIndex, float time){
		string recordString = string.Format("RecordTime{0}", recordIndex);
		// Truncates to whole milliseconds; for example, 83.4567 s is stored as 83456.
		time *= 1000f;
		PlayerPrefs.SetInt(recordString, (int)time);
	}
	
	public static void SetTimeString(int recordIndex, string time){
		string recordTimeString = string.Format("RecordTimeString{0}", recordIndex);
		PlayerPrefs.SetString(recordTimeString, time);
	}
	
	public static void SetNameString(int recordIndex, string name){
		string recordString = string.Format("NameString{0}", recordIndex);
		PlayerPrefs.SetString(recordString, name);
	}
	
	public static void SetCarString(int recordIndex, string car){
		string recordString = string.Format("CarString{0}", recordIndex);
		PlayerPrefs.SetString(recordString, car);
	}

	public static void SetHighScoreInfo(HighScoreInfo scoreInfo){
		int recordIndex = LevelManager.LevelToLoad;
		// Saves locally when no record exists or the new time is faster. The cloud save and the
		// leaderboard submit below run whether or not the local record changed.
		if(GetTime(recordIndex) <= 0 || scoreInfo.time < GetTime(recordIndex) || !PlayerPrefs.HasKey(string.Format("RecordTimeString{0}", recordIndex))){
			SetTime(recordIndex, scoreInfo.time);
			SetTimeString(recordIndex, scoreInfo.timeString);
		}
		
		if(Swarm.isLoggedIn()){
			string cloudTimeName = "level" + recordIndex + "time";
			SwarmActiveUser.saveUserData(cloudTimeName, scoreInfo.time.ToString());
			SwarmLeaderboard.submitScoreAndShowLeaderboard(LevelManager.leaderboardId[LevelManager.LevelToLoad], scoreInfo.time);
		}
	}
	
	public static void SetDonated(){
		PlayerPrefs.SetInt("Donated", 1);
	}
}
