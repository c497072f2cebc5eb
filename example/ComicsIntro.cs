// The scene ComicsIntro: the comics of a new game (Comics with its timed slides, their typewriter texts and voices),
// leading to NewGamePreloader.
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
}
