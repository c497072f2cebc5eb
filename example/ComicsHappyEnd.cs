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
		// the stage's clip starts the elder's bow and the crowd's cheer through its animation events
		GameObject stage = new GameObject("Stage");
		blender.objects[1].snapObject.parent = stage.transform;
		blender.objects[1].snapObject.animation.AddClip(Prefabs.Clip("aniBow", 1), "aniBow");
		stage.AddComponent<AnimationStarter>().musics = new[] { Prefabs.Sound("cheer") };
		AnimationClip clip = Prefabs.Clip("aniStage", 10);
		clip.AddEvent(new AnimationEvent { time = 5, functionName = "SelectObject", stringParameter = "Elder" });
		clip.AddEvent(new AnimationEvent { time = 5, functionName = "PlayAnimation", stringParameter = "aniBow" });
		clip.AddEvent(new AnimationEvent { time = 6, functionName = "PlayMusic", stringParameter = "cheer" });
		stage.AddComponent<Animation>().clip = clip;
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
