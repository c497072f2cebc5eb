/*
 * A trigger that grants experience_ when a player unit fires it, or on a horizontal-line trigger
 * whose row matches the active object. It then destroys itself after its timings and saves the
 * amount as a four-byte block.
 */
using UnityEngine;
using System.IO;

public class AddExp : DynamicTriger
{
	public float experience_ = 100;
    //---------------------------------------------------------------
    public override TrigerTypes trigerType
    {
        get { return TrigerTypes.ChangeParam; }
    }
	//---------------------------------------------------------------
	public override float OnTriger(Unit fromUnit, float waitTime)
	{
		if (fromUnit.team == TeamTypes.Player || (activationType == ActivationTypes.OnGorizontalLine && Engine.activeObject.z == z))
        {
			RemoveFromArrays();
			// The active hero's level is passed in even when fromUnit is a different player unit.
			fromUnit.AddExp(experience_, Hero.activeHero.level, waitTime);
			// Destruction waits for the wait, delay and play times plus 0.1 seconds.
			Destroy(gameObject, waitTime + delayTime + playTime + 0.1F);
			return base.OnTriger(fromUnit, waitTime);
		}
		else
			return 0;
	}
    //---------------------------------------------------------------
    public override int Serialize(int i, int j, Stream stream)
    {
        if (base.Serialize(i, j, stream) == 1)
        {
            stream.WriteByte(4);
            Serializer.SerializeFloat(experience_, stream);
            return 1;
        }
        return 0;
    }
    //---------------------------------------------------------------
    public override void RestoreFromData(ref int index, byte[] data)
    {
        // Skips the length byte, then reads the experience amount.
        index++;
        experience_ = Serializer.GetFloat(ref index, data);
    }
    //---------------------------------------------------------------
}
