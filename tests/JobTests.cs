/*
 * Drives the game through Play, with one test for each job a player meets: splash, home, handbook,
 * options, controls, course select, tuning, racing, pausing, finishing, damage, tips, sparks,
 * suspension, flipping and screen scale. Every test opens a new Play, which starts a run from
 * empty PlayerPrefs. It then chains the helpers Home, Courses, Tuning, Race and Racing to reach
 * its screen, sends text commands through Do and checks the text that Do returns, alongside static
 * game state and PlayerPrefs. Do fails any step whose output mentions an exception, so each
 * assertion also shows that the steps before it ran without one.
 */
using UnityEngine;
using Xunit;

// One short test for each job of the game, played through the example.
public class JobTests
{
	[Fact]
	public void SplashFillsTheScreenThenTheMenuLoadsAfterThreeSeconds()
	{
		using (Play play = new Play())
		{
			// 2.9 seconds is just short of the 3.6 that Play.Home waits, so the splash logo still
			// covers the whole 960 by 640 screen, centred with its corner at -480, -320.
			string splash = play.Do("wait 2.9", "screen");
			Assert.Contains("texture logo (x:-480, y:-320, width:960, height:640)", splash);
			Assert.Contains("Is not enabled", splash);
			Assert.Contains("Swarm is not available here", splash);
			// Another 0.7 seconds makes 3.6 in all, which is past the three-second hold, so the
			// menu's Begin button is drawn.
			Assert.Contains("sprite begin.png", play.Do("wait 0.7", "screen"));
		}
	}

	[Fact]
	public void HomeShowsItsButtonsAndEscapeQuits()
	{
		using (Play play = new Play())
		{
			string home = play.Home().Screen();
			// Home waits out the splash, and all five of these buttons must be drawn on the menu
			// screen.
			foreach (string button in new[] { "begin.png", "options.png", "promo_top_left.png", "RacersHandbook.png", "donate.png" }) Assert.Contains("sprite " + button, home);
			Assert.Contains("texture background with words", home);
			// Donate and the top-left promo both open Swarm views, and the run answers each with a
			// not-available message instead of throwing.
			Assert.Contains("Swarm store is not available here", play.Do("tap donate.png"));
			Assert.Contains("Swarm dashboard is not available here", play.Do("tap promo_top_left.png"));
			// The handbook page sprite shows only once the 1.1-second transition has passed, and
			// three more taps page through it and back to home.
			Assert.Contains("sprite RacersHandbookOpen.png", play.Do("tap RacersHandbook.png", "wait 1.1", "screen"));
			play.Do("tap RacersHandbookOpen.png", "tap RacersHandbookOpen.png", "tap RacersHandbookOpen.png", "wait 1.1");
			// With the handbook closed and home showing, Escape ends the game, which Play.Quit
			// reads from the host.
			play.Do("key escape");
			Assert.True(play.Quit);
		}
	}

	[Fact]
	public void TheFirstBeginOpensTheHandbookWhichPagesThroughToHome()
	{
		using (Play play = new Play())
		{
			// On a fresh save, Begin opens the handbook at its welcome page instead of the course
			// list.
			string page = play.Home().Do("tap begin.png", "wait 1.1", "screen");
			Assert.Contains("The Racer's Handbook\\n\\nWelcome, racer. Each course is a run over rock and \\ndirt", page);
			Assert.Contains("\"Tuning\\n\\n", play.Do("tap RacersHandbookOpen.png", "screen"));
			Assert.Contains("\"Penalties and Medals\\n\\n", play.Do("tap RacersHandbookOpen.png", "screen"));
			// Paging through the handbook does not mark the game as played, and only leaving the
			// last page sets the flag.
			Assert.False(SaveManager.GetPlayedBefore());
			Assert.Contains("sprite begin.png", play.Do("tap RacersHandbookOpen.png", "wait 1.1", "screen"));
			Assert.True(SaveManager.GetPlayedBefore());
			// With the flag now set, Begin goes straight to course select, which shows Course 1.
			Assert.Contains("\"Course 1\"", play.Do("tap begin.png", "wait 1.1", "screen"));
		}
	}

