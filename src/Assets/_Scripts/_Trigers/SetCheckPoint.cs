using UnityEngine;
using System.IO;

/// <summary>
/// Контрольная точка: отряд дошёл до неё - в конце хода сохранение в check.dat (Engine.isCheckPoint).
/// </summary>
public class SetCheckPoint : DynamicTriger
{
    //---------------------------------------------------------------
    public override TrigerTypes trigerType
    {
        get { return TrigerTypes.ChangeParam; }
    }
	//---------------------------------------------------------------
	public override float OnTriger(Unit fromUnit, float waitTime)
	{
		if (fromUnit.team == TeamTypes.Player)
        {
			RemoveFromArrays();
			Engine.isCheckPoint = true;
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
}
