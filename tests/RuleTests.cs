/*
 * Checks the rules the jobs rest on: course states growing and unlocking, medal times, tuning
 * fallback, best and cloud times, skin cycling, locked courses, tuning locks, Escape navigation,
 * event-handler cleanup, the tips preference and UI scale from screen width. Several tests reach
 * Home and then change PlayerPrefs or call SaveManager directly. Some restart the Play so that the
 * next run reads the changed save.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

// The rules that the jobs rest on, related cases together.
public class RuleTests
{
	/// <summary>
	/// Returns the name of the main GUI skin material's texture, which tells the tests which skin
	/// is active.
	/// </summary>
	static string Skin() { return GameObject.Find("Main GUI").GetComponent<MainGUI2>().skinMaterial.mainTexture.name; }

	[Fact]
	public void LevelStatesShorterThanTheCoursesGetTheNewCoursesUnlocked()
	{
		using (Play play = new Play())
		{
			play.Home();
			// A save listing two courses is padded with True for the three new ones, so after a
			// restart only course 2 stays locked.
			PlayerPrefs.SetString("LevelStates", "True,False");
			play.Restart();
			string courses = play.Courses().Screen();
			Assert.Equal("True,False,True,True,True", PlayerPrefs.GetString("LevelStates"));
			Assert.Equal(1, courses.Split("text \"Locked\"").Length - 1);
			Assert.Contains("text \"Course 5\"", courses);
		}
	}

	[Fact]
	public void AMedalOnTheLastCourseUnlocksNothingMore()
	{
		using (Play play = new Play())
		{
			play.Home();
			// With every course unlocked, the fifth course is selected and raced, and a gold there
			// shows no Next Race and leaves the saved states unchanged.
			PlayerPrefs.SetString("LevelStates", "True,True,True,True,True");
			play.Restart();
			play.Courses().Do("tap levelButtonUp.png 4", "tap continue.png", "wait 1.1", "tap continue.png", "wait 1.1", "tap Start.png", "wait 4.1");
			Assert.Equal(5, LevelManager.LevelToLoad);
			string finish = play.Do("trigger \"LEVEL Finish Line\"", "wait 3", "screen");
			Assert.Contains("Gold Medal Earned", finish);
			Assert.DoesNotContain("nextrace.png", finish);
			Assert.Equal("True,True,True,True,True", PlayerPrefs.GetString("LevelStates"));
		}
	}

	/// <summary>
	/// Against course 1's medal times of 0:45, 1:00 and 1:20, 50 seconds earns silver and 70 earns
	/// bronze, while 81 earns nothing and leaves course 2 locked.
	/// </summary>
	[Theory]
	[InlineData(50, "Silver", true)]
	[InlineData(70, "Bronze", true)]
	[InlineData(81, "No", false)]
	public void SlowerTimesEarnLesserMedalsAndOnlyAMedalUnlocksTheNextCourse(int seconds, string medal, bool unlocked)
	{
		using (Play play = new Play())
		{
			string finish = play.Racing().Do("wait " + seconds, "trigger \"LEVEL Finish Line\"", "wait 3", "screen");
			Assert.Contains(medal + " Medal Earned", finish);
			Assert.Equal(unlocked, LevelManager.IsLevelUnlocked(2));
			Assert.Equal(unlocked, finish.Contains("sprite nextrace.png"));
		}
	}

	[Fact]
	public void TuningFallsBackToTheCourseBeforeThenToTheDefault()
	{
		using (Play play = new Play())
		{
			play.Home();
			// A course with no saved tuning takes the one saved for the course before it, else the
			// default 1800, 37, 1800, 37. Course 3 gets the default because course 2 has none
			// saved, so the fallback looks back only one course. ResetPlayerPrefs clears saved
			// tunings.
			TuningValues fresh = SaveManager.GetTuning(2);
			Assert.Equal(new[] { 1800f, 37, 1800, 37 }, new[] { fresh.frontStiffness, fresh.frontDampening, fresh.rearStiffness, fresh.rearDampening });
			SaveManager.SetTuning(1, 3000, 50, 2500, 40);
			TuningValues before = SaveManager.GetTuning(2);
			Assert.Equal(new[] { 3000f, 50, 2500, 40 }, new[] { before.frontStiffness, before.frontDampening, before.rearStiffness, before.rearDampening });
			Assert.Equal(1800, SaveManager.GetTuning(3).frontStiffness);
			SaveManager.SetTuning(5, 3000, 50, 2500, 40);
			SaveManager.ResetPlayerPrefs();
			Assert.Equal(1800, SaveManager.GetTuning(2).frontStiffness);
			Assert.Equal(1800, SaveManager.GetTuning(5).frontStiffness);
		}
	}

	[Fact]
	public void ABestTimeIsKeptOnlyWhenBetter()
	{
		using (Play play = new Play())
		{
			play.Home();
			// SetHighScoreInfo takes no course number, so the test sets LevelToLoad to 1 first. An
			// unset course reads -1 and -:--.---; storing 40 and then 50 keeps 40, while 30.5
			// replaces it together with its string.
			LevelManager.LevelToLoad = 1;
			Assert.Equal(-1, SaveManager.GetTime(1));
			Assert.Equal("-:--.---", SaveManager.GetTimeString(1));
			SaveManager.SetHighScoreInfo(new HighScoreInfo { time = 40, timeString = "0:40.000" });
			SaveManager.SetHighScoreInfo(new HighScoreInfo { time = 50, timeString = "0:50.000" });
			Assert.Equal(40, SaveManager.GetTime(1));
			SaveManager.SetHighScoreInfo(new HighScoreInfo { time = 30.5f, timeString = "0:30.500" });
			Assert.Equal(30.5f, SaveManager.GetHighScoreInfo(1).time);
			Assert.Equal("0:30.500", SaveManager.GetHighScoreInfo(1).timeString);
		}
	}

	[Fact]
	public void ACloudTimeReplacesOnlyAWorseOrMissingLocalOne()
	{
		using (Play play = new Play())
		{
			play.Home();
			// Course 1's local 40 is worse than the cloud's 35.25 and is replaced, course 2's 30
			// is better and kept, and course 3, which has no local time, takes 35.25, written as
			// 0:35.250.
			SwarmActiveUser.saveUserData("level1time", "35.25");
			SwarmActiveUser.saveUserData("level2time", "35.25");
			SwarmActiveUser.saveUserData("level3time", "35.25");
			SaveManager.SetTime(1, 40);
			SaveManager.SetTimeString(1, "0:40.000");
			SaveManager.SetTime(2, 30);
			SaveManager.SetTimeString(2, "0:30.000");
			SaveManager.LoadScoresFromCloud();
			Assert.Equal("0:35.250", SaveManager.GetTimeString(1));
			Assert.Equal(35.25f, SaveManager.GetTime(1));
			Assert.Equal("0:30.000", SaveManager.GetTimeString(2));
			Assert.Equal(35.25f, SaveManager.GetTime(3));
		}
	}

	[Fact]
	public void SkinsCycleThroughTheFreeOnesUnlessThePlayerDonated()
	{
		using (Play play = new Play())
		{
			// Without a donation, skins 1 to 3 wrap in both directions: up from 3 gives 1, and
			// down from 1 gives 3.
			play.Tuning().Do("tap skinUp.png", "tap skinUp.png");
			Assert.Equal("skin 3", Skin());
			play.Do("tap skinUp.png");
			Assert.Equal("skin 1", Skin());
			play.Do("tap skinDown.png");
			Assert.Equal("skin 3", Skin());
			Assert.False(SaveManager.GetPlayerDonated());

			// After donating, up from 3 reaches skin 4, and four steps down from 4 wrap to skin 8,
			// so donors cycle through eight skins.
			SaveManager.SetDonated();
			Assert.True(SaveManager.GetPlayerDonated());
			play.Do("tap skinUp.png");
			Assert.Equal("skin 4 (donors)", Skin());
			play.Do("tap skinDown.png", "tap skinDown.png", "tap skinDown.png", "tap skinDown.png");
			Assert.Equal("skin 8 (donors)", Skin());
		}
	}

	[Fact]
	public void ALockedCourseStaysUnselected()
	{
		using (Play play = new Play())
		{
			// Course 2 is still locked on a fresh save, so tapping it keeps course 1 selected,
			// showing course 1's empty best time.
			string courses = play.Courses().Do("tap levelButtonUp.png 1", "screen");
			Assert.Equal(1, LevelManager.LevelToLoad);
			Assert.Contains("sprite levelButton.png (x:415,", courses);
			Assert.Contains("sprite levelButtonUp.png (x:443,", courses);
			Assert.Contains("text \"Best Time: -:--.---\"", courses);
		}
	}

	[Fact]
	public void ALockToggleTiesFrontAndRear()
	{
		using (Play play = new Play())
		{
			// While unlocked, the stiffness drag moves the front to 54% and leaves the rear at
			// 32%. After locking, one drag sets both to 72%, and the rear joint follows with
			// spring 4000.
			play.Tuning().Do("hold trackSTIFFNESS.png 0.5 0.2 2");
			Assert.Contains("text \"54%\"", play.Screen());
			Assert.Contains("text \"32%\"", play.Screen());
			play.Do("tap unlocked.png 1", "hold trackSTIFFNESS.png 0.7 0.2 2");
			Assert.Contains("sprite locked.png", play.Screen());
			Assert.Equal(2, play.Screen().Split("text \"72%\"").Length - 1);
			Assert.Contains("linearLimit = (spring 4000,", play.Do("inspect \"susp rear\""));
		}
	}

	[Fact]
	public void EscapeGoesBackOneMenuScreen()
	{
		using (Play play = new Play())
		{
			// Escape steps back one screen at a time: options to home, controls to options, tuning
			// to courses and courses to home, and it does not quit from any of these screens.
			Assert.Contains("sprite begin.png", play.Home().Do("tap options.png", "wait 1.1", "key escape", "wait 1.1", "screen"));
			Assert.Contains("sprite soundon.png", play.Do("tap options.png", "wait 1.1", "tap controls.png", "wait 1.1", "key escape", "wait 1.1", "screen"));
			Assert.Contains("sprite begin.png", play.Do("key escape", "wait 1.1", "tap begin.png", "wait 1.1", "tap RacersHandbookOpen.png", "tap RacersHandbookOpen.png", "tap RacersHandbookOpen.png", "wait 1.1", "tap begin.png", "wait 1.1", "tap continue.png", "wait 1.1", "key escape", "wait 1.1", "key escape", "wait 1.1", "screen"));
			Assert.False(play.Quit);
		}
	}

	[Fact]
	public void EscapeInARacePausesThenLeavesForTheMenu()
	{
		using (Play play = new Play())
		{
			// In a race the first Escape pauses with time scale 0, and the second loads the menu,
			// scene 1, and restores time to 1.
			play.Racing().Do("key escape");
			Assert.Equal(0, Time.timeScale);
			play.Do("key escape", "wait 0.1");
			Assert.Equal(1, Application.loadedLevel);
			Assert.Equal(1, Time.timeScale);
		}
	}

	[Fact]
	public void LeavingARaceLeavesNoHandlersOnTheEventManager()
	{
		using (Play play = new Play())
		{
			// After leaving a race through the pause menu, every non-public static field on
			// EventManager must be null, so no handler stays registered past the race.
			play.Racing().Do("tap menuButton.png", "tap mainMenu.png", "wait 0.1");
			foreach (FieldInfo handlers in typeof(EventManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
			{
				Assert.Null(handlers.GetValue(null));
			}
		}
	}

	[Fact]
	public void DontShowTipsIsRememberedInTheNextRace()
	{
		using (Play play = new Play())
		{
			// Unchecking don't-show before dismissing a tip saves ShouldShowTips as false, so in
			// the next race a tip trigger neither slows time nor appears.
			play.Racing().Do("trigger \"Tip 1\"", "wait 1", "tap uncheck.png", "tap Tip1.png", "wait 2");
			Assert.Equal("false", PlayerPrefs.GetString("ShouldShowTips"));
			play.Do("tap menuButton.png", "tap mainMenu.png", "wait 1.1", "tap begin.png", "wait 1.1", "tap continue.png", "wait 1.1", "tap continue.png", "wait 1.1", "tap Start.png", "wait 4.1", "trigger \"Tip 2\"", "wait 1");
			Assert.Equal(2, Application.loadedLevel);
			Assert.Equal(1, Time.timeScale);
			Assert.DoesNotContain("Tip2.png", play.Screen());
		}
	}

	[Theory]
	[InlineData(960, 640, 2)]
	[InlineData(1280, 800, 3)]
	[InlineData(2048, 1536, 4)]
	public void TheScreenWidthSetsTheUIScale(int width, int height, int scale)
	{
		using (Play play = new Play(width, height))
		{
			play.Home();
			Assert.Equal(scale, UI.scaleFactor);
		}
	}
}
