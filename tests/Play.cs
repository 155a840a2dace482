using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game through the example's host as a player would: each Play is a new run of the
// program from empty PlayerPrefs; Restart is the next run, with the PlayerPrefs file kept.
public sealed class Play : IDisposable
{
	/// <summary>
	/// Each Play has its own prefs file, so runs never share PlayerPrefs; Dispose deletes it.
	/// </summary>
	readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
	readonly StringWriter output = new StringWriter();
	readonly int width, height;
	Game game;

	public Play(int width = 960, int height = 640)
	{
		this.width = width;
		this.height = height;
		Start();
	}

	public void Restart()
	{
		// Saved first so the next run reads what this one wrote.
		PlayerPrefs.Save();
		Start();
	}

	// The game's static classes as a new process has them: their values at the first start.
	static Dictionary<FieldInfo, object> statics;

	void Start()
	{
		if (statics == null)
		{
			statics = new Dictionary<FieldInfo, object>();
			foreach (Type type in typeof(GameManager).Assembly.GetTypes().Where(t => t.IsAbstract && t.IsSealed))
			{
				// Constants are skipped: setting a literal field throws.
				foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) if (!f.IsLiteral) statics[f] = f.GetValue(null);
			}
		}
		// Every start puts the static fields back to these values, so no run sees what an earlier
		// one left.
		foreach (KeyValuePair<FieldInfo, object> field in statics) field.Key.SetValue(null, field.Value);
		game = new Game(output, width, height, prefs);
	}

	public bool Quit { get { return game.Quit; } }

	public string Do(params string[] commands)
	{
		int from = output.GetStringBuilder().Length;
		foreach (string command in commands) game.Run(command);
		string said = output.ToString().Substring(from);
		// Any exception written to the output fails the test, with the output as the message.
		Assert.False(said.Contains("Exception"), said);
		return said;
	}

	public string Screen() { return Do("screen"); }

	public void Dispose() { File.Delete(prefs); }

	public Play Home() { Do("wait 3.6"); return this; }

	// Home, then through the handbook that a new player's first Begin opens, to the courses.
	public Play Courses()
	{
		Home().Do("tap begin.png", "wait 1.1");
		// Only a new player's first Begin opens the handbook; after that Begin leads straight to
		// the courses.
		if (Screen().Contains("RacersHandbookOpen.png")) Do("tap RacersHandbookOpen.png", "tap RacersHandbookOpen.png", "tap RacersHandbookOpen.png", "wait 1.1", "tap begin.png", "wait 1.1");
		return this;
	}

	public Play Tuning() { Courses().Do("tap continue.png", "wait 1.1"); return this; }

	public Play Race() { Tuning().Do("tap continue.png", "wait 1.1"); return this; }

	// The race started and counted down to Go.
	public Play Racing() { Race().Do("tap Start.png", "wait 4.1"); return this; }
}
