/*
 * A multi-tile boss whose attack turns its model, plays an attack clip and, for the LineForBig
 * attack, attaches a fire effect to its head. Attack keeps the start time from before the base
 * call, then schedules StartRotation, which hooks ShowRotate into OnUpdate, and StopRotation,
 * which unhooks it and detaches the fire effect so it stays where it is in the world.
 * renderRotation is shared by Attack and ShowRotate and is replaced by each attack that finds
 * targets. ButtonFullDesc sizes the description portrait by unit width.
 */
using UnityEngine;

public class BossTraining : BigUnit
{
	/// <summary>
	/// Start and end rotation plus elapsed time; ShowRotate advances delta each frame.
	/// </summary>
	Rotference renderRotation;

	/// <summary>
	/// Last fire effect spawned; detached from headTrans in StopRotation.
	/// </summary>
	Transform tempFire;

	public AnimationClip aniAttack;
	public Transform headTrans;
	public Transform dragonBulletEffect;

	/// <summary>
	/// Seconds after attack start when the fire effect appears; the rotation lasts hitTime times
	/// this value.
	/// </summary>
	public float bulletStartTime = 0.4f;
	public Vector3 bulletRotation = Vector3.zero;

	protected override void Start()
	{
		base.Start();
		objectRenderer.animation.AddClip(aniAttack, "aniAttack");

		objectRenderer.animation.Play("aniWait");
	}

	protected void ShowRotate()
	{
		renderRotation.delta += Time.deltaTime;
		objectRenderer.transform.rotation = Quaternion.Slerp (renderRotation.startRot, renderRotation.endRot, renderRotation.timePart);
	}

	protected override void ButtonFullDesc ()
	{
		base.ButtonFullDesc ();
		
		// Portrait shrinks as width grows: 150 px for width 1, 90 for width 2, 75 otherwise.
		if (unitWidth == 1)
		{
			guiFoto.position = new Rect(Screen.width * 0.5f - 265, Screen.height * 0.5f - 100, 150, 150);
		}
		else if (unitWidth == 2)
		{
			guiFoto.position = new Rect(Screen.width * 0.5f - 220, Screen.height * 0.5f - 40, 90, 90);
		}
		else
		{
			guiFoto.position = new Rect(Screen.width * 0.5f - 220, Screen.height * 0.5f - 10, 75, 75);
		}
		
		// Particle children are switched off in the portrait copy.
		ParticleSystem[] mPSystem = guiFoto.transform.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem pSystem in mPSystem)
		{
			pSystem.gameObject.SetActive(false);
		}
		guiFoto.transform.GetComponentInChildren<Ceil>().transform.localScale = Vector3.one * unitWidth;
		
		guiSelectBack.position = new Rect(Screen.width * 0.5f - 370, Screen.height * 0.5f - 300, 400, 600);
		
		guiFoto.transform.localRotation = objectRenderer.transform.localRotation;
		guiFoto.transform.Rotate(new Vector3(1, 0, 0.1f), -24f, Space.World);
		guiFoto.transform.animation.Play("aniWait");
	}
	
	public override void ShowDeath(TimePoint timePoint)
	{
		base.ShowDeath(timePoint);
		
		Engine.isBoss = false;
	}

	public override void Attack(out int deadCount, ref float startTime)
	{
		// saveTime keeps the start time from before base.Attack can move it.
		float saveTime = startTime;
		base.Attack(out deadCount, ref startTime);
		
		if (activeTargets.Count > 0)
		{
			// Target rotation looks along the vector from the attack point to the model.
			renderRotation = new Rotference(objectRenderer.transform.rotation, Quaternion.LookRotation(objectRenderer.transform.position - GetAttackEffect3DPos()), hitTime * bulletStartTime);
			TimeLine.AddPoint(saveTime + Time.deltaTime, StartRotation);
			// Rotation stays hooked until 0.5 s after the fire effect point.
			TimeLine.AddPoint(saveTime + bulletStartTime + 0.5f, StopRotation);

			if (attackType == AttackTypes.LineForBig)
				TimeLine.AddPoint(saveTime + bulletStartTime, ShowFireEffect);
		}
	}

	void StartRotation (TimePoint timePoint)
	{
		OnUpdate += ShowRotate;
		
		objectRenderer.animation.CrossFade("aniAttack", 0.1f, PlayMode.StopAll);
		objectRenderer.animation.PlayQueued("aniWait");

		// Sets the render move target back to the model's starting local position.
		renderTrans.endPos = startObjectLocalPosition;
	}

	void StopRotation (TimePoint timePoint)
	{
		OnUpdate -= ShowRotate;

		// Unparenting leaves the effect at its world position instead of following the head.
		if (tempFire)
			tempFire.parent = null;
	}

	void ShowFireEffect (TimePoint timePoint)
	{
		tempFire = Instantiate(dragonBulletEffect) as Transform;
		tempFire.parent = headTrans;
		tempFire.localPosition = Vector3.zero;
		tempFire.localRotation = Quaternion.Euler(bulletRotation);
	}

	Vector3 GetAttackEffect3DPos ()
	{
		// Maps the 2D attack point (x, y) to world (x, 0, y).
		return new Vector3(AttackEffectPosition.x, 0, AttackEffectPosition.y);
	}
}
