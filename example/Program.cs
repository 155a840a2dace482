// The start of the game. Unity is the host that loads the game's scripts; it is not available, so
// this program does the host's part: it builds the scenes (Scenes.cs), runs frames of 1/60 s,
// feeds touches and keys, delivers trigger and collision messages in place of the physics engine,
// and prints what a player would see. Commands come one a line on standard input (`help`).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Drives the game through the static Host for one session; Run answers each command on the writer
/// given to the constructor.
/// </summary>
public class Game
{
	const string Help = @"commands:
  screen                              what a player sees now
  tap IMAGE [N]                       touch the Nth (from the left) visible sprite showing IMAGE
  hold IMAGE FRACTION SECONDS [N]     keep a touch FRACTION of the way along it for SECONDS
  key escape                          press Escape
  wait SECONDS                        let the game run
  trigger OBJECT [OTHER]              OnTriggerEnter on OBJECT (with OTHER's collider)
  collide OBJECT OTHER SPEED          OnCollisionStay on OBJECT against OTHER at SPEED
  inspect [OBJECT]                    the scene's objects, or OBJECT's components
  quit
Names with spaces go in quotes: trigger ""LEVEL Finish Line""";

	readonly TextWriter output;

	public Game(TextWriter output, int screenWidth, int screenHeight, string prefsFile)
	{
		this.output = output;
		// Set before Host.Start, so the host has its writer from the start of the session.
		Host.Output = output;
		Host.Start(screenWidth, screenHeight, prefsFile);
		Host.BuildScene = Scenes.Build;
		Scenes.MakeAssets();
		// Scene 0 is the splash (see Level); the scene builder and the assets are set up before
		// this load.
		Host.LoadScene(0);
	}

	public bool Quit { get { return Host.QuitRequested; } }

	public static void Main(string[] args)
	{
		int width = 960, height = 640;
		string prefs = "playerprefs.txt";
		// Options come in pairs, so a last word with no value is ignored, and an unknown option
		// skips its value too.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--screen")
			{
				// --screen takes WIDTHxHEIGHT: 1024x768 splits into a width of 1024 and a height
				// of 768.
				string[] size = args[i + 1].Split('x');
				width = int.Parse(size[0]);
				height = int.Parse(size[1]);
			}
			else if (args[i] == "--prefs") prefs = args[i + 1];
		}
		Game game = new Game(Console.Out, width, height, prefs);
		string line;
		// Ends when the game asks to quit, at end of input, or when Run returns false for the quit
		// command.
		while (!game.Quit && (line = Console.ReadLine()) != null)
		{
			// Blank lines are skipped here, so Run always gets at least one word.
			if (line.Trim().Length == 0) continue;
			Console.WriteLine("> " + line);
			// A missing argument makes words[i] throw ArgumentOutOfRangeException, and an
			// unreadable number throws FormatException; either one only prints a hint, and the
			// loop goes on.
			try
			{
				if (!game.Run(line)) break;
			}
			catch (Exception e) when (e is FormatException || e is ArgumentOutOfRangeException)
			{
				Console.WriteLine("could not read that command (help lists them)");
			}
		}
		if (game.Quit) Console.WriteLine("(the game has quit)");
		// Saved however the loop ended, end of input included.
		PlayerPrefs.Save();
	}

	// Runs one command; false for quit.
	public bool Run(string line)
	{
		// Splits the line into words, with a quoted run counting as one word without its quotes:
		// trigger "LEVEL Finish Line" gives trigger and LEVEL Finish Line.
		List<string> words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
		string command = words[0];
		switch (command)
		{
			case "help": output.WriteLine(Help); break;
			case "quit": return false;
			case "screen": Screen(); break;
			case "wait": Frames(Seconds(words[1])); break;
			case "key":
				if (words.Count < 2 || words[1] != "escape") { output.WriteLine("the game reads only escape"); break; }
				Input.PressKey(KeyCode.Escape);
				// One frame, so the game gets to read the key press.
				Frames(1);
				break;
			case "tap":
			case "hold":
				bool hold = command == "hold";
				// The optional N is the third word of tap and the fifth of hold; without it the
				// leftmost match is used.
				int nth = words.Count > (hold ? 4 : 2) ? int.Parse(words[hold ? 4 : 2]) : 1;
				UISprite sprite = Sprite(words[1], nth);
				if (sprite == null) { output.WriteLine("no visible sprite shows " + words[1]); break; }
				// A fraction of -1 makes Touch use the sprite's centre, and a tap adds no held
				// frames.
				Touch(sprite, hold ? Number(words[2]) : -1, hold ? Seconds(words[3]) : 0);
				break;
			case "trigger":
			case "collide":
				GameObject target = GameObject.Find(words[1]);
				// collide always reads OTHER, so a collide without a third word throws and is
				// caught in Main; for trigger, OTHER is optional.
				GameObject other = words.Count > 2 || command == "collide" ? GameObject.Find(words[2]) : null;
				// A trigger without OTHER is sent with a null collider.
				if (target == null || (words.Count > 2 && other == null)) { output.WriteLine("no such object in the scene"); break; }
				if (command == "trigger") Host.Send(target, "OnTriggerEnter", other == null ? null : other.GetComponent<Collider>());
				else
				{
					// SPEED goes on the z axis of the relative velocity; the single contact lies
					// at the target's position with an upward normal.
					Collision collision = new Collision { transform = other.transform, relativeVelocity = new Vector3(0, 0, Number(words[3])) };
					collision.contacts = new[] { new ContactPoint { point = target.transform.position, normal = Vector3.up } };
					Host.Send(target, "OnCollisionStay", collision);
				}
				// One frame after the message lets the game act on it.
				Frames(1);
				break;
			case "inspect":
				// Only root objects start the listing; List walks down to their children.
				if (words.Count == 1) foreach (GameObject go in Host.SceneObjects.Where(o => o.transform.parent == null)) List(go.transform, "");
				else Inspect(words[1]);
				break;
			default: output.WriteLine("unknown command: " + command + " (help lists them)"); break;
		}
		return true;
	}

	/// <summary>
	/// Invariant culture, so 0.5 reads the same whatever the machine's locale.
	/// </summary>
	static float Number(string word) { return float.Parse(word, System.Globalization.CultureInfo.InvariantCulture); }
	/// <summary>
	/// Rounds to whole frames: with 1/60-second frames, 1.5 s gives 90, 0.01 s gives 1 (0.6 rounded
	/// up) and 0.005 s gives none.
	/// </summary>
	static int Seconds(string word) { return (int)Math.Round(Number(word) / Host.FrameTime); }

	void Frames(int count)
	{
		// Stops early if the game quits partway through.
		for (int i = 0; i < count && !Host.QuitRequested; i++) Host.Frame();
	}

	static IEnumerable<UISprite> VisibleSprites()
	{
		return UI.myToolkitInstances.SelectMany(t => t.sprites).Where(s => !s.hidden);
	}

	static UISprite Sprite(string image, int nth)
	{
		// N counts from 1, left to right by frame x. Past the last match it gives null, and an N
		// of 0 or less gives the leftmost, because Skip treats a negative count as zero.
		return VisibleSprites().Where(s => s.image == image).OrderBy(s => s.frame.x).Skip(nth - 1).FirstOrDefault();
	}

	// A touch at the sprite's centre (or FRACTION of the way along it), lifted after the frames.
	void Touch(UISprite sprite, float fraction, int frames)
	{
		Rect f = sprite.frame;
		float x = f.x + f.width / 2, y = f.y + f.height / 2;
		UISlider slider = sprite as UISlider;
		// A vertical slider counts up from the bottom: fraction 0.25 on a frame at y 100 with
		// height 200 lands at y 250. Any other sprite takes the fraction along its width.
		if (fraction >= 0 && slider != null && slider.vertical) y = f.y + f.height * (1 - fraction);
		else if (fraction >= 0) x = f.x + f.width * fraction;
		// Frames count y down from the top, while touch positions count up from the bottom of the
		// screen, hence the flip.
		Vector2 position = new Vector2(x, UnityEngine.Screen.height - y);
		// Began, then one Stationary per held frame, then Ended, each lasting one frame: a tap
		// runs 2 frames, and a hold of 1 s runs 62.
		TouchPhase[] phases = new[] { TouchPhase.Began }.Concat(Enumerable.Repeat(TouchPhase.Stationary, frames)).Concat(new[] { TouchPhase.Ended }).ToArray();
		foreach (TouchPhase phase in phases)
		{
			Input.touches = new[] { new Touch { fingerId = 0, position = position, phase = phase } };
			Frames(1);
		}
		// Cleared afterwards, so the ended touch is not seen again on later frames.
		Input.touches = new Touch[0];
	}

	void Screen()
	{
		output.WriteLine("screen {0}x{1}:", UnityEngine.Screen.width, UnityEngine.Screen.height);
		// Objects inactive in the hierarchy are skipped, as are disabled GUITextures and GUITexts;
		// a renderer is shown only when it has a shared material.
		foreach (GameObject go in Host.SceneObjects.Where(o => o.activeInHierarchy))
		{
			GUITexture texture = go.GetComponent<GUITexture>();
			if (texture != null && texture.enabled) output.WriteLine("  texture {0} {1}", texture.texture == null ? "none" : texture.texture.name, texture.pixelInset);
			GUIText text = go.GetComponent<GUIText>();
			if (text != null && text.enabled && text.text != null) output.WriteLine("  guitext {0}: \"{1}\"", go.name, text.text);
			Renderer model = go.GetComponent<Renderer>();
			if (model != null && model.sharedMaterial != null) output.WriteLine("  model {0} {1} at {2}", go.name, model.sharedMaterial.mainTexture == null ? "" : model.sharedMaterial.mainTexture.name, go.transform.position);
		}
		foreach (UISprite s in VisibleSprites())
		{
			// Sliders and progress bars add their value, trimmed to at most three decimals by
			// Format.
			string value = s is UISlider ? " value " + Format(((UISlider)s).value) : s is UIProgressBar ? " value " + Format(((UIProgressBar)s).value) : "";
			output.WriteLine("  sprite {0} {1}{2}{3}", s.image, s.frame, Look(s.color), value);
		}
		foreach (UITextInstance t in UI.myToolkitInstances.SelectMany(k => k.texts).Where(t => !t.hidden))
		{
			// Newlines are written as \n so each text stays on one line.
			output.WriteLine("  text \"{0}\" {1}{2}", t.text.Replace("\n", "\\n"), t.frame, Look(t.color));
		}
	}

	static string Format(float f) { return f.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture); }

	static string Look(Color c)
	{
		Color white = Color.white;
		// Compared part by part; plain white prints nothing, so only tinted items show a colour.
		return c.r == white.r && c.g == white.g && c.b == white.b && c.a == white.a ? "" : " " + c;
	}

	void List(Transform t, string indent)
	{
		// The indent grows by two spaces a level; the inactive mark reflects the object's own
		// flag, not its parents'.
		output.WriteLine(indent + t.name + (t.gameObject.activeSelf ? "" : " (inactive)"));
		foreach (Transform child in t) List(child, indent + "  ");
	}

	void Inspect(string name)
	{
		// When several objects share the name, the first one is used.
		GameObject go = Host.SceneObjects.FirstOrDefault(o => o.name == name);
		if (go == null) { output.WriteLine("no such object in the scene"); return; }
		output.WriteLine("{0}{1} (tag {2})", go.name, go.activeSelf ? "" : " (inactive)", go.tag);
		foreach (Component c in go.GetComponents<Component>())
		{
			output.WriteLine("  " + c.GetType().Name + (c is Behaviour && !((Behaviour)c).enabled ? " (disabled)" : ""));
			// Walks from the component's own type up through its bases and stops before Component,
			// Behaviour and MonoBehaviour, so only fields from those classes downward are listed.
			for (Type type = c.GetType(); type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour); type = type.BaseType)
			{
				// DeclaredOnly makes each field appear once, under the class that declares it.
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Names containing '<' and delegate fields, such as those behind events, are
					// left out.
					if (!f.Name.Contains("<") && !typeof(Delegate).IsAssignableFrom(f.FieldType)) output.WriteLine("    {0} = {1}", f.Name, Value(f.GetValue(c)));
				}
			}
			if (c is Transform) output.WriteLine("    position = {0}", ((Transform)c).position);
		}
	}

	static string Value(object value)
	{
		UnityEngine.Object o = value as UnityEngine.Object;
		// ReferenceEquals tests for a true null without Object's own comparison; the bool test
		// then shows a live object by name and one that tests false as missing.
		if (!ReferenceEquals(o, null)) return o ? o.name : "missing";
		if (value == null) return "null";
		// Strings are handled before the IEnumerable case, which would otherwise print them as a
		// list of characters.
		if (value is string) return "\"" + value + "\"";
		// Items go through Value in turn, so objects in a list show by name and nested lists nest.
		if (value is System.Collections.IEnumerable) return "[" + string.Join(", ", ((System.Collections.IEnumerable)value).Cast<object>().Select(Value)) + "]";
		return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
	}
}
