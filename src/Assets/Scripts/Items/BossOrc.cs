/*
 * Runs an orc boss that fights through the objects placed around it rather than by itself. On each
 * attack, UpdateBossItems rereads the tile grid to find up to four mortars in the row two below
 * the boss, a horn to its left and a food barrel just past its right edge. A six-step turn counter
 * then cycles through five kinds of turn: calling helpers, a spoken warning, a mortar volley,
 * eating to heal, and another warning. A step whose object is missing falls back to a mortar
 * volley or a different line. On death the boss clears Engine.isBoss and removes every object it
 * found.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class BossOrc : BigUnit
{
    public int maxHelpers = 6;
    public Unit[] helpUnits;

    public AnimationClip aniAttack;

    public AnimationClip aniEating;
    
    public AnimationClip aniHorn;
    public Transform effectEating;
    public Transform effectHorn;

    public AudioClip soundHeal;
    public AudioClip soundEating;
    public AudioClip soundHorn;

    public AudioClip[] soundsToking;

    /// <summary>
    /// Turn counter; Attack advances it before use, so the first turn is step 0, then 1 to 5, then
    /// back to 0.
    /// </summary>
    private int lastTurnAction = -1;
    /// <summary>
    /// Refilled from the grid by UpdateBossItems, which checks four cells, so it holds at most four
    /// entries.
    /// </summary>
    private List<MortireBoss> mortires = new List<MortireBoss>(4);
    private Rotference renderRotation;
    private Unit hornOfWar;
    private Unit barrelOfFood;

    public float healLife = 1000;

    private static string lng_callingHelp = ClientSQL.GetTranslate("В атаку чурбаны!");
    private static string lng_eating = ClientSQL.GetTranslate("Нужно перекусить.. ням.. нямки..");
    private static string lng_mortireFire = ClientSQL.GetTranslate("Отведайте огоньку, коротышки!");

    private static Vector3 head_pos = new Vector3(0.35f, 1.9f, 0);

    /// <summary>
    /// The clip names given here are the names that the CrossFade calls below look up.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        objectRenderer.animation.AddClip(aniAttack, "aniAttack");
        objectRenderer.animation.AddClip(aniEating, "aniEating");
        objectRenderer.animation.AddClip(aniHorn, "aniHorn");
    }

    /// <summary>
    /// Scans cells pos.x+2, +1, 0 and -1 in row pos.y-2 for mortars, then pos.x-1 for the horn and
    /// pos.x+unitWidth for the barrel. A reference left from an earlier scan is kept when its cell
    /// is no longer a Unit, because only a successful match overwrites it.
    /// </summary>
    private void UpdateBossItems()
    {
        mortires.Clear();
        Tile tile;
        for (int i = 2; i > -2; --i)
        {
            tile = Engine.tiles[(int)pos.x + i, (int)pos.y - 2];
            if (tile != null && tile is MortireBoss)
                mortires.Add(tile as MortireBoss);
            else 
                Debug.Log("That is not a mortire at " + ((int)pos.x + i) + "," + ((int)pos.y-2));
        }

        Debug.Log("Total boss mortires " + mortires.Count);

        tile = Engine.tiles[(int)pos.x - 1, (int)pos.y];
        if (tile && tile is Unit)
            hornOfWar = tile as Unit;
        else
            Debug.Log("Нет горна войны у босса");

        tile = Engine.tiles[(int)pos.x + unitWidth, (int)pos.y];
        if (tile && tile is Unit)
            barrelOfFood = tile as Unit;
        else
            Debug.Log("Нет бочки еды у босса");
    }

    /// <summary>
    /// Lays out the description portrait: it places the portrait and background, switches off
    /// portrait particles, scales the Ceil child threefold, and copies the model's rotation before
    /// tilting it 24 degrees.
    /// </summary>
    protected override void ButtonFullDesc()
    {
        base.ButtonFullDesc();

        guiFoto.position = new Rect(Screen.width * 0.5f - 230, Screen.height * 0.5f - 40, 110, 110);
        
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
    /// The difficulty is stored one-based in the achievement. The items are rescanned first so that
    /// the removal below targets the objects that are currently on the grid.
    /// </summary>
    public override void ShowDeath(TimePoint timePoint)
    {
        base.ShowDeath(timePoint);
        Achievements.UpdateAchieve("BossOrc", (int)Global.difficultLevel + 1);

        if (Consumes.IsCanAddConsume(ConsumeTypes.SuperChest))
            Consumes.ChangeCountOf(ConsumeTypes.SuperChest, 1);

        Engine.isBoss = false;

        UpdateBossItems();

        if (hornOfWar)
            hornOfWar.RemoveNowDeathOn(Time.time);
        if (barrelOfFood)
            barrelOfFood.RemoveNowDeathOn(Time.time);
        
        foreach (var m in mortires)
            m.RemoveNowDeathOn(Time.time);
    }

    /// <summary>
    /// deadCount is always 0. Steps that call help, fire mortars or eat push startTime forward (by
    /// 1.8, 1 and 1), while speech-only steps leave it unchanged.
    /// </summary>
    public override void Attack(out int deadCount, ref float startTime)
    {
        deadCount = 0;
        // Attacks that are still queued after the boss has died do nothing.
        if (! Engine.isBoss) //если босс уже откинул коньки - пошел нафиг
            return;

        UpdateBossItems();

        // Example: with the counter at 5, ++ gives 6, and 6 % 6 brings it back to step 0.
        lastTurnAction = (++lastTurnAction) % 6;
        switch (lastTurnAction)
        {
            case 0: if (hornOfWar)
                    AttackCallHelp(ref startTime);
                else
                    AttackMortireFire(ref startTime);
                break;
            case 1: if (mortires.Count > 0)
                {
                    Toking.CreateTokingHint(transform.position + head_pos, new GUIContent(lng_mortireFire), 2);
                    // Picks a line starting from index 2, so indexes 0 and 1 stay reserved for the
                    // help and eating lines used in other steps.
                    SoundMaster.PlayEffectAfter(0, soundsToking[Random.Range(2, soundsToking.Length)], transform.position);
                } break;
            case 2: 
                AttackMortireFire(ref startTime); 
                break;
            case 3: if (barrelOfFood)
                {
                    Toking.CreateTokingHint(transform.position + head_pos, new GUIContent(lng_eating), 2);
                    SoundMaster.PlayEffectAfter(0, soundsToking[1], transform.position);
                }
                else
                    if (mortires.Count > 0)
                    {
                        Toking.CreateTokingHint(transform.position + head_pos, new GUIContent(lng_mortireFire), 2);
                        SoundMaster.PlayEffectAfter(0, soundsToking[Random.Range(1, soundsToking.Length)], transform.position);
                    }
                break;
            case 4: if (barrelOfFood)
                AttackEating(ref startTime);
                    else
                    AttackMortireFire(ref startTime);
                break;
            case 5: if (hornOfWar)
                    {
                        Toking.CreateTokingHint(transform.position + head_pos, new GUIContent(lng_callingHelp), 2);
                        SoundMaster.PlayEffectAfter(0, soundsToking[0], transform.position);
                    }
                else
                        if (mortires.Count > 0)
                            {
                                Toking.CreateTokingHint(transform.position + head_pos, new GUIContent(lng_mortireFire), 2);
                                SoundMaster.PlayEffectAfter(0, soundsToking, transform.position);
                            }
                break;
        }
    }

    /// <summary>
    /// The helpers appear 1.5 s after the horn, and the turn is extended by 1.8 s so that they
    /// arrive before it ends.
    /// </summary>
    private void AttackCallHelp(ref float startTime)
    {
        objectRenderer.animation.CrossFade("aniHorn");
        objectRenderer.animation.CrossFadeQueued("aniWait");
        SoundMaster.PlayEffectAfter(0, soundHorn, transform.position);        

        if (effectHorn)
        {
            hornOfWar.StartCoroutine(hornOfWar.ShowEffectAfter(0, effectHorn));
            hornOfWar.objectRender.animation.CrossFade("aniWalk");
            hornOfWar.objectRender.animation.CrossFadeQueued("aniWait");
        }

        hornOfWar.ShowEffectAfter(0, effectHorn);
        StartCoroutine(AddUnitsAfter(1.5f));
        startTime += 1.8f;
    }

    /// <summary>
    /// Example: with maxHelpers 6 and lifePart 0.5, 0.9 + 1 + 4.2 = 6.1 truncates to 6, giving
    /// three helpers per side. With lifePart 1, the total is 5, and integer halving gives two per
    /// side.
    /// </summary>
    IEnumerator AddUnitsAfter(float after)
    {
        yield return new WaitForSeconds(after);

        int total = (int)(((1 - lifePart) * maxHelpers) * 0.3f + 1 + maxHelpers * 0.7f); 
        
        // A 3×3 block covering x 2..4 and rows z-7..z-5. Each chosen cell is removed from the list
        // so that two helpers never share a cell.
        List<Vector3> freeCells = GetFreeCells(new Rect(2, this.z - 7, 3, 3));
        Vector3 startPosition = transform.position + new Vector3(-5, 0, -5);
        for (int i = 0; i < total / 2 && freeCells.Count > 0; ++i)
        {
            int rand = Random.Range(0, freeCells.Count);
            Vector3 position = freeCells[rand];
            freeCells.RemoveAt(rand);
            CreateUnitAt(position).ShowMove(position - startPosition);
        }

        // Same as the left group, but the block starts at x 7 and the helpers walk in from a point
        // to the boss's right.
        freeCells = GetFreeCells(new Rect(7, this.z - 7, 3, 3));
        startPosition = transform.position + new Vector3(7, 0, -5);
        for (int i = 0; i < total/2 && freeCells.Count > 0; ++i)
        {
            print("try to create right unit");
            int rand = Random.Range(0, freeCells.Count);
            Vector3 position = freeCells[rand];
            freeCells.RemoveAt(rand);
            print("create on " + position);
            CreateUnitAt(position).ShowMove(position - startPosition);
        }
    }

    /// <summary>
    /// Copies the prefab name so that the clone drops the "(Clone)" suffix that Instantiate adds.
    /// It sets full life and the BossHelper team before the walk clip starts.
    /// </summary>
    private Unit CreateUnitAt(Vector3 position)
    {
        Unit helpUnit = helpUnits[Random.Range(0, helpUnits.Length)];
        Unit myNewUnit = Instantiate(helpUnit, position, helpUnit.transform.rotation) as Unit;
        myNewUnit.name = helpUnit.name;

        myNewUnit.unitAI = AITypes.Attack;
        myNewUnit.SetCommandTo(TeamTypes.BossHelper);
        myNewUnit.life = myNewUnit.maxLife;

        myNewUnit.objectRender.animation.AddClip(myNewUnit.aniWalk, "aniWalk");
        myNewUnit.objectRender.animation.Play("aniWalk");
        return myNewUnit;
    }

    /// <summary>
    /// Returns the empty cells of testRect as world positions, mapping the grid's second index to
    /// z. Occupied cells are skipped.
    /// </summary>
    private List<Vector3> GetFreeCells(Rect testRect)
    {
        List<Vector3> result = new List<Vector3>();
        for (int i = (int)testRect.x; i < testRect.xMax; ++i)
            for (int j = (int)testRect.y; j < testRect.yMax; ++j)
                if (Engine.tiles[i, j] == null)
                    result.Add(new Vector3(i, 0, j));

        return result;
    }

    private void AttackMortireFire(ref float startTime)
    {
        if (mortires.Count == 0) return;
        objectRenderer.animation.CrossFade("aniAttack");
        objectRenderer.animation.CrossFadeQueued("aniWait");
        SoundMaster.PlayEffectAfter(0, soundsAttack, transform.position);

        // With four mortars, the shots fire at 0.3, 0.4, 0.5 and 0.6 s.
        float time = 0.3f;
        foreach (var m in mortires)
        {
            StartCoroutine(FireAfter(m, time));
            time += 0.1f;
        }

        startTime += 1f;
    }

    /// <summary>
    /// Healing is capped at maxLife. Example: life 9500, maxLife 10000, healLife 1000 gives 10000,
    /// although the label still shows the full 1000.
    /// </summary>
    private void AttackEating(ref float startTime)
    {
        objectRenderer.animation.CrossFade("aniEating"); 
        objectRenderer.animation.CrossFadeQueued("aniWait");        
        SoundMaster.PlayEffectAfter(0f, soundEating, transform.position);

        barrelOfFood.objectRender.animation.CrossFade("aniWalk");
        barrelOfFood.objectRender.animation.CrossFadeQueued("aniWait");

        if (effectEating)
        {
            StartCoroutine(ShowEffectAfter(2, effectEating));
            SoundMaster.PlayEffectAfter(2, soundHeal, objectRenderer.transform.position);
        }

        GUIDamageLabel.ShowDamage(
            unitCenter,
            2,
            healLife.ToString(),
            Global.activeObj.gameSkin.GetStyle("HealLabel")
            );
        life += healLife;
        if (life > maxLife)
            life = maxLife;

        UpdateLifeColor();

        startTime += 1f;
    }

    IEnumerator FireAfter(MortireBoss mortire, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        mortire.BossShoot();
    }
}
