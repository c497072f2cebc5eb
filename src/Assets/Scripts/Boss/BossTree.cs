/*
 * A multi-tile tree boss whose attacks share one rotate-and-animate sequence, driven by ShowRotate
 * while it is hooked to OnUpdate between StartRotation and StopRotation. For X3PointForBig it
 * starts capturing each target that has isUnitDesrc set over to the Boss team and plants ZBush
 * units at column 1 and at the right edge of the player's move rect. For Cross5ForBig it schedules
 * a muzzle effect and then a bullet flying from just below the head to the attack point. Heroes
 * are rejected as targets of X3PointForBig, so that attack never captures them.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossTree : BigUnit
{
	Rotference renderRotation;

	public AnimationClip aniAttack;
	public Transform headTrans;
	public Transform treeBulletEffect;
	public Transform shotEffect;

	/// <summary>
	/// Seconds after attack start for the shot; the rotation takes this long.
	/// </summary>
	public float bulletStartTime = 0.4f;
	/// <summary>
	/// Flight time of the bullet from head to target.
	/// </summary>
	public float bulletFlyTime = 0.3f;

	protected override void Start()
	{
		base.Start();
		objectRenderer.animation.AddClip(aniAttack, "aniAttack");

		objectRenderer.animation.PlayQueued("aniWait");
	}

	protected override bool CheckTargetCommand (Tile target)
	{
		// Heroes are refused for the capture attack; every other case falls through to the base
		// check.
		if (target is Hero && attackType == AttackTypes.X3PointForBig)
			return false;

		return base.CheckTargetCommand (target);
	}

	protected void ShowRotate()
	{
		renderRotation.delta += Time.deltaTime;
		objectRenderer.transform.rotation = Quaternion.Slerp (renderRotation.startRot, renderRotation.endRot, renderRotation.timePart);
	}

	protected override void ButtonFullDesc ()
	{
		base.ButtonFullDesc ();

		guiFoto.position = new Rect(Screen.width * 0.5f - 220, Screen.height * 0.5f - 30, 90, 90);
		
		ParticleSystem[] mPSystem = guiFoto.transform.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem pSystem in mPSystem)
		{
			pSystem.gameObject.SetActive(false);
		}
		guiFoto.transform.GetComponentInChildren<Ceil>().transform.localScale = Vector3.one * 3;

		guiSelectBack.position = new Rect(Screen.width * 0.5f - 370, Screen.height * 0.5f - 300, 400, 600);
		
		guiFoto.transform.localRotation = objectRenderer.transform.localRotation;
		guiFoto.transform.Rotate(new Vector3(1, 0, 0.1f), -24f, Space.World);
		guiFoto.transform.animation.Play("aniWait");
	}

	public override void ShowDeath(TimePoint timePoint)
	{
		base.ShowDeath(timePoint);

		Achievements.UpdateAchieve("BossLog", (int)Global.difficultLevel + 1);

		Engine.isBoss = false;
	}

	public override void Attack(out int deadCount, ref float startTime)
	{
		float saveTime = startTime;
		base.Attack(out deadCount, ref startTime);
		
		if (activeTargets.Count > 0)
		{
			renderRotation = new Rotference(objectRenderer.transform.rotation, Quaternion.LookRotation(objectRenderer.transform.position - GetAttackEffect3DPos()), bulletStartTime);
			TimeLine.AddPoint(saveTime + Time.deltaTime, StartRotation);
			// Rotation is unhooked 0.1 s after the shot point.
			TimeLine.AddPoint(saveTime + bulletStartTime + 0.1f, StopRotation);

			if (attackType == AttackTypes.X3PointForBig)
			{
				foreach (Unit unit in activeTargets)
				{
					// Only units with isUnitDesrc set are captured, starting at saveTime.
					if (unit.isUnitDesrc)
						unit.CaptureStart(TeamTypes.Boss, saveTime);
				}

				Unit zBush = Serializer.GetUnitEtalon("ZBush");
				Rect moveRect = Engine.activeObject.GetPlayerMoveRect();
				int index;
				int mX = (int)moveRect.xMax;
				List<int> yList = new List<int>();
				// Two random rows inside the move rect; a row drawn twice is skipped, so one or
				// two rows get bushes, four bushes at most.
				for (int i = 0; i < 2; i ++)
				{
					index = (int)Random.Range(moveRect.yMin, moveRect.yMax);
					if (!yList.Contains(index))
					{
						yList.Add (index);
						// Bushes go only on empty tiles, at column 1 and at column mX taken from
						// moveRect.xMax.
						if (Engine.tiles[1, index] == null)
						{
							Unit newObj = Instantiate(zBush, new Vector3(1, 0, index), zBush.transform.rotation) as Unit;
							newObj.name = zBush.name;
							// Spawned bushes join the Boss team.
							newObj.SetCommandTo(TeamTypes.Boss);
						}
						if (Engine.tiles[mX, index] == null)
						{
							Unit newObj = Instantiate(zBush, new Vector3(mX, 0, index), zBush.transform.rotation) as Unit;
							newObj.name = zBush.name;
							newObj.SetCommandTo(TeamTypes.Boss);
						}
					}
				}
			}
			if (attackType == AttackTypes.Cross5ForBig)
			{
				// Bullet point scheduled 0.1 s before bulletStartTime and muzzle effect 0.3 s
				// before it; ShowBulletEffect adds the 0.1 s back.
				TimeLine.AddPoint(saveTime + bulletStartTime - 0.1f, ShowBulletEffect);
				TimeLine.AddPoint(saveTime + bulletStartTime - 0.3f, ShowShotEffect);
			}
		}
	}

	void StartRotation (TimePoint timePoint)
	{
		OnUpdate += ShowRotate;
		
		objectRenderer.animation.CrossFade("aniAttack", 0.1f, PlayMode.StopAll);
		objectRenderer.animation.PlayQueued("aniWait");

		renderTrans.endPos = startObjectLocalPosition;
	}
	
	void StopRotation (TimePoint timePoint)
	{
		OnUpdate -= ShowRotate;
	}

	void ShowBulletEffect (TimePoint timePoint)
	{
		// Restores the time to saveTime + bulletStartTime, so the bullet arrives at saveTime +
		// bulletStartTime + bulletFlyTime, aimed 0.3 above the attack point.
		timePoint.time += 0.1f;
		Bullet.CreateBullet(treeBulletEffect, timePoint.time, headTrans.position - Vector3.up * 1.1f, timePoint.time + bulletFlyTime, new Vector3(AttackEffectPosition.x, 0, AttackEffectPosition.y) + Vector3.up * 0.3f);
	}

	void ShowShotEffect (TimePoint timePoint)
	{
		Instantiate(shotEffect, headTrans.position - Vector3.up * 1.1f, headTrans.rotation);
	}

	Vector3 GetAttackEffect3DPos ()
	{
		return new Vector3(AttackEffectPosition.x, 0, AttackEffectPosition.y);
	}
}