	[Fact]
	public void OptionsToggleTheSoundAndGoBack()
	{
		using (Play play = new Play())
		{
			string options = play.Home().Do("tap options.png", "wait 1.1", "screen");
			Assert.Contains("sprite controls.png", options);
			Assert.Contains("sprite soundon.png", options);
			// One tap turns the sound off: the button swaps to soundoff.png, the static flag is
			// set and the audio listener pauses.
			Assert.Contains("sprite soundoff.png", play.Do("tap soundon.png", "screen"));
			Assert.True(GameManager.soundIsOff);
			Assert.True(AudioListener.pause);
			Assert.Contains("sprite begin.png", play.Do("tap back.png", "wait 1.1", "screen"));
			// Sound can also be switched from the pause menu in a race: Escape pauses, Options
			// opens there, and two taps turn it off and then on again, leaving full volume.
			play.Race().Do("key escape", "wait 1.1", "tap options.png", "wait 1.1", "tap soundon.png", "tap soundoff.png");
			Assert.Equal(1, AudioListener.volume);
		}
	}

	[Fact]
	public void ControlsCycleTheLayoutAndHandednessAndMoveThePreview()
	{
		using (Play play = new Play())
		{
			// The controls screen starts in the split layout, with the brake bar at the left edge
			// (x 10) and the throttle bar at the right (x 930).
			string split = play.Home().Do("tap options.png", "wait 1.1", "tap controls.png", "wait 1.1", "screen");
			Assert.Contains("sprite split.png", split);
			Assert.Contains("sprite BrakeBarSmall.png (x:10,", split);
			Assert.Contains("sprite ThrottleBarSmall.png (x:930,", split);
			// The layout button cycles from split to same side to stacked and back to split, and
			// same side moves the brake bar to the right, at x 935.
			string sameSide = play.Do("tap split.png", "screen");
			Assert.Contains("sprite sameside.png", sameSide);
			Assert.Equal(ControlLayout.SameSide, GameManager.controlLayout);
			Assert.Contains("sprite BrakeBarSmall.png (x:935,", sameSide);
			Assert.Contains("sprite stacked.png", play.Do("tap sameside.png", "screen"));
			// The handedness button flips right to left without changing the layout, and
			// left-handed stacked puts the brake bar at x 10, y 314.
			string left = play.Do("tap righty.png", "screen");
			Assert.Contains("sprite lefty.png", left);
			Assert.Equal(Handedness.Left, GameManager.handedness);
			Assert.Contains("sprite BrakeBarSmall.png (x:10, y:314,", left);
			Assert.Contains("sprite split.png", play.Do("tap stacked.png", "screen"));
			// Back from controls returns to the options screen, not to home.
			Assert.Contains("sprite soundon.png", play.Do("tap back.png", "wait 1.1", "screen"));
		}
	}

	[Fact]
	public void CourseSelectShowsTheFirstCourseOpenAndTheRestLocked()
	{
		using (Play play = new Play())
		{
			// Only course 1 starts unlocked, so four of the five buttons read Locked; the number
			// of Split pieces minus one gives the number of matches.
			string courses = play.Courses().Screen();
			Assert.Contains("text \"Course 1\"", courses);
			Assert.Equal(4, courses.Split("text \"Locked\"").Length - 1);
			Assert.Contains("text \"Best Time: -:--.---\"", courses);
			// The unlock states are saved as comma-separated text, with one entry per course.
			Assert.Equal("True,False,False,False,False", PlayerPrefs.GetString("LevelStates"));
			Assert.Contains("sprite levelButton.png", courses);
			Assert.Contains("sprite back.png", courses);
			Assert.Contains("sprite continue.png", courses);
		}
	}

	[Fact]
	public void TuningStartsFromTheSavedTuningAndContinueSavesItAndRaces()
	{
		using (Play play = new Play())
		{
			string tuning = play.Tuning().Screen();
			Assert.Contains("text \"32%\"", tuning);
			Assert.Contains("text \"33%\"", tuning);
			// The tuning screen sets up the shadow: the light carries CharacterShadow and a
			// ChildCamProjector object exists.
			Assert.Contains("CharacterShadow", play.Do("inspect \"Directional light\""));
			Assert.Contains("ChildCamProjector", play.Do("inspect"));
			// Dragging the front stiffness track raises it to 54%, which the front joint shows as
			// spring 3000.
			play.Do("hold trackSTIFFNESS.png 0.5 0.2 2");
			Assert.Contains("text \"54%\"", play.Screen());
			Assert.Contains("linearLimit = (spring 3000, damper 37)", play.Do("inspect \"susp front\""));
			// The test clears the joint limit by hand and then taps Drop, which shows that Drop
			// applies the current tuning to the joints again; the shadow setup survives the drop.
			GameObject.Find("susp front").GetComponent<ConfigurableJoint>().linearLimit = new SoftJointLimit();
			play.Do("tap drop.png", "wait 0.1");
			Assert.Contains("linearLimit = (spring 3000, damper 37)", play.Do("inspect \"susp front\""));
			Assert.Contains("CharacterShadow", play.Do("inspect \"Directional light\""));
			// Continue saves course 1's front stiffness, front damping, rear stiffness and rear
			// damping in that order, then loads scene 2, the race.
			play.Do("tap continue.png", "wait 1.1");
			Assert.Equal("3000,37,1800,37", PlayerPrefs.GetString("Tuning1"));
			Assert.Equal(2, Application.loadedLevel);
		}
	}

