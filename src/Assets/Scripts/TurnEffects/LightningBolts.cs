/*
 * Strikes lightning at trees on a timer rather than per turn. A coroutine polls every three
 * seconds and, when striking is enabled and enough time has passed, picks a tree that isn't
 * burning, plays the strike and a camera shake, and sets the tree alight. Each LightningPos
 * remembers when its fire started, which decides whether it counts as burning. Save data keeps
 * only the enabled flag and one burning flag per position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using Random = UnityEngine.Random;

[System.Serializable]
public class LightningPos
{
    public Transform effectLightning;
    public Material treeMaterial;
    public Transform targetTree;
    public Transform effectFire;

    /// <summary>
    /// float.MinValue marks a tree that has never burned, so IsInFire is false for it.
    /// </summary>
    private float _startFireEffectTime = float.MinValue;
    public float startFireEffectTime
    {
        get
        {
            return _startFireEffectTime;
        }
        set
        {
            _startFireEffectTime = value;
        }
    }

    public void ShowLightning()
    {
        UnityEngine.Object.Instantiate(effectLightning, targetTree.position, effectLightning.rotation);
        // Shake falls off with distance: at 11 units, 6/(11-5) gives 1.
        float dist = 6 / (Vector3.Distance(Camera.main.transform.position, targetTree.position) - 5);
        CameraController.activeCamera.StartCoroutine(CameraController.activeCamera.DoCameraShake(0, dist, (int)(dist / 0.05f), dist * 0.1f));
        SetFire();
    }

    public void SetFire()
    {
        Renderer treeRenderer = targetTree.GetComponentInChildren<Renderer>();
        if (treeRenderer) treeRenderer.material = treeMaterial;

        Transform rotator = targetTree.FindChild("rotator");
        if (rotator)
        {
            // Only trees with a "rotator" child record a fire start time, so other trees never
            // count as burning.
            this._startFireEffectTime = Time.time;
            Transform burnEffect = UnityEngine.Object.Instantiate(effectFire, rotator.position, rotator.rotation) as Transform;
            burnEffect.parent = rotator;
            burnEffect.localRotation = effectFire.localRotation;
        }
    }
}

public class LightningBolts : TurnEffect
{
    public bool lightningEnabled = false; 
    public LightningPos[] lightningPoses;
    
    public float secondsToLightning = 30;
    public float fireSeconds = 35;
    private float lastLightningTime = float.MinValue;

    public static LightningBolts instance = null;
    void Awake()
    {
        instance = this;
    }

    protected override void Start()
    {
        base.Start();
        StartCoroutine(CheckLightningTime());
    }

    /// <summary>
    /// Does nothing per turn; strikes come only from CheckLightningTime.
    /// </summary>
    public override void CalcEffect(ref float startTime) { }

    public IEnumerator CheckLightningTime()
    {
        while (true)
        {
            yield return new WaitForSeconds(3);
            if (lightningEnabled && Time.time - lastLightningTime > secondsToLightning) ShowLightning();
        }
    }

    public void ShowLightning()
    {
        // Reset even when all three picks are burning and no strike happens.
        lastLightningTime = Time.time;

        //ищем дерево, которое уже не горит
        for (int i = 0; i < 3; i++)
        {
            LightningPos pos = lightningPoses[Random.Range(0, lightningPoses.Length)];
            if (!IsInFire(pos))
            {
                pos.ShowLightning();
                break;
            }
        }
    }

    private bool IsInFire(LightningPos pos)
    {
        return (Time.time - pos.startFireEffectTime < fireSeconds);
    }

    public override void Serialize(Stream stream)
    {
        //сохраняем название, для идентификации эффекта
        Serializer.SerializeString(name, stream);
        //сохраняем количество байтов
        Serializer.SerializeInt(sizeof(bool) + (lightningPoses.Length) * sizeof(bool), stream);

        Serializer.SerializeBool(lightningEnabled, stream);
        foreach (LightningPos pos in lightningPoses)
        {
            Serializer.SerializeBool(IsInFire(pos), stream);
        }
    }

    public override void RestoreFromData(ref int index, byte[] data)
    {
        //пропускаем количество байтов и имя
        index += sizeof(int);

        lightningEnabled = Serializer.GetBool(ref index, data);
        // Reads in lightningPoses order, so the array must match the one that was saved. A burning
        // tree is set alight again, which restarts its fire timer at load time. Setting
        // -fireSeconds makes Time.time minus the start at least fireSeconds, so IsInFire reads
        // false.
        foreach (LightningPos pos in lightningPoses)
        {
            if (Serializer.GetBool(ref index, data)) pos.SetFire();
            else pos.startFireEffectTime = -fireSeconds;
        }
    }
}
