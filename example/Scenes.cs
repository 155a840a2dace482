// The scenes of the game, built in code as the host (Unity) would load them from its scene files,
// which are not written: the objects that the scripts look up by name, with the values that they
// read from their public fields. Art is missing: every texture is a blank placeholder.
using System.Collections.Generic;
using UnityEngine;

static class Scenes
{
	// Assets, outside every scene, made once at start.
	static List<GameObject> courses;
	/// <summary>
	/// medal goes to both the menu and race GUIs and showcaseTruck to the menu GUI; Wheel reads
	/// spark and dirt, so a race cannot be built until MakeAssets has run.
	/// </summary>
	static GameObject medal, showcaseTruck, spark, dirt;
	static Texture gold, silver, bronze, bgWords, bgBlank, fadeout;
	static Texture[] skins;
	static Material skinMaterial;

	/// <summary>
	/// Must run before the first Build, because Menu, Race and Wheel read every field set here, and
	/// Wheel would throw on a null spark or dirt object.
	/// </summary>
	public static void MakeAssets()
	{
		// While this flag is set, Host.Register marks each new GameObject as an asset and keeps it
		// off the scene list, and Host.Added skips Awake and OnEnable, so the Finish_Trigger and
		// Sparks scripts below stay asleep and Unload never destroys them; clearing it at the end
		// lets scene objects register normally.
		Host.MakingAssets = true;
		gold = Blank("gold");
		silver = Blank("silver");
		bronze = Blank("bronze");
		bgWords = Blank("background with words");
		bgBlank = Blank("blank background");
		fadeout = Blank("shadow fadeout");
		skins = new Texture[8];
		// Eight placeholders: indexes 0 to 2 are named skin 1 to skin 3, and indexes 3 to 7 are
		// named skin 4 (donors) to skin 8 (donors).
		for (int i = 0; i < skins.Length; i++) skins[i] = Blank("skin " + (i + 1) + (i >= 3 ? " (donors)" : ""));
		skinMaterial = new Material { name = "truck skin", mainTexture = skins[0] };

		courses = new List<GameObject>();
		// Course i has its finish line at z = 100 + 20i, so course 1 ends at 120 and course 5 at
		// 200; the rock and dirt patches sit at the same places in every course.
		for (int i = 1; i <= 5; i++)
		{
			GameObject course = new GameObject("Course " + i);
			GameObject finish = Child(course, "LEVEL Finish Line", new Vector3(0, 0, 100 + 20 * i));
			finish.AddComponent<Collider>();
			finish.AddComponent<Finish_Trigger>();
			// Each ground piece records its surface as a tag, rock or dirt, and carries a
			// collider.
			Ground(course, "Rock", "rock", new Vector3(0, 0, 30));
			Ground(course, "Dirt", "dirt", new Vector3(0, 0, 60));
			courses.Add(course);
		}

		medal = new GameObject("Medal");
		medal.AddComponent<Renderer>().sharedMaterial = new Material { name = "medal" };
		Child(medal, "Medal Rim", Vector3.zero);

		showcaseTruck = new GameObject("Showcase Truck");
		showcaseTruck.AddComponent<Rigidbody>();
		showcaseTruck.AddComponent<ConfigurableJoint>();
		Child(showcaseTruck, "susp front", new Vector3(0, 0, 1)).AddComponent<ConfigurableJoint>();
		Child(showcaseTruck, "susp rear", new Vector3(0, 0, -1)).AddComponent<ConfigurableJoint>();

		// Spark and Dirt Spray differ only in name; both carry Sparks, and every race wheel points
		// at both.
		spark = new GameObject("Spark");
		spark.AddComponent<Sparks>();
		dirt = new GameObject("Dirt Spray");
		dirt.AddComponent<Sparks>();
		Host.MakingAssets = false;
	}

	static Texture Blank(string name) { return new Texture { name = name }; }

	/// <summary>
	/// The parent is set first, so the local position that follows is an offset from the parent;
	/// because Transform.parent keeps the world position, the reverse order would leave the child
	/// at that point in world space instead.
	/// </summary>
	static GameObject Child(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		child.transform.localPosition = localPosition;
		return child;
	}

	static void Ground(GameObject course, string name, string tag, Vector3 position)
	{
		GameObject ground = Child(course, name, position);
		ground.tag = tag;
		ground.AddComponent<Collider>();
	}

	/// <summary>
	/// The object joins the scene being built, and AddComponent wakes the script at once, so Awake
	/// and OnEnable run before the caller sets any field; values assigned after Make are first seen
	/// in Start, on the next Host frame.
	/// </summary>
	static T Make<T>(string name) where T : Component, new()
	{
		return new GameObject(name).AddComponent<T>();
	}

	/// <summary>
	/// Each UIToolkit adds itself to the UI list in Awake. Unload has already destroyed the last
	/// scene's toolkits, so the first toolkit made in a scene becomes UI.firstToolkit, advances
	/// every UI animation, and clears the animations left over from before.
	/// </summary>
	static UIToolkit Toolkit(string name) { return Make<UIToolkit>("UIToolkit " + name); }

