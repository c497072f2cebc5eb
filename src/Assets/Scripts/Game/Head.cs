/*
 * Resolves Head components stored as Unity Resources assets by name, and saves only a head's name
 * to a stream so it can later be looked up again. A static field holds the head loaded under
 * "_Default".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using System.IO;

public class Head : MonoBehaviour {

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(transform.position, new Vector3(1, 1, 0.6f));
    }

    /// <summary>
    /// Assigned when the class is first initialized.
    /// </summary>
    public static Head current = Head.LoadHead("_Default");

    #region static IO

    public static Head LoadHead(ref int index, byte[] data)
    {
        string name = Serializer.GetString(ref index, data);
        return LoadHead(name);
    }

    public static Head LoadHead(string name)
    {
        Head res = Resources.Load("heads/" + name, typeof(Head)) as Head;
        // A missing asset is logged, but null is still returned.
        if (!res)
        {
            Debug.LogError("Could not load head names as " + name + "!");
        }
        return res;
    }

    public void Serialize(Stream stream)
    {
        Serializer.SerializeString(name, stream);
    }


    public static Dictionary<string, Head> LoadAllHeads()
    {
        UnityEngine.Object[] heads = Resources.LoadAll("Heads", typeof(Head));

        Dictionary<string, Head> res = new Dictionary<string, Head>(heads.Length + 2);

        foreach (var h in heads)
        {
            // Add throws if two assets share a name.
            res.Add(h.name, h as Head);
        }

        print("Load hero heads. Total " + res.Count);

        return res;
    }
    #endregion

}
