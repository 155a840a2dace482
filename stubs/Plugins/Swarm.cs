// Stand-in for the Swarm service (sign-in, leaderboards, cloud user data, store). It is not
// rebuilt: nobody is ever signed in, the store sells nothing (every item quantity answers 0),
// and cloud user data is kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Swarm
{
	public static bool isEnabled() { return false; }
	public static bool isLoggedIn() { return false; }
	public static void init(int appId, string appAuth) { Debug.Log("Swarm is not available here"); }
	public static void showDashboard() { Debug.Log("Swarm dashboard is not available here"); }
	public static void showStore() { Debug.Log("Swarm store is not available here"); }
}

public static class SwarmLoginManager
{
	// No login ever succeeds, so no listener is ever called.
	public static void addLoginListener(Action<int> listener) { }
}

public static class SwarmLeaderboard
{
	public static void submitScoreAndShowLeaderboard(int leaderboardId, float score) { Debug.Log("Swarm leaderboard is not available here"); }
}

public static class SwarmUserInventory
{
	public static void getItemQuantity(int itemId, Action<int> callback) { callback(0); }
}

public static class SwarmActiveUser
{
	static readonly Dictionary<string, string> userData = new Dictionary<string, string>();

	public static void saveUserData(string key, string data) { userData[key] = data; }

	public static void getUserData(string key, Action<string> callback)
	{
		string data;
		callback(userData.TryGetValue(key, out data) ? data : null);
	}
}
