// The scene ComicsHappyEnd: the comics of the game's end (ComicsBlender with texts pinned to animated scene objects),
// leading to Credits.
using UnityEngine;

public static partial class Scenes
{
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
