/*
 * Groups child triggers so that one trigger call fans out to all of them, and passes saving and
 * deletion on to them too. The wait time it returns is the longest any child reports, or 0 when
 * the list is empty.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class TrigerContainer : Triger
{
    public List<Triger> trigerList = new List<Triger>();

    public override TrigerTypes trigerType
    {
        get 
        {
            return TrigerTypes.Container;
        }
    }

    protected override void Start()
    {
        // Containers placed outside Engine.activeRect start disabled.
        if (!Engine.activeRect.Contains(pos))
        {
            gameObject.SetActive(false);
        }
    }

    public override float OnTriger(Unit fromUnit, float waitTime)
    {
        float maxWaitTime = 0; 
        // Children run from last to first, each with the same waitTime.
        for (int i = trigerList.Count - 1; i > -1; i--)
        {
            maxWaitTime = Mathf.Max(maxWaitTime, trigerList[i].OnTriger(fromUnit, waitTime));
        }
        return maxWaitTime;
    }

    public float ActivateLineTrigers(Unit fromUnit, float waitTime)
    {
        float maxWaitTime = 0; 

        for (int i = trigerList.Count - 1; i > -1; i--)
        {
            // Only children set to fire on the horizontal line are called here.
            if (trigerList[i].activationType == ActivationTypes.OnGorizontalLine)
            {
                maxWaitTime = Mathf.Max(maxWaitTime, trigerList[i].OnTriger(fromUnit, waitTime));
            }
        }

        return maxWaitTime;
    }

    #region SaveLoad
    public override int Serialize(int i, int j, Stream stream)
    {
        // The container writes nothing of its own; the total is the sum of what the children
        // report.
        int bytesWrited = 0;
        foreach (Triger t in trigerList)
        {
            bytesWrited += t.Serialize(i, j, stream);
        }
        return bytesWrited;
    }

    public override void Delete()
    {
        for (int i = trigerList.Count - 1; i > -1; i--)
        {
            trigerList[i].Delete();
        }
    }
    #endregion

    protected override void OnDrawGizmos()
    {
        Gizmos.color = new Color(1, 1, 1, 0.2f);
        for (int i = 0; i < trigerList.Count; i++)
        {
            // Draws one sphere per child, stacked 0.6 units apart upward.
            Gizmos.DrawWireSphere(transform.position + Vector3.up * 0.6f * i, 0.3f);
        }
    }
}