	[Fact]
	public void ARaceStartsWithTheChosenCourseAndItsMedalTimes()
	{
		using (Play play = new Play())
		{
			// Race loads Course 1 as a clone and shows its gold, silver and bronze times, 0:45,
			// 1:00 and 1:20, each beside a medal model.
			string race = play.Race().Screen();
			Assert.Contains("Course 1(Clone)", play.Do("inspect"));
			Assert.Contains("text \"0:45\"", race);
			Assert.Contains("text \"1:00\"", race);
			Assert.Contains("text \"1:20\"", race);
			Assert.Contains("model Medal(Clone) gold", race);
			Assert.Contains("model Medal(Clone) silver", race);
			Assert.Contains("model Medal(Clone) bronze", race);
			Assert.Contains("sprite Start.png", race);
			Assert.Contains("sprite adjustTuning.png", race);
			Assert.Contains("sprite openMenu.png", race);
			// Adjust Tuning during a race shows Drop but no Back, and its Continue returns to the
			// race start screen.
			string tuning = play.Do("tap adjustTuning.png", "wait 1.1", "screen");
			Assert.Contains("sprite drop.png", tuning);
			Assert.DoesNotContain("sprite back.png", tuning);
			Assert.Contains("sprite Start.png", play.Do("tap continue.png", "wait 1.1", "screen"));
		}
	}

	[Fact]
	public void RacingCountsDownRunsTheClockDrivesTheTruckAndResetsWithAPenalty()
	{
		using (Play play = new Play())
		{
			// Start counts down from 3 with a beep, and three seconds later Go! plays a bleep
			// while the clock starts at 0:00.
			string countdown = play.Race().Do("tap Start.png", "wait 1.1", "screen");
			Assert.Contains("text \"3\"", countdown);
			Assert.Contains("(sound: beep)", countdown);
			string go = play.Do("wait 3", "screen");
			Assert.Contains("text \"Go!\"", go);
			Assert.Contains("(sound: bleep)", go);
			Assert.Contains("text \"0:00.", go);
			// Raising a wheel by 0.02 is enough suspension movement to play a squeak within a
			// tenth of a second.
			GameObject.Find("Front Right Wheel").transform.localPosition += new Vector3(0, 0.02f, 0);
			Assert.Contains("(sound: squeak)", play.Do("wait 0.1"));
			// Holding the throttle at 0.8 drives the rear wheels toward a target of -160 with a
			// maximum force of 506, so spin on negative x is forward.
			play.Do("hold ThrottleBarSmall.png 0.8 0.5");
			string wheel = play.Do("inspect \"Rear Left Wheel\"");
			Assert.Contains("targetAngularVelocity = (-160.0, 0.0, 0.0)", wheel);
			Assert.Contains("angularXDrive = (mode None, spring 0, damper 0, maximumForce 506)", wheel);
			// Reverse first works as a brake: while a rear wheel still spins forward at -100 the
			// front target is 0, and once the wheel is still the target becomes 20, backwards.
			GameObject.Find("Rear Right Wheel").rigidbody.angularVelocity = new Vector3(-100, 0, 0);
			Assert.Contains("targetAngularVelocity = (0.0, 0.0, 0.0)", play.Do("hold reverse.png 0.5 0.2", "inspect \"Front Left Wheel\""));
			GameObject.Find("Rear Right Wheel").rigidbody.angularVelocity = Vector3.zero;
			Assert.Contains("targetAngularVelocity = (20.0, 0.0, 0.0)", play.Do("hold reverse.png 0.5 0.2", "inspect \"Front Left Wheel\""));
			// Reset Hazard adds a ten-second penalty, shown on screen as +10.
			Assert.Contains("text \"+10\"", play.Do("tap resetHazard.png", "wait 1.1", "screen"));
			// Placing the truck at z 60 moves the progress knob to value 0.5 on the next update.
			GameObject.Find("Vehicle Holder").transform.position = new Vector3(0, 0, 60);
			Assert.Contains("sprite prog bar.png (x:470, y:620, width:20, height:20) value 0.5", play.Do("wait 0.1", "screen"));
		}
	}

