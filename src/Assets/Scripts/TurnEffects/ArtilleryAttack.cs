/*
 * Runs an artillery barrage as a turn effect. Every attackEvery-th turn, mortires near the active
 * object fire shells, and shadow objects mark where each shell will land. On the following
 * CalcEffect each shadow explodes and damages units on and around its tile. On the turn before a
 * volley, the same mortires play a prepare animation and show a hint. The pending shadows and
 * attackPhase are the only state carried between turns, and they are what Serialize writes and
 * RestoreFromData rebuilds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using Random = UnityEngine.Random;

public class ArtilleryAttack : TurnEffect
{
    /// <summary>
    /// Upper bound of the random delay used for both impacts and mortire shots, so explosions and
    /// shots are spread out instead of all starting on one frame.
    /// </summary>
    private static float deltaFallTime = 0.2f;

    private int attackPhase = 0;
    public int attackEvery = 3;
    public  float damageCenter = 300;
    public  float damageSplash = 150;
    public float fallTime = 0.5f;
    /// <summary>
    /// Splash offsets in tiles, relative to each impact; the default single zero offset makes the
    /// centre tile take splash damage as well as the centre hit.
    /// </summary>
    public Vector2[] attackArea = {Vector2.zero};
	public Transform bulletShadow;
	public Transform[] bulletObjs;
    public Transform bombEffect;
    public AudioClip soundBombEffect;
    public Transform shotEffect;
    public AudioClip soundShotEffect;
    public float soundShotEffectDelay = 0.1f;
    public AnimationClip aniShot;
    public AnimationClip aniPrepared;
    public AnimationClip aniWait;

    private List<Transform> shadows = new List<Transform>();
    /// <summary>
    /// Keyed by world z, so iteration runs in ascending z and the range filters in CalcEffect can
    /// stop at the first mortire past the window; SortedList.Add throws on a duplicate key, so two
    /// mortires at the same z cannot both be registered.
    /// </summary>
    private SortedList<float, Mortire> mortirs = new SortedList<float, Mortire>();

    /// <summary>
    /// Width, in z, of the window of mortires that may act, counted from the window's lower edge.
    /// </summary>
    static int attackRange = 10;
    public static  ArtilleryAttack instance = null;
    static string lng_Reload = ClientSQL.GetTranslate("Заряжай!");
    static string lng_Fire = ClientSQL.GetTranslate("Пуляй!");

    void Awake()
    {
        instance = this;
    }

    protected override void Start()
    {
        // The base start runs only when shell prefabs are assigned.
        if (bulletObjs != null && bulletObjs.Length > 0)
        {
            base.Start();
        }
        else
        {
            MonoBehaviour.print("no bullets find");
        }

        // Every descendant named "mortire" becomes a gun; the shot clip is registered under the
        // name "aniWalk", which is the name ShowShotAfter plays.
        Transform[] children = transform.GetComponentsInChildren<Transform>();
        foreach (Transform tr in children)
        {
            if (tr.name == "mortire")
            {
                mortirs.Add(tr.position.z, new Mortire(tr));

                tr.gameObject.AddComponent<Animation>();
                tr.animation.AddClip(aniShot, "aniWalk");
                tr.animation.AddClip(aniPrepared, "aniPrepared");
                tr.animation.AddClip(aniWait, "aniWait");
            }
        }
        Debug.Log("total mortires " + mortirs.Count);
    }
	
    private class Mortire
    {
        public Transform transform;
        public float z;
        public Mortire(Transform onTrans)
        {
            transform = onTrans;
            z = transform.position.z;
        }

        private static Rect attackRect;
        /// <summary>
        /// Must run before GetTarget, because every target is drawn from this shared static
        /// rectangle built from the active object's row and width.
        /// </summary>
        public static void Prepare()
        {
            attackRect = new Rect(1, Engine.activeObject.z - 1, Engine.activeObject.width - 2, Engine.playerCeils);
        }
        public Vector2 GetTarget()
        {
            return new Vector2(Random.Range(attackRect.x, attackRect.width), Random.Range(attackRect.y, attackRect.yMax));
        }
    }
	
	/// <summary>
	/// Resolves the shells already in flight, then advances the phase and may launch or prepare a
	/// volley; startTime is pushed forward to when the last damage or shot finishes.
	/// </summary>
	public override void CalcEffect (ref float startTime)
	{
        Tile tile = null;
        float lastTime = startTime;
        float waitTime = 0;
		foreach(Transform shadow in shadows)
		{
            waitTime = Random.Range(0, deltaFallTime);
            StartCoroutine(ShowEffectAfter(waitTime, bombEffect, shadow.position));
            SoundMaster.PlayEffectAfter( waitTime, soundBombEffect, shadow.position);
            // Shake strength falls off with camera distance: at 15 units, 3/(15-5) gives 0.3,
            // which makes 6 shakes with a step of 0.03.
            float dist = 3 / (Vector3.Distance(Camera.main.transform.position, shadow.position) - 5);
            StartCoroutine(CameraController.activeCamera.DoCameraShake(waitTime + 0.5f, dist, (int)(dist / 0.05f), dist * 0.1f));
            waitTime += fallTime;
			// The shadow stays until its explosion delay plus the fall time has passed.
			Destroy(shadow.gameObject, waitTime);

            //урон
			tile = Engine.tiles[(int)shadow.position.x, (int)shadow.position.z];
				// lastTime keeps the latest absolute end time reported by InputDamage; the centre
				// hit is physical damage.
				if (tile is Unit) lastTime = Mathf.Max(lastTime, (tile as Unit).InputDamage(damageCenter, DamageTypes.Physic, (startTime + waitTime), false));

			foreach(Vector2 deltaPos in attackArea)
			{
				// Each offset is added to the impact tile; splash hits are magic damage.
				tile = Engine.tiles[(int)(shadow.position.x + deltaPos.x), (int)(shadow.position.z + deltaPos.y)];
					if (tile is Unit) lastTime = Mathf.Max(lastTime, (tile as Unit).InputDamage(damageSplash, DamageTypes.Magic, (startTime + waitTime), false));
			}
		}
		startTime = lastTime;
		// Cleared so the same shells do not explode again next turn.
		shadows.Clear();
		
//		запуск
        attackPhase++;
		Transform newShadow;
        // Window example: with the active object at z 20, minZ is 16, so mortires with z from 16
        // through 26 act.
        int minZ = Engine.activeObject.z - 4;
        // With attackEvery 3, phases 2, 5, 8 prepare and phases 3, 6, 9 fire.
        if (attackPhase % attackEvery == 0)
        {   //запуск ракет
            Mortire.Prepare();
            foreach (Mortire mortire in mortirs.Values)
            {
                if (mortire.z < minZ) continue;
                // Because of the ascending z order, every later mortire is also out of range.
                if (mortire.z > minZ + attackRange) break;

                Vector2 target = mortire.GetTarget();
                newShadow = Instantiate(bulletShadow, new Vector3(Mathf.Round(target.x), -0.005f, Mathf.Round(target.y)), bulletShadow.rotation) as Transform;
                // Hidden until the shell would land, after soundShotEffectDelay plus fallTime (0.6
                // s with the defaults).
                newShadow.renderer.enabled = false;
                StartCoroutine(EnabledRenderAfter(soundShotEffectDelay + fallTime, newShadow.renderer));
                shadows.Add(newShadow);
               
                // Shots are staggered by up to deltaFallTime, 0.2 s.
                StartCoroutine(ShowShotAfter(Random.value * deltaFallTime, mortire.transform));
                // Absolute time at which this volley's flight ends, compared against startTime
                // below.
                lastTime = Time.time + soundShotEffectDelay + fallTime;
            }
        }
        else if (attackPhase % attackEvery == attackEvery - 1)
        {   //готовимся, заряжаемся ракетами
            foreach (Mortire mortire in mortirs.Values)
            {
                if (mortire.z < minZ) continue;
                if (mortire.z > minZ + attackRange) break;

                Toking.CreateTokingHint(mortire.transform.GetChild(0).position, new GUIContent(lng_Reload), 0.5f);
                mortire.transform.animation.CrossFade("aniPrepared");
            }
        }
		
		// Only ever lengthens the turn, never shortens it.
		if (startTime < lastTime) startTime = lastTime;
    }

    /// <summary>
    /// Fires one shell from row zPos at a random point in attackRect. The window here starts one
    /// row behind the active object (z-1 to z+9), and outside it the method returns false without
    /// firing.
    /// </summary>
    public bool EnemyShoot(int zPos, Rect attackRect)
    {
        int minZ = Engine.activeObject.z - 1;
        if  (zPos < minZ || zPos > minZ + attackRange) return false;

        Vector2 ballTarget = new Vector2(Random.Range(attackRect.x, attackRect.width), Random.Range(attackRect.y, attackRect.yMax));

        ShootAt(ballTarget);
        return true;
    }

    public void ShootAt(Vector2 ballTarget)
    {
        // This shadow is visible at once, and its shell lands on the next CalcEffect.
        shadows.Add(Instantiate(bulletShadow, new Vector3(Mathf.Round(ballTarget.x), -0.005f, Mathf.Round(ballTarget.y)), bulletShadow.rotation) as Transform);
    }

	IEnumerator ShowEffectAfter(float delayTime, Transform effect, Vector3 position)
	{	//wait until wave gone
		yield return new WaitForSeconds(delayTime);
		//play effect
		Instantiate(effect, position, effect.rotation);
	}

    /// <summary>
    /// Plays one mortire shot: the shot animation followed by the idle one, a delayed sound, a hint
    /// over the head for the whole flight, and the muzzle effect after the sound delay, then waits
    /// for landing. A zero waitTime takes engine control for the whole sequence and frees it at the
    /// end; any other delay leaves control alone.
    /// </summary>
    public IEnumerator ShowShotAfter(float waitTime, Transform trans)
    {
        if (waitTime == 0) Engine.GetControll();

        yield return new WaitForSeconds(waitTime);

        //выстрел из мортиры
        trans.animation.CrossFade("aniWalk");
        trans.animation.CrossFadeQueued("aniWait");
        SoundMaster.PlayEffectAfter(soundShotEffectDelay, soundShotEffect, trans.position);
        Transform head = trans.FindChild("OrcHeadPos");
        if (head) Toking.CreateTokingHint(head.position, new GUIContent(lng_Fire), soundShotEffectDelay + fallTime);

        yield return new WaitForSeconds(soundShotEffectDelay);
        Instantiate(shotEffect, trans.position, shotEffect.rotation);

        //ждем попадания ракеты
        yield return new WaitForSeconds(fallTime);
        if (waitTime == 0) Engine.FreeControll();
    }

    IEnumerator EnabledRenderAfter(float waitTime, Renderer render)
    {
        yield return new WaitForSeconds(waitTime);
        render.enabled = true;
    }

    /// <summary>
    /// Record: name, payload size, attackPhase, shadow count and one Vector3 per shadow; the size
    /// counts two ints plus 12 bytes per shadow, so 2 shadows give 4+4+24 = 32.
    /// </summary>
    public override void Serialize(Stream stream)
    {
        //сохраняем название, для идентификации эффекта
        Serializer.SerializeString(name, stream);
        //сохраняем количество байтов
        Serializer.SerializeInt(sizeof(int) + sizeof(int) + 3 * sizeof(float) * shadows.Count, stream);

        Serializer.SerializeInt(attackPhase, stream);

        //сохраняем кол-во камней
        Serializer.SerializeInt(shadows.Count, stream);
        //сохраняем позиции камней
        foreach (Transform shadow in shadows)
        {
            Serializer.SerializeVector3(shadow.position, stream);
        }
    }

    /// <summary>
    /// Advances past the size int, then reads attackPhase and the shadows; restored shadows are
    /// visible at once, unlike those created by a volley.
    /// </summary>
    public override void RestoreFromData(ref int index, byte[] data)
    {
        //пропускаем количество байтов и имя
        index += sizeof(int);

        attackPhase = Serializer.GetInt(ref index, data);
        //восстанавливаем камни
        int count = Serializer.GetInt(ref index, data);
        for (; count > 0; count--)
        {
            shadows.Add(Instantiate(bulletShadow, Serializer.GetVector3(ref index, data), bulletShadow.rotation) as Transform);
        }
    }
}
