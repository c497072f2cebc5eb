/*
 * A unit that hatches a new unit when its death is shown. The hatchling is a copy of childUnit_ at
 * the egg's position, with its level raised by childAddLevel_, full life, and the configured AI
 * and team. Its renderer is hidden and re-enabled by a coroutine halfway through the egg's death
 * animation. Save data appends the child's name, level bonus, AI and team after the base
 * parameters, and LoadParams reads them back in the same order.
 */
using UnityEngine;
using System.IO;
using System.Collections;

public class UnitEgg : Unit 
{
	public Unit childUnit_;
	public int childAddLevel_;
	public AITypes childAI_ = AITypes.Attack;
    public TeamTypes childTeam_ = TeamTypes.Enemy1;
    //---------------------------------------------------------------
    protected override void Start()
    {
		base.Start();

		// A missing child is logged at start; ShowDeath would still try to instantiate it.
		if (!childUnit_)
			Debug.LogError("Ошибка! Не назначен юнит для яйца " + name);
    }
    //---------------------------------------------------------------
    public override void ShowDeath(TimePoint timePoint)
    {
		base.ShowDeath(timePoint);
		
		Unit newUnit = Instantiate(childUnit_, transform.position, childUnit_.transform.rotation) as Unit;
		
		newUnit.name = childUnit_.name;
		// The level is the prefab's level plus the bonus, so 3 plus 2 gives 5. Life is set
		// afterwards so it matches the new maximum.
		newUnit.SetLevel(childUnit_.level + childAddLevel_);
		newUnit.life = newUnit.maxLife;
		newUnit.unitAI = childAI_;
		newUnit.team = childTeam_;

		newUnit.objectRender.enabled = false;
		// The coroutine runs on the hatchling, not on the dying egg. A 2-second death animation
		// reveals the mesh after 1 second.
		newUnit.StartCoroutine(ShowMeshAfter(aniDeath.length * 0.5F, newUnit.objectRender));
    }
    //---------------------------------------------------------------
    private static IEnumerator ShowMeshAfter(float waitTime, Renderer target)
    {
		yield return new WaitForSeconds(waitTime);
		
		target.enabled = true;
    }
    //---------------------------------------------------------------
    public override void SerializeParams(Stream stream)
    {
		base.SerializeParams(stream);
		
		Serializer.SerializeString(childUnit_.name, stream);
		Serializer.SerializeInt(childAddLevel_, stream);
		Serializer.SerializeInt((int) childAI_, stream);
        Serializer.SerializeInt((int)childTeam_, stream);
    }
    //---------------------------------------------------------------
    public override void LoadParams(ref int index, byte[] data)
    {
		base.LoadParams(ref index, data);
		
		// The child prefab is resolved from its saved name.
		childUnit_ = Serializer.GetUnitEtalon(Serializer.GetString(ref index, data));
		childAddLevel_ = Serializer.GetInt(ref index, data);
		childAI_ = (AITypes) Serializer.GetInt(ref index, data);
        childTeam_ = (TeamTypes)Serializer.GetInt(ref index, data);
    }
}
