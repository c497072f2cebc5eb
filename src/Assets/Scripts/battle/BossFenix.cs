/*
 * Runs a phoenix boss that resurrects instead of dying for as long as one of its respawn areas is
 * completely free of tiles. A lethal hit leads to Respawn, which knocks the boss out and queues
 * OnTurnEnd. OnTurnEnd takes control, moves the boss's grid footprint and hides it, then schedules
 * AfterRespawn, which restores full life, the Boss team and control. Experience is held back:
 * Start saves the unit's exp coefficient and zeroes it, and only the final death pays it to player
 * units. Moves may leave an egg, and attacks turn the model toward the attack point, push targets
 * away or light fire on the respawn tiles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BossFenix : BigUnit
{
    public AnimationClip aniAttack;
    public Transform effectFireAttack;
    public Vector3[] respawnPoses;
    public Transform effectKnockoutToResp;
    public AnimationClip aniRespawn;
    public Transform effectRespawn;
    public AudioClip soundRespawn;
    public AudioClip soundRespawnFire;

    public float bulletStartTime = 0.2f;
    public Transform effectWings;
    public float startRespEffectAfter = 1f;
    public float timeBeforeResp = 1.5f;
    public float waitBeforeMove = 1f;

    /// <summary>
    /// Boss centre on the ground plane, which WingUnits sets right before sorting so that the
    /// comparer can read it.
    /// </summary>
    private Vector2 myPos;
    private Rotference renderRotation;
    public Transform eggEtalon;
    public float eggChance = 0.2f;

    private Vector3 respawnPos;

    /// <summary>
    /// Start copies ExpCoefForUnit into this field and zeroes the original, so only the final death
    /// pays experience.
    /// </summary>
    float expKoefForUnitBack; //за смерть юнита - фикс в этом месте
    int resurrectTimes; //сколько раз ты его убил

    private static string lng_phenixHelper = ClientSQL.GetTranslate("Кажется он на этих плитках воскресает.");
    private static string lng_phenixHelper2 = ClientSQL.GetTranslate("Хм. Может, попробуешь заблокировать эти плитки?");

    /// <summary>
    /// Sorts farthest first. Example: x at distance 2 and y at distance 5 gives 300, so y comes
    /// before x. Distances closer than 0.01 compare as equal because of truncation.
    /// </summary>
    private int distanceComparer(Tile x,Tile y)
    {
        return (int)((Vector2.Distance(y.pos, myPos)-Vector2.Distance(x.pos, myPos))*100);
    }

    protected override void Start()
    {
        base.Start();
        objectRenderer.animation.AddClip(aniRespawn, "aniRespawn");
        objectRenderer.animation.AddClip(aniAttack, "aniAttack");
        objectRenderer.animation.PlayQueued("aniWait");

        expKoefForUnitBack = ExpCoefForUnit;
        ExpCoefForUnit = 0;
    }

    /// <summary>
    /// Draws each respawn footprint in red, with the centre offset by a quarter of the footprint
    /// size.
    /// </summary>
    protected override void OnDrawGizmos()
    {
        base.OnDrawGizmos();

        Gizmos.color = Color.red;

        Vector3 size = new Vector3(unitWidth, 0.1f, unitHeight);
        foreach(var p in respawnPoses)
            Gizmos.DrawWireCube(p + 0.25f * size, size);
    }
    protected override void ButtonFullDesc()
    {
        base.ButtonFullDesc();

        guiFoto.position = new Rect(Screen.width * 0.5f - 220, Screen.height * 0.5f - 30, 90, 90);
        
        ParticleSystem[] ps = guiFoto.transform.GetComponentsInChildren<ParticleSystem>();
        foreach (var p in ps)
            p.gameObject.SetActive(false);
        guiFoto.transform.GetComponentInChildren<Ceil>().transform.localScale = Vector3.one * 3f;

        guiSelectBack.position = new Rect(Screen.width * 0.5f - 370, Screen.height * 0.5f - 300, 400, 600);

        guiFoto.transform.localRotation = objectRenderer.transform.localRotation;
        guiFoto.transform.Rotate(new Vector3(1f, 0f, 0.1f), -24, Space.World);

        guiFoto.transform.animation.Play("aniWait");
    }

    /// <summary>
    /// Each frame it adds the frame time to delta, then slerps the model between the stored
    /// rotations by timePart.
    /// </summary>
    protected void ShowRotate()
    {
        renderRotation.delta += Time.deltaTime;
        objectRenderer.transform.rotation = Quaternion.Slerp(renderRotation.startRot, renderRotation.endRot, renderRotation.timePart);
    }

    /// <summary>
    /// Replaces base behaviour: it only detaches the move handlers and blends to idle.
    /// </summary>
    protected override void StopMoving(TimePoint timePoint)
    {
        OnUpdate -= ShowTransform;
        OnUpdate -= ShowCeilMove;
        objectRenderer.animation.CrossFade("aniWait", 0.1f);
    }

    /// <summary>
    /// With eggChance probability, drops a Boss-team egg. After a real move (value &gt; 0) the egg
    /// goes one step behind, shifted by width or height minus one on negative axes. Otherwise it
    /// goes on a random free cell in the ring around the footprint, or nowhere if that ring is
    /// full.
    /// </summary>
    public override float Move(Vector3 direction)
    {
        float value = base.Move(direction);

        if (UnityEngine.Random.value < eggChance)
        {
            Vector3 pos;
            if (value > 0)
            {
                pos = transform.position - direction;
                if (direction.x < 0)
                    pos.x += unitWidth - 1;
                if (direction.z < 0)
                    pos.z += unitHeight - 1;
            }
            else
            {
                List<Vector3> freeCells = new List<Vector3>();
                for (int i = x - 1; i <= x + unitWidth; i++)
                {
                    for (int j = z - 1; j <= z + unitHeight; j++)
                    {
                        if (Engine.tiles[i,j] == null)
                            freeCells.Add(new Vector3(i, 0, j));
                    }
                }
                if (freeCells.Count == 0)
                    return value;
                pos = freeCells[UnityEngine.Random.Range(0, freeCells.Count)];
            }
            // No egg is laid within the window from -0.5 to +1.5 around any respawn point, so the
            // respawn tiles stay clear.
            foreach (var p in respawnPoses)
            {
                if (p.x - 0.5f< pos.x && p.x + 1.5f > pos.x && p.z - 0.5f < pos.z && p.z + 1.5f > pos.z)
                    return value;
            }

            Transform egg = Instantiate(eggEtalon, pos, eggEtalon.rotation) as Transform;
            egg.name = eggEtalon.name;
            Unit eggUnit = egg.GetComponent<Unit>();
            eggUnit.team = TeamTypes.Boss;
        }

        return value;
    }

    public override void Attack(out int deadCount, ref float startTime)
    {
        // Keeps the start before base.Attack may push it, so that the rotation and push are timed
        // from the attack's start.
        float timeCopy = startTime;
        base.Attack(out deadCount, ref startTime);

        if (activeTargets.Count > 0)
        {
            renderRotation = new Rotference(objectRenderer.transform.rotation,
                Quaternion.LookRotation(objectRenderer.transform.position - GetAttackEffect3DPos()), bulletStartTime);
            TimeLine.AddPoint(timeCopy + Time.deltaTime, StartRotation);
            TimeLine.AddPoint(timeCopy + bulletStartTime + 0.1f, StopRotation);

            if (attackType == AttackTypes.AllForBig)
            {
                TimeLine.AddPoint(timeCopy + waitBeforeMove, WingUnits);
                // Extends the turn so that it covers the wait plus the time the pushed units spend
                // moving.
                startTime = Mathf.Max(startTime, timeCopy + Global.timeToMove + waitBeforeMove);
                if (effectWings)
                    StartCoroutine(ShowEffectAfter(timeCopy - Time.time, effectWings));
            }

            if (attackType == AttackTypes.CustomForBoss)
            {
                foreach(Vector3 p in respawnPoses)
                    StartCoroutine(ShowEffectAfterAt(timeCopy - Time.time, effectFireAttack, p));
            }
        }
    }

    public virtual IEnumerator ShowEffectAfterAt(float time, Transform effect, Vector3 pos)
    {
        yield return new WaitForSeconds(time);
        Instantiate(effect, pos, effect.rotation);
    }

    /// <summary>
    /// Pushes every target one step directly away from the boss centre, starting with the farthest,
    /// using each axis's sign.
    /// </summary>
    private void WingUnits(TimePoint timePoint)
    {
        Vector3 fenixCenter = unitCenter;

        myPos = new Vector2(fenixCenter.x, fenixCenter.z);
        activeTargets.Sort(distanceComparer);

        float value=0;
        foreach (var u in activeTargets)
        {
            print(u.lng_name);
            value = Mathf.Max(value, u.Move(NormalizeMoveDirection(u.transform.position - fenixCenter)));
        }
    }

    /// <summary>
    /// Example: (3, 0, -0.5) becomes (1, 0, 0). An axis of exactly 1 maps to 0, because only a
    /// magnitude above 1 counts.
    /// </summary>
    private Vector3 NormalizeMoveDirection(Vector3 direction)
    {
        return new Vector3(System.Math.Abs(direction.x) > 1 ? Mathf.Sign(direction.x) : 0,
            0, System.Math.Abs(direction.z) > 1 ? System.Math.Sign(direction.z) : 0);
    }

    private void StartRotation(TimePoint timePoint)
    {
        OnUpdate += ShowRotate;

        objectRenderer.animation.CrossFade("aniAttack", 0.1f, PlayMode.StopAll);
        objectRenderer.animation.PlayQueued("aniWait");

        renderTrans.endPos = startObjectLocalPosition;
    }

    private void StopRotation(TimePoint timePoint)
    {
        OnUpdate -= ShowRotate;
    }

    private Vector3 GetAttackEffect3DPos()
    {
        return new Vector3(AttackEffectPosition.x, 0, AttackEffectPosition.y);
    }

    public override void ShowDeath(TimePoint timePoint)
    {
        base.ShowDeath(timePoint);
        Achievements.UpdateAchieve("BossFenix", (int)Global.difficultLevel + 1);

        Engine.isBoss = false;
    }

    /// <summary>
    /// While a free respawn area exists, the lethal hit becomes a resurrection. The second and
    /// third resurrections each show a hint about the respawn tiles. The final death pays each
    /// player unit expGainForEnemy times the saved coefficient.
    /// </summary>
    public override void RemoveNowDeathOn(float timeToDeth)
    {
        Vector3 resurrectPosition;
        if (isCanRespawn(out resurrectPosition))
        {
            //похоже он даже может воскреснуть
            respawnPos = resurrectPosition;
            Respawn(timeToDeth);
            resurrectTimes++;

            if (resurrectTimes == 2)
                Helper.OnMessageIncome(lng_phenixHelper, null, false);
            else
                if (resurrectTimes == 3)
                    Helper.OnMessageIncome(lng_phenixHelper2, null, false);
        }
        else
        {//умирает
            float result = Engine.activeObject.expGainForEnemy * expKoefForUnitBack;
            foreach (Unit u in Engine.playerUnits)
                u.AddExp(result, level, timeToDeth - Time.time);
            base.RemoveNowDeathOn(timeToDeth);
        }
    }

    /// <summary>
    /// A footprint counts only if every one of its cells is null. position defaults to the first
    /// respawn point and is meaningful only when the method returns true.
    /// </summary>
    private bool isCanRespawn(out Vector3 position)
    {
        position = respawnPoses[0];

        List<Vector3> positions = new List<Vector3>(respawnPoses.Length);
        bool isFree;
        foreach (var p in respawnPoses)
        {
            isFree = true;
            for (int i = 0; i < unitWidth; i++)
                for (int j = 0; j < unitHeight; j++)
                    if (Engine.tiles[(int)p.x + i, (int)p.z + j] != null)
                    {
                        isFree = false;
                        break;
                    }
            if (isFree == true)
                positions.Add(p);
        }

        if (positions.Count > 0)
        {
            position = positions[UnityEngine.Random.Range(0, positions.Count)];
            return true;
        }

        return false;
    }

    /// <summary>
    /// The team is set to None and OnTurnEnd is queued before the activeUnits check, so both happen
    /// even when the check returns early. A slightly negative life lets UpdateLifeColor show an
    /// empty bar during the knockout.
    /// </summary>
    private void Respawn(float timeToDeath)
    {
        SetCommandTo(TeamTypes.None);

        Engine.onTurnEnd.Enqueue(OnTurnEnd);
                
        if (!Engine.activeUnits.Contains(this))
            return;
        Engine.activeUnits.Remove(this);
                
        life = -0.01f;
        UpdateLifeColor();
        TimeLine.AddPoint(timeToDeath, RespawnKnockout);
    }

    private void RespawnKnockout(TimePoint timePoint)
    {
        objectRender.animation.CrossFade("aniDeath", 0.2f);
        SoundMaster.PlayEffectAfter(0.5f, soundsKnockout, unitCenter);
        StartCoroutine(ShowEffectAfter(0, effectKnockoutToResp));
        SoundMaster.PlayEffectAfter(1.3f, bossAttacks[2].soundAttack, unitCenter).volume *= 0.5f;
    }

    /// <summary>
    /// Takes control until AfterRespawn frees it. The old footprint is cleared before the new one
    /// is written, so cells shared by both footprints end up holding the boss.
    /// </summary>
    private void OnTurnEnd()
    {
        Engine.GetControll();

        for (int i = 0; i < unitWidth; i++)
            for (int j = 0; j < unitHeight; j++)
                Engine.tiles.SetValue(null, x + i, z + j);

        for (int i = 0; i < unitWidth; i++)
            for (int j = 0; j < unitHeight; j++)
                Engine.tiles.SetValue(this, (int)respawnPos.x + i, (int)respawnPos.z + j);

        transform.position = respawnPos;

        StartCoroutine(ShowEffectAfter(startRespEffectAfter, effectRespawn));
        SoundMaster.PlayEffectAfter(startRespEffectAfter, soundRespawnFire, unitCenter);
        objectRenderer.gameObject.SetActive(false);
        ceilRenderer.gameObject.SetActive(false);

        TimeLine.AddPoint(Time.time + timeBeforeResp, AfterRespawn);
    }
    
    private void AfterRespawn(TimePoint timePoint)
    {
       // The true flag also collects inactive particle systems, so leftover particles are cleared
       // before the model reappears.
       Component[] components = transform.GetComponentsInChildren(typeof(ParticleSystem), true);

        if (components != null)
        foreach (ParticleSystem part in components)
        {
            part.Clear();
        }

       StartCoroutine(ShowHealthBarsAfter(1.5f));

        objectRenderer.gameObject.SetActive(true);
        ceilRenderer.gameObject.SetActive(true);

        objectRenderer.animation.CrossFade("aniRespawn", 0.3f);
        objectRenderer.animation.CrossFadeQueued("aniWait", 0.3f);
        SoundMaster.PlayEffectAfter(0.4f, soundRespawn, unitCenter);
        life = maxLife;
        UpdateLifeColor();
        
        SetCommandTo(TeamTypes.Boss);
        Engine.FreeControll();
    }

    /// <summary>
    /// Rejoins activeUnits, and so the health bars, only after the respawn animation has had 1.5 s.
    /// </summary>
    IEnumerator ShowHealthBarsAfter(float after)
    {
        yield return new WaitForSeconds(after);
        Engine.activeUnits.Add(this);
    }

    /// <summary>
    /// Collects the units standing on respawn footprints that pass CheckTargetCommand, and aims the
    /// attack effect at the last respawn point.
    /// </summary>
    protected override List<Unit> STBossCustom()
    {
        List<Unit> activeTargets = new List<Unit>();

        Tile tile;
        foreach (var resPos in respawnPoses)
        {
            for (int i = 0; i < unitWidth; i++)
                for (int j = 0; j < unitHeight; j++)
                {
                    tile = Engine.tiles[(int)resPos.x + i, (int)resPos.z + j];
                    if (tile != null && CheckTargetCommand(tile))
                        activeTargets.Add(tile as Unit);
                }
        }

        AttackEffectPosition = new Vector2(respawnPoses[respawnPoses.Length-1].x, respawnPoses[respawnPoses.Length-1].z);

        return activeTargets;
    }
}
