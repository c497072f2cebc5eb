/*
 * Runs a dragon boss that can be several dragons at once, all sharing one static 10 by 10 window
 * of the battle grid. Each dragon adds itself to the static Dragons list. Its first Attack queues
 * the static MoveOnTurnEnd, which at turn end scores grid cells by closeness to player units. It
 * then either moves each dragon with its saved AI move or, every teleportEvery-th turn, switches
 * it to its next DragonForms entry and teleports it to a well-scored free square. Forms copy their
 * attacks, breath effect and defences onto the dragon, and attacks can heal allies, capture
 * targets for the boss team or spawn half-life copies of them. A dying dragon spawns its
 * rebornDragons near its footprint, and the boss ends once the list is empty.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class DragonForms{
	public string name;
	public Material material;
	public Transform effectTeleportIn;
	public Transform effectTeleportOut;
	public Transform breathBullet;
	public bool isMelee;
	public int defence, magicDefence;
	public AttackWalues[] formAttacks;
	
	/// <summary>
	/// Copies the form's attacks, breath effect and both defences onto the dragon. The material is
	/// skipped when asked, as in MoveOnTurnEnd, where TeleportDragon2 applies it after the vanish
	/// animation.
	/// </summary>
	public void ApplyDragonForm(BossDragon dragon, bool isApplyMaterial){
		dragon.bossAttacks = formAttacks;
		if(isApplyMaterial)
			dragon.skinedRender.material = material;
		dragon.dragonBulletEffect = breathBullet;
		dragon.defence = defence;
		dragon.magicDefence = magicDefence;
	}
}


public class BossDragon : BigUnit{
	/// <summary>
	/// Every registered dragon. MoveOnTurnEnd moves them in this order, and ShowDeath ends the boss
	/// when the list is empty.
	/// </summary>
	public static List<BossDragon> Dragons = new List<BossDragon>(4);
	public AnimationClip aniAttack;
	public Renderer skinedRender;
	public Transform headTrans;
	public Transform dragonBulletEffect;
	public Transform effectCopyUnit;
	/// <summary>
	/// Seconds after the attack start at which the breath effect appears; it also scales hitTime to
	/// give the length of the turn toward the target.
	/// </summary>
	public float bulletStartTime = 0.4f;
	public Vector3 bulletRotation = Vector3.zero;
	public AudioClip soundTeleport;
	public AnimationClip aniTeleport1, aniTeleport2;
	public DragonForms[] dragonForms;
	public BossDragon[] rebornDragons;
	public int teleportEvery = 3;
	/// <summary>
	/// Start, end and progress of the turn toward the target, advanced each frame by ShowRotate.
	/// </summary>
	Rotference renderRotation;
	/// <summary>
	/// Current breath effect, parented to the head until StopRotation detaches it.
	/// </summary>
	Transform tempFire;
	/// <summary>
	/// Turns this dragon has moved; every teleportEvery-th one becomes a teleport.
	/// </summary>
	int moveCount;
	/// <summary>
	/// Turn of the last priority rebuild; starting at -1 means the first call always rebuilds.
	/// </summary>
	static int lastUpdateTurn = -1;
	/// <summary>
	/// Shared by all dragons. Entry [i,j] stands for tile (i+1, j+engineZ), so tile (x,z) is looked
	/// up at [x-1, z-engineZ].
	/// </summary>
	static PriorityCeil[,] ceilsPriority = new PriorityCeil[10,10];
	int currentFormNumber;
	/// <summary>
	/// Lowest tile z covered by ceilsPriority, set to Engine.activeObject.z-1 on each rebuild.
	/// </summary>
	static int engineZ = 0;
	static AIFunction fn;
	/// <summary>
	/// Inherited AI move, kept here because Start replaces OnAIMove, so movement only happens from
	/// MoveOnTurnEnd.
	/// </summary>
	Unit.AIFunction AIDragonMove;
	/// <summary>
	/// Stays in range because ApplyDragonForm wraps currentFormNumber modulo the form count.
	/// </summary>
	DragonForms currentForm{get{return dragonForms[currentFormNumber];}}
	
	/// <summary>
	/// The heal form only targets active same-team units with isUnitDesrc set and under 90% life.
	/// Weak attacks, with damage under 10, never pick a Hero; all other cases use the base rule.
	/// </summary>
	protected override bool CheckTargetCommand (Tile target) {
		if(currentForm.name == "heal" && attackType == AttackTypes.HealPointForBig)
			return target is Unit && target.team == team && target.gameObject.activeSelf && ((Unit)target).isUnitDesrc && ((Unit)target).lifePart < 0.9f;
		if(target is Hero && damage < 10f)
			return false;
		return base.CheckTargetCommand(target);
	}
	
	/// <summary>
	/// The list is static, so entries for destroyed dragons can linger; they compare equal to null
	/// and are purged before this dragon is added.
	/// </summary>
	protected override void Awake() {
		for (int i = Dragons.Count-1; i >= 0; i--)
			if(Dragons[i] == null)
				Dragons.RemoveAt(i);
		Dragons.Add(this);
		base.Awake();
	}
	protected override void Start () {
		base.Start();
		objectRenderer.animation.AddClip(aniAttack, "aniAttack");
		objectRenderer.animation.AddClip(aniTeleport1, "aniTeleport1");
		objectRenderer.animation.AddClip(aniTeleport2, "aniTeleport2");
		objectRenderer.animation.Play("aniTeleport2");
		objectRenderer.animation.PlayQueued("aniWait");
		// Order matters: the original move is captured first, then OnAIMove returns 0, so the
		// engine's own AI step neither moves the dragon nor adds delay.
		AIDragonMove = OnAIMove;
		OnAIMove = (Unit unit)=>{return 0f;};
		// currentFormNumber is still 0 here, so the dragon starts in its first form with that
		// form's material.
		ApplyDragonForm(currentFormNumber, true);
		if(currentForm.effectTeleportIn)
			Instantiate(currentForm.effectTeleportIn, transform.position, currentForm.effectTeleportIn.rotation);
	}
	
	/// <summary>
	/// Hooked to OnUpdate between StartRotation and StopRotation. Adds frame time to the turn's
	/// delta, then slerps the renderer by the resulting timePart.
	/// </summary>
	protected void ShowRotate () {
		renderRotation.delta += Time.deltaTime;
		objectRenderer.transform.rotation = Quaternion.Slerp(renderRotation.startRot, renderRotation.endRot, renderRotation.timePart);
	}
	
	/// <summary>
	/// Portrait layout in the description panel: wider dragons get a smaller, lower picture,
	/// particles are hidden, and the portrait is tilted to match the live renderer.
	/// </summary>
	protected override void ButtonFullDesc () {
		base.ButtonFullDesc();
		if(unitWidth == 1)
			guiFoto.position = new Rect(Screen.width*0.5f - 265, Screen.height*0.5f - 100, 150, 150);
		else if(unitWidth == 2)
			guiFoto.position = new Rect(Screen.width*0.5f - 220, Screen.height*0.5f - 40, 90, 90);
		else
			guiFoto.position = new Rect(Screen.width*0.5f - 220, Screen.height*0.5f - 10, 75, 75);
		ParticleSystem[] allParticles = guiFoto.transform.GetComponentsInChildren<ParticleSystem>();
		foreach (var particle in allParticles)
			particle.gameObject.SetActive(false);
		guiFoto.transform.GetComponentInChildren<Ceil>().transform.localScale = Vector3.one*unitWidth;
		guiSelectBack.position = new Rect(Screen.width*0.5f - 370, Screen.height*0.5f - 300, 400, 600);
		guiFoto.transform.localRotation = objectRenderer.transform.localRotation;
		guiFoto.transform.Rotate(new Vector3(1, 0, 0.1f), -24, Space.World);
		guiFoto.transform.animation.Play("aniWait");
		(guiFoto.transform.FindChild("ceil")).localScale = Vector3.one;
	}
	
	/// <summary>
	/// The heal form picks a random attack index. Index 0, or an attack that found no targets,
	/// falls back to form attack 0 used as a heal. With three attacks, a roll of 2 fires attack 2,
	/// and the heal runs only if that attack hits nothing.
	/// </summary>
	public override void Attack(out int deadCount, ref float startTime){
		float oldTime = startTime;
		if(currentForm.name == "heal"){
			int attackNumber = Random.Range(0, bossAttacks.Length);
			if(attackNumber > 0)
				BossAttackByNumber(out deadCount, ref startTime, attackNumber);
			else deadCount = 0;
			if(attackNumber == 0 || activeTargets.Count <= 0){
				ApplyAttackWalues(currentForm.formAttacks[0]);
				AttackHeal(out deadCount, ref startTime);
			}
		}else
			base.Attack(out deadCount, ref startTime);
		print("form:"+currentForm.name+" type:"+attackType+" targets:"+activeTargets.Count+" damage:"+damage);
		if(activeTargets.Count > 0){
			// Turns away from the attack point over hitTime*bulletStartTime seconds. With hitTime
			// 1 and bulletStartTime 0.4 that is 0.4 s, and StopRotation runs 0.9 s after the
			// start.
			renderRotation = new Rotference(objectRenderer.transform.rotation, Quaternion.LookRotation(objectRenderer.transform.position - GetAttackEffect3DPos()), hitTime*bulletStartTime);
			TimeLine.AddPoint(oldTime+Time.deltaTime, StartRotation);
			TimeLine.AddPoint(oldTime+bulletStartTime+0.5f, StopRotation);
			// Line attacks show the breath at bulletStartTime. Weak line attacks, with damage
			// under 10, also capture their targets for the boss team.
			if(attackType == AttackTypes.LineForBig){
				TimeLine.AddPoint(oldTime+bulletStartTime, ShowFireEffect);
				if(damage < 10f)
					AttackParalize(oldTime);
			}
			// Weak wide-range attacks copy their targets, and damage is reused as the copy count.
			if(hitRange > 5 && damage < 10f)
				AttackCopyUnits(startTime);
		}
		// MoveOnTurnEnd is static, so its delegate compares equal for every dragon and is queued
		// only once.
		if(!Engine.onTurnEnd.Contains(MoveOnTurnEnd))
			Engine.onTurnEnd.Enqueue(MoveOnTurnEnd);
	}
	/// <summary>
	/// Breath starts at the head, offset by the bullet's local position; all-field attacks keep the
	/// base start.
	/// </summary>
	protected override Vector3 GetBulletStartPos () {
		if(attackType == AttackTypes.AllForBig)
			return base.GetBulletStartPos();
		return headTrans.position + bullet.localPosition;
	}
	
	/// <summary>
	/// Heals each target by damage plus damageBuff, capped at its missing life: maxLife 100, life
	/// 85 and damage 20 heal 15. It is skipped while captured or paralysed, and damageBuff is then
	/// left unchanged.
	/// </summary>
	void AttackHeal (out int deadCount, ref float startTime) {
		deadCount = 0;
		if(team != capturedFrom || paralizeTurns > 0)
			return;
		activeTargets = STFunctions[attackType](this);
		if(activeTargets.Count > 0){
			ShowHitOnActiveTargets(startTime);
			float damage = this.damage + damageBuff;
			float addDamage = 0;
			foreach (Unit unit in activeTargets) {
				addDamage = Mathf.Min(unit.maxLife-unit.life, damage);
				unit.life += addDamage;
				GUIDamageLabel.ShowDamage(unit.objectRender.transform, (startTime+hitTime-Time.time), ((int)addDamage).ToString(), Global.activeObj.gameSkin.GetStyle("HealLabel"));
				unit.StartCoroutine(unit.ShowBlinkAfter(startTime-Time.time+hitTime*0.5f, lastBlinkOnHit));
			}
			// Only player-team heals push the shared start time forward.
			if(team == TeamTypes.Player)
				startTime += hitTime;
		}
		damageBuff = 0;
	}
	
	/// <summary>
	/// Places copies of the hit non-Hero units near the size-3 cell closest to the dragon's centre,
	/// keeping their layout relative to the attack point.
	/// </summary>
	void AttackCopyUnits(float startTime){
		Unit unit;
		PriorityCeil maxPos = new PriorityCeil(x, z);
		UpdatePositionsAndSize();
		// Despite its name, this tracks the smallest squared distance. If no size-3 cell exists,
		// maxPos stays at the dragon's own tile.
		float maxSumPriority = float.MaxValue;
		for (int i = 0, iLen = ceilsPriority.GetLength(0); i < iLen; i++)
			for (int j = 0, jLen = ceilsPriority.GetLength(1); j < jLen; j++) {
				PriorityCeil item = ceilsPriority[i,j];
				if(item.size > 2){
					float sum = Vector3.SqrMagnitude(unitCenter - new Vector3(item.x, 0, item.z));
					if(sum < maxSumPriority){
						maxSumPriority = sum;
						maxPos = item;
					}
				}
			}
		// Offset from the attack point to just inside the chosen cell; adding each target's
		// position keeps the copies' relative layout.
		Vector3 pos = new Vector3(maxPos.x+1-AttackEffectPosition.x, 0, maxPos.z+1-AttackEffectPosition.y);
		// Float counter: damage 2.5 allows copies at 2.5, 1.5 and 0.5, so three units. Heroes
		// don't use it up.
		float count = damage;
		foreach (Unit activeUnit in activeTargets) {
			if(activeUnit is Hero || count <= 0)
				continue;
			count--;
			unit = Serializer.GetUnitEtalon(activeUnit.name);
			unit = Instantiate(unit, pos+activeUnit.transform.position, unit.transform.rotation) as Unit;
			unit.name = activeUnit.name;
			unit.SetCommandTo(TeamTypes.BossHelper);
			// Copies join BossHelper at half life and stay invisible until ShowMeshesAfter reveals
			// them.
			unit.life = unit.maxLife*0.5f;
			unit.UpdateLifeColor();
			unit.unitAI = AITypes.Attack;
			Renderer[] renders = unit.GetComponentsInChildren<Renderer>();
			foreach (Renderer render in renders)
				render.enabled = false;
			StartCoroutine(ShowMeshesAfter(startTime-Time.time, unit));
		}
	}
	
	/// <summary>
	/// Waits until the hit time, plays the copy effect, then 0.3 s later turns every renderer back
	/// on, including those under inactive children.
	/// </summary>
	IEnumerator ShowMeshesAfter(float waitTime, Unit unit){
		yield return new WaitForSeconds(waitTime);
		if(effectCopyUnit)
			Instantiate(effectCopyUnit, unit.transform.position, effectCopyUnit.rotation);
		yield return new WaitForSeconds(0.3f);
		Renderer[] renders = unit.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer render in renders)
			render.enabled = true;
	}
	
	/// <summary>
	/// Captures only targets with isUnitDesrc set, from the attack's original start time.
	/// </summary>
	void AttackParalize(float startTime){
		foreach (Unit unit in activeTargets)
			if(unit.isUnitDesrc)
				unit.CaptureStart(TeamTypes.Boss, startTime);
	}
	
	/// <summary>
	/// First timeline point of an attack. Starts the per-frame turn and the attack animation,
	/// queues the idle animation, and sets renderTrans.endPos back to the starting local position.
	/// </summary>
	void StartRotation(TimePoint timePoint){
		OnUpdate += ShowRotate;
		objectRenderer.animation.CrossFade("aniAttack", 0.1f, PlayMode.StopAll);
		objectRenderer.animation.PlayQueued("aniWait");
		renderTrans.endPos = startObjectLocalPosition;
	}

	/// <summary>
	/// Ends the turn and unparents the breath effect so it no longer follows the head.
	/// </summary>
	void StopRotation(TimePoint timePoint){
		OnUpdate -= ShowRotate;
		if(tempFire)
			tempFire.parent = null;
	}
	
	/// <summary>
	/// The breath effect is parented to the head at zero offset and rotated by bulletRotation, so
	/// it follows the head while the attack animation plays.
	/// </summary>
	void ShowFireEffect(TimePoint timePoint){
		tempFire = Instantiate(dragonBulletEffect) as Transform;
		tempFire.parent = headTrans;
		tempFire.localPosition = Vector3.zero;
		tempFire.localRotation = Quaternion.Euler(bulletRotation);
	}
	
	/// <summary>
	/// When the dragon is its own first target, the point lies one unit behind it; otherwise it is
	/// the attack grid point, with its y used as z.
	/// </summary>
	Vector3 GetAttackEffect3DPos(){
		if(activeTargets.Count > 0 && activeTargets[0] == this)
			return transform.position - transform.forward;
		return new Vector3(AttackEffectPosition.x, 0, AttackEffectPosition.y);
	}

	public override void ShowDeath (TimePoint timePoint) {
		base.ShowDeath(timePoint);
		// The teleport-out effect plays only for dragons wider than one tile.
		if(unitWidth > 1 && currentForm.effectTeleportOut)
			Instantiate(currentForm.effectTeleportOut, transform.position, currentForm.effectTeleportOut.rotation);
		// The first reborn dragon takes this dragon's position. Each later one tries a square at
		// the right-edge column, then one at the top row, then the nearest fitting cell in the
		// grid.
		if(rebornDragons != null && rebornDragons.Length > 0){
			BossDragon rebornDragon = rebornDragons[0];
			CreateNewDragonAt(transform.position, rebornDragon.name);
			for (int i = 1; i < rebornDragons.Length; i++) {
				rebornDragon = rebornDragons[i];
				PriorityCeil pos = new PriorityCeil(x + unitWidth-1, z);
				pos.CalcMaxSize();
				if(pos.size >= rebornDragon.unitWidth)
					CreateNewDragonAt(new Vector3(pos.x, 0, pos.z), rebornDragon.name);
				else {
					pos = new PriorityCeil(x, z + unitHeight-1);
					pos.CalcMaxSize();
					if(pos.size >= rebornDragon.unitWidth)
						CreateNewDragonAt(new Vector3(pos.x, 0, pos.z), rebornDragon.name);
					else {
						// The grid may not be built yet if no turn has ended.
						if(ceilsPriority[0,0] == null)
							UpdatePositionsAndSize();
						for (int k = 0, kLen = ceilsPriority.GetLength(0); k < kLen; k++)
							for (int l = 0, lLen = ceilsPriority.GetLength(1); l < lLen; l++)
								ceilsPriority[k,l].CalcMaxSize();
						// pos starts as the failed top-row candidate. The first fitting cell
						// replaces it, and later cells replace it only if they are closer to
						// unitCenter. If nothing fits, the dragon is still created at that
						// candidate.
						foreach (PriorityCeil item in ceilsPriority)
							if(item.size >= rebornDragon.unitWidth && (pos.size < rebornDragon.unitWidth || Vector3.SqrMagnitude(unitCenter - new Vector3(item.x, 0, item.z)) < Vector3.SqrMagnitude(unitCenter - new Vector3(pos.x, 0, pos.z))))
								pos = item;
						CreateNewDragonAt(new Vector3(pos.x, 0, pos.z), rebornDragon.name);
					}
				}
			}
		}
		if(LightningBolts.instance){
			LightningBolts.instance.lightningEnabled = true;
			LightningBolts.instance.ShowLightning();
		}
		// Instantiate runs Awake, so reborn dragons are already listed; the boss only counts as
		// beaten when the list is empty at this point.
		if(Dragons.Count == 0){
			Achievements.UpdateAchieve("BossDragon",(int)Global.difficultLevel+1);
			Engine.isBoss = false;
		}
	}
	
	/// <summary>
	/// Instantiates the named prototype from Serializer, restores the name without Unity's clone
	/// suffix, and marks its footprint in Engine.tiles.
	/// </summary>
	void CreateNewDragonAt (Vector3 position, string unitName) {
		print("create new Dragon at "+position);
		BossDragon rebornDragon = Serializer.GetUnitEtalon(unitName) as BossDragon;
		BossDragon dragon = Instantiate(rebornDragon, position, rebornDragon.transform.rotation) as BossDragon;
		dragon.name = rebornDragon.name;
		dragon.UpdateLifeColor();
		dragon.SetMyCeils();
	}
	/// <summary>
	/// Writes this dragon into every tile of its width by height footprint; a footprint past the
	/// grid is logged and left partly written.
	/// </summary>
	void SetMyCeils(){
		try {
			for (int i = 0; i < unitWidth; i ++)
				for (int j = 0; j < unitHeight; j++)
					Engine.tiles.SetValue(this, x+i, z+j);
		} catch (System.IndexOutOfRangeException ex) {
			print("Error! Tile position is out of range x="+x+", z="+z+"\n"+ex.Message);
		}
	}
	
	public override void RemoveFromArrays (bool isCreateSoul) {
		base.RemoveFromArrays(isCreateSoul);
		Dragons.Remove(this);
	}
	
	/// <summary>
	/// Rebuilds every cell from scratch, so each meleePriority returns to 0 and sizes match the
	/// current tiles.
	/// </summary>
	static void UpdatePositionsAndSize(){
		engineZ = Engine.activeObject.z-1;
		for (int i = 0; i < 10; i++) {
			for (int j = 0; j < 10; j++) {
				ceilsPriority[i,j] = new PriorityCeil(i+1, j+engineZ);
				ceilsPriority[i,j].CalcMaxSize();
			}
		}
	}
	
	/// <summary>
	/// Runs at most once per turn. Each player unit adds 1/d² to the cells in a 9 by 9 window
	/// around it.
	/// </summary>
	static void UpdatePositionsPriority(){
		if(Engine.turnNumber == lastUpdateTurn) return;
		lastUpdateTurn = Engine.turnNumber;
		UpdatePositionsAndSize();
		Vector3 pos;
		int iMin, jMin, iMax, jMax;
		foreach (Unit unit in Engine.playerUnits) {
			pos = unit.transform.position;
			// A unit at tile x 6 has index 5, so iMin 1 and iMax 10 cover indices 1 to 9; the
			// upper bound is exclusive and clamped to the grid.
			iMin = (int)pos.x - 1 - 4;
			jMin = (int)pos.z - engineZ - 4;
			iMax = Mathf.Min(iMin+9, 10);
			jMax = Mathf.Min(jMin+9, 10);
			if(iMin < 0) iMin = 0;
			if(jMin < 0) jMin = 0;
			for (int i = iMin; i < iMax; i ++)
				for (int j = jMin; j < jMax; j ++) {
					ceilsPriority[i, j].ApplyUnit(pos);
				}
		}
	}
	
	/// <summary>
	/// Turn-end step shared by all dragons. Delays are combined with Max, so control is freed after
	/// the slowest move or teleport.
	/// </summary>
	static void MoveOnTurnEnd(){
		if(!Engine.isBoss)
			return;
		Engine.GetControll();
		UpdatePositionsPriority();
		float delay = 0;
		foreach (BossDragon dragon in Dragons) {
			if(dragon == null)
				continue;
			dragon.moveCount++;
			// With teleportEvery 3, turns 3, 6, 9 and so on teleport. The new form is applied
			// without its material.
			if(dragon.moveCount % dragon.teleportEvery == 0){
				if(dragon.currentForm.effectTeleportOut)
					Instantiate(dragon.currentForm.effectTeleportOut, dragon.transform.position, dragon.currentForm.effectTeleportOut.rotation);
				dragon.ApplyDragonForm(++dragon.currentFormNumber, false);
				delay = Mathf.Max(delay, dragon.TeleportDragon());
			}else
				delay = Mathf.Max(delay, dragon.AIDragonMove(dragon));
			

			// Sizes are recomputed after each dragon so the next one sees the tiles just taken.
			for (int i = 0, iLen = ceilsPriority.GetLength(0); i < iLen; i++)
				for (int j = 0, jLen = ceilsPriority.GetLength(1); j < jLen; j++) {
					PriorityCeil item = ceilsPriority[i,j];
					item.CalcMaxSize();
				}
		}
		Engine.activeObject.StartCoroutine(FreeControll(delay));

	}
	static IEnumerator FreeControll(float waitTime){
		yield return new WaitForSeconds(waitTime);
		Engine.FreeControll();
	}
	
	/// <summary>
	/// Wraps the index: with three forms, 2 incremented to 3 becomes 0. Also rebuilds defences from
	/// the new values.
	/// </summary>
	void ApplyDragonForm(int NextFormNumber, bool isApplyMaterial){
		currentFormNumber = NextFormNumber % dragonForms.Length;
		currentForm.ApplyDragonForm(this, isApplyMaterial);
		defences = new float[] { defence, magicDefence };
		print("dragon "+lng_name+" change form to "+currentForm.name);
	}
	
	/// <summary>
	/// Scores each cell that fits the dragon by summing meleePriority over the footprint, with the
	/// current footprint's sum as the baseline. Melee forms take the highest sum and others the
	/// lowest, with a coin flip on ties. Returns both animation lengths plus any trigger delay.
	/// </summary>
	float TeleportDragon(){
		PriorityCeil curMaxPos, activePos;
		float maxSumPriority = 0, sumPriority;
		bool isMelee = currentForm.isMelee;
		try{
			activePos = ceilsPriority[x-1, z-engineZ];
			for (int i = 0; i < unitHeight; i++) {
				for (int j = 0; j < unitWidth; j++) {
					maxSumPriority += ceilsPriority[x-1+j, z-engineZ+i].meleePriority;
				}
			}
		}catch (System.Exception ex) {
			Debug.LogWarning(ex.Message);
			activePos = new PriorityCeil(x, z);
		}
		
		for (int i = 0, iLen = ceilsPriority.GetLength(0); i < iLen; i++)
			for (int j = 0, jLen = ceilsPriority.GetLength(1); j < jLen; j++) {
				curMaxPos = ceilsPriority[i,j];
				if(curMaxPos.size >= unitWidth){
					sumPriority = 0;
					for (int k2 = 0; k2 < unitWidth; k2++)
						for (int l = 0; l < unitHeight; l++)
							sumPriority += ceilsPriority[i+k2,j+l].meleePriority;

					if((isMelee && sumPriority > maxSumPriority) || (!isMelee && sumPriority < maxSumPriority) || (sumPriority == maxSumPriority && Random.value > 0.5f)){
						maxSumPriority = sumPriority;
						activePos = curMaxPos;
					}
				}
			}
		// Old tiles are freed and new ones claimed before the dragon visibly moves, so later
		// dragons and triggers see the new layout.
		for (int m = 0; m < unitWidth; m ++)
			for (int k = 0; k < unitHeight; k++)
				Engine.tiles.SetValue(null, x+m, z+k);
		float delay = aniTeleport1.length + aniTeleport2.length;
		// TeleportDragon2 moves the transform once the vanish animation ends.
		TimeLine.AddPoint(Time.time + aniTeleport1.length, TeleportDragon2, activePos);
		if(soundTeleport)
			SoundMaster.PlayEffectAfter(0f, soundTeleport, transform.position);
		objectRenderer.animation.Play("aniTeleport1");
		if(currentForm.effectTeleportIn)
			Instantiate(currentForm.effectTeleportIn, new Vector3(activePos.x, 0, activePos.z), currentForm.effectTeleportIn.rotation);
		for (int m = 0; m < unitWidth; m ++)
			for (int k = 0; k < unitHeight; k++)
				Engine.tiles.SetValue(this, activePos.x+m, activePos.z+k);
		for (int m = 0; m < unitWidth; m ++)
			for (int k = 0; k < unitHeight; k++)
				Engine.TrigerActivateOn(this, activePos.x+m, activePos.z+k, ref delay);
		return delay;
	}
	
	/// <summary>
	/// Second half of the teleport: moves to the cell carried by the time point, applies the form
	/// material and plays the arrival animation.
	/// </summary>
	void TeleportDragon2(TimePoint timePoint){
		PriorityCeil activePos = timePoint.obj as PriorityCeil;
		transform.position = new Vector3(activePos.x, 0, activePos.z);
		skinedRender.material = currentForm.material;
		objectRenderer.animation.Play("aniTeleport2");
		objectRenderer.animation.PlayQueued("aniWait");
	}
	
	/// <summary>
	/// Like TeleportDragon, but it only scans cells near the current tile, counts the dragon's own
	/// tiles as free, and moves nothing.
	/// </summary>
	public Vector3 GetBestPos(){
		PriorityCeil curMaxPos, activePos;

		float maxSumPriority = 0, sumPriority;
		bool isMelee = currentForm.isMelee;
		// For non-melee forms the baseline starts at float.MaxValue, and adding footprint sums
		// leaves it there. The first fitting cell is therefore accepted, and later cells win only
		// with lower sums.
		if(!isMelee)
			maxSumPriority = float.MaxValue;
		
		int iIndex = -1, jIndex = -1;
		try{
			activePos = ceilsPriority[x-1, z-engineZ];
			for (jIndex = 0; jIndex < unitHeight; jIndex++) {
				for (iIndex = 0; iIndex < unitWidth; iIndex++) {
					maxSumPriority += ceilsPriority[x-1+iIndex, z-engineZ+jIndex].meleePriority;
				}
			}
		} catch (System.IndexOutOfRangeException ex){
			Debug.LogWarning(ex.Message+"! Дракон находит за пределами поля боя "+new Vector2(x-1+iIndex, z-engineZ+jIndex));
			activePos = new PriorityCeil(x, z);
		}
		// Scans indices from the current index minus 2 up to plus 1: index 5 scans 3 to 6.
		int edge = 2;
		int i = Mathf.Max(0, x-1 - edge);
		int iLen = Mathf.Min(10, x-1 + edge);
		
		int j = Mathf.Max(0, z-engineZ - edge);
		int jLen = Mathf.Min(10, z-engineZ + edge);
		for (int i2 = i; i2 < iLen; i2++)
			for (int j2 = j; j2 < jLen; j2++) {
				curMaxPos = ceilsPriority[i2,j2];
				if(curMaxPos.GetMaxSizeFor(this) >= unitWidth){
					sumPriority = 0;
					for (iIndex = 0; iIndex < unitWidth; iIndex++)
						for (jIndex = 0; jIndex < unitHeight; jIndex++){
							sumPriority += ceilsPriority[i2+iIndex,j2+jIndex].meleePriority;
						}
					// Ties replace the choice only a quarter of the time.
					if((isMelee && sumPriority > maxSumPriority) || (!isMelee && sumPriority < maxSumPriority) || (sumPriority == maxSumPriority && Random.value > 0.75f)){
						maxSumPriority = sumPriority;
						activePos = curMaxPos;
					}
				}
			}
		return new Vector3(activePos.x, 0, activePos.z);
	}
	
	/// <summary>
	/// Candidate top-left cell of a square footprint. size is the largest free square, 0 to 3,
	/// growing toward +x and +z, and meleePriority is the summed closeness to player units.
	/// </summary>
	class PriorityCeil{
		public float meleePriority;
		public int size;
		public int x, z;
		public PriorityCeil(int x, int z){
			this.x = x;
			this.z = z;
			// Default kept only by cells that never run CalcMaxSize.
			size = 11-x;
		}
		/// <summary>
		/// 0 if the cell is taken; 1 on the grid's top row or if any tile of the 2x2 square is
		/// taken. 3 if the outer row and column of the 3x3 square are also free, else 2. Near the
		/// high-x or high-z edge, a free 2x2 gives 2.
		/// </summary>
		public void CalcMaxSize(){
			if(Engine.tiles[x,z] != null){
				size = 0;
				return;
			}else if(z-engineZ == 9 || Engine.tiles[x+1,z] != null || Engine.tiles[x,z+1] != null || Engine.tiles[x+1, z+1] != null){
				size = 1;
				return;
			}else if(x < 9 && z-engineZ < 8) {
				for(int i = 0; i < 3; i++)
					if(Engine.tiles[x+i,z+2] != null || Engine.tiles[x+2,z+i] != null){
						size = 2;
					   	return;
					}
				size = 3;
			}else
				size = 2;
		}
		/// <summary>
		/// Same rule as CalcMaxSize, but tiles held by ignore count as free, so a unit can score
		/// squares that overlap itself.
		/// </summary>
		public int GetMaxSizeFor(Tile ignore){
			if(!IsFreeTile(x,z, ignore))
				return 0;
			else if(z-engineZ == 9 || !IsFreeTile(x+1,z, ignore) || !IsFreeTile(x,z+1, ignore) || !IsFreeTile(x+1, z+1, ignore))
				return 1;
			else if(x < 9 && z-engineZ < 8) {
				for(int i = 0; i < 3; i++)
					if(!IsFreeTile(x+i,z+2, ignore) || !IsFreeTile(x+2,z+i, ignore))
					   	return 2;
				return 3;
			}
			return 2;
		}
		bool IsFreeTile(int x, int z, Tile ignore){
			return Engine.tiles[x,z] == null || Engine.tiles[x,z] == ignore; 
		}
		/// <summary>
		/// d is the larger of the x and z distances, floored at 1. The same or an adjacent tile
		/// adds 1, two tiles away adds 0.25, four away adds 0.0625.
		/// </summary>
		public void ApplyUnit(Vector3 position){
			float d = Mathf.Max(Mathf.Abs(x-position.x), Mathf.Abs(z-position.z), 1);
			d *= d;
			meleePriority += 1/d;
		}
	}
}
