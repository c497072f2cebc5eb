/*
 * Runs a recurring sea-storm turn effect. Two animated sea strips follow the active object along
 * z. Every turnAfterWave turns a wave plays, sea monsters spawn at the left edge and walk right,
 * and units near the left edge are pushed further left, drowning any that start a push step at
 * column 2 or less. CalcEffect is the per-turn entry point: it schedules Wave, CalcMoveLeft and
 * CreateUnit on the TimeLine, and each callback requeues its own TimePoint, using its i field as a
 * remaining-step counter. Wave strength at a row comes from its z distance to the first sea part,
 * so spawning and pushing both depend on the part positions. Serialize and RestoreFromData keep
 * those positions and the turn phase.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class MarineStorm : TurnEffect {

	List<Animation> seaParts;
	static int partsTotal = 2;
	static int partWidth = 30;
	/// <summary>
	/// Integer division gives 30/2 + 4 = 19, how far a part's z may lag behind the active object
	/// before the part is moved forward.
	/// </summary>
	static int deltaPartPos = partWidth/2 + 4;
	/// <summary>
	/// 9 when partWidth is 30; band values above this count as the wave front.
	/// </summary>
	static float phaseFrontWidth = partWidth*0.6f*0.5f;
	/// <summary>
	/// 4.5; band values above this, up to the front, form the middle band.
	/// </summary>
	static float phaseMiddleWidth = partWidth*0.3f*0.5f;
	static float deltaMoveTime = 0.01f;

	public static MarineStorm instance = null;

	public float aniIdleSpeed = 1;
	public int turnAfterWave = 4;
	public int move3X = 6;
	public int move2X = 8;
	public int move1X = 10;
	public float unitSpawnChance = 0.2f;
	
	public AnimationClip seaIdle;
	public AnimationClip seaWave;
	public AudioClip soundBigWave;
	
	public AnimationClip aniDrowned;
	public AnimationClip aniDrownedPlayer;
	public AudioClip[] soundsDrowned;
	public Transform effectBubbles;
	public Unit[] seaMonsters;
	
	int aniNumber;
	int seaPhase;
	bool wasLoaded;
	 static int LeftComparer(Tile x, Tile y) {
		return x.x - y.x;
	}
	void Awake() {
		instance = this;
		wasLoaded = false;
	}

	protected override void Start () {
		base.Start();
		seaParts = new List<Animation>(partsTotal);
		if(transform.childCount != partsTotal) {
			Debug.LogWarning("Error! Wrong number of sea parts.");
		}
		int i=0;
		foreach(Transform child in transform) {
			seaParts.Add(child.animation);
			child.animation[seaIdle.name].speed = aniIdleSpeed;
			child.animation.Play(seaIdle.name);
			// Two named copies of the wave clip let Wave alternate between different clip names on
			// successive waves.
			child.animation.AddClip(seaWave, seaWave.name +"0");
			child.animation.AddClip(seaWave, seaWave.name +"1");

			// Skipped after RestoreFromData has placed the parts; otherwise part i sits at z =
			// 30*(0.5+i) - 1, so 14 and 44.
			if(!wasLoaded) {
				Vector3 pos = child.position;
				child.position = new Vector3(pos.x, pos.y, partWidth*(0.5f +i)-1f);
			}
			i++;
		}
	}

	public override void CalcEffect (ref float startTime) {
		// With turnAfterWave 4 the phase cycles 1,2,3,0, so a wave comes on every fourth call.
		seaPhase = ++seaPhase%turnAfterWave;

		if(seaPhase == 0) {
			TimeLine.AddPoint(startTime, new TimeLineFuction(Wave));	
			TimeLine.AddPoint(startTime +2.7f, new TimeLineFuction(CalcMoveLeft));
			int waveInRow;
			Vector3 pos = seaParts[0].transform.position;
			
			int startZ = Engine.activeObject.z;
			startTime =startTime +1;
			// Covers 23 rows, from one behind the active object's z to 21 ahead.
			for(int i=startZ -1; i<startZ + 23 -1; i++) {
				// Distance of the row's offset within a part period from half a part width, 0 to
				// 15. For example, pos.z 14 and row 20 give |6 - 15| = 9, which is above 7, so
				// that row counts as front.
				waveInRow = (int) Mathf.Abs(Mathf.Abs(pos.z - i)%partWidth - 0.5f*partWidth);
				// Front rows get two spawn attempts (y=2), walking 5 then 4 steps. Middle rows get
				// one attempt walking 4. Others get one attempt walking 2, scheduled later.
				if(waveInRow > phaseFrontWidth-2) {
					TimeLine.AddPoint(new TimePoint(startTime, new TimeLineFuction(CreateUnit), new Vector3(1,2, i), 5));
				}
				else
				if(waveInRow > phaseMiddleWidth-2) {
					TimeLine.AddPoint(new TimePoint(startTime +Global.timeToMove, new TimeLineFuction(CreateUnit), new Vector3(1,1, i), 4));
				}
				else { 
					TimeLine.AddPoint(new TimePoint(startTime +Global.timeToMove*3, new TimeLineFuction(CreateUnit), new Vector3(1,1, i), 2));
				}
			}
			// Together with the earlier +1, a wave turn moves the caller's start time 5 seconds
			// later.
			startTime =startTime +4;
		}
		UpdateSeaPartsPosition();
	}
	
	void CalcMoveLeft(TimePoint timePoint) {
		List<Unit> _3phase = new List<Unit>();
		List<Unit> _2phase = new List<Unit>();
		List<Unit> _1phase = new List<Unit>();
		
		Vector3 pos = seaParts[0].transform.position;

		int wave;
		Vector2 unitPos;
		
		foreach(Unit u in Engine.activeUnits) {
			unitPos = u.pos;
			// Uses the same band formula as spawning, but with the unshifted thresholds 9 and 4.5.
			// Front units move 3/2/1 steps for x below 6/8/10, middle units 2/1 for x below 6/8,
			// and the rest 1 for x below 6.
			wave = (int) Mathf.Abs(Mathf.Abs(pos.z - unitPos.y)%partWidth - 0.5f*partWidth);
			if(wave > phaseFrontWidth) {
				if(unitPos.x < move3X) {
					_3phase.Add(u);
				}
				else
				if(unitPos.x < move2X) {
					_2phase.Add(u);
				}
				else
				if(unitPos.x < move1X) {
					_1phase.Add(u);
				}
			}
			else
			if(wave > phaseMiddleWidth) {
				if(unitPos.x < move3X) {
					_2phase.Add(u);
				}
				else
				if(unitPos.x < move2X) {
					_1phase.Add(u);
				}
			}
			else {
				if(unitPos.x < move3X) {
					_1phase.Add(u);
				}
			}
		}
		// Leftmost units are scheduled first, so they vacate tiles before their right neighbours
		// try to enter them.
		_3phase.Sort(LeftComparer);
		_2phase.Sort(LeftComparer);
		_1phase.Sort(LeftComparer);
		
		foreach(Unit u in _3phase) {
			TimeLine.AddPoint(new TimePoint(
				timePoint.time, 
				new TimeLineFuction(RemoveUnit), 
				u,
				3));
			timePoint.time += deltaMoveTime;
		}
		foreach(Unit u in _2phase) {
			TimeLine.AddPoint(new TimePoint(
				timePoint.time, 
				new TimeLineFuction(RemoveUnit), 
				u,
				2));
			timePoint.time += deltaMoveTime;
		}
		foreach(Unit u in _1phase) {
			TimeLine.AddPoint(new TimePoint(
				timePoint.time, 
				new TimeLineFuction(RemoveUnit), 
				u,
				1));
			timePoint.time += deltaMoveTime;
		}
	}
	
	void RemoveUnit(TimePoint timePoint) {
		Unit u = timePoint.obj as Unit;
		Transform t = u.transform;
		int x = Mathf.RoundToInt(t.position.x);
		int z = Mathf.RoundToInt(t.position.z);
		// A blocked unit does not move.
		if(Engine.tiles[x-1, z] == null) {
			Engine.tiles.SetValue(null, x,z);
			t.Translate(Vector3.left, Space.World);
			Engine.tiles.SetValue(u, x-1, z);
			timePoint.time +=u.ShowMove(Vector3.left);
		}

		// x is the column before this step, so a unit starting the step at column 2 or less drowns
		// whether or not it moved.
		if(x <= 2) {//удаляем юнита
			// Swaps the death clip, under the same name, for a team-specific drowning clip, and
			// zeroes drop chance and life before removal.
			u.objectRender.animation.RemoveClip("aniDeath");
			u.ceilRender.enabled = false;
			if(u.team == TeamTypes.Player) {
				u.aniDeath = aniDrownedPlayer;
				u.objectRender.animation.AddClip(aniDrownedPlayer, "aniDeath");
			} 
			else {
				u.aniDeath = aniDrowned;
				u.objectRender.animation.AddClip(aniDrowned, "aniDeath");
			}
			u.effectKnockout = null;
			u.StartCoroutine(u.ShowNativeEffectAfter(timePoint.time - Time.time, effectBubbles));
			u.soundsKnockout = soundsDrowned;
			u.dropChance.chance = 0;
			u.life = 0;

			u.RemoveNowDeathOn(timePoint.time);
		}
		else {
			// Otherwise the same TimePoint, its time already advanced by any move animation, is
			// requeued until i runs out.
			timePoint.i--;
			if(timePoint.i > 0) {
				TimeLine.AddPoint(timePoint);
			}
		}
	}
	void MoveUnitRight(TimePoint timePoint) {
		Unit u = timePoint.obj as Unit;
		Transform t = u.transform;
		int x = Mathf.RoundToInt(t.position.x);
		int z = Mathf.RoundToInt(t.position.z);
		// A blocked move waits 0.1s; either way i counts attempts, not cells moved.
		if(Engine.tiles[x+1, z] == null) {
			Engine.tiles.SetValue(null, x,z);
			t.Translate(Vector3.right, Space.World);
			Engine.tiles.SetValue(u, x+1, z);
			timePoint.time +=u.ShowMove(Vector3.right);
		}
		else {
			timePoint.time +=0.1f;
		}

		timePoint.i--;
		if(timePoint.i > 0) {
			TimeLine.AddPoint(timePoint);
		}
	}

	void CreateUnit(TimePoint timePoint) {
		Vector3 pos = (Vector3) timePoint.obj;
		// obj holds (column, attempts left, row). A spawn needs a free tile and a successful
		// unitSpawnChance roll.
		if(Engine.tiles[(int) pos.x, (int) pos.z] == null && Random.value < unitSpawnChance) {//создаем юнита
			Unit u = seaMonsters[Random.Range(0,seaMonsters.Length)] ;
			
			Unit unitObj = Instantiate(u, new Vector3(pos.x, 0, pos.z), u.transform.rotation) as Unit;
			unitObj.name = u.name;
			// The integer Random.Range excludes 4, so the level rises by 0 to 3.
			unitObj.SetLevel(u.level + Random.Range(0, 4));
			unitObj.SetCommandTo(TeamTypes.Enemy1);
			
			timePoint.time +=Time.deltaTime*3;
			
			TimeLine.AddPoint(new TimePoint(
				timePoint.time, 
				new TimeLineFuction(MoveUnitRight), 
				unitObj,
				timePoint.i));
			timePoint.time +=unitObj.aniWalk.length + deltaMoveTime;
		}
		else {
			timePoint.time += Global.timeToMove + deltaMoveTime;
		}
		// While y exceeds 1 another attempt follows in the same row, with one fewer step to walk.
		if(pos.y > 1) {
			pos.y--;
			timePoint.obj = pos;
			timePoint.i--;
			TimeLine.AddPoint(timePoint);
		}
	}

	void Wave(TimePoint timePoint) {
		// Alternates 1,0,1,... selecting the seaWave1 or seaWave0 copy.
		aniNumber = ++aniNumber %2;
		foreach(Animation seaAnim in seaParts) {
			seaAnim.CrossFade(seaWave.name + aniNumber, 1, PlayMode.StopAll);
			seaAnim.CrossFadeQueued(seaIdle.name, 2.5f);
		}
		SoundMaster.PlayEffectAfter(0.5f, soundBigWave, Engine.activeObject.transform.position);
	}

	void UpdateSeaPartsPosition() {
		Transform currentChild;
		int startPos = (int) Engine.activeObject.transform.position.z;
		foreach(Animation part in seaParts) {
			currentChild = part.transform;
			// A part far behind can jump 60 (30*2) several times. Each jump lowers it by 1, and
			// each started coroutine lifts it by 1 one frame later.
			while(currentChild.position.z + deltaPartPos < startPos) {
				currentChild.Translate(Vector3.forward*partWidth*partsTotal - Vector3.up, Space.World);
				StartCoroutine(SetSeaPartHeight(currentChild));
			}
		}
	}
	System.Collections.IEnumerator SetSeaPartHeight(Transform target) {
		yield return null;
		target.Translate(Vector3.up, Space.World);
	}
	public override void Serialize (Stream stream)
	{
		Serializer.SerializeString(name, stream);
		// Payload byte size: 12 per Vector3 position plus 4 for seaPhase, 28 with two parts.
		Serializer.SerializeInt(12 *partsTotal +4, stream);
		foreach(Animation part in seaParts) {
			Serializer.SerializeVector3(part.transform.position, stream);
		}
		Serializer.SerializeInt(seaPhase, stream);
	}
	
	public override void RestoreFromData (ref int index, byte [] data)
	{
		index+=4; //размер меняться не должен
		// Positions are read in child order, which matches the order Start filled seaParts.
		// Setting wasLoaded stops Start from overwriting them, so this must run before Start.
		foreach(Transform part in transform) {
			part.position = Serializer.GetVector3(ref index, data);
		}
		seaPhase = Serializer.GetInt(ref index, data);
		wasLoaded = true;
	}
}
