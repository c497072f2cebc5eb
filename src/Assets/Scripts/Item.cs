/*
 * Describes an equippable weapon or helm whose stats come from the qualityParams entry selected by
 * quality. Items are looked up by name in HeroItems.all, which refreshes their translated names
 * and descriptions, and they are read and written through Serializer as a name followed by a
 * quality. ShowItem announces a new item at once or defers it to Engine's turn-end queue, and
 * GUIDrawInfo draws its stat card with gains in green and losses in red.
 */
using UnityEngine;
using System;

public class Item : MonoBehaviour
{
    public ItemTypes type;
    /// <summary>
    /// Indexes qualityParams; LoadItem(string) sets it to -1, so myParams throws until a valid
    /// quality is assigned.
    /// </summary>
    [HideInInspector] public int quality;

    public Texture2D ico;
    public ItemParams[] qualityParams;
    public ItemParams myParams{get{ return qualityParams[quality];}}
    [HideInInspector]
    public int index;
    [HideInInspector]
    public int skin;

    public bool isRandomItem = true;
    public bool AddAutomatically = true;

    /// <summary>
    /// Per-quality stats, serializable so they can be edited in the inspector.
    /// </summary>
    [Serializable]
    public class ItemParams
    {
        public string name;
        public string descr = "Описание предмета";
        [HideInInspector]
        public string lng_name;
        [HideInInspector]
        public string lng_descr;
        public Material material;
        public Texture2D qualityIco;

        public float maxLife = 100;
        public DamageTypes damageType;
        public float damage = 100;
        public int attackCount;
        public Texture2D attackPicture;
        public AttackTypes attackType = AttackTypes.Point;
        public int hitRange = 1;

        public float defence;
        public float magicDefence;
        public float critical = 3f;
        public float dexterity = 3f;
        public float initiative;
        public float timeToAttack = 0.3f;
        public int regeneration;

        public Transform EffectAttackMain;
        public Transform bullet;
        public AudioClip[] sounds;

        /// <summary>
        /// Copies only combat stats from a Unit; names, material, icons, effects and sounds keep
        /// their defaults.
        /// </summary>
        public ItemParams(Unit unit)
        {
            maxLife = unit.maxLife;
            damageType = unit.damageType;
            damage = unit.damage;
            attackCount = unit.attackCount;
            attackType = unit.attackType;
            hitRange = unit.hitRange;
            defence = unit.defence;
            magicDefence = unit.magicDefence;
            initiative = unit.initiative;
            critical = unit.critical;
            dexterity = unit.dexterity;
            regeneration = unit.regeneration;
        }
        public ItemParams(){}
    }

    public enum ItemTypes
    {
        Weapon,
        Helm
    }

    static string lng_attackCount = ClientSQL.GetTranslate("Число атак") + " + ";
    private void Start()
    {
       // Only in debug builds, with no active hero or Engine object and AddAutomatically set, does
       // the item register itself under its GameObject name.
       if(Debug.isDebugBuild && !Hero.activeHero && !Engine.activeObject && AddAutomatically)
           HeroItems.UpdateItem(gameObject.name, 2);
    }

