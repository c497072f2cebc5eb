/*
 * Runs the player's main unit on top of the shared Unit behaviour. Its stats are rebuilt from
 * three sources: the values captured at Awake, the helm and weapon held in usedItems, and the
 * current level of every ability. The inventory window lays each item out as a 3D icon in pages of
 * fifteen. Choosing an icon opens a rotating preview, and equipping it rebuilds both the preview
 * model and the hero model, then recomputes the stats. The ability-upgrade menu temporarily raises
 * one ability level so its effect can be previewed. The equipped items and ability levels are
 * written to and read from the save stream in matching formats.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using UnityEngine;

/// <summary>
/// Hero overrides Unit hooks (Awake, Start, Attack, ShowDeath, the full-description window and the
/// upgrade menu) and always calls the base version first, except in the empty ShowDeath2.
/// </summary>
public class Hero : Unit
{   
    /// <summary>
    /// Assigned in Awake, so it refers to whichever Hero woke most recently.
    /// </summary>
    public static Hero activeHero;

    public Ability[] abilities;//массив способностей
    /// <summary>
    /// Placeholder held in a usedItems slot when nothing is equipped there; several methods compare
    /// against it by reference to detect an empty slot.
    /// </summary>
    public Item emptyCell;//пустая клетка инвентаря(без вещи)
    //inventory(шмотки)
    public Material matSelect;//Шейдер который ложиться на выбранную вещь
    public Material matNormal;//Шейдер который ложиться на невыбранную вещь
    public Material matUsed;//Шейдер который ложиться на надетую вещь
    public Texture2D texStaff;//иконка инвентаря
    public Texture2D texStaffActive;//иконка инвентаря, нажатого
    public Texture2D texStaffHover;//иконка инвентаря, при наведении курсора
    public AudioClip moneyHatSound;//Шляпа мешка денег аудио эффект
    public Transform moneyHatEffect;//Шляпа мешка денег визуальный эффект
    /// <summary>
    /// Index into abilities of the ability being previewed in the upgrade menu; -1 means none is
    /// selected.
    /// </summary>
    public int selectedAbilityNumber = -1;

    /// <summary>
    /// Holds one entry per slot type, seeded with emptyCell for Helm and Weapon in Awake, so
    /// lookups by those two types never miss.
    /// </summary>
    private Dictionary<Item.ItemTypes, Item> usedItems = new Dictionary<Item.ItemTypes, Item>();//используемые вещи
    /// <summary>
    /// Icon of the equipped item for each slot, used to tell which inventory tile gets the matUsed
    /// background.
    /// </summary>
    private Dictionary<Item.ItemTypes, GUI3D.GUI3DObject> usedFotos = new Dictionary<Item.ItemTypes, GUI3D.GUI3DObject>();//используемые вещи иконки
    private List<Item> items; 
    private int inventoryPage;
    /// <summary>
    /// Filled in ButtonFullDesc with exactly OnePageItemsCount icons per page, padding with
    /// emptyCell icons, so page p always occupies indices 15*p to 15*p+14.
    /// </summary>
    private List<GUI3D.GUI3DObject> itemsFotos; 
    private GUI3D.GUI3DObject selectedFoto;//выбранная вещь для надевания иконка
    private Item selectedItem;
    private int itemSkin;
    /// <summary>
    /// Snapshot of the hero's stats before any item or ability is applied; UpdateHeroParams always
    /// starts from it, so bonuses never stack across recomputations.
    /// </summary>
    private Item.ItemParams startParams;
    /// <summary>
    /// Level at Awake time; stat growth is raised to the power of (level - startHeroLevel).
    /// </summary>
    private int startHeroLevel;
    /// <summary>
    /// Saved when the inventory opens so ButtonHideItemInfo can put the hero preview back after it
    /// was hidden.
    /// </summary>
    private Quaternion startFotoRotation;
    private GUIStyle styleStaffButton;
    /// <summary>
    /// Five columns by three rows per inventory page.
    /// </summary>
    private static int OnePageItemsCount = 15;

    // Локализация ->

    private static string lng_heroStaff = ClientSQL.GetTranslate("Герой и его шмотки");
    /// <summary>
    /// Resolved once when the class is first used, so these strings do not follow a later language
    /// change.
    /// </summary>
    private static string lng_cancel = ClientSQL.GetTranslate("Отмена");
    private static string lng_equip = ClientSQL.GetTranslate("Надеть");
    private static string lng_skinChange = ClientSQL.GetTranslate("сменить вид");

    [System.Serializable]
    public class AbilityParams
    {
        /// <summary>
        /// Flat bonuses an ability gives at one level; GetAbilitiesBonus adds them up across every
        /// ability.
        /// </summary>
        public float addHealth;
        public float addDamage;
        public float addDefence;
        public float addMagicDefence;

        public Texture2D ico;
        public Transform mesh;

        public AbilityParams() { }

        /// <summary>
        /// Adds only the four numeric bonuses; ico and mesh are left untouched.
        /// </summary>
        public void AddParams(AbilityParams ap)
        {
            addHealth += ap.addHealth;
            addDamage += ap.addDamage;
            addDefence += ap.addDefence;
            addMagicDefence += ap.addMagicDefence;
        }
    }

    [System.Serializable]
    public class Ability
    {
        public string name;
        [HideInInspector]
        public int level;
        public AbilityParams[] levelParams;

        /// <summary>
        /// level must stay below levelParams.Length; CreateUpgradeFotos only offers abilities that
        /// still have a higher entry.
        /// </summary>
        public AbilityParams GetParams()
        {
            return levelParams[level];
        }
    }
	
    /// <summary>
    /// Captures the base stats and level before any equipment is applied, and fills both slots with
    /// emptyCell so that later usedItems[type] lookups succeed.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        activeHero = this;
        // Built from this unit's current fields, so it has to run after base.Awake has set them
        // up.
        startParams = new Item.ItemParams(this);
        startHeroLevel = level;

        usedItems[Item.ItemTypes.Helm] = emptyCell;
        usedItems[Item.ItemTypes.Weapon] = emptyCell;

        if (HeroItems.current == null)
        {
            Debug.LogWarning("Не могу загрузить список предметов героя");
        }

        styleStaffButton = GetStaffGUIStyle();

        //обнуление способностей героя (но не реальное)
        foreach (Ability ability in abilities)
        {
            ability.level = 0;
        }
    }

    /// <summary>
    /// Builds the inventory button style from the three assigned textures: normal, pressed and
    /// hover.
    /// </summary>
    public GUIStyle GetStaffGUIStyle()
    {
        GUIStyle style = new GUIStyle();

        style.normal.background = texStaff;
        style.active.background = texStaffActive;
        style.hover.background = texStaffHover;

        return style;
    }

    /// <summary>
    /// Adds a head model only when the renderer has no child named Head, then equips the wooden
    /// sword if the weapon slot is still empty.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        Transform tr = objectRenderer.transform;
        Transform headTr = tr.FindChild("Head");
        if (!headTr)
        {
            CreateHeroHead(tr);
        }
        GiveHeroWoodenSword();
    }

    /// <summary>
    /// The money hat triggers only when a Cylinder_hat helm is equipped and totalExp is non-empty
    /// after the base attack. Unity's integer Random.Range excludes its maximum, so quality 2
    /// yields 2 to 4, quality 1 yields 1 to 4, and any other quality 1 to 3.
    /// </summary>
    public override void Attack(out int deadCount, ref float startTime)
    {
        base.Attack(out deadCount, ref startTime);
        Item helm = usedItems[Item.ItemTypes.Helm];
        if (helm != null && helm.name == "Сylinder_hat" && totalExp.Count > 0)
        {
            int addMoney;
            if (helm.quality == 2)
            {
                addMoney = UnityEngine.Random.Range(2, 5);
            }
            else if (helm.quality == 1)
            {
                addMoney = UnityEngine.Random.Range(1, 5);
            }
            else
            {
                addMoney = UnityEngine.Random.Range(1, 4);
            }
            // The delay is the gap between now and startTime as base.Attack left it, so the money
            // label appears when the hit lands.
            StartCoroutine(ShowMoneyAdd(startTime - Time.time, addMoney));
        }
    }

    /// <summary>
    /// Adds the money only after the wait, then shows the label, plus the sound and effect if they
    /// are assigned.
    /// </summary>
    IEnumerator ShowMoneyAdd(float waitTime, int addMoney)
    {
        yield return new WaitForSeconds(waitTime);
        Engine.money += addMoney;
        GUIDamageLabel.ShowDamage(objectRenderer.transform, 0, addMoney.ToString(), Global.activeObj.gameSkin.GetStyle("MoneyLabel"));
        if (moneyHatSound)
        {
            SoundMaster.PlayEffectAfter(0, moneyHatSound, transform.position);
        }
        if (moneyHatEffect)
        {
            Instantiate(moneyHatEffect, transform.position, moneyHatEffect.rotation);
        }
    }

    /// <summary>
    /// Shows the defeat label, pauses music and queues the load menu for the end of the turn
    /// instead of opening it right away.
    /// </summary>
    public override void ShowDeath(TimePoint timePoint)
    {
        base.ShowDeath(timePoint);
        print("!!!!!!Убили главного героя, игра закончена!!!!!!");
        GUIBigLabel.Show(ClientSQL.GetTranslate("ГЕРОЙ КОНТУЖЕН"));
        SoundMaster.PauseMusic();
        // The TimePoint overload exists only so the method fits the onTurnEnd queue; it ignores
        // its argument.
        Engine.onTurnEnd.Enqueue(ShowLoadMenu);
    }

	protected override void ShowDeath2 (TimePoint timePoint)
	{
		
	}

    private static void ShowLoadMenu(TimePoint timePoint)
    {
        ShowLoadMenu();
    }

    /// <summary>
    /// Closes every open window and clears the description before adding MenuLoad, so the load menu
    /// starts on an empty screen.
    /// </summary>
    private static void ShowLoadMenu()
    {
        Engine.activeObject.CloseAllWindows();
        DescrMonoBeh.RemoveDescription(true);
        Global.SetCursor(Global.activeObj.curArrow);
        Engine.activeObject.gameObject.AddComponent<MenuLoad>();
    }
    
    /// <summary>
    /// After the base tint, every child renderer (item, head and ability meshes) is reset to the
    /// default material colour, so the tint does not carry over to them.
    /// </summary>
    public override void SetColor(Color color)
    {
        base.SetColor(color);
        foreach (Transform item in objectRenderer.transform)
        {
            if (item.renderer)
            {
                item.renderer.material.color = this.defaultMaterial.color;
            }
        }
    }

    /// <summary>
    /// Opens the hero window. It takes input control, shifts the hero preview and its selection
    /// frame by 20 px right and 30 px up, then builds every inventory page. Only page 0 starts
    /// visible.
    /// </summary>
    protected override void ButtonFullDesc()
    {
        base.ButtonFullDesc();
        Engine.GetControll();
        Global.SetCursor(Global.activeObj.curArrow);

        //Добавляем к заднику коллайдер чтобы не прокликивали заднюю панель:
        guiDescBack.transform.gameObject.AddComponent<BoxCollider>();
		
        // Restored by ButtonHideItemInfo after an item preview has replaced the hero preview.
        startFotoRotation = guiFoto.transform.localRotation;
        Rect fotoPos = guiFoto.position;
        fotoPos.y -= 30;
        fotoPos.x += 20;
        guiFoto.position = fotoPos;

        fotoPos = guiSelectBack.position;
        fotoPos.y -= 30;
        fotoPos.x += 20;
        guiSelectBack.position = fotoPos;

        //Инвентарь:
        items = new List<Item>(HeroItems.current.Values);
        //Сортирую по качеству затем по типу затем по урону:
        items.Sort((Item x, Item y) => (y.quality - x.quality) * 100 + ((int)x.type - (int)y.type) * 10 + (y.myParams.hitRange - x.myParams.hitRange));

        inventoryPage = 0;
        emptyCell.quality = 0;
        itemsFotos = new List<GUI3D.GUI3DObject>(items.Count);
        GUI3D.GUI3DObject foto;
		Item item;
        bool page0 = true;
        // Makes items.Count / 15 + 1 pages: 15 items give two pages, the second made only of
        // emptyCell icons; 14 items give one page.
        for (int j = 0; j < items.Count / OnePageItemsCount + 1; j++)
        {
            fotoPos = new Rect(Screen.width * 0.5f - 330, Screen.height * 0.5f + 50, 64, 64);
            // Each page restarts at the same top-left position, so hidden pages overlap the
            // visible one.
            for (int i = j * OnePageItemsCount; i < (j + 1) * OnePageItemsCount; i++)
            {
                if (items.Count > i)
                {
					item = items[i];
                    // Tile index stored on the item; ButtonUseItem uses it to find this icon again
                    // in itemsFotos.
                    item.index = i;
					foto = new GUI3D.GUI3DObject(item.transform, fotoPos, GUI3D.AlignmentTypes.MiddleCenter, DescrMonoBeh.gui3DInfoDistance * 0.8f);
                    foto.transform.gameObject.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0.1f);
                    // Equipped items are compared by name because usedItems holds entries taken
                    // from HeroItems.current.
                    if (usedItems[item.type].name == item.name)
                    {//Если предмет в данный момент надет героем, ренедерим задник по-другому
                        Debug.Log("Click on " + item.name);
                        foto.transform.FindChild("back").renderer.material = matUsed;
						usedFotos[item.type] = foto;
                    }
                    foto.transform.FindChild("mesh").renderer.material = item.myParams.material;
                }
                else
                {
					// Empty tiles get no collider, so only real items can be clicked.
					item = emptyCell;
                    foto = new GUI3D.GUI3DObject(item.transform, fotoPos, GUI3D.AlignmentTypes.MiddleCenter, DescrMonoBeh.gui3DInfoDistance * 0.8f);
                }
				foto.transform.name = item.name;
                itemsFotos.Add(foto);
                SetFotoVisibility(foto, page0);

                // After the fifth tile in a row, moves back 4 × 70 = 280 px and down one 68 px
                // row; otherwise steps 70 px right.
                if (i % 5 == 4)
                {
                    fotoPos.x -= 280;
                    fotoPos.y += 68;
                }
                else
                {
                    fotoPos.x += 70;
                }
            }
            page0 = false;
        }
    }

    private void HideFoto(GUI3D.GUI3DObject foto)
    {
        foto.transform.gameObject.SetActive(false);
    }

    private void ShowFoto(GUI3D.GUI3DObject foto)
    {
        foto.transform.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides or shows a single icon by toggling its GameObject.
    /// </summary>
    private void SetFotoVisibility(GUI3D.GUI3DObject foto, bool newState)
    {
        foto.transform.gameObject.SetActive(newState);
    }

    /// <summary>
    /// Draws the whole hero window every GUI pass. The layout uses an 800×600 panel centred on the
    /// screen. The right part shows either the selected item with skin, cancel and equip buttons,
    /// or the hero's own description.
    /// </summary>
    protected override void GUIDrawDescriptionFull()
    {
        GUI.skin = Global.activeObj.gameSkin;
        GUI.depth = 4;

        //если экран маленький - увеличиваем размер подложки
        if (Screen.height < 600)
        {
            // On a screen 480 px high the scale is 0.8, and the GUI matrix shrinks around the
            // screen centre so the 600 px panel fits.
            float scale = Screen.height / 600f;
            GUIUtility.ScaleAroundPivot(new Vector2(scale, scale), new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
            guiDescBack.position = new Rect((Screen.width - 830 * scale) * 0.5f, (Screen.height - 600 * scale) * 0.5f, 830 * scale, 630 * scale);
        }

        // The joystick box covers the right 350 px column, where the item or hero details sit.
        Rect pos = new Rect((Screen.width - 800) * 0.5f, (Screen.height - 600) * 0.5f, 800, 600);
        Joystick.SetBox(new Rect(pos.x + 450, pos.y, 350, 600));

        GUIDrawMoney(pos);
        Rect backPos = new Rect(pos);
        backPos.height = 200;
        backPos.y -= 7;
        GUI.Box(backPos, lng_heroStaff, GUI.skin.window);

        backPos = new Rect(pos.x + 270, pos.y + 65, 260, 2);
        GUI.Toggle(backPos, true, String.Empty, GUI.skin.GetStyle("ExpProgress"));

        GUI.SetNextControlName("InventoryClose");
        backPos = new Rect(pos.xMax - 60, pos.y + 20, 40, 40);
        if (GUI.Button(backPos, String.Empty, GUI.skin.GetStyle("Close")) || Joystick.IsButton(backPos, "InventoryClose"))
        {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
            ButtonCloseFullDesc(true);
            return;
        }

        backPos = new Rect(Screen.width * 0.5f + 21, Screen.height * 0.5f + 100, 30, 102);
        GUI.SetNextControlName("inventoryNextList");
        // Toggle drawn off is used as a button: it returns true only on the frame it is clicked.
        if (GUI.Toggle(backPos, false, String.Empty, GUI.skin.GetStyle("ButtonNextList")) || Joystick.IsButton(backPos, "inventoryNextList"))
        {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
            ButtonNextItemPage();
        }

        backPos.x -= 383;
        GUI.SetNextControlName("inventoryPrevList");
        // Drawn on, so a click returns false; the negation turns that into a press.
        if (!GUI.Toggle(backPos, true, String.Empty, GUI.skin.GetStyle("ButtonNextList")) || Joystick.IsButton(backPos, "inventoryPrevList"))
        {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
            ButtonPrevItemPage();
        }

        //toggles(lampochki)
        backPos = new Rect(backPos.x + 195 + items.Count / OnePageItemsCount * 24 / 2, backPos.y + 155, 18, 18);
        // The page dots start half the row width right of a fixed point and are drawn from the
        // last page down, 24 px apart. With 31 items that gives three dots, the first at +24 px. A
        // dot whose returned value differs from its drawn state was clicked.
        bool showed = false;
        GUIStyle style = GUI.skin.GetStyle("ItemsPageCircle");
        for (int i = items.Count / OnePageItemsCount; i > -1; i--)
        {
            showed = i == inventoryPage;
            if (GUI.Toggle(backPos, showed, String.Empty, style) != showed)
            {
                SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                ButtonShowPage(i);
            }
            backPos.x -= 24;
        }

        backPos = DescrMonoBeh.descBoxPos;
        backPos.x = pos.x + 450;
        backPos.y = pos.y + 80;

        // Defaults are the hero's own attack picture and description; a selected item replaces
        // both.
        Texture texture = rangeTex;
        string descr = lng_desc;
        if (selectedItem)
        {
            selectedItem.GUIDrawInfo(backPos, itemSkin);
            // The attack picture follows the item's real quality, while the description below
            // follows the chosen skin.
            texture = selectedItem.qualityParams[selectedItem.quality].attackPicture;

            // The skin switch only appears for items above quality 0, because with quality 0
            // ChangeItemSkin would have a single choice.
            if (selectedItem.quality > 0)
            {
                //Будет 3 качества, если покупается шлем/хлам, должно меняться качество предмета
                backPos = new Rect(pos.x + 60, pos.y + 93, 40, 40);
                GUI.SetNextControlName("inventoryChangeSkin");
                if (GUI.Button(backPos, String.Empty) || Joystick.IsButton(backPos, "inventoryChangeSkin"))
                {
                    SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                    ChangeItemSkin();
                }
                GUI.Label(new Rect(backPos.x + 8, backPos.y + 8, 24, 27), String.Empty, GUI.skin.GetStyle("Undo"));

                backPos.y += 40;
                backPos.width = 200;
                backPos.height = 40;
                backPos.x -= 80;
                GUI.Label(backPos, lng_skinChange, GUI.skin.GetStyle("DescrText"));
            }
            descr = selectedItem.qualityParams[itemSkin].lng_descr;
            backPos = new Rect(pos.x + 465, pos.y + 385, 300, 140);
            GUI.Label(backPos, descr, GUI.skin.GetStyle("DescrText"));
            TextEditor.GUIDrawButton(backPos, selectedItem.qualityParams[itemSkin].descr, TranslateTypes.Description, selectedItem.LoadTranslates);

            GUI.SetNextControlName("inventoryHideItem");
            backPos = new Rect(pos.x + 626, pos.y + 520, 120, 40);
            if (GUI.Button(backPos, lng_cancel, GUI.skin.GetStyle("ButtonRed")) || Joystick.IsButton(backPos, "inventoryHideItem"))
            {
                SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
                ButtonHideItemInfo();
            }
            GUI.SetNextControlName("inventoryUseItem");
            backPos.x -= 140;
            if (GUI.Button(backPos, lng_equip, GUI.skin.GetStyle("ButtonGreen")) || Joystick.IsButton(backPos, "inventoryUseItem"))
            {
                SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                // Equips with the skin being previewed, which changes only the mesh material;
                // stats still come from the item's quality.
                ButtonUseItem(selectedItem, itemSkin);
            }
        }
        else
        {

            (selectedUpgrade as Hero).GUIDrawDescription(backPos);
            backPos = new Rect(pos.x + 465, pos.y + 385, 300, 180);
            GUI.Label(backPos, descr, GUI.skin.GetStyle("DescrText"));
            TextEditor.GUIDrawButton(backPos, unitDesc, TranslateTypes.Description, LoadTranslates);
        }
        GUI.DrawTexture(new Rect(pos.x + 610 - texture.width * 0.5f, pos.y + 355 - texture.height * 0.5f, texture.width, texture.height), texture);
    }

    public void GUIDrawButtonInventory()
    {
        // Placed in the bottom-right corner, moved 64 px further left on screens shorter than 760
        // px.
        Rect backPos = new Rect(Screen.width - 54 - (Screen.height < 760 ? 64 : 0), Screen.height - 54, 48, 48);

        GUI.SetNextControlName("heroInventory");
        if (GUI.Button(backPos, String.Empty, styleStaffButton) || Joystick.IsButton(backPos, "heroInventory"))
        {
            // Goes through the coroutine with a zero delay rather than calling ButtonInventory
            // directly.
            StartCoroutine(ButtonInventory(0));
        }
    }

    /// <summary>
    /// Sizes the label to the minimum width of the money text, placed 24 px left of and 28 px above
    /// the panel corner.
    /// </summary>
    public static void GUIDrawMoney(Rect pos)
    {
        GUIContent cont = new GUIContent(Engine.money.ToString());
        float minWidth, maxWidth;
        GUIStyle style = GUI.skin.GetStyle("Money");
        style.CalcMinMaxWidth(cont, out minWidth, out maxWidth);
        GUI.Label(new Rect(pos.x - 24, pos.y - 28, minWidth, 72), cont, style);
    }

    /// <summary>
    /// Destroys every inventory icon and any open item preview, then returns control. If control is
    /// still not free afterwards, it shows the blocked cursor.
    /// </summary>
    protected override void ButtonCloseFullDesc(bool isShowShotDesc)
    {
        base.ButtonCloseFullDesc(isShowShotDesc);

        foreach (var item in itemsFotos)
        {
            item.Destroy();
        }

        if (selectedItem)
        {//Если мы просматриваем детальнее предмет
            selectedItem = null;
            selectedFoto.Destroy();
        }
        Engine.FreeControll();
        if (!Engine.IsControllIsFree())
        {
            Global.SetCursor(Global.activeObj.curArrawBlocked);
        }
    }

    /// <summary>
    /// Shows a clicked inventory item. Any previous preview is closed first, then the tile
    /// background gets matSelect, the hero preview is hidden and the tile's mesh is cloned into a
    /// rotating GUI3D object.
    /// </summary>
    public void OnItemClick(Item fromItem)
    {
        print("Click on item name is " + fromItem.name);
        ButtonHideItemInfo();

        selectedItem = fromItem;

        guiFoto.transform.gameObject.SetActive(false);
        foreach (Transform item in selectedItem.transform)
        {
            if (item.name == "back")
            {
                item.renderer.material = matSelect;

            }
            else if (item.name == "mesh")
            {
                selectedFoto = new GUI3D.GUI3DObject(new GameObject().transform, guiFoto.position,
                                                    GUI3D.AlignmentTypes.MiddleCenter, DescrMonoBeh.gui3DInfoDistance * 0.8f);
                Transform mesh = Instantiate(item) as Transform;
                mesh.parent = selectedFoto.transform;
                mesh.localPosition = item.localPosition;
                mesh.localRotation = item.localRotation;
                mesh.localScale = item.localScale;
                selectedFoto.transform.gameObject.AddComponent<Rotator>().axis = Vector3.up;

                // The skin cycle starts at the item's own quality, so the best look shows first.
                itemSkin = selectedItem.quality;
            }
        }
        SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
    }
    
    /// <summary>
    /// Opens the hero window and selects the item whose icon is named itemName. If that item's slot
    /// is empty, it is equipped first. When no icon matches, only the log line runs.
    /// </summary>
    public void ShowItem(string itemName)
    {
        ButtonFullDesc();
        GUI3D.GUI3DObject myItem = null;
        foreach (GUI3D.GUI3DObject item in itemsFotos)
        {
            if (item.transform.name == itemName)
            {
                myItem = item;
                break;
            }
        }
        if (myItem != null)
        {
            Item realItem = myItem.transform.GetComponent<Item>();
            if (usedItems[realItem.type] == emptyCell)
            {
                ButtonUseItem(realItem, realItem.quality);
            }
            OnItemClick(realItem);
        }
        Debug.Log("Show Item " + itemName);
    }

    /// <summary>
    /// Ends the item preview. The tile background goes back to matUsed if that tile is the equipped
    /// icon for its type, and to matNormal otherwise. The hero preview is then shown again with its
    /// saved rotation.
    /// </summary>
    private void ButtonHideItemInfo()
    {
        if (selectedItem)
        {
            selectedFoto.Destroy();
            selectedItem.transform.FindChild("back").renderer.material = matNormal;
            GUI3D.GUI3DObject foto;
            if (usedFotos.TryGetValue(selectedItem.type, out foto))
            {
                if (selectedItem.name == foto.transform.name)
                {
                    selectedItem.transform.FindChild("back").renderer.material = matUsed;
                }
                else
                {
                    selectedItem.transform.FindChild("back").renderer.material = matNormal;
                }
            }

            guiFoto.transform.gameObject.SetActive(true);
            guiFoto.transform.localRotation = startFotoRotation;

            selectedItem = null;
        }
    }

    /// <summary>
    /// Equips by name from HeroItems.current. It then rebuilds the preview model, recomputes stats
    /// and rebuilds the hero model, swaps which tile carries matUsed, and closes the item preview.
    /// </summary>
    public void ButtonUseItem(Item newItem, int skin)
    {
        usedItems[newItem.type] = HeroItems.current[newItem.name];
        usedItems[newItem.type].skin = skin;

        //Обновляем Heros mesh:
        ItemsUpdateMeshesFor(guiFoto.transform);

        // true also rebuilds the meshes on the hero's own renderer, not just on the preview.
        UpdateHeroParams(true);

        GUI3D.GUI3DObject oldItem;
        if (usedFotos.TryGetValue(newItem.type, out oldItem))
        {
            if (oldItem.transform.name != newItem.name)
            {
                oldItem.transform.FindChild("back").renderer.material = matNormal;
            }
        }
        // Relies on item.index set in ButtonFullDesc, so it is only valid while the inventory
        // window's icons exist.
        usedFotos[newItem.type] = itemsFotos[newItem.index];

        ButtonHideItemInfo();
    }

    /// <summary>
    /// Equips the WoodenSword only when the weapon slot holds emptyCell and the inventory has that
    /// key; an existing weapon is never replaced.
    /// </summary>
    public void GiveHeroWoodenSword()
    {
        if (usedItems[Item.ItemTypes.Weapon] == emptyCell && HeroItems.current.ContainsKey("WoodenSword"))
        {
            usedItems[Item.ItemTypes.Weapon] = HeroItems.current["WoodenSword"];
            usedItems[Item.ItemTypes.Weapon].skin = 0;
            emptyCell.quality = 0;
            UpdateHeroParams(true);
        }
    }

    private void ButtonNextItemPage()
    {
        // The last page index is items.Count / 15, matching the page count built in
        // ButtonFullDesc.
        if (inventoryPage < items.Count / OnePageItemsCount)
        {
            print("Button Next Page");
            ButtonShowPage(inventoryPage + 1);
        }
    }

    private void ButtonPrevItemPage()
    {
        if (inventoryPage > 0)
        {
            print("Button Prev Page");
            ButtonShowPage(inventoryPage - 1);
        }
    }

    /// <summary>
    /// Swaps the fifteen icons of the current page for those of pageNumber; asking for the page
    /// already shown does nothing.
    /// </summary>
    private void ButtonShowPage(int pageNumber)
    {
        if (pageNumber != inventoryPage)
        {
            print("Show inventory page number" + pageNumber);
            for (int i = 0; i < OnePageItemsCount; i++)
            {
                HideFoto(itemsFotos[i + OnePageItemsCount * inventoryPage]);
                ShowFoto(itemsFotos[i + OnePageItemsCount * pageNumber]);
            }
            inventoryPage = pageNumber;
        }
    }

    /// <summary>
    /// Cycles through skins 0 to quality: with quality 2, a skin of 2 becomes (2+1) % 3 = 0. Only
    /// the preview's first child changes material.
    /// </summary>
    private void ChangeItemSkin()
    {
        itemSkin = (itemSkin + 1) % (selectedItem.quality + 1);
        selectedFoto.transform.GetChild(0).renderer.material = selectedItem.qualityParams[itemSkin].material;
    }

    private void ItemsUpdateMeshesForHero()
    {
        ItemsUpdateMeshesFor(objectRenderer.transform);
    }

    /// <summary>
    /// Rebuilds a model under forTrans. Every child except the selection effect is destroyed, then
    /// a mesh is added for each equipped item with the material of its skin, followed by the head
    /// and one mesh per ability. All new meshes sit at the parent's origin with unit scale.
    /// </summary>
    private void ItemsUpdateMeshesFor(Transform forTrans)
    {
        foreach (Transform item in forTrans)
        {
            if (item != Global.activeObj.selectEffect)
            {
                Destroy(item.gameObject);
            }
        }

        //создание образа вещей
        Transform mesh;
        // A null slot is skipped with a warning rather than stopping the rebuild.
        foreach (Item item in usedItems.Values)
        {
            if (item == null)
            {
                Debug.LogWarning("Значение вещи is null в списке вещей Героя");
                continue;
            }
            mesh = item.transform.FindChild("mesh");
            if (mesh == null)
            {
                Debug.LogError("Ошибка! У вещи " + item.name + " нет объекта mesh!!!");
            }
            mesh = Instantiate(mesh) as Transform;
            mesh.parent = forTrans;
            mesh.renderer.material = item.qualityParams[item.skin].material;
            mesh.localPosition = Vector3.zero;
            mesh.localRotation = Quaternion.identity;
            mesh.localScale = Vector3.one;
        }

        CreateHeroHead(forTrans);
        CreateAbilityMeshes(forTrans);
    }

    private void CreateHeroHead()
    {
        CreateHeroHead(objectRenderer.transform);
    }

    /// <summary>
    /// The clone is named Head, which is what Start looks for to avoid adding a second head.
    /// </summary>
    private void CreateHeroHead(Transform forTrans)
    {
        Transform mesh = Head.current.transform.FindChild("mesh");
        if (mesh == null)
        {
            Debug.LogError("Ошибка! У головы " + Head.current.name + " нет объекта mesh!!!");
        }
        mesh = Instantiate(mesh) as Transform;
        mesh.name = "Head";
        mesh.parent = forTrans;
        mesh.localPosition = Vector3.zero;
        mesh.localRotation = Quaternion.identity;
        mesh.localScale = Vector3.one;
    }

    /// <summary>
    /// Recomputes all combat stats from startParams, the helm and weapon at their quality (not
    /// their skin), and the ability bonuses. If either slot key is missing it stops before changing
    /// anything.
    /// </summary>
    private void UpdateHeroParams(bool isUpdateMeshes)
    {
        if (isUpdateMeshes)
        {
            ItemsUpdateMeshesFor(objectRenderer.transform);
        }

        Item item;
        Item.ItemParams armParams;
        if (usedItems.TryGetValue(Item.ItemTypes.Helm, out item))
        {
            armParams = item.qualityParams[item.quality];
        }
        else
        {
            Debug.LogWarning("Нем могу посчитать параметры - не oдет шлем");
            return;
        }

        Item.ItemParams weapParams;
        if (usedItems.TryGetValue(Item.ItemTypes.Weapon, out item))
        {
            weapParams = item.qualityParams[item.quality];
        }
        else
        {
            Debug.LogWarning("Нем могу посчитать параметры - не oдето оружие");
            return;
        }

        AbilityParams abilParams = GetAbilitiesBonus();

        // Item maxLife values act as percentages multiplied together: base 100 plus 20 from
        // abilities, a helm at 110 and a weapon at 100 give 120 × 110 × 100 × 0.0001 = 132.
        float maxLife = (startParams.maxLife + abilParams.addHealth) * armParams.maxLife * weapParams.maxLife * 0.0001f;
        // Each level gained since Awake multiplies maximum life by grainByLvl once more; damage
        // below grows the same way.
        maxLife *= Mathf.Pow(grainByLvl, level - startHeroLevel);

        // Current life is set to lifePart times the new maximum.
        this.life = lifePart * maxLife;
        this.maxLife = maxLife;

        this.damageType = weapParams.damageType;
        // Weapon damage is a percentage: base 10 with no ability bonus and a weapon at 150 gives
        // 10 × 150 × 0.01 = 15 before level growth.
        this.damage = (startParams.damage + abilParams.addDamage) * weapParams.damage * 0.01f * Mathf.Pow(grainByLvl, level - startHeroLevel);
        if (this.damageType == DamageTypes.Magic)
        {
            this.damageStyle = Defaults.instance.gameSkin.GetStyle("ProgressBlue");
        }
        else
        {
            this.damageStyle = Defaults.instance.gameSkin.GetStyle("ProgressRed");
        }
        // Attack count, critical, dexterity and regeneration add base, weapon and helm; initiative
        // adds only weapon and helm.
        this.attackCount = startParams.attackCount + weapParams.attackCount + armParams.attackCount;
        this.attackNumber = attackCount;
        this.attackType = weapParams.attackType;
        this.hitRange = weapParams.hitRange;
        this.rangeTex = weapParams.attackPicture;
        UpdateAttackAreaMaterial();

        // Defence values come only from abilities and equipment, with no base value; defences[0]
        // and [1] mirror them.
        this.defence = abilParams.addDefence + weapParams.defence + armParams.defence;
        this.magicDefence = abilParams.addMagicDefence + weapParams.magicDefence + armParams.magicDefence;
        this.defences[0] = this.defence;
        this.defences[1] = this.magicDefence;

        this.initiative = weapParams.initiative + armParams.initiative;
        this.critical = startParams.critical + weapParams.critical + armParams.critical;

        this.dexterity = startParams.dexterity + weapParams.dexterity + armParams.dexterity;
        this.regeneration = startParams.regeneration + weapParams.regeneration + armParams.regeneration;
        this.soundsAttack = weapParams.sounds;

        this.effectAttackMain = weapParams.EffectAttackMain;
        this.hitTime = weapParams.timeToAttack;
        this.bullet = weapParams.bullet;
    }
    
    /// <summary>
    /// Toggles the window: closes it if this hero's description is the active one, otherwise opens
    /// it.
    /// </summary>
    public void ButtonInventory()
    {
        if (Unit.ActiveDescrUnit == this)
        {// закрыть инвентарь
            ButtonCloseFullDesc(true);
        }
        else
        {// открыть инвентарь
            ButtonFullDesc();
        }
    }

    public IEnumerator ButtonInventory(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        ButtonInventory();
    }

    /// <summary>
    /// Reads an int count followed by that many (name, skin) pairs. Both slots are reset to
    /// emptyCell first, so anything not listed stays empty.
    /// </summary>
    public void LoadUsedItems(ref int index, byte[] data)
    {
        emptyCell.quality = 0;
        usedItems[Item.ItemTypes.Helm] = emptyCell;
        usedItems[Item.ItemTypes.Weapon] = emptyCell;
        int usedItemsCount = Serializer.GetInt(ref index, data);
        string itemName;
        Item item;
        for (int i = 0; i < usedItemsCount; i++)
        {
            itemName = Serializer.GetString(ref index, data);
            if (HeroItems.current.TryGetValue(itemName, out item))
            {
                item.skin = Serializer.GetInt(ref index, data);
                usedItems[item.type] = item;
            }
            else
            {
                if (itemName != "EmptyCell")
                {
                    print("Не могу найти вещь " + itemName + " в инвентаре героя");
                }
                // The skin is still read for an unknown name so that index stays aligned with the
                // next entry.
                Serializer.GetInt(ref index, data);
            }
        }
        // Stats are rebuilt for the loaded items, but the saved life value is kept instead of the
        // one rescaled by UpdateHeroParams.
        float oldLife = life;
        UpdateHeroParams(true);
        life = oldLife;
        // Stops any running health bar animation by name, then refreshes the life colour straight
        // away.
        StopCoroutine("HealthBarAnimate");
        UpdateLifeColor();
    }

    /// <summary>
    /// Writes the layout LoadUsedItems reads: the slot count, then each slot's item name and skin,
    /// including slots holding emptyCell.
    /// </summary>
    public void SaveUsedItems(Stream stream)
    {
        Serializer.SerializeInt(usedItems.Count, stream);
        foreach (Item item in usedItems.Values)
        {
            Serializer.SerializeString(item.name, stream);
            Serializer.SerializeInt(item.skin, stream);
        }
    }

    /// <summary>
    /// Appends the ability count and each level after the base unit data; LoadParams reads them in
    /// the same order.
    /// </summary>
    public override void SerializeParams(Stream stream)
    {
        base.SerializeParams(stream);
        Serializer.SerializeInt(abilities.Length, stream);
        for (int i = 0; i < abilities.Length; i++)
        {
            Serializer.SerializeInt(abilities[i].level, stream);
        }
    }

    /// <summary>
    /// Extra stored levels beyond abilities.Length are still read and discarded so index stays
    /// aligned.
    /// </summary>
    public override void LoadParams(ref int index, byte[] data)
    {
        base.LoadParams(ref index, data);
        int size = Serializer.GetInt(ref index, data);
        for (int i = 0; i < size; i++)
        {
            if (i < abilities.Length)
            {
                abilities[i].level = Serializer.GetInt(ref index, data);
            }
            else
            {
                Serializer.GetInt(ref index, data);
                print("Hero.LoadParams: Error! Wrong ability number!");
            }
        }
    }

    /// <summary>
    /// Sums the current-level entry of every ability, level 0 included, into a new object, so
    /// repeated calls never accumulate.
    /// </summary>
    public AbilityParams GetAbilitiesBonus()
    {
        AbilityParams abilityParams = new AbilityParams();
        foreach (Ability ability in abilities)
        {
            abilityParams.AddParams(ability.GetParams());
        }
        return abilityParams;
    }

    /// <summary>
    /// An ability whose level prefab has no child named mesh is skipped with a warning.
    /// </summary>
    private void CreateAbilityMeshes(Transform forTrans)
    {
        Transform mesh;
        foreach (Ability ability in abilities)
        {
            mesh = ability.GetParams().mesh.FindChild("mesh");
            if (mesh == null)
            {
                Debug.LogWarning("Error! Ability " + ability.name + " has no mesh object!!!");
                continue;
            }
            mesh = Instantiate(mesh) as Transform;
            mesh.name = ability.name;
            mesh.parent = forTrans;
            mesh.localPosition = Vector3.zero;
            mesh.localRotation = Quaternion.identity;
            mesh.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Builds the level-up menu. One panel is added per ability that can still level up, each panel
    /// being named after that ability's index in abilities. The hero is then raised one level and
    /// healed fully. Finally the hero preview is enlarged and set rotating.
    /// </summary>
    protected override void CreateUpgradeFotos()
    {
        GUI3D.GUI3DObject uFoto;
        Vector2 leftUp = new Vector2(Screen.width * 0.5f - 400, Screen.height * 0.5f - 300);
        // The row is centred in the 800 px panel as if upgradeTo.Length + 2 tiles wide, and
        // ability panels start two tile widths in.
        float upgradeLeft = leftUp.x + (800 - upgradeFotoSize * (upgradeTo.Length + 2)) * 0.5f;
        Rect fotoPos = new Rect(upgradeLeft + upgradeFotoSize * 2, leftUp.y + 110, upgradeFotoSize, upgradeFotoSize);
        int i = 0;
        foreach (Ability ability in abilities)
        {
            if (ability.level < ability.levelParams.Length - 1)
            {
                Material mat = new Material(Global.activeObj.select3DBack);
                mat.mainTexture = ability.GetParams().ico;
                uFoto = new GUI3D.GUI3DPanel(fotoPos, DescrMonoBeh.gui3DInfoDistance * 0.8f, mat);
                // i counts every ability, including those not shown, so the name always equals the
                // ability's array index for SelectAbility to parse.
                uFoto.transform.name = i.ToString();
                fotoPos.x += upgradeFotoSize + 20;
                guiFotoUpgrades.Add(uFoto);
            }
            i++;
        }

        this.selectedAbilityNumber = -1;
        this.selectedUpgrade = this;

        //Герой сам приводит свои статы к следующему уровню
        SetLevel(level + 1);
        // Set after SetLevel so the new maximum is used.
        life = maxLife;

        //обновляем подложку кадра:
        Rect newPos = guiFoto.position;
        float border = 50;
        guiFoto.position = new Rect(newPos.x, newPos.y, newPos.width + border, newPos.height + border);
        guiFoto.transform.gameObject.AddComponent<Rotator>().axis = Vector3.forward;

        //обновляем позицию выделяющей подложки
        newPos = GUIGetSelectBackPos(guiFoto.position);
        newPos.y -= 10;
        guiSelectBack.position = newPos;
    }

    /// <summary>
    /// Previews one choice at a time: the previously chosen ability drops back one level and the
    /// new one rises one level. The preview model and stats are then rebuilt without touching the
    /// hero's own meshes. A name of -1 clears the choice.
    /// </summary>
    protected override void SelectAbility(string abilityName)
    {
        // Throws if the name is not an integer; the names come from the panel names set in
        // CreateUpgradeFotos.
        int newAbilityNumber = int.Parse(abilityName);
        if (selectedAbilityNumber != newAbilityNumber)
        {
            if (selectedAbilityNumber != -1)
            {
                abilities[selectedAbilityNumber].level--;
            }
            if (newAbilityNumber != -1)
            {
                //если выбрали не текущую избранную абилу:
                abilities[newAbilityNumber].level++;
            }
            else
            {
                //если была выбранна абила, то сбрасываем выделяющую подложку
                Rect pos = GUIGetSelectBackPos(guiFoto.position);
                pos.y -= 10;
                guiSelectBack.position = pos;
            }
            selectedAbilityNumber = newAbilityNumber;
            ItemsUpdateMeshesFor(guiFoto.transform);
            UpdateHeroParams(false);
        }
    }

    /// <summary>
    /// Confirms the level-up. It plays the upgrade effect, sound and label, then tears down every
    /// panel of the menu and restores the GUI. The previewed ability level is kept.
    /// </summary>
    protected override void ButtonOkUpgradeMenu(bool isShowShotDesc)
    {
        Instantiate(Global.activeObj.effectUpgrade, transform.position, Global.activeObj.effectUpgrade.rotation);
        SoundMaster.PlayEffectAfter(0.5f, Global.activeObj.soundUpgrade, transform.position);
        GUIDamageLabel.ShowDamage(transform.position + Vector3.up, 1.5f, lng_upgrade, Global.activeObj.gameSkin.GetStyle("CritLabel"));

        if (DescrMonoBeh.isDescPin && isShowShotDesc)
        {
            ShowDescription();
        }
        OnGui -= GUIDrawSelectUpgrade;
        if (guiDescBack != null)
        {
            guiDescBack.Destroy();
        }
        if (guiSelectBack != null)
        {
            guiSelectBack.Destroy();
        }
        if (guiFoto != null)
        {
            guiFoto.Destroy();
        }
        for (int i = guiFotoUpgrades.Count - 1; i > -1; i--)
        {
            guiFotoUpgrades[i].Destroy();
        }
        guiFotoUpgrades.Clear();
        Engine.isShowGUI = true;
        StartCoroutine(FreeAfterFrame());
        // The hero's meshes are rebuilt by method name after 1.5 s, so renaming
        // ItemsUpdateMeshesForHero would silently stop this call.
        Invoke("ItemsUpdateMeshesForHero", 1.5f);
        // Cleared without lowering the chosen ability, which makes the preview increment
        // permanent.
        selectedAbilityNumber = -1;
        experienceToLevelUp = 1000f; // AddExp stopped the levels while the menu was up
    }
}
