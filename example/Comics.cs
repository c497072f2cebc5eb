// The comics scenes: ComicsIntro (Comics: timed slides with typewriter text and voices, leading to NewGamePreloader)
// and ComicsHappyEnd (ComicsBlender: texts pinned to animated scene objects, leading to Credits).
using UnityEngine;

public static partial class Scenes
{
	public static void ComicsIntro()
	{
		MainCamera(new Vector3(0, 1, -10), Vector3.zero).AddComponent<GUI3D>();
		Global();
		Comics comics = new GameObject("Comics").AddComponent<Comics>();
		comics.slidePref = Prefabs.Get("Prefabs/Slide");
		comics.music = Prefabs.Sound("comicsIntroMusic");
		comics.durationTime = 18;
		comics.nextLocation = LevelTypes.NewGamePreloader;
		comics.isLoadPrevState = false;
		ComicsSlide gold = ComicsSlide("gold", 0.5f, 2, "Золото гномов", Slide.TextVoiceType.None);
		gold.pos = new Rect(0.75f, 0.3f, 0, 0.3f);
		gold.actions = new[] { new ComicsAction { animation = Prefabs.Clip("aniSlideZoom", 2), durationTime = 2 } };
		ComicsSlide goblins = ComicsSlide("goblins", 6, 5, "Но однажды пришли гоблины и украли всё золото!", Slide.TextVoiceType.Enemy1);
		goblins.subSlides = new[] { gold };
		comics.slides = new[] {
			ComicsSlide("mountains", 0.5f, 5, "Давным-давно в далёких горах жили гномы.", Slide.TextVoiceType.None),
			goblins,
			ComicsSlide("hero", 11.5f, 6, "Я верну наше золото!", Slide.TextVoiceType.Hero),
		};
	}

	/// <summary>A slide of a comics: its picture, text and voice, from startTime for durationTime seconds.</summary>
	static ComicsSlide ComicsSlide(string name, float startTime, float durationTime, string text, Slide.TextVoiceType voice)
	{
		return new ComicsSlide {
			name = name, picture = Prefabs.Tex("comics_" + name), text = text, voiceType = voice,
			startTime = startTime, durationTime = durationTime, subSlides = new ComicsSlide[0], pos = new Rect(0.5f, 0.5f, 0, 0.8f),
		};
	}

	public static void ComicsHappyEnd()
	{
		MainCamera(new Vector3(0, 1, -10), Vector3.zero);
		ComicsBlender blender = new GameObject("ComicsBlender").AddComponent<ComicsBlender>();
		blender.music = Prefabs.Sound("happyEndMusic");
		blender.durationTime = 10;
		blender.nextLocation = LevelTypes.Credits;
		blender.objects = new[] {
			PinnedText("Hero", new Vector3(-2, 1, 0), 1, 4, "Золото снова дома!", VoiseTypes.Hero),
			PinnedText("Elder", new Vector3(2, 1, 0), 5, 4, "Слава герою!", VoiseTypes.Hendalf),
		};
	}

	/// <summary>An animated scene object and the text pinned above it.</summary>
	static ComicsText PinnedText(string name, Vector3 position, float startTime, float durationTime, string text, VoiseTypes voice)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		Animation ani = go.AddComponent<Animation>();
		ani.clip = Prefabs.Clip("ani" + name);
		ani.clip.wrapMode = WrapMode.Loop;
		return new ComicsText { snapObject = go.transform, startTime = startTime, durationTime = durationTime, textKey = text, isDynamic = true, voiseType = voice };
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
	}
}
