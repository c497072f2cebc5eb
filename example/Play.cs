// The start: registers the prefab assets and the scenes (what Unity's asset and scene files hold), loads the first
// scene and runs the player loop on commands typed one a line (see ../shared/DESIGN.md).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Play
{
	static bool registered;

	public static void Main(string[] args)
	{
		string scene = args.FirstOrDefault(a => !a.StartsWith("--")) ?? "MainMenu";
		Start(scene, args.Contains("--debug"));
		string line;
		while (!PlayerLoop.quit && (line = Console.ReadLine()) != null)
			Run(line, Console.Out);
		Application.Quit();
	}

	/// <summary>A fresh player with the prefabs and scenes registered and the scene loaded (no frame run yet).</summary>
	public static void Start(string scene, bool debug)
	{
		PlayerLoop.Reset();
		Debug.isDebugBuild = debug;
		if (!registered)
		{
			registered = true;
			Prefabs.Register();
		}
		Scenes.Register();
		PlayerLoop.LoadScene(scene);
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n && !PlayerLoop.quit; i++) PlayerLoop.Frame();
	}

	static float Axis(string[] w, int i) { return w.Length > i ? float.Parse(w[i], CultureInfo.InvariantCulture) : 1; }

	/// <summary>Whether the words that a command reads as numbers are there and are numbers: frames N, press BUTTON [AXIS], hold BUTTON N [AXIS], mouse X Y.</summary>
	static bool HasNumbers(string[] w)
	{
		int n;
		switch (w[0])
		{
			case "frames": return w.Length > 1 && int.TryParse(w[1], out n);
			case "press": return w.Length > 1 && IsNumber(w, 2, true);
			case "hold": return w.Length > 2 && int.TryParse(w[2], out n) && IsNumber(w, 3, true);
			case "mouse": return IsNumber(w, 1, false) && IsNumber(w, 2, false);
			default: return true;
		}
	}

	static bool IsNumber(string[] w, int i, bool optional) { float x; return w.Length > i ? float.TryParse(w[i], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out x) : optional; }

	/// <summary>Runs one command; the input commands run the frames they take.</summary>
	public static void Run(string line, TextWriter output)
	{
		string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return;
		string rest = line.Trim().Substring(w[0].Length).Trim();
		if (!HasNumbers(w)) { output.WriteLine("missing or bad number: " + line.Trim()); return; }
		switch (w[0])
		{
			case "frames": Frames(int.Parse(w[1])); break;
			case "press": Input.PressButton(w[1], 2, Axis(w, 2)); Frames(2); break;
			case "hold": Input.PressButton(w[1], int.Parse(w[2]), Axis(w, 3)); Frames(int.Parse(w[2])); break;
			case "key":
				KeyCode key;
				if (w.Length < 2 || !Enum.TryParse(w[1], true, out key) || !Enum.IsDefined(typeof(KeyCode), key)) { output.WriteLine("unknown key: " + rest); break; }
				Input.PressKey(key, 1);
				Frames(2);
				break;
			case "click":
				GUI.Click(rest);
				Frames(2);
				if (!GUI.clickMatched) output.WriteLine("nothing to click: " + rest);
				break;
			case "type": GUI.Type(rest); Frames(2); break;
			case "mouse": Input.mousePosition = new Vector3(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture), 0); Frames(1); break;
			case "mousedown":
			case "mouseup":
				int button = 0;
				if (w.Length > 1 && (!int.TryParse(w[1], out button) || button < 0 || button > 2)) { output.WriteLine("unknown button: " + rest); break; }
				Input.MouseButton(button, w[0] == "mousedown");
				Frames(1);
				break;
			case "clickon": ClickOn(rest, output); break;
			case "show": foreach (GUIControl c in GUI.controls) output.WriteLine(c); break;
			case "scene": ShowScene(output); break;
			case "load": PlayerLoop.LoadScene(rest); break;
			case "quit": Application.Quit(); break;
			default: output.WriteLine("unknown command: " + w[0]); break;
		}
	}

	/// <summary>Mouse down and up over the object's screen point.</summary>
	static void ClickOn(string name, TextWriter output)
	{
		GameObject go = GameObject.Find(name);
		if (go == null || Camera.main == null) { output.WriteLine("no object to click: " + name); return; }
		Vector3 p = go.collider != null ? go.collider.bounds.center : go.transform.position;
		Input.mousePosition = Camera.main.WorldToScreenPoint(p);
		Run("mousedown", output);
		Run("mouseup", output);
		Frames(1);
	}

	static void ShowScene(TextWriter output)
	{
		foreach (GameObject go in PlayerLoop.SceneObjects())
		{
			Unit unit = go.GetComponent<Unit>();
			if (!go.activeInHierarchy || go.transform.parent != null && unit == null) continue;
			string line = go.name + " " + go.transform.position;
			if (unit != null) line += string.Format(CultureInfo.InvariantCulture, " team={0} level={1} life={2:0.#}", unit.team, unit.level, unit.life);
			foreach (AudioSource a in go.GetComponents<AudioSource>())
				if (a.isPlaying) line += string.Format(CultureInfo.InvariantCulture, " sound={0}@{1:0.##}", a.clip != null ? a.clip.name : "", a.volume);
			output.WriteLine(line);
		}
	}
}