	[Fact]
	public void TheMenuButtonPausesAndBackResumes()
	{
		using (Play play = new Play())
		{
			// Pausing stops time entirely and pauses the audio, and the mid-race pause menu offers
			// Restart and Main Menu but neither Next Race nor the hazard reset.
			string paused = play.Racing().Do("tap menuButton.png", "screen");
			Assert.Equal(0, Time.timeScale);
			Assert.True(AudioListener.pause);
			Assert.Contains("sprite restart.png", paused);
			Assert.Contains("sprite mainMenu.png", paused);
			Assert.DoesNotContain("sprite nextrace.png", paused);
			Assert.DoesNotContain("sprite resetHazard.png", paused);
			// Back restores normal time and brings the race controls back.
			string resumed = play.Do("tap back.png", "screen");
			Assert.Equal(1, Time.timeScale);
			Assert.Contains("sprite resetHazard.png", resumed);
			// Restart returns to the start screen, and a new Start counts down with a beep again.
			play.Do("tap menuButton.png", "tap restart.png", "wait 1.1");
			Assert.Contains("(sound: beep)", play.Do("tap Start.png", "wait 4.1"));
		}
	}

	[Fact]
	public void ReachingTheFinishLineShowsTheTimeAndMedalAndUnlocksTheNextCourse()
	{
		using (Play play = new Play())
		{
			// Ten seconds after Go, crossing the finish shows Finished!, and three seconds later
			// the results show 0:10, no penalty and gold, because 10 seconds beats the 0:45 gold
			// time.
			string finished = play.Racing().Do("wait 10", "trigger \"LEVEL Finish Line\"", "screen");
			Assert.Contains("text \"Finished!\"", finished);
			string result = play.Do("wait 3", "screen");
			Assert.Contains("text \"Race Time: 0:10.", result);
			Assert.Contains("\\nPenalty: 0 seconds\\nAdjusted Time: 0:10.", result);
			Assert.Contains("\\nGold Medal Earned\"", result);
			Assert.Contains("model Medal(Clone) gold", result);
			Assert.Contains("sprite nextrace.png", result);
			// The medal unlocks course 2 and saves 0:10 as course 1's best time.
			Assert.True(LevelManager.IsLevelUnlocked(2));
			Assert.StartsWith("0:10.", SaveManager.GetTimeString(1));
			play.Do("tap mainMenu.png");
			// Restart keeps PlayerPrefs, so the new run's course select shows course 2 open and
			// course 1's gold medal.
			play.Restart();
			string courses = play.Courses().Screen();
			Assert.Contains("text \"Course 2\"", courses);
			Assert.Contains("model Medal(Clone) gold", courses);
			// The first tap selects course 2, and the second returns the selection to course 1,
			// which then displays its saved best time.
			play.Do("tap levelButtonUp.png 1");
			Assert.Equal(2, LevelManager.LevelToLoad);
			Assert.Contains("text \"Best Time: 0:10.", play.Do("tap levelButtonUp.png 1", "screen"));
			Assert.Equal(1, LevelManager.LevelToLoad);
		}
	}

	[Fact]
	public void RestartNextRaceAndMainMenuLeaveTheFinish()
	{
		using (Play play = new Play())
		{
			play.Racing().Do("trigger \"LEVEL Finish Line\"", "wait 3");
			// From the results, Restart goes back to the start screen of the same course.
			Assert.Contains("sprite Start.png", play.Do("tap restart.png", "wait 1.1", "screen"));
			// A second finish followed by Next Race loads Course 2, which has its own gold time of
			// 0:50.
			play.Do("tap Start.png", "wait 4.1", "trigger \"LEVEL Finish Line\"", "wait 3", "tap nextrace.png", "wait 1.1");
			Assert.Equal(2, LevelManager.LevelToLoad);
			Assert.Contains("Course 2(Clone)", play.Do("inspect"));
			Assert.Contains("text \"0:50\"", play.Screen());
			// Main Menu from the pause menu loads scene 1, the menu.
			play.Do("tap openMenu.png", "tap mainMenu.png", "wait 1.1");
			Assert.Equal(1, Application.loadedLevel);
		}
	}

