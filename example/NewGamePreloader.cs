// The scene NewGamePreloader: the start of chapter one, as Level1_1 holds it, with the story's triggers; its
// NewGamePreloader grants the wooden sword, saves all that as the chapter start of Level1_1 (with the difficulty menu)
// and loads it: a new game meets the story there, a Level1_1 started on its own does not.
using UnityEngine;

public static partial class Scenes
{
	public static void NewGamePreloader()
	{
		Level1_1();
		StoryTrigers();
		NewGamePreloader preloader = new GameObject("NewGamePreloader").AddComponent<NewGamePreloader>();
		preloader.music = Prefabs.Sound("chapter1");
		preloader.ambience = Prefabs.Sound("forest");
	}
}