	static Camera MakeCamera(string name, Vector3 position)
	{
		Camera camera = Make<Camera>(name);
		camera.transform.position = position;
		return camera;
	}

	/// <summary>
	/// Index 0 builds the splash and 1 the main menu. Every other index, 2, 7 or -1 alike, builds
	/// the same race scene, because the course is not chosen here.
	/// </summary>
	public static void Build(int index)
	{
		if (index == 0) Splash();
		else if (index == 1) Menu();
		else Race();
	}

	static void Splash()
	{
		GameObject logo = new GameObject("Logo");
		GUITexture texture = logo.AddComponent<GUITexture>();
		texture.texture = Blank("logo");
		// The Splash script gets the logo texture only after its own Awake has run.
		logo.AddComponent<Splash>().logo = texture;
	}

	static void Menu()
	{
		// The menu toolkit is made first, so it drives this scene's UI animations.
		UIToolkit menuToolkit = Toolkit("menu"), controlsToolkit = Toolkit("controls"), textToolkit = Toolkit("text");
		UIToolkit handbookToolkit = Toolkit("handbook text"), levelToolkit = Toolkit("level");
		new GameObject("Directional light");

		GUITexture bg = Make<GUITexture>("Background");
		bg.texture = bgWords;
		bg.pixelInset = new Rect(0, 0, 1024, 768);

		MainGUI2 gui = Make<MainGUI2>("Main GUI");
		gui.menuToolkit = menuToolkit;
		gui.controlsToolkit = controlsToolkit;
		gui.textToolkit = textToolkit;
		gui.handbookTextToolKit = handbookToolkit;
		gui.levelToolkit = levelToolkit;
		// Levels receives the asset list itself, not a copy, so its courses are the templates made
		// in MakeAssets.
		gui.Levels = courses;
		gui.medalPrefab = medal;
		gui.goldTex = gold;
		gui.silverTex = silver;
		gui.bronzeTex = bronze;
		gui.vehicleHolder = Make<Rigidbody>("Vehicle Holder");
		gui.vehiclePrefab = showcaseTruck;
		gui.spawnLocation = new GameObject("Spawn Location").transform;
		gui.spawnLocation.position = new Vector3(0, 2, 10);
		gui.pedestal = new GameObject("Pedestal");
		gui.rotationTarget = new GameObject("Rotation Target");
		gui.skinMaterial = skinMaterial;
		gui.skinTextures = skins;
		gui.fadeoutTexture = fadeout;
		gui.bg = bg;
		gui.bgWords = bgWords;
		gui.bgBlank = bgBlank;
		gui.guiCamera = MakeCamera("GUI Camera", Vector3.zero);
		gui.secondCamera = MakeCamera("Showcase Camera", new Vector3(0, 3, 0));
	}

