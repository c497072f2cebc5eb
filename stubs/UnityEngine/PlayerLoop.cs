// Stand-in for Unity: the player loop (one frame at a time, as DESIGN.md orders it), the scene registry and level loads.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		static List<GameObject> objects = new List<GameObject>();
		internal static bool loading;
		internal static List<Behaviour> pendingAwake = new List<Behaviour>();
		internal static List<KeyValuePair<float, Object>> destroyQueue = new List<KeyValuePair<float, Object>>();
		static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static string pendingLevel;
		static List<Coroutine> endOfFrame = new List<Coroutine>();

		/// <summary>Exceptions that the game's messages threw (Unity logs them and goes on).</summary>
		public static List<Exception> exceptions = new List<Exception>();
		public static bool quit;
		/// <summary>After a scene is built and awake, before its first frame (tests begin behind the expiry check here).</summary>
		public static event Action<string> sceneLoaded;
		public static int frameCount;

		/// <summary>Registers a scene under its name; build creates what the scene file holds (null: not built yet).</summary>
		public static void RegisterScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }
		public static string[] SceneNames() { return scenes.ConvertAll(s => s.Key).ToArray(); }

		internal static void AddObject(GameObject go) { objects.Add(go); }
		internal static void RemoveObject(GameObject go) { objects.Remove(go); }
		internal static void Reparented(Transform t) { }
		/// <summary>The live scene objects (not prefab assets), in creation order.</summary>
		public static List<GameObject> SceneObjects() { return objects.FindAll(go => !go.destroyed && !go.transform.root.gameObject.isAsset); }

		internal static void Report(Exception e)
		{
			exceptions.Add(e);
			Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		/// <summary>Loads the scene at once: destroys what is not kept, builds it, sends Awake/OnEnable, then OnLevelWasLoaded.</summary>
		public static void LoadScene(string name)
		{
			int index = scenes.FindIndex(s => s.Key == name);
			if (index < 0 || scenes[index].Value == null)
			{
				Console.WriteLine("Level '" + name + "' is not built yet" + (index < 0 ? " (not registered)" : ""));
				return;
			}
			foreach (GameObject go in SceneObjects())
				if (go.transform.parent == null && !go.keepOnLoad) go.DestroyNow();
			destroyQueue.Clear();
			Application.loadedLevel = index;
			Application.loadedLevelName = name;
			loading = true;
			try { scenes[index].Value(); }
			finally { loading = false; }
			List<Behaviour> awake = new List<Behaviour>(pendingAwake);
			pendingAwake.Clear();
			foreach (Behaviour b in awake)
				if (!b.destroyed && b.go.activeInHierarchy) Messages.Awaken(b);
			if (sceneLoaded != null) sceneLoaded(name);
			foreach (GameObject go in SceneObjects())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour && ((Behaviour)c).awoken) Messages.Send(c, "OnLevelWasLoaded", index, true);
		}

		internal static void RequestLevel(string name) { pendingLevel = name; }
		internal static void RequestLevel(int index) { if (index >= 0 && index < scenes.Count) pendingLevel = scenes[index].Key; }

		/// <summary>A fresh start for the player: the scene objects go (those kept by DontDestroyOnLoad stay, as the game's
		/// static state does), the scenes, time and input are forgotten; the registered assets stay.</summary>
		public static void Reset()
		{
			foreach (GameObject go in SceneObjects())
				if (go.transform.parent == null && !go.keepOnLoad) go.DestroyNow();
			pendingAwake.Clear(); destroyQueue.Clear(); endOfFrame.Clear(); exceptions.Clear();
			scenes.Clear(); pendingLevel = null; quit = false; loading = false;
			Time.timeScale = 1;
			Input.Reset();
			Screen.Reset();
			PlayerPrefs.Reload();
			GUI.Reset();
		}

		static List<T> Live<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (GameObject go in SceneObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is T && !c.destroyed) list.Add((T)c);
			return list;
		}

		static void Call(string message, bool onlyStarted)
		{
			foreach (MonoBehaviour b in Live<MonoBehaviour>())
				if (!b.destroyed && b.enabledField && b.awoken && (b.started || !onlyStarted) && b.go.activeInHierarchy)
					Messages.Send(b, message, null, false);
		}

		/// <summary>Runs one frame of the player.</summary>
		public static void Frame()
		{
			frameCount++;
			Time.Advance();
			Input.BeginFrame();
			// pending Starts (Start may add components that start in the same frame)
			for (int round = 0; round < 10; round++)
			{
				bool any = false;
				foreach (MonoBehaviour b in Live<MonoBehaviour>())
					if (!b.started && b.awoken && b.enabledField && !b.destroyed && b.go.activeInHierarchy)
					{
						b.started = true;
						any = true;
						Messages.Send(b, "Start", null, false);
					}
				if (!any) break;
			}
			Input.SendMouseEvents();
			Call("Update", true);
			// coroutines and invokes
			foreach (MonoBehaviour b in Live<MonoBehaviour>())
			{
				foreach (Coroutine co in b.coroutines.ToArray())
					if (!co.finished && !co.endOfFrame && co.waitFrame <= frameCount && co.waitUntil <= Time.time && (co.waitFor == null || co.waitFor.finished))
						Step(co);
				foreach (MonoBehaviour.Invocation inv in b.invokes.ToArray())
					if (!b.destroyed && b.invokes.Contains(inv) && inv.time <= Time.time)
					{
						if (inv.rate < 0) b.invokes.Remove(inv); else inv.time += Mathf.Max(inv.rate, Time.deltaTime);
						Messages.Send(b, inv.method, null, false);
					}
			}
			Call("LateUpdate", true);
			GUI.RunFrame(Live<MonoBehaviour>().FindAll(b => b.started && b.enabledField && Messages.Find(b.GetType(), "OnGUI", 0) != null));
			foreach (Animation a in Live<Animation>()) a.Advance(Time.deltaTime);
			foreach (AudioSource a in Live<AudioSource>()) a.Advance(Time.step); // sound plays in real time, whatever the timeScale
			foreach (Coroutine co in endOfFrame.ToArray())
			{
				endOfFrame.Remove(co);
				co.endOfFrame = false;
				if (!co.finished && !co.owner.destroyed) Step(co);
			}
			foreach (KeyValuePair<float, Object> d in destroyQueue.ToArray())
				if (d.Key <= Time.time)
				{
					destroyQueue.Remove(d);
					if (d.Value) d.Value.DestroyNow();
				}
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadScene(level);
			}
			Input.EndFrame();
		}

		/// <summary>Runs the coroutine up to its next yield.</summary>
		internal static void Step(Coroutine co)
		{
			while (co.stack.Count > 0 && !co.finished)
			{
				IEnumerator e = co.stack.Peek();
				bool moved;
				try { moved = e.MoveNext(); }
				catch (Exception ex) { Report(ex); break; }
				if (!moved) { co.stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				co.waitFrame = frameCount + 1;
				co.waitUntil = 0;
				co.waitFor = null;
				if (y is WaitForSeconds) co.waitUntil = Time.time + ((WaitForSeconds)y).seconds;
				else if (y is Coroutine) co.waitFor = (Coroutine)y;
				else if (y is WaitForEndOfFrame) { co.endOfFrame = true; endOfFrame.Add(co); }
				return;
			}
			co.finished = true;
			co.owner.coroutines.Remove(co);
		}
	}

	public static class Time
	{
		/// <summary>The unscaled length of one frame.</summary>
		public const float step = 0.02f;
		public static float timeScale = 1;
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float fixedDeltaTime = 0.02f;
		public static int frameCount { get { return PlayerLoop.frameCount; } }
		static double sum, realSum; // summed exactly: the same frames give the same times however long the player ran before
		internal static void Advance()
		{
			deltaTime = step * timeScale;
			time = (float)(sum += deltaTime);
			realtimeSinceStartup = (float)(realSum += step);
		}
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

	public static class Application
	{
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static int targetFrameRate = -1;
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static void LoadLevel(string name) { PlayerLoop.RequestLevel(name); }
		public static void LoadLevel(int index) { PlayerLoop.RequestLevel(index); }
		public static void Quit() { PlayerLoop.quit = true; }
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
	}

	public static class Debug
	{
		/// <summary>Unity's Development Build (the example's --debug flag).</summary>
		public static bool isDebugBuild;
		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}
}
