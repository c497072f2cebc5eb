/*
 * Simulates a cave-in each turn. The camera sways, every rock shadow placed on the previous turn
 * drops a rock, and a new random set of shadows is placed for the next turn. A falling rock
 * damages a unit on its tile, bursts harmlessly, or stays on an empty tile as a plain or live rock
 * whose children are revealed when it lands. rockCount grows every turn, which raises both the
 * number of shadows and the chance of live rocks; rockCount and the shadow positions are what
 * Serialize saves and RestoreFromData rebuilds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using Random = UnityEngine.Random;

public class Collapse : TurnEffect
{
    public float rockDamage = 30;
    /// <summary>
    /// Truncated to int, this is the exclusive upper bound for shadows per turn; it grows by
    /// rockGrown on every CalcEffect.
    /// </summary>
    public float rockCount = 1.5f;
    public float rockGrown = 0.1f;
    public float rockBreakChance = 50;
    public float liveRockAfter = 5;
    public float liveRockChance = 20;
    public float fallTime = 0.5f;
    public float deltaFallTime = 0.5f;
    public float shakeSwing = 0.3f;
    public int shakeCount = 3;
    public float timeToShake = 0.3f;

    public Transform rockShadow;
    public Transform rockObj;
    public Transform liveRockObj;
    public Transform fallEffect;
    public Transform effectRockBurst;
    public AudioClip soundRockDown;

    private List<Transform> shadows = new List<Transform>();
    /// <summary>
    /// Offset last added to CameraController.myTrans, subtracted again before the next one is
    /// applied.
    /// </summary>
    private Vector3 lastShakeDir = Vector3.zero;

    protected override void Start()
    {
        if (rockObj != null && liveRockObj != null)
        {
            base.Start();
        }
        else
        {
            MonoBehaviour.print("no rock objects find");
        }
    }

    public override void CalcEffect(ref float startTime)
    {
        lastShakeDir = Vector3.zero;
        // Starts the sway chain at startTime; CameraShake re-registers itself with TimeLine for
        // each later step.
        CameraShake(new TimePoint(startTime, CameraShake));

        rockCount += rockGrown;
        Tile tile = null;
        // Relative to startTime, unlike the absolute times used by the damage calls.
        float lastTime = 0;
        float waitTime = 0;
        foreach(Transform shadow in shadows)
        {
            waitTime = Random.Range(0 , deltaFallTime);
            StartCoroutine(ShowEffectAfter(waitTime, fallEffect, shadow.position));

            waitTime += fallTime;
            lastTime = Mathf.Max(lastTime, waitTime);
            SoundMaster.PlayEffectAfter(waitTime, soundRockDown, shadow.position);
            Destroy(shadow.gameObject, waitTime);
            tile = Engine.tiles[(int)shadow.position.x, (int)shadow.position.z];
            if (tile == null)
            {
                //рандоно создаем камни на поле
                if (Random.Range(0, 100) > rockBreakChance)
                {
                    Transform rock;
                    //рандом живой камень
                    if (liveRockChance > Random.Range(0, 100) && liveRockAfter < rockCount)
                    {
                        rock = Instantiate(liveRockObj, shadow.position, liveRockObj.rotation) as Transform;
                        rock.name = liveRockObj.name;
                    }
                    else
                    {
                        rock = Instantiate(rockObj, shadow.position, rockObj.rotation) as Transform;
                        rock.name = rockObj.name;
                    }
                    // Children are hidden so the rock only shows when it lands, through
                    // ShowRockAfter.
                    for (int i = rock.childCount - 1; i >  - 1; i--) rock.GetChild(i).gameObject.SetActive(false);

                    StartCoroutine(ShowRockAfter(waitTime, rock));
                }
                else
                {   //взрывается без урона
                    // The burst starts when the drop starts, not when it lands.
                    StartCoroutine(ShowEffectAfter(waitTime - fallTime, effectRockBurst, shadow.position));
                }
            }
            else if (tile is Unit)
            {   //наносим урон
                Unit unit = tile as Unit;
                StartCoroutine(ShowEffectAfter(waitTime - fallTime, effectRockBurst, shadow.position));
                unit.InputDamage(rockDamage, DamageTypes.Physic, (startTime + waitTime), false);
            }
        }
        // The turn lasts at least timeToShake, even when no rocks fall.
        startTime = startTime + Mathf.Max(lastTime, timeToShake);
        shadows.Clear();

        //рандомим тени камней на поле
        Vector3 position;
        // The int Random.Range excludes its maximum: with the default 1.5 this is Range(0,1),
        // always 0, so no shadows appear until rockCount reaches 2.
        int rockNumber = Random.Range(0, (int)rockCount);
        // The spawn area is trimmed from the active rect: it starts on whole tiles, one row in,
        // and is two rows shorter.
        Rect rect = Engine.activeRect;
        rect.x = Mathf.Ceil(rect.x);
        rect.y = Mathf.Ceil(rect.y)+1;
        rect.width -= 0.5f;
        rect.height -= 2;
        List<Vector3> posList = new List<Vector3>();
        for (; rockNumber > 0; rockNumber--)
        {
            position = new Vector3(Mathf.Round(Random.Range(rect.xMin, rect.xMax)), -0.005f, Mathf.Round(Random.Range(rect.yMin, rect.yMax)));
            // A duplicate roll is dropped but still uses up an attempt, so fewer shadows than
            // rolled may be placed.
            if (posList.Contains(position)) continue;
            posList.Add(position);
            shadows.Add(Instantiate(rockShadow, position, rockShadow.transform.rotation) as Transform);
        }
    }

    IEnumerator ShowEffectAfter(float delayTime, Transform effect, Vector3 position)
    {	//wait until wave gone
        yield return new WaitForSeconds(delayTime);
        //play effect
        Instantiate(effect, position, effect.rotation);
    }
    IEnumerator ShowRockAfter( float waitTime, Transform rockTrans)
    {
        //wait until effect will show
        yield return new WaitForSeconds(waitTime);

        if (rockTrans)
        {
            for (int i = rockTrans.childCount - 1; i > -1; i--) rockTrans.GetChild(i).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Each step undoes the previous offset and applies an alternating sideways one. With
    /// shakeSwing 0.3 and shakeCount 3, the camera sits at -0.9, then +1.8, then -2.7 from its
    /// base, 0.1 s apart. Once the counter passes shakeCount, the camera is moved back to its start
    /// position.
    /// </summary>
    void CameraShake(TimePoint timePoint)
    {
        CameraController.myTrans -= lastShakeDir;
        timePoint.i++;
        if (timePoint.i > shakeCount)
        {
            CameraController.activeCamera.StartCoroutine(CameraController.activeCamera.MoveCameraToStartLocalPosition());
        }
        else
        {
            if (timePoint.i % 2 == 0) lastShakeDir = Vector3.right * shakeSwing * shakeCount - lastShakeDir;
            else lastShakeDir = -Vector3.right * shakeSwing * shakeCount - lastShakeDir;
            CameraController.myTrans += lastShakeDir;

            timePoint.time = timePoint.time + timeToShake / shakeCount;
            TimeLine.AddPoint(timePoint);
        }
    }

    /// <summary>
    /// Record: name, payload size, rockCount, shadow count and positions; the size is one int and
    /// one float plus 12 bytes per shadow.
    /// </summary>
    public override void Serialize(Stream stream)
    {
        //сохраняем название, для идентификации эффекта
        Serializer.SerializeString(name, stream);
        //сохраняем количество байтов
        Serializer.SerializeInt(sizeof(int) + sizeof(float) + 3 * sizeof(float) * shadows.Count, stream);

        Serializer.SerializeFloat(rockCount, stream);

        //сохраняем кол-во камней
        Serializer.SerializeInt(shadows.Count, stream);
        //сохраняем позиции камней
        foreach (Transform shadow in shadows)
        {
             Serializer.SerializeVector3(shadow.position, stream);
        }
    }


    /// <summary>
    /// Advances past the size int before reading rockCount, the count and the positions.
    /// </summary>
    public override void RestoreFromData(ref int index, byte[] data)
    {
        //пропускаем количество байтов и имя
        index += sizeof(int);
        
        rockCount = Serializer.GetFloat(ref index, data);
        //восстанавливаем камни
        int count = Serializer.GetInt(ref index, data);
        for (; count > 0; count--)
        {
            shadows.Add(Instantiate(rockShadow, Serializer.GetVector3(ref index, data), rockShadow.transform.rotation) as Transform);
        }

    }
}
