// Stand-in for the Unity engine's player loop. Unity is not rebuilt here: nothing is simulated or
// drawn. This keeps the engine's bookkeeping that the scripts rely on: the loaded scene's objects,
// Awake/OnEnable/Start/FixedUpdate/Update/OnDisable, coroutines, game time, Destroy at the end of
// the frame and scene changes. The program that hosts the game (example/) builds the scenes and
// calls Frame().
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string name;
		internal int frame;
		internal float resumeAt;
	}

	public static class Host
	{
		/// <summary>
		/// Every frame here advances game time by exactly 1/60 s times timeScale, unlike Unity,
		/// which uses the real time each frame took.
		/// </summary>
		public const float FrameTime = 1 / 60f;
		const float FixedStep = 0.02f;

		public static TextWriter Output = Console.Out;
		public static Action<int> BuildScene;
		public static bool MakingAssets;
		public static bool QuitRequested;
		public static int FrameCount;

		static readonly List<GameObject> sceneObjects = new List<GameObject>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static int sceneToLoad = -1;
		static float fixedTime;

		public static IEnumerable<GameObject> SceneObjects { get { return sceneObjects.ToArray(); } }

		// A new start of the engine: no scene, time at 0, and PlayerPrefs read from prefsFile.
		public static void Start(int screenWidth, int screenHeight, string prefsFile)
		{
			Unload();
			Screen.width = screenWidth;
			Screen.height = screenHeight;
			Time.time = fixedTime = 0;
			Time.timeScale = 1;
			FrameCount = 0;
			QuitRequested = false;
			AudioListener.pause = false;
			AudioListener.volume = 1;
			Input.Clear();
			PlayerPrefs.Open(prefsFile);
		}

		public static void LoadScene(int index)
		{
			Unload();
			Application.loadedLevel = index;
			BuildScene(index);
		}

		static void Unload()
		{
			GameObject[] roots = sceneObjects.FindAll(go => go.transform.parent == null).ToArray();
			foreach (GameObject go in roots) if (go.active) Disable(go);
			foreach (GameObject go in roots) Kill(go);
			sceneObjects.Clear();
			coroutines.Clear();
			toDestroy.Clear();
			sceneToLoad = -1;
		}

		public static void Frame()
		{
			FrameCount++;
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.NextFrame();

			foreach (MonoBehaviour b in LiveBehaviours())
			{
				if (!b.started && IsLive(b)) { b.started = true; Call(b, "Start"); }
			}
			float frameDelta = Time.deltaTime;
			while (fixedTime + FixedStep <= Time.time)
			{
				fixedTime += FixedStep;
				Time.deltaTime = FixedStep;
				foreach (MonoBehaviour b in LiveBehaviours()) if (b.started && IsLive(b)) Call(b, "FixedUpdate");
			}
			Time.deltaTime = frameDelta;
			foreach (MonoBehaviour b in LiveBehaviours()) if (b.started && IsLive(b)) Call(b, "Update");

			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!coroutines.Contains(c)) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); continue; }
				if (c.frame < FrameCount && Time.time >= c.resumeAt) Step(c);
			}

			foreach (Object o in toDestroy.ToArray()) Remove(o);
			toDestroy.Clear();
			if (sceneToLoad >= 0) LoadScene(sceneToLoad);
		}

		static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> live = new List<MonoBehaviour>();
			foreach (GameObject go in sceneObjects)
			{
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && IsLive(b)) live.Add(b);
				}
			}
			return live;
		}

		internal static bool IsLive(Behaviour b)
		{
			GameObject go = b.gameObject;
			return b.enabled && !b.destroyed && !go.isAsset && go.activeInHierarchy;
		}

		internal static void Register(GameObject go)
		{
			go.isAsset = MakingAssets;
			if (!MakingAssets) sceneObjects.Add(go);
		}

		internal static void Added(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && !b.gameObject.isAsset && b.gameObject.activeInHierarchy) Wake(b);
		}

		static void Wake(MonoBehaviour b)
		{
			if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
			if (IsLive(b)) Call(b, "OnEnable");
		}

		// Awake and OnEnable for the scripts of an object that has become active.
		internal static void Activate(GameObject go)
		{
			if (go.isAsset || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour) Wake((MonoBehaviour)c);
			foreach (Transform child in go.transform) Activate(child.gameObject);
		}

		internal static void Deactivate(GameObject go)
		{
			if (!go.isAsset && go.activeInHierarchy) Disable(go);
		}

		static void Disable(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && IsLive(b)) Call(b, "OnDisable");
			}
			foreach (Transform child in go.transform) if (child.gameObject.active) Disable(child.gameObject);
		}

		internal static void Destroy(Object o)
		{
			if (!toDestroy.Contains(o)) toDestroy.Add(o);
		}

		static void Remove(Object o)
		{
			if (o.destroyed) return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				if (go.activeInHierarchy && !go.isAsset) Disable(go);
				go.transform.parent = null;
				Kill(go);
				return;
			}
			Component c = (Component)o;
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && IsLive(b)) Call(b, "OnDisable");
			if (b != null && b.awoken) Call(b, "OnDestroy");
			c.gameObject.components.Remove(c);
			c.destroyed = true;
		}

		static void Kill(GameObject go)
		{
			foreach (Transform child in go.transform) Kill(child.gameObject);
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.awoken) Call(b, "OnDestroy");
				c.destroyed = true;
			}
			go.destroyed = true;
			sceneObjects.Remove(go);
		}

		internal static GameObject Find(string name)
		{
			// This matches an object's name only, unlike Unity's GameObject.Find, which also
			// accepts a path of names separated by '/'.
			foreach (GameObject go in sceneObjects) if (go.name == name && !go.destroyed && go.activeInHierarchy) return go;
			return null;
		}

		static MethodInfo Method(Type type, string name)
		{
			string key = type.FullName + "." + name;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
			{
				for (Type t = type; m == null && t != null; t = t.BaseType)
				{
					foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (candidate.Name == name && candidate.GetParameters().Length <= 1 && (m == null || candidate.GetParameters().Length == 1)) m = candidate;
					}
				}
				methods[key] = m;
			}
			return m;
		}

		internal static bool Call(Component c, string name, object value = null)
		{
			MethodInfo m = Method(c.GetType(), name);
			if (m == null) return false;
			ParameterInfo[] p = m.GetParameters();
			if (p.Length == 1 && value != null && !p[0].ParameterType.IsInstanceOfType(value)) return false;
			try
			{
				object result = m.Invoke(c, p.Length == 0 ? null : new[] { value });
				if (result is IEnumerator) StartCoroutine((MonoBehaviour)c, (IEnumerator)result);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException);
			}
			return true;
		}

		// SendMessage: the method on every script of the object that has it.
		public static bool Send(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour && Call(c, name, value)) received = true;
			return received;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			string typeName = routine.GetType().Name;
			Coroutine c = new Coroutine { owner = owner, routine = routine, name = typeName.StartsWith("<") ? typeName.Substring(1, typeName.IndexOf('>') - 1) : typeName };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { LogException(e); more = false; }
			if (!more) { coroutines.Remove(c); return; }
			c.frame = FrameCount;
			WaitForSeconds wait = c.routine.Current as WaitForSeconds;
			// Only WaitForSeconds delays a coroutine here. Any other yielded value, including a
			// Coroutine, resumes it on the next frame, whereas Unity waits for a yielded Coroutine
			// to finish.
			c.resumeAt = wait == null ? 0 : Time.time + wait.seconds;
		}

		internal static void StopCoroutine(MonoBehaviour owner, string name)
		{
			coroutines.RemoveAll(c => c.owner == owner && c.name == name);
		}

		internal static void RequestScene(int index) { sceneToLoad = index; }

		public static void Log(string line) { Output.WriteLine(line); }

		// As Unity does, an exception in a script is logged and the game goes on.
		static void LogException(Exception e)
		{
			Log("Exception: " + e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
		}
	}
}
