// The scene Develop: the developers' own tools that the game's editor scenes held (database and dialog editors, the fps
// meter, the GUI and 3D-panel test constructors, the shade test, the mail credential chain).
using UnityEngine;

public static partial class Scenes
{
	public static void Develop()
	{
		MainCamera(new Vector3(0, 1, -10), Vector3.zero).AddComponent<GUI3D>();
		Global();
		new GameObject("Joystick").AddComponent<Joystick>();
		GameObject tools = new GameObject("DevTools");
		tools.AddComponent<FPS>();
		tools.AddComponent<MySortedList>();
		tools.AddComponent<PrintOnDestroy>();
		new GameObject("DBAdmin").AddComponent<DBAdmin>();
		new GameObject("DialogEditor").AddComponent<DialogEditor>();
		new GameObject("Test").AddComponent<Test>().back = Prefabs.Tex("back");
		CreateObjects objects = new GameObject("CreateObjects").AddComponent<CreateObjects>();
		objects.unit = Prefabs.Get("Units/Dwarf").GetComponent<Unit>();
		GameObject shade = new GameObject("Shade");
		shade.AddComponent<MeshRenderer>().sharedMaterial = Prefabs.Mat("shade");
		ShadeController shadeController = shade.AddComponent<ShadeController>();
		shadeController.shdShade = Shader.Find("Custom/Shade");
		shadeController.aniHide = Prefabs.Clip("aniHide");
		shadeController.aniInHide = Prefabs.Clip("aniInHide", 2);
		shadeController.aniHideOut = Prefabs.Clip("aniHideOut");
		Credent credent = CredentLink("Credent", null, "bravada", Vector3.zero, new[] { Credent.CalcTypes.Names, Credent.CalcTypes.Rotate, Credent.CalcTypes.Update });
		credent.isInstance = true;
		credent.nexts = new[] {
			CredentLink("key", credent.transform, "mail", new Vector3(1.5f, 2, 0.7f), new[] { Credent.CalcTypes.Transformate, Credent.CalcTypes.Scale }),
			CredentLink("lock", credent.transform, "relay", new Vector3(-3, 0.2f, 4), new[] { Credent.CalcTypes.Rotate, Credent.CalcTypes.Names })
		};
	}

	/// <summary>One link of the Credent chain: its transform and string are what the credential is computed from.</summary>
	static Credent CredentLink(string name, Transform parent, string s, Vector3 position, Credent.CalcTypes[] calcs)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = position;
		go.transform.localEulerAngles = position * 30;
		go.transform.localScale = Vector3.one + position * 0.1f;
		Credent c = go.AddComponent<Credent>();
		c.s = s;
		c.nexts = new Credent[0];
		c.Calcs = calcs;
		return c;
	}
}
