// The story's parts of the scenes (the triggers at chapter one's start, the tutorial's floor texts) and its prefabs: the
// comics slide, the second hero of MenuSelectWeapon, the triggers (Trigers/<name>), the movie that one swaps to
// (Movies/<name>) and the scene effects (Effects/<name>).
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The story's triggers at the start of chapter one: the goblin's taunt and the hero's answer on film as the
	/// squad reaches row 6, the hero's shout in a speech bubble on row 7, the clouds turning to rain on row 8.</summary>
	static void StoryTrigers()
	{
		PlaceTriger("HintHeroAnswer", 5, 6);
		PlaceTriger("HintGoblinTaunt", 5, 6); // a cell's triggers fire from the last placed
		PlaceTriger("HintHeroShout", 5, 7);
		PlaceTriger("VideoRain", 5, 8);
	}

	/// <summary>A tutorial text on the floor at x, z (GUI3DText: shown while z is not past GUI3DText.currentShow).</summary>
	static void FloorText(string text, int x, int z)
	{
		GameObject go = new GameObject("FloorText");
		go.transform.position = new Vector3(x, 0.01f, z);
		go.transform.eulerAngles = new Vector3(90, 0, 0);
		go.AddComponent<MeshRenderer>();
		go.AddComponent<TextMesh>().text = text;
		go.AddComponent<Animation>().clip = Prefabs.Clip("aniTextShow", 0.5f);
		go.animation.playAutomatically = false;
		go.AddComponent<GUI3DText>();
	}
}

public static partial class Prefabs
{
	/// <summary>The prefabs of the story scenes.</summary>
	static void Story()
	{
		Asset("Slide", o => {
			o.AddComponent<MeshRenderer>().sharedMaterial = Mat("slide");
			o.AddComponent<Animation>();
			Slide slide = o.AddComponent<Slide>();
			slide.objTrans = o.transform;
			slide.objRenderer = o.renderer;
		});
		UnitPrefab<Hero>("HeroAxe", TeamTypes.Player, h => HeroParts(Stats(h, 140, 25, 5, AttackTypes.Slash3, 1, AITypes.None)));
		Hint("HintGoblinTaunt", "Гномы? Ха! Наше золото вы не получите!", true, true, new Vector3(0, 0, 4));
		Hint("HintHeroAnswer", "Это мы ещё посмотрим!", false, false, Vector3.zero);
		Hint("HintHeroShout", "Вперёд, за золотом!", false, false, Vector3.zero).isShowFilm = false;
		ParticleSystem rain = Register("Movies/Rain", Obj("Rain", null).AddComponent<ParticleSystem>());
		VideoCanger video = Obj("VideoRain", null).AddComponent<VideoCanger>();
		video.activationType = ActivationTypes.OnGorizontalLine;
		video.movie_ = rain;
		Register("Trigers/VideoRain", video);
		EffectController fog = Obj("Fog", null).AddComponent<EffectController>();
		fog.gameObject.AddComponent<ParticleSystem>().emissionRate = 10;
		Register("Effects/Fog", fog);
	}

	/// <summary>A film message of chapter one (ShowHintOn on its whole row): its text, who speaks and where from (the unit
	/// relativeTarget away from the trigger).</summary>
	static ShowHintOn Hint(string name, string text, bool isEnemySpeech, bool isFromRight, Vector3 relativeTarget)
	{
		ShowHintOn hint = Obj(name, null).AddComponent<ShowHintOn>();
		hint.activationType = ActivationTypes.OnGorizontalLine;
		hint.HintKey = text;
		hint.isShowFilm = true;
		hint.isEnemySpeech = isEnemySpeech;
		hint.isFromRight = isFromRight;
		hint.relativeTarget_ = relativeTarget;
		return Register("Trigers/" + name, hint);
	}
}
