using UnityEngine;
using System.IO;

/// <summary>
/// Тригер, который может уйти с поля и сохраняется вместе с ходом.
/// </summary>
public class DynamicTriger : Triger
{
    private bool isRemoved = false;

    /// <summary>
    /// Снимает тригер со всех клеток, на которых его зарегистрировал Triger.Start.
    /// </summary>
    public void RemoveFromArrays()
    {
        if (isRemoved)
        {
            return;
        }
        isRemoved = true;
        if (activationType == ActivationTypes.OnGorizontalLine)
        {
            for (int i = Engine.activeObject.width; i >= 1; i--)
            {
                Engine.TrigerRemoveFromArrays(this, i, z);
            }
            return;
        }
        Engine.TrigerRemoveFromArrays(this, x, z);
        if (activationType == ActivationTypes.OnSelectPoints)
        {
            foreach (Vector3 v in activePoints)
            {
                Engine.TrigerRemoveFromArrays(this, x + (int)v.x, z + (int)v.z);
            }
        }
    }

    #region SaveLoad
    /// <summary>
    /// Сохраняет тригер один раз: только в его собственной клетке.
    /// </summary>
    public override int Serialize(int i, int j, Stream stream)
    {
        if (i != x || j != z)
        {
            return 0;
        }
        Serializer.SerializeTriger(this, stream);
        return 1;
    }

    /// <summary>
    /// Убирает тригер с поля перед загрузкой сохранения.
    /// </summary>
    public override void Delete()
    {
        if (isRemoved)
        {
            return;
        }
        RemoveFromArrays();
        Destroy(gameObject);
    }
    #endregion
}
