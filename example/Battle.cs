// What every battle scene holds (the Engine object with its camera, Floor, the bat, ...) and the placing of the
// catalogue's units (example/Units.cs): the shared parts that each battle level is built from.
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The objects of every battle scene: Global; the Engine object (Engine with its field and drop table,
	/// Consumes, EffectManager, the expiry check HeroHelper, the lights) whose rear player row is z, with the main camera
	/// under it (CameraController, GUI3D, the bat Helper); Floor (the ground that Unit's drag raycasts on the layer
	/// Ground), MovieControll and Joystick.</summary>
	public static Engine Battle(int z)
	{
		Global g = Global();
		g.fireSoul = Prefabs.Get("Prefabs/FireSoul").GetComponent<FireController>();

		// The engine's line lies between its rows: Engine.z rounds position.z + 0.5.
		GameObject engineObj = new GameObject("Engine");
		engineObj.transform.position = new Vector3(0, 0, z - 0.5f);
		Engine engine = engineObj.AddComponent<Engine>();
		engine.height = 60; // the column looks 23 rows ahead of the squad: the field reaches past the last row of a level
		engine.dropChance = new DropChance { chance = 20, dropItems = new[] {
			Drop("Consume3Heal", 3), Drop("Consume1Soul", 1), Drop("Consume2TurnBack", 1), Drop("Consume6Shield", 1) } };
		engine.mainLight = Light("Point light", engineObj.transform, new Vector3(5.5f, 5, 4), LightType.Point);
		engine.dirLight = Light("Directional light", engineObj.transform, Vector3.zero, LightType.Directional);
		engine.dirLight.transform.eulerAngles = new Vector3(50, -30, 0);
		Consumes consumes = engineObj.AddComponent<Consumes>();
		string[] names = { "", "Душа", "Отмена хода", "Лечение", "Бомба", "Уровень", "Щит", "Печенье", "Мина", "Паралич", "Сундук", "Мортира" };
		consumes.showParams = new Consumes.ConsumeParams[names.Length];
		for (int i = 0; i < names.Length; i++)
			consumes.showParams[i] = new Consumes.ConsumeParams { type = (ConsumeTypes)i, name = names[i], content = new GUIContent(), callDown = i > 2 ? 1 : 0,
				icoNormal = Prefabs.Tex("consume" + i), icoBlocked = Prefabs.Tex("consumeBlocked" + i), icoHiden = Prefabs.Tex("consumeHiden" + i),
				object3D = Prefabs.Get("Prefabs/Consume" + i) };
		engineObj.AddComponent<EffectManager>();
		engineObj.AddComponent<HeroHelper>();

		GameObject cam = MainCamera(Vector3.zero, new Vector3(50, 0, 0));
		cam.transform.parent = engineObj.transform;
		cam.transform.localPosition = new Vector3(5.5f, 10, -6);
		cam.AddComponent<GUI3D>();
		cam.AddComponent<CameraController>().helperPref = Prefabs.Get("Prefabs/HelperMesh");
		Bat(cam.transform);

		GameObject floor = new GameObject("Floor");
		floor.layer = LayerMask.NameToLayer("Ground");
		floor.transform.position = new Vector3(engine.width * 0.5f + 0.5f, -0.01f, engine.height * 0.5f + 0.5f);
		floor.AddComponent<BoxCollider>().size = new Vector3(engine.width + 2, 0.02f, engine.height + 2);
		floor.AddComponent<Floor>();
		new GameObject("MovieControll").AddComponent<MovieControll>().movie = Prefabs.Get("Movies/Clouds").particleSystem;
		new GameObject("Joystick").AddComponent<Joystick>();
		return engine;
	}

	/// <summary>A unit of the catalogue (Units/name) on the cell x, z, named as its prefab (as the scene file holds it).</summary>
	public static Unit Place(string name, int x, int z)
	{
		Unit u = (Unit)Object.Instantiate(Prefabs.Get("Units/" + name).GetComponent<Unit>(), new Vector3(x, 0, z), Quaternion.identity);
		u.name = name;
		return u;
	}

	static DropChance.DropEntry Drop(string triger, float chance)
	{
		return new DropChance.DropEntry { chance = chance, item = Prefabs.Get("Trigers/" + triger) };
	}

	static Light Light(string name, Transform parent, Vector3 localPosition, LightType type)
	{
		Light light = Prefabs.Obj(name, parent).AddComponent<Light>();
		light.type = type;
		light.transform.localPosition = localPosition;
		return light;
	}

	/// <summary>The bat that brings the helper's messages, beside the camera.</summary>
	static Helper Bat(Transform camera)
	{
		Helper bat = Prefabs.Quad("Helper", camera).AddComponent<Helper>();
		bat.transform.localPosition = new Vector3(-3, -1.5f, 6);
		bat.gameObject.AddComponent<Animation>().clips = new[] { Prefabs.Clip("AniBatDepart", 0.5f), Prefabs.Clip("AniBatArrive", 0.7f),
			Prefabs.Clip("AniBatWaiting", 1), Prefabs.Clip("ani_bat_fly", 0.5f) };
		bat.animation["ani_bat_fly"].wrapMode = WrapMode.Loop;
		bat.gameObject.AddComponent<AudioSource>();
		bat.filmTop = Prefabs.Tex("filmTop");
		bat.filmBottom = Prefabs.Tex("filmBottom");
		bat.objectBackground = Prefabs.Tex("objectBackground");
		bat.effectRedArrows = Prefabs.Get("Prefabs/EffectRedArrows");
		bat.soundBatMoveIn = Prefabs.Sound("batMoveIn");
		bat.soundBatMoveOut = Prefabs.Sound("batMoveOut");
		bat.soundBatWing = Prefabs.Sound("batWing");
		return bat;
	}
}
