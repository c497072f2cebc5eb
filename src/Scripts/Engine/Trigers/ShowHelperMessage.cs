using UnityEngine;

/// <summary>
/// Показывает сообщение летучей мыши-помощника.
/// </summary>
public class ShowHelperMessage : DynamicTriger
{
    public string hintText = string.Empty;

    public override TrigerTypes trigerType
    {
        get
        {
            return TrigerTypes.Dialog;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        hintText = ClientSQL.GetTranslate(hintText);
    }

    public override float OnTriger(Unit fromUnit, float waitTime)
    {
        if (fromUnit.team == TeamTypes.Player || activationType == ActivationTypes.OnGorizontalLine && Engine.activeObject.z == z)
        {
            RemoveFromArrays();
            TimeLine.AddPoint(Time.time + waitTime + delayTime, ShowAfter);
            return base.OnTriger(fromUnit, waitTime);
        }
        return 0f;
    }

    /// <summary>
    /// Помощник показывает юнита, стоящего на клетке тригера.
    /// </summary>
    private void ShowAfter(TimePoint timePoint)
    {
        Unit unitOnTile = Engine.tiles[x, z] as Unit;
        if (unitOnTile)
        {
            Helper.OnMessageIncome(hintText, unitOnTile.objectRender.transform, true, unitOnTile.team != TeamTypes.Player, false);
        }
        else
        {
            Helper.OnMessageIncome(hintText, null, false);
        }
        Destroy(this.gameObject, playTime + 0.1f);
    }

    #region Save Load
    public override int Serialize(int i, int j, System.IO.Stream stream)
    {
        if (base.Serialize(i, j, stream) == 1)
        {
            stream.WriteByte((byte)0);
            return 1;
        }
        return 0;
    }

    public override void RestoreFromData(ref int index, byte[] data)
    {
        index++;
    }
    #endregion
}
