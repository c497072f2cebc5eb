/*
 * Each turn, a row of pursuer objects, one per column of the active object's width, creeps forward
 * along z and burns every unit in its column behind it. Start builds the row and registers the
 * effect with the engine. CalcEffect picks which pursuers step forward, pulls neighbours along so
 * the row stays ragged by at most one row, moves the two fire markers to the row's ends, then
 * deals damage and pushes the turn's start time forward. Serialize and RestoreFromData save and
 * reload only the pursuers' z positions.
 */
using UnityEngine;
using System.IO;

public class Pursuit : TurnEffect {
	public int maxForward = 10;
	public int maxLag = 10;
	public int moveChance = 60;
	public int startPosZ = -3;
	public int moveParts = 3;
	public float startDamage = 10;
	public int stopPos = 20;
	public int borderStopPos = 10;

	public Transform pursuitObj;
	public Transform transLeftFire;
	public Transform transRightFire;

	float moveTime = 0.1f;
	float deltaHitTime = 0.1f;
	Transform[] prefs;

	protected override void Start ()
	{
		
		// Caps the random picks per turn at the number of pursuer columns.
		if(moveParts > Engine.activeObject.width) {
			moveParts = Engine.activeObject.width;
		}
		if(pursuitObj != null) {
			base.Start();
			// RestoreFromData may already have built the row, since it creates the pursuers on
			// demand.
			if(prefs == null) {
				CreatePrefs();
			}
		}
		else {
			print("no pursuite objects find");
		}
	}
	void CreatePrefs() {

		prefs = new Transform[Engine.activeObject.width];
		for(int i=0; i<prefs.Length; i++) {
			// Pursuer i sits at x = i + 1, startPosZ rows relative to the active object.
			prefs[i] = Instantiate(pursuitObj, new Vector3(i +1, 0, Engine.activeObject.z + startPosZ), pursuitObj.rotation) as Transform;
		}
	}
	public override void CalcEffect (ref float startTime)
	{
		bool[] moveOrNot = new bool[prefs.Length];
		for (int i = 0; i < prefs.Length; i++) {
			// Pursuers lagging more than maxLag behind the active object always move.
			moveOrNot[i] = prefs[i].position.z < Engine.activeObject.z - maxLag;
		} // скрываем тех, кто слишком сильно отстал
		for (int j = 0; j < moveParts; j++) {
			// Each draw picks a random column, repeats allowed, and marks it with a moveChance
			// percent chance.
			moveOrNot[Random.Range(0, moveOrNot.Length)] |= moveChance > Random.Range(0,100);//награждаем случайных ктоже полезет в атаку
		}
		for (int i = 0; i < prefs.Length; i++) {
		 	moveOrNot[i] &= prefs[i].position.z < stopPos;//убираем тех, кто слишком  слишком дошел
			
			print(prefs[i].position.z + " " + moveOrNot[i]);
			//двигаем доходяг, но не далеко опережая остальных
			if(moveOrNot[i]) {
				if(	prefs[i].position.z < maxForward + Engine.activeObject.z) {
					prefs[i].Translate(Vector3.forward, Space.World);
					// Cleared so that a revisit caused by i -= 2 does not step this pursuer again.
					moveOrNot[i] = false;
				}
			}
			//подтягиваем хвосты вперед
			if(i < (prefs.Length -1)) {
				if(prefs[i+1].position.z < prefs[i].position.z - 1) {
					prefs[i+1].Translate(Vector3.forward, Space.World);
				}
			}
			if(i > 0) {
				if(prefs[i-1].position.z < prefs[i].position.z - 1) {
					prefs[i-1].Translate(Vector3.forward, Space.World);
					// With the loop's i++, this revisits the left neighbour so the pull spreads
					// leftwards: z [0,1,3] at i=2 becomes [0,2,3], then at i=1 becomes [1,2,3].
					i -=2;
				}
			}
		}

		UpdateTreesFirePos();

		startTime += moveTime;
		float maxTime = startTime;
		for (int i = 0; i < prefs.Length; i++) {
			int x = Mathf.RoundToInt(prefs[i].position.x);
			// Walks from the pursuer's row down to just above activeRect.yMin, hitting every unit
			// in that column.
			for (int kY = Mathf.RoundToInt(prefs[i].position.z); kY > Engine.activeRect.yMin; kY--) {
				Tile t = Engine.tiles[x, kY];
				if(t is Unit) {
					// Damage grows with distance behind the pursuer: startDamage 10, pursuer at z
					// 5 and unit at row 3 gives 30.
					maxTime = Mathf.Max(maxTime, 
					                    ShowFireEffect(
											t as Unit, 
											startDamage*(1 + prefs[i].position.z - kY) , 
											startTime + Random.Range(0, deltaHitTime)));
				}
			}
		}
		// The turn continues only after the latest hit has finished.
		startTime = maxTime;
	}

	float ShowFireEffect(Unit target, float damage, float startTime) {
		return target.InputDamage(damage, DamageTypes.Magic, startTime, false);
	}

	void UpdateTreesFirePos() {
		// The fire markers follow the end pursuers but never pass borderStopPos.
		if(prefs[0].position.z < borderStopPos) {
			transLeftFire.position = prefs[0].position;
		}
		else {
			transLeftFire.position = new Vector3(prefs[0].position.x, 0 ,borderStopPos);
		}
		if(prefs[prefs.Length -1].position.z < borderStopPos) {
			transRightFire.position = prefs[prefs.Length -1].position;
		}
		else {
			transRightFire.position = new Vector3(prefs[prefs.Length -1].position.x, 0 ,borderStopPos);
		}
	}
	void ShowTargetBlink(TimePoint timePoint) {
		(timePoint.obj as Unit).SetMaterial(Global.activeObj.blinkOnHit);
	}
	void UpdateTargetColor(TimePoint timePoint) {
		Unit u = timePoint.obj as Unit;
		u.ResetMaterial();
		u.UpdateLifeColor();
	}
	void ShowTargetDeath(TimePoint timePoint) {
		UpdateTargetColor(timePoint);
		(timePoint.obj as Unit).ShowDeath(timePoint);
	}
	public override void Serialize (Stream stream)
	{
		Serializer.SerializeString(name,stream);
		//положение превим
		Serializer.SerializeInt((prefs.Length+1)*4, stream);
		Serializer.SerializeInt(prefs.Length, stream);
		foreach(Transform t in prefs) {
			Serializer.SerializeFloat(t.position.z, stream);
		}
	}
	
	public override void RestoreFromData (ref int index, byte [] data)
	{
		// Skips the byte-length int.
		index +=4;
		int arrLength = Serializer.GetInt(ref index, data);
		if(prefs == null) {
			CreatePrefs();
		}
		if(prefs.Length != arrLength) {
			// On a count mismatch, the floats are skipped and the current positions are kept.
			index +=arrLength*4;
			print("Error! Pursuite.RestoreFromData: Количество доганяющих не совпадает с занными загрузки!");
			//если для сохранения были выбраны не стандартные кланы, то вопросы отпадают
		}
		else {
			foreach(Transform t in prefs) {
				t.position = new Vector3(t.position.x, t.position.y, Serializer.GetFloat(ref index, data));
			}
			UpdateTreesFirePos();
		}
	}
}
