using UnityEngine;
using System.IO;

/// <summary>
/// Мина: враг, наступивший на неё, получает урон damage_, и мина исчезает.
/// </summary>
public class DealDamage : DynamicTriger
{
	public float damage_ = 10;
    //---------------------------------------------------------------
    public override TrigerTypes trigerType
    {
        get { return TrigerTypes.ChangeParam; }
    }
	//---------------------------------------------------------------
	public override float OnTriger(Unit fromUnit, float waitTime)
	{
		if ((fromUnit.team & TeamTypes.AllEnemies & ~TeamTypes.Friend & ~TeamTypes.None) > 0)
        {
			RemoveFromArrays();
			// Урон в конце шага: юнит может погибнуть, а ход движка ещё перебирает список юнитов.
			TimeLine.AddPoint(Time.time + waitTime + delayTime, DamageAfter, fromUnit);
			return base.OnTriger(fromUnit, waitTime);
		}
		else
			return 0;
	}
	//---------------------------------------------------------------
	private void DamageAfter(TimePoint timePoint)
	{
		(timePoint.obj as Unit).InputDamage(damage_, DamageTypes.Physic, timePoint.time, false);
		Destroy(gameObject, playTime + 0.1F);
	}
    //---------------------------------------------------------------
    public override int Serialize(int i, int j, Stream stream)
    {
        if (base.Serialize(i, j, stream) == 1)
        {
            stream.WriteByte(4);
            Serializer.SerializeFloat(damage_, stream);
            return 1;
        }
        return 0;
    }
    //---------------------------------------------------------------
    public override void RestoreFromData(ref int index, byte[] data)
    {
        index++;
        damage_ = Serializer.GetFloat(ref index, data);
    }
    //---------------------------------------------------------------
}