    private void OnMouseDown()
    {
        Hero.activeHero.OnItemClick(this);
    }
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(transform.position, new Vector3(1, 1, 0.6f));
    }
    public void ShowItem()
    {
        print("item quality " + quality);
        print("New item show! This is " + qualityParams[quality].lng_name + " whith quality " + quality);
        // If control is free the item shows now; otherwise OnTurnEnd waits in Engine.onTurnEnd.
        if(Engine.IsControllIsFree())
           OnTurnEnd();
        else
            Engine.onTurnEnd.Enqueue(OnTurnEnd);
    }
    private void OnTurnEnd()
    {
        // Without an active Engine object the announcement is dropped silently.
        if (Engine.activeObject)
        {
            SoundMaster.PlayEffectAfter(0f, Defaults.instance.soundNewItem, Hero.activeHero.transform.position);
            MenuItemShowNew.Create(this);
        }
    }
    public void GUIDrawInfo(Rect posRect, int skin)
    {
        // The name comes from the skin entry while the stats come from the quality entry; this
        // local shadows the property.
        ItemParams myParams = qualityParams[quality];
        GUI.Label(posRect, qualityParams[skin].lng_name, GUI.skin.GetStyle("UnitName"));
        TextEditor.GUIDrawButton(posRect, qualityParams[skin].name, TranslateTypes.Description, LoadTranslates);
        GUI.DrawTexture(new Rect(posRect.x, posRect.y + 10, 48, 48), ico);
        GUI.DrawTexture(new Rect(posRect.x + 272, posRect.y + 10, 48, 48), myParams.qualityIco);

        GUIStyle left = GUI.skin.GetStyle("ExpProgress");
        Rect params_rect = new Rect(posRect.x + 32, posRect.y + 58, 256, 2);
        GUI.DrawTexture(params_rect, left.onNormal.background);

        params_rect = new Rect(posRect.x + 130, posRect.y + 76, posRect.width, 16);
        left = GUI.skin.GetStyle("UnitParamsLeft");
        // maxLife is shown relative to 100: 80 shows "- 20%", 125 shows "+ 25%", exactly 100 shows
        // nothing.
        if (myParams.maxLife < 100)
        {
            GUI.color = Color.red;
            GUI.Label(params_rect, "- " + (100 - myParams.maxLife) + "%", left);
        }
        else if (myParams.maxLife > 100)
        {
            GUI.color = Color.green;
            GUI.Label(params_rect, "+ " + (myParams.maxLife - 100) + "%", left);
        }
        // Each stat row sits 24 pixels lower whether or not the previous row was drawn, so rows
        // keep fixed slots.
        params_rect.y += 24;
        if (type == ItemTypes.Weapon)
        {
            GUI.color = Color.green;
            GUI.Box(params_rect, "   " + myParams.damage + "%", left);
        }
        params_rect.y += 24;
        // Magic defence is shown only when defence is not positive.
        if (myParams.defence > 0)
        {
            GUI.color = Color.green;
            GUI.Box(params_rect, "+ " + myParams.defence, left);
        }
        else if (myParams.magicDefence > 0)
        {
            GUI.color = Color.green;
            GUI.Box(params_rect, "+ " + myParams.magicDefence, left);
        }
        params_rect.y += 24;
        // Negative initiative is negated for display: -2 shows "- 2".
        if (myParams.initiative < 0)
        {
            GUI.color = Color.red;
            GUI.Box(params_rect, "- " + -(myParams.initiative), left);
        }
        if (myParams.initiative > 0)
        {
            GUI.color = Color.green;
            GUI.Box(params_rect, "+ " + myParams.initiative, left);
        }
        GUI.color = Color.white;

        params_rect = posRect;
        params_rect.y += 76;
        params_rect.x += 32;
        GUI.Label(params_rect, Unit.lng_params, GUI.skin.GetStyle("UnitParamsLeft"));
        params_rect.x += 90;

        GUI.color = Color.green;
        params_rect = posRect;
        // Ability lines start 178 pixels down and each drawn line pushes the next 20 pixels lower.
        params_rect.y += 178;
        GUIStyle style = GUI.skin.GetStyle("UnitAbility");
        if (myParams.regeneration > 0)
        {
            GUI.Label(params_rect, "+ " + myParams.regeneration + "% " + Unit.lng_regeneration, style);
            params_rect.y += 20;
        }
        if (myParams.critical > 0)
        {
            GUI.Label(params_rect, "+ " + myParams.critical + "% " + Unit.lng_critical, style);
            params_rect.y += 20;
        }
        if (myParams.dexterity > 0)
        {
            GUI.Label(params_rect, "+ " + myParams.dexterity + "% " + Unit.lng_dexterity, style);
            params_rect.y += 20;
        }
        if (myParams.attackCount > 0)
        {
            // Weapons show the total attacks, attackCount + 1, so 1 shows as x2; other items show
            // "+ count".
            if (type != ItemTypes.Weapon)
                GUI.Label(params_rect, lng_attackCount + myParams.attackCount, style);
            else
                GUI.Label(params_rect, Unit.lng_attackX + (myParams.attackCount + 1), style);
            params_rect.y += 20;
        }
        GUI.color = Color.white;
    }
    /// <summary>
    /// Reads the name and then the quality, each advancing index; the quality is read even when the
    /// name is unknown, keeping index aligned for data that follows.
    /// </summary>
    public static Item LoadItem(ref int index, byte[] data)
    {
        string name = Serializer.GetString(ref index, data);
        Item item = LoadItem(name);
        int quality = Serializer.GetInt(ref index, data);
        if (item != null) item.quality = quality;
        return item;
    }
    public static Item LoadItem(string name)
    {
        Item item;
        if (!HeroItems.all.TryGetValue(name, out item))
        {
            Debug.LogError("Could not load item names as " + name + "! Total names " + HeroItems.all.Count);
            return null;
        }
        // Left at -1 until the caller sets a quality.
        item.quality = -1;
        item.LoadTranslates();
        return item;
    }
    public void LoadTranslates()
    {
        foreach (ItemParams it in qualityParams)
        {
            it.lng_descr = ClientSQL.GetTranslate(it.descr);
            it.lng_name = ClientSQL.GetTranslate(it.name);
        }
    }
    public void Serialize(System.IO.Stream stream)
    {
        // Writes the name and then the quality, the same order LoadItem(ref int, byte[]) reads
        // them.
        Serializer.SerializeString(name, stream);
        Serializer.SerializeInt(quality, stream);
    } 
}
