/*
 * When a unit of a matching team, or the active object on this z, fires it, schedules a TimeLine
 * point that sets Engine.isBoss to isStartState and destroys the trigger.
 */
using UnityEngine;

public class StartBossState : DynamicTriger 
{
    public bool isStartState = true;
    public TeamTypes activateBy = TeamTypes.Player;

    public override TrigerTypes trigerType 
    {
        get 
        {
            return TrigerTypes.Action;
        }
    }

    public override float OnTriger(Unit fromUnit, float waitTime)
    {
        if ((((int)fromUnit.team & (int)activateBy) > 0) || Engine.activeObject.z == z)
        {
            RemoveFromArrays();
            // The point time is absolute: the current time plus both delays.
            TimeLine.AddPoint(waitTime + Time.time + delayTime, ActivateBossState);
            return base.OnTriger(fromUnit, waitTime);
        }
        return 0f;
    }

    private void ActivateBossState(TimePoint timePoint)
    {
        Engine.isBoss = isStartState;
        Destroy(gameObject);
    }
}