	static void Race()
	{
		// The controls toolkit is made first here, so it drives the race's UI animations. The text
		// and controls toolkits are shared by the GUI and the tutorial below.
		UIToolkit controlsToolkit = Toolkit("controls"), menuToolkit = Toolkit("menu"), textToolkit = Toolkit("text"), tipsToolkit = Toolkit("tips");

		// The buggy is a child at the holder's origin, and its joint connects to the holder's
		// Rigidbody. Wheels, suspension and the other parts are children of the buggy, placed
		// relative to it.
		Rigidbody holder = Make<Rigidbody>("Vehicle Holder");
		GameObject buggy = Child(holder.gameObject, "Tube Buggy", Vector3.zero);
		buggy.AddComponent<Rigidbody>();
		PlayerCar1 car = buggy.AddComponent<PlayerCar1>();
		buggy.AddComponent<ConfigurableJoint>().connectedBody = holder;
		buggy.AddComponent<Rollover>();
		car.FrontLeftWheel = Wheel(buggy, "Front Left Wheel", new Vector3(-1, 0, 1.5f));
		car.FrontRightWheel = Wheel(buggy, "Front Right Wheel", new Vector3(1, 0, 1.5f));
		car.RearLeftWheel = Wheel(buggy, "Rear Left Wheel", new Vector3(-1, 0, -1.5f));
		car.RearRightWheel = Wheel(buggy, "Rear Right Wheel", new Vector3(1, 0, -1.5f));
		car.frontSusp = Child(buggy, "susp front", new Vector3(0, 0.5f, 1.5f));
		car.frontSusp.AddComponent<ConfigurableJoint>();
		car.rearSusp = Child(buggy, "susp rear", new Vector3(0, 0.5f, -1.5f));
		car.rearSusp.AddComponent<ConfigurableJoint>();
		car.CenterOfGravity = Child(buggy, "Center Of Gravity", new Vector3(0, -0.3f, 0)).transform;
		// Throttle response is linear from 0 to 1. Torque starts at 0.6, peaks at 1 halfway and
		// falls to 0.7 at the top.
		car.throttleResponseCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		car.TorqueCurve = new AnimationCurve(new Keyframe(0, 0.6f), new Keyframe(0.5f, 1), new Keyframe(1, 0.7f));
		// Each table has four gears. The speed and rpm ratios hold equal values but are separate
		// arrays, so changing one leaves the other as it is.
		car.GearRatioForTorque = new[] { 3f, 2.2f, 1.6f, 1.2f };
		car.GearRatioForSpeed = new[] { 1f, 1.5f, 2f, 2.6f };
		car.GearRatioForRPM = new[] { 1f, 1.5f, 2f, 2.6f };
		car.suspensionSqueak = buggy.AddComponent<AudioSource>();
		car.suspensionSqueak.clip = new AudioClip { name = "squeak" };
		car.smoke = Child(buggy, "Smoke", new Vector3(0, 1, 1));
		car.smoke.AddComponent<ParticleSystem>();
		car.fire = Child(buggy, "Fire", new Vector3(0, 1, 1.2f));
		car.fire.AddComponent<ParticleSystem>();

		GameObject shock = Child(buggy, "Shock Front", new Vector3(0, 0.8f, 1.2f));
		shock.AddComponent<MeshFilter>().mesh = new Mesh { bounds = new Bounds { size = new Vector3(0.2f, 0.2f, 0.8f) } };
		Shock shockScript = shock.AddComponent<Shock>();
		// The shock script's shock field points at its own object. The shock and the swing arm
		// below both follow the front left wheel only.
		shockScript.shock = shock;
		shockScript.axlePoint = car.FrontLeftWheel.transform;
		shockScript.chassisPoint = Child(buggy, "Shock Mount", new Vector3(0, 1.2f, 1.2f)).transform;
		// Each value tester is a GUIText on its own root object, not a child of the buggy.
		shockScript.valueTester = Make<GUIText>("Shock Value");

		GameObject arm = Child(buggy, "Swing Arm Front", new Vector3(0, 0.2f, 1.5f));
		Swing_Arm_Parts armScript = arm.AddComponent<Swing_Arm_Parts>();
		armScript.suspension = car.frontSusp.transform;
		armScript.tire = car.FrontLeftWheel.transform;
		armScript.shockBottom = Child(buggy, "Shock Bottom", new Vector3(0, 0.3f, 1.3f)).transform;
		armScript.vehicleMain = buggy.transform;
		armScript.valueTester = Make<GUIText>("Swing Arm Value");

		Camera musicCamera = MakeCamera("Music Camera", new Vector3(0, 3, -8));
		// The music camera gets two sources: the first has no clip and the second holds the music
		// clip.
		musicCamera.gameObject.AddComponent<AudioSource>();
		musicCamera.gameObject.AddComponent<AudioSource>().clip = new AudioClip { name = "music" };
		AudioSource sounds = Make<AudioSource>("GUI Sounds");

		// The race GUI shares the medal template and the medal textures that the menu also uses.
		GameplayGUI2 gui = Make<GameplayGUI2>("GUI Start Finish");
		gui.textToolkit = textToolkit;
		gui.controlsToolkit = controlsToolkit;
		gui.menuToolkit = menuToolkit;
		gui.medal = medal;
		gui.goldTex = gold;
		gui.silverTex = silver;
		gui.bronzeTex = bronze;
		gui.countdownBeep = new AudioClip { name = "beep" };
		gui.countdownBleep = new AudioClip { name = "bleep" };
		gui.GUISounds = sounds;
		gui.guiCamera = MakeCamera("GUI Camera", Vector3.zero);
		gui.musicCamera = musicCamera;

		Tutorial tutorial = Make<Tutorial>("Tutorial");
		tutorial.textToolkit = textToolkit;
		tutorial.tipsToolkit = tipsToolkit;
		tutorial.controlsToolkit = controlsToolkit;
		tutorial.tipObjects = new List<GameObject>();
		// Three tips sit at z = 10, 30 and 50 and are numbered 0 to 2. triggerNumber is set after
		// Make, so each tip's Awake runs before its number is assigned.
		for (int i = 0; i < 3; i++)
		{
			Tutorial_Trigger tip = Make<Tutorial_Trigger>("Tip " + (i + 1));
			tip.triggerNumber = i;
			tip.transform.position = new Vector3(0, 0, 10 + 20 * i);
			tutorial.tipObjects.Add(tip.gameObject);
		}
	}

	/// <summary>
	/// Each wheel gets its own Rigidbody and joint, and a Spark_Controller that points at the
	/// shared Spark and Dirt Spray asset transforms.
	/// </summary>
	static GameObject Wheel(GameObject buggy, string name, Vector3 position)
	{
		GameObject wheel = Child(buggy, name, position);
		wheel.AddComponent<Rigidbody>();
		wheel.AddComponent<ConfigurableJoint>();
		Spark_Controller sparks = wheel.AddComponent<Spark_Controller>();
		sparks.sparkPrefab = spark.transform;
		sparks.dirtPrefab = dirt.transform;
		return wheel;
	}
}
