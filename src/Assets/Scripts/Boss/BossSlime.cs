/*
 * A multi-tile boss that clears any units standing under its footprint when it appears, plays a
 * drop-down animation and, on each hit it takes, may spawn a hidden child slime on an empty tile
 * along its edges. The list of empty edge tiles is rebuilt at most once per engine turn, and each
 * tile is removed from it once used. Each child stays invisible until a timeline point at the
 * hit's start time reveals it and moves it away from the boss centre. The returned time is pushed
 * back by the move duration so later events wait for the throw.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossSlime : BigUnit
{
	/// <summary>
	/// Empty tiles bordering the footprint for the current turn; null until the first hit builds
	/// it.
	/// </summary>
	List<Vector2> freeTiles;

	public Unit childSlime;

	/// <summary>
	/// Turn number freeTiles was last built for, compared in InputDamage to decide whether to
	/// rebuild.
	/// </summary>
	int lastFindTurn = -1;
	
	/// <summary>
	/// Chance per hit of spawning a child; 0.5 means about every other hit, provided a free tile
	/// remains.
	/// </summary>
	public float childChance = 0.5f;
	
	protected override void Start()
	{
		Tile tile;
		// Units already on the footprint are scheduled for removal half a second from now, before
		// base.Start runs.
		for (int dX = 0; dX < unitWidth; dX++)
		{
			for (int dZ = 0; dZ < unitHeight; dZ++)
			{
				tile = Engine.tiles[x + dX, z + dZ];
				if (tile is Unit)
					(tile as Unit).RemoveNowDeathOn(Time.time + 0.5f);
			}
		}
		
		base.Start();
		
		objectRenderer.animation.Play("BossSlimeDropDown", PlayMode.StopAll);
		
		objectRenderer.animation.PlayQueued ("aniWait");
	}

	protected override void ButtonFullDesc ()
	{
		base.ButtonFullDesc ();
		
		guiFoto.position = new Rect(Screen.width * 0.5f - 240, Screen.height * 0.5f - 120, 120, 120);
		guiSelectBack.position = new Rect(Screen.width * 0.5f - 375, Screen.height * 0.5f - 300, 400, 500);

		guiFoto.transform.localRotation = objectRenderer.transform.localRotation;
		guiFoto.transform.Rotate(new Vector3(1, 0, 0.1f), -24f, Space.World);
		guiFoto.transform.animation.Play("aniWait");
	}

	public override float InputDamage(float inputDamage, DamageTypes inputDamageType, float startTime, bool isCrit)
	{
		if (lastFindTurn != Engine.turnNumber)
		{
			lastFindTurn = Engine.turnNumber;
			
			freeTiles = new List<Vector2> ();
			// Rows just below (z - 1) and just above (z + unitHeight) the footprint: a 2x2 boss at
			// (3,5) checks (3,4), (4,4), (3,7) and (4,7).
			for (int xP = x; xP < x + unitWidth; xP++)
			{
				if (Engine.tiles [xP, z - 1] == null)
					freeTiles.Add (new Vector2 (xP, z - 1));
		
				if (Engine.tiles [xP, z + unitHeight] == null)
					freeTiles.Add (new Vector2 (xP, z + unitHeight));
			}
			
			// Columns just left (x - 1) and right (x + unitWidth); z is clamped at 0 here but not
			// in the row loop.
			for (int zP = Mathf.Max(0, z); zP < z + unitHeight; zP++)
			{
				if (Engine.tiles [x - 1, zP] == null)
					freeTiles.Add (new Vector2 (x - 1, zP));
		
				if (Engine.tiles [x + unitWidth, zP] == null)
					freeTiles.Add (new Vector2 (x + unitWidth, zP));
			}
		}
		
		float add = 0;
		if (Random.value < childChance && freeTiles.Count > 0)
		{
			int index = Random.Range(0, freeTiles.Count);
			Unit newObj = Instantiate (childSlime, new Vector3(freeTiles[index].x, 0, freeTiles[index].y), childSlime.transform.rotation) as Unit;
			// Child life is a rounded random share of its maximum between 50% and 100%:
			// Random.value 0.4 gives maxLife * 0.7.
			newObj.life = Mathf.Round(newObj.maxLife * ((Random.value + 1) * 0.5f));
			newObj.name = childSlime.name;
			// Both renderers stay off until ShowChildThrow runs at startTime.
			newObj.objectRender.enabled = false;
			newObj.ceilRender.enabled = false;
			TimeLine.AddPoint(new TimePoint (startTime, ShowChildThrow, newObj));
			add = timeToMove;
			freeTiles.RemoveAt(index);
		}

		// The result is the later of the throw's end and the base damage timeline.
		return Mathf.Max (startTime + add, base.InputDamage(inputDamage, inputDamageType, startTime, isCrit));
	}

	void ShowChildThrow (TimePoint timePoint)
	{
		Unit childUnit = timePoint.obj as Unit;
		childUnit.objectRender.enabled = true;
		childUnit.ceilRender.enabled = true;
		// Move vector from the boss centre (position plus half the width and height) to the
		// child's position.
		Vector2 dir = childUnit.pos - (pos + new Vector2(unitWidth * 0.5f, unitHeight * 0.5f));
		childUnit.objectRender.animation.AddClip(aniWalk, "aniWalk");
		SoundMaster.PlayEffectAfter (0, soundsHit, objectRenderer.transform.position);
		childUnit.ShowMove(new Vector3 (dir.x, 0, dir.y));
	}
	
	public override void ShowDeath (TimePoint timePoint)
	{
		base.ShowDeath (timePoint);

		// Achievement level is the difficulty index plus one.
		Achievements.UpdateAchieve("BossSlime", (int)Global.difficultLevel + 1);

		Engine.isBoss = false;
	}
}
