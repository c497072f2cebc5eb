// The scene Level5_1, the dragon's forest: the last small dragon ahead of the squad; when it dies the storm
// (LightningBolts) is switched on and lightning strikes a tree at the edges of the column on its own every half minute,
// setting it on fire.
using UnityEngine;

public static partial class Scenes
{
	public static void Level5_1()
	{
		Battle(4);
		Squad();
		Place("DragonSmall", 5, 7);
		LightningBolts bolts = new GameObject("LightningBolts").AddComponent<LightningBolts>();
		Vector3[] trees = { new Vector3(0, 0, 6), new Vector3(11, 0, 8), new Vector3(0, 0, 11), new Vector3(11, 0, 13) };
		bolts.lightningPoses = new LightningPos[trees.Length];
		for (int i = 0; i < trees.Length; i++)
		{
			Transform tree = Prefabs.Obj("Tree", bolts.transform).transform;
			tree.position = trees[i];
			Prefabs.Quad("mesh", tree);
			Prefabs.Obj("rotator", tree).transform.localPosition = new Vector3(0, 2, 0);
			bolts.lightningPoses[i] = new LightningPos { targetTree = tree, effectLightning = Prefabs.Get("Prefabs/EffectLightning"),
				treeMaterial = Prefabs.Mat("treeBurning"), effectFire = Prefabs.Get("Prefabs/EffectFire") };
		}
	}
}