	[Fact]
	public void EveryRaceStartClearsTheDamage()
	{
		using (Play play = new Play())
		{
			// Continue from tuning reports the damage reset to 0, and Start then shows the damage
			// knob green with the smoke and fire emitters off.
			string start = play.Tuning().Do("tap continue.png", "wait 1.1");
			Assert.Contains("damage: 0", start);
			Assert.Contains("sprite TruckKnob.png (x:470, y:630, width:20, height:20) RGBA(0.000, 1.000, 0.000, 1.000)", play.Do("tap Start.png", "screen"));
			Assert.Contains("enableEmission = False", play.Do("inspect Smoke"));
			Assert.Contains("enableEmission = False", play.Do("inspect Fire"));
		}
	}

	[Fact]
	public void ATutorialTipSlowsTheGameUntilItIsTapped()
	{
		using (Play play = new Play())
		{
			// A tip trigger slows time to under 0.001 and pauses the audio while it shows the tip
			// and its don't-show checkbox; tapping the tip brings time back to 1 within two
			// seconds.
			play.Racing().Do("trigger \"Tip 1\"", "wait 1");
			string tip = play.Screen();
			Assert.Contains("sprite Tip1.png", tip);
			Assert.Contains("sprite uncheck.png", tip);
			Assert.True(Time.timeScale < 0.001f);
			Assert.True(AudioListener.pause);
			play.Do("tap Tip1.png", "wait 2");
			Assert.Equal(1, Time.timeScale);
			Assert.DoesNotContain("Tip1.png", play.Screen());
		}
	}

	[Fact]
	public void AWheelOnRockMakesSparksThatGoAfterASecond()
	{
		using (Play play = new Play())
		{
			// A wheel hitting rock with the last argument at 2 spawns a spark that is gone after
			// about a second; dirt spawns a dirt spray instead, and a rock hit at 0.6 makes no
			// spark.
			play.Racing().Do("collide \"Rear Left Wheel\" Rock 2");
			Assert.Contains("Spark(Clone)", play.Do("inspect"));
			play.Do("wait 1.1");
			Assert.DoesNotContain("Spark(Clone)", play.Do("inspect"));
			Assert.Contains("Dirt Spray(Clone)", play.Do("collide \"Rear Left Wheel\" Dirt 2", "inspect"));
			Assert.DoesNotContain("Spark(Clone)", play.Do("collide \"Rear Left Wheel\" Rock 0.6", "inspect"));
			// without the other object the command is unreadable, which the example reports, not a crash
			Assert.Throws<System.ArgumentOutOfRangeException>(() => play.Do("collide \"Rear Left Wheel\""));
		}
	}

	[Fact]
	public void TheSuspensionPartsFollowTheAxle()
	{
		using (Play play = new Play())
		{
			// Once the race is running, the swing arm and front shock follow the axle: the GUI
			// reports the arm position, and the shock is stretched to 1.7 along z.
			play.Racing();
			Assert.Contains("guitext Swing Arm Value: \"Pos: (0.0, 0.5, 1.3)\"", play.Screen());
			Assert.Contains("localScale = (1.0, 1.0, 1.7)", play.Do("inspect \"Shock Front\""));
		}
	}

	[Fact]
	public void AnUpsideDownTruckTouchingRockIsMarkedForThreeSeconds()
	{
		using (Play play = new Play())
		{
			play.Racing();
			// Turning the buggy 180 degrees about z and touching rock marks it as colliding, and
			// the mark clears after three seconds.
			GameObject.Find("Tube Buggy").transform.rotation = Quaternion.Euler(0, 0, 180);
			play.Do("trigger \"Tube Buggy\" Rock");
			Assert.Contains("wasColliding = True", play.Do("inspect \"Tube Buggy\""));
			play.Do("wait 3.1");
			Assert.Contains("wasColliding = False", play.Do("inspect \"Tube Buggy\""));
		}
	}

	[Fact]
	public void ASmallScreenHalvesTheScale()
	{
		// At 480 by 320 the scale factor is 1, half of the default 2, so the Start and Adjust
		// Tuning buttons shrink to 10 by 10.
		using (Play play = new Play(480, 320))
		{
			string race = play.Race().Screen();
			Assert.Equal(1, UI.scaleFactor);
			Assert.Contains("sprite Start.png (x:235, y:135, width:10, height:10)", race);
			Assert.Contains("sprite adjustTuning.png (x:235, y:85, width:10, height:10)", race);
		}
	}
}
