// The prefabs of the story scenes: the comics slide.
using UnityEngine;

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
