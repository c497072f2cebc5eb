// The effect prefabs (what Unity's effect assets hold: their motion, lifetime and texture animation) and the
// animated parts of the main menu's background.
using UnityEngine;

public static partial class Prefabs
{
	/// <summary>Builds the effect prefab that Global names (o is its inactive root).</summary>
	public static void Effect(GameObject o)
	{
		switch (o.name)
		{
			case "SelectEffect":
				o.AddComponent<Rotator>();
				Quad("ring", o.transform).AddComponent<UVRotator>().speed = new Vector2(0.5f, 0);
				break;
			case "EffectLevelUp":
				o.AddComponent<DestroyAfter>();
				o.AddComponent<Mover>().speed = new Vector3(0, 0.5f, 0);
				Flipbook(Quad("rays", o.transform), 1);
				GameObject sparks = Obj("sparks", o.transform);
				sparks.AddComponent<ParticleEmitter>();
				sparks.AddComponent<StopEmittionAfter>();
				break;
			case "EffectUpgrade":
				o.AddComponent<DestroyAfter>();
				GameObject arrow = Quad("arrow", o.transform);
				MoverFromTo move = arrow.AddComponent<MoverFromTo>();
				move.toPos = new Vector3(0, 2, 0);
				move.time = 1.5f;
				arrow.AddComponent<Animation>().clips = new[] { Clip("aniUpgrade", 0.5f) };
				arrow.AddComponent<PlayAnimationAfter>().clip = arrow.animation.clips[0];
				break;
			case "EffectCritical":
				o.AddComponent<DestroyAfter>().afterTime = 1;
				o.AddComponent<StartRRotate>();
				UVFromTo flash = Quad("flash", o.transform).AddComponent<UVFromTo>();
				flash.toOffset = new Vector2(1, 0);
				break;
			case "EffectCapture":
				o.AddComponent<Rotator>().rotSpeed = -30;
				Quad("chains", o.transform).AddComponent<UVRotator>().speed = new Vector2(0, 0.3f);
				break;
			case "EffectParalize":
				o.AddComponent<Rotator>().rotSpeed = 90;
				Quad("stars", o.transform);
				break;
			case "EffectSoulMove":
				GameObject soul = Quad("soul", o.transform);
				soul.AddComponent<Animation>().clips = new[] { Clip("AniSoulMove", 2) };
				MoveSoul moveSoul = o.AddComponent<MoveSoul>();
				moveSoul.meshTrans = soul.transform;
				moveSoul.scrPoint = new Vector2(990, 40);
				moveSoul.showTime = 1;
				break;
		}
	}

	/// <summary>A quad whose texture is a 4x4 sheet of frames that UVAnimator shows at 30 frames a second.</summary>
	public static UVAnimator Flipbook(GameObject quad, int playTimes)
	{
		UVAnimator uv = quad.AddComponent<UVAnimator>();
		uv.playTimes = playTimes;
		return uv;
	}

	/// <summary>The animated parts of the main menu's background: scrolling clouds, a torch's flame, a banner in the wind.</summary>
	public static void MenuBackground(Transform background)
	{
		Quad("mmClouds", background).AddComponent<UVRotator>().speed = new Vector2(0.02f, 0);
		GameObject torch = Quad("mmTorch", background);
		Flipbook(torch, -1);
		Animation flame = torch.AddComponent<Animation>();
		flame.clip = Clip("aniTorch");
		flame.clip.wrapMode = WrapMode.Loop;
		torch.AddComponent<AnimateRandom>().clip = flame.clip;
		GameObject banner = Quad("mmBanner", background);
		Animation wind = banner.AddComponent<Animation>();
		wind.clip = Clip("aniBanner", 3);
		wind.clip.wrapMode = WrapMode.Loop;
		AnimationAsinc asinc = banner.AddComponent<AnimationAsinc>();
		asinc.targetClip = wind.clip;
		asinc.targetSpeed = 0.7f;
	}
}
