/*
 * Spawns a stronger copy of a unit prefab as a staged boss entrance. OnTriger fires when a unit
 * whose team matches activateBy arrives, or when the active object reaches this row in
 * horizontal-line mode. It takes player control and schedules ShowPresentation on the TimeLine.
 * ShowPresentation clears the target cell, spawns the boss with its children hidden, and starts
 * EndPresent. EndPresent reveals and animates the boss, then frees control and destroys the
 * trigger.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class AddBoss : DynamicTriger
{
	public AnimationClip aniPresent;
	public Transform unitToAdd;
	public int addLevels;
    public Vector3 relativePos = Vector3.zero;
    public TeamTypes activateBy = TeamTypes.Player;
    //---------------------------------------------------------------
    public override TrigerTypes trigerType
    {
        get { return TrigerTypes.Creater; }
    }
    //---------------------------------------------------------------
    public override float OnTriger(Unit fromUnit, float waitTime)
    {
        // team and activateBy are bit flags, so any shared bit fires the trigger. In
        // horizontal-line mode it also fires when the active object stands on the same z row,
        // whatever the caller's team.
        if (((int)fromUnit.team & (int)activateBy) > 0 || (activationType == ActivationTypes.OnGorizontalLine && Engine.activeObject.z == z))
        {
            RemoveFromArrays();

            // The control taken here is released only by Engine.FreeControll at the end of
            // EndPresent, after the clip has played.
            Engine.GetControll();
            TimeLine.AddPoint(Time.time + waitTime + delayTime, ShowPresentation);
            playTime = aniPresent.length;

            return base.OnTriger(fromUnit, waitTime);
        }
		else
			return 0;
    }
    //---------------------------------------------------------------
    private void ShowPresentation(TimePoint timePoint)
    {
		Vector3 pos = new Vector3(x + relativePos.x, 0, z + relativePos.z);
		// The spawn cell must be empty. Whatever occupies it is destroyed. A Unit unregisters
		// itself through RemoveFromArrays(true), while any other tile only has its grid slot
		// cleared.
		if (Engine.tiles[(int)pos.x, (int)pos.z] != null)
        {
			Tile atTile = Engine.tiles[(int)pos.x, (int)pos.z];
            Debug.LogWarning("AddBoss: Can't find free plase for BOSS!! " + atTile.name + " must be deleted!");
			Destroy(Engine.tiles[(int)pos.x, (int)pos.z].gameObject);
			if (atTile is Unit)
				(atTile as Unit).RemoveFromArrays(true);
			else
				Engine.tiles[(int)pos.x, (int)pos.z] = null;
        }
		
		Transform newPresent = Instantiate(unitToAdd, pos, unitToAdd.rotation) as Transform;
		// Renaming drops the "(Clone)" suffix Unity adds, so the boss carries the prefab's name.
		newPresent.name = unitToAdd.name;
		Unit newUnit = newPresent.GetComponent<Unit>();
		
		// The prefab's level is raised by addLevels, then life is set to maxLife as read after
		// SetLevel.
		newUnit.SetLevel(newUnit.level + addLevels);
		newUnit.life = newUnit.maxLife;
		
		// Children stay hidden until EndPresent re-enables them one frame later.
		for (int i = newPresent.childCount - 1; i > -1; i--)
			newPresent.GetChild(i).gameObject.SetActive(false);
		newUnit.attackNumber = 0;

		if (showEffect != null)
			Instantiate(showEffect.gameObject, newPresent.position, showEffect.rotation);
		
		StartCoroutine(EndPresent(aniPresent.length, newPresent));
    }
    //---------------------------------------------------------------
    private IEnumerator EndPresent(float waitTime, Transform forTrans)
    {
		yield return null;
		
		int i = forTrans.childCount - 1;
		while (i > -1)
        {
            forTrans.GetChild(i).gameObject.SetActive(true);

		    i--;		
        }

        Unit forUnit = forTrans.GetComponent<Unit>();
        // While the clip plays, ceilRender is parented to the skinned mesh so it follows the
        // animated model. After waitTime it goes back to the unit root.
        forUnit.ceilRender.transform.parent = forTrans.GetComponentInChildren<SkinnedMeshRenderer>().transform;

        forUnit.objectRender.animation.AddClip(aniPresent, "aniPresent");
        forUnit.objectRender.animation.Play("aniPresent");
		forUnit.objectRender.animation.PlayQueued("aniWait");
		
		yield return new WaitForSeconds(waitTime);
        forUnit.ceilRender.transform.parent = forUnit.transform;

		Engine.FreeControll();
        Destroy(gameObject);
    }
    //---------------------------------------------------------------
    public override int Serialize(int i, int j, Stream stream)
    {
        // When the base writes this trigger, one extra zero byte follows. RestoreFromData skips
        // exactly one byte, so the two must change together.
        if (base.Serialize(i, j, stream) == 1)
        {
            stream.WriteByte(0);
            return 1;
        }
        return 0;
    }
    //---------------------------------------------------------------
    public override void RestoreFromData(ref int index, byte[] data)
    {
        index++;
    }
    //---------------------------------------------------------------
    protected virtual void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(this.transform.position + relativePos, 0.25F);
    }
    //---------------------------------------------------------------
}
