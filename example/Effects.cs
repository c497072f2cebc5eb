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
				o.AddComponent<StartRScale>();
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
				moveSoul.scrPoint = new Vector2(992, 86); // the soul consumable's fire on the right
				moveSoul.showTime = 1;
				break;
		}
	}

	/// <summary>What the battle prefabs hold beside their units: the ranged units' arrow (its trail stays behind to fade),
	/// the coin that the money hat sends to the money by the inventory.</summary>
	static void BattleEffects()
	{
		Transform arrow = Asset("Arrow", o => {
			o.AddComponent<DestroyAfter>().afterTime = 1;
			Quad("mesh", o.transform);
			GameObject trail = Obj("trail", o.transform);
			trail.AddComponent<ParticleEmitter>();
			trail.AddComponent<StopEmittionAfter>().afterTime = 0.3f;
			trail.AddComponent<UnParent>();
			trail.AddComponent<DestroyAfter>();
		}).transform;
		arrow.localPosition = new Vector3(0, 0.2f, 0.3f);
		foreach (string archer in new[] { "DwarfArcher", "DwarfSniper", "GoblinArcher" })
			Get("Units/" + archer).GetComponent<Unit>().bullet = arrow;
		Get("Units/Hero").GetComponent<Hero>().moneyHatEffect = Asset("MoneyHatEffect", o => {
			CoinToScore coin = o.AddComponent<CoinToScore>();
			coin.meshTrans = Quad("coin", o.transform).transform;
			coin.align = CoinToScore.AlignType.right;
			coin.vertAlign = CoinToScore.VerticalAlignTypes.bottom;
			coin.scrPoint = new Vector2(-30, -30);
		}).transform;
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

public static partial class Scenes
{
	/// <summary>The level's music and ambience, which PlayMisicOnStart starts when the squad stands near z.</summary>
	public static void LevelMusic(string music, string ambience, float z)
	{
		GameObject go = new GameObject("Music");
		go.transform.position = new Vector3(0, 0, z);
		PlayMisicOnStart play = go.AddComponent<PlayMisicOnStart>();
		play.music = Prefabs.Sound(music);
		play.ambience = Prefabs.Sound(ambience);
	}
}
