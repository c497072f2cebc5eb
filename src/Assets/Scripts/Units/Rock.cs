/*
 * Immovable unit that never moves and leaves Engine.playerUnits on the player team.
 */
using UnityEngine;
using System.Collections.Generic;

//Rock
public class Rock : Unit {
	protected override void Start()
	{
		base.Start();
		if (team == TeamTypes.Player) {
			Engine.playerUnits.Remove(this);
		}
	}
	
	public override float Move (Vector3 direction)
	{
		return 0;
	}
}
