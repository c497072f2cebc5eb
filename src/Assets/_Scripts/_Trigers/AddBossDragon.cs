/*
 * A trigger that spawns a boss in two stages. A TimeLine point after the wait and delay places a
 * copy of unitToAdd at the trigger's tile plus relativePos. Whatever already occupies that tile is
 * cleared first. The copy starts with its children hidden and no team. Later, the command queued
 * for turn end shows its children and gives it the prefab's team while keeping its AI move
 * callback. That command then destroys the trigger. newUnit carries the spawned unit between the
 * stages, so ShowPresentation must run before ChangeBossCommand.
 */
using UnityEngine;
using System.IO;

public class AddBossDragon : DynamicTriger
{
	public Transform unitToAdd;
	/// <summary>
	/// Set by ShowPresentation and read by ChangeBossCommand.
	/// </summary>
	private Unit newUnit;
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
        if (((int)fromUnit.team & (int)activateBy) > 0 || (activationType == ActivationTypes.OnGorizontalLine && Engine.activeObject.z == z))
        {
            RemoveFromArrays();
			
			// The presentation fires at the current time plus waitTime and delayTime; a wait of 1
			// and a delay of 0.5 put it 1.5 seconds ahead.
			TimeLine.AddPoint(Time.time + waitTime + delayTime, ShowPresentation);
			Engine.onTurnEnd.Enqueue(ChangeBossCommand);

            return base.OnTriger(fromUnit, waitTime);
        }
		else
			return 0;
    }
	//---------------------------------------------------------------
	private void ShowPresentation(TimePoint timePoint)
	{
		// Only x and z are offset and the height is flattened to 0. Both are truncated to ints to
		// index the tile grid.
		Vector3 pos = new Vector3(x + relativePos.x, 0, z + relativePos.z);
		if (Engine.tiles[(int)pos.x, (int)pos.z] != null)
		{
			Tile atTile = Engine.tiles[(int)pos.x, (int)pos.z];
			Debug.LogWarning("AddBoss: Can't find free plase for BOSS!! " + atTile.name + " must be deleted!");
			// The occupant is destroyed. A Unit clears itself through RemoveFromArrays(true); any
			// other tile is cleared by nulling its grid cell.
			Destroy(Engine.tiles[(int)pos.x, (int)pos.z].gameObject);
			if (atTile is Unit)
				(atTile as Unit).RemoveFromArrays(true);
			else
				Engine.tiles[(int)pos.x, (int)pos.z] = null;
		}
		
		Transform newPresent = Instantiate(unitToAdd, pos, unitToAdd.rotation) as Transform;
		newPresent.name = unitToAdd.name;
		newUnit = newPresent.GetComponent<Unit>();
		newUnit.life = newUnit.maxLife;
		
		// Children are hidden, attackNumber is zeroed and the team is set to None, so the boss
		// stays idle until the turn-end command.
		for (int i = newPresent.childCount - 1; i > -1; i--)
			newPresent.GetChild(i).gameObject.SetActive(false);
		newUnit.attackNumber = 0;

        newUnit.SetCommandTo(TeamTypes.None);

        if (showEffect != null)
            Instantiate(showEffect.gameObject, newPresent.position, showEffect.rotation);
	}
	//---------------------------------------------------------------
	private void ChangeBossCommand()
	{
		for (int i = newUnit.transform.childCount - 1; i > -1; i--)
			newUnit.transform.GetChild(i).gameObject.SetActive(true);

		// The delegate is captured before SetCommandTo and reassigned after it. Whatever
		// SetCommandTo does to OnAIMove, the unit keeps the callback it had.
		Unit.AIFunction onAIMove = newUnit.OnAIMove; // Дракон ходит сам в конце хода
		newUnit.SetCommandTo(unitToAdd.GetComponent<Unit>().team);
		newUnit.OnAIMove = onAIMove;
		Destroy(gameObject);
	}
    //---------------------------------------------------------------
    public override int Serialize(int i, int j, Stream stream)
    {
        if (base.Serialize(i, j, stream) == 1)
        {
            // A zero length byte means no payload; RestoreFromData only skips it.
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
        // Marks the spawn point in the editor.
        Gizmos.DrawWireSphere(this.transform.position + relativePos, 0.25F);
    }
    //---------------------------------------------------------------
}
