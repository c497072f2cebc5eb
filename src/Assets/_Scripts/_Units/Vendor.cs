/*
 * Runs a shop unit that sells consumables and hero items. A Vendor shows a use button above itself
 * when the active object is near. Pressing it opens a window listing its Good entries, each drawn
 * as a spinning 3D model with its name, stock and price. Buying checks capacity or ownership and
 * money, then deducts Engine.money and updates Consumes or HeroItems. Every Good shares the static
 * Vendor.activeVendor and Vendor.isEnabled. Dialogs set isEnabled false to block the shop's
 * buttons, and their close callbacks set it back.
 */
using UnityEngine;
using System;
using System.IO;
using static GUI3D;

[Serializable]
public class Good
{
	public enum GoodTypes
	{
		None,
		Cunsume,
		Item
	}
	
    private GUI3DObject object3D;
    private GUI3DPanel back3D;
    private Rect _pos;
    [HideInInspector]
    public GoodTypes type;
    [HideInInspector]
    public string lng_name = string.Empty;
    [HideInInspector]
    public string lng_desc = string.Empty;
    
    public Good()
    {
    }

    public Rect pos
    {
        get { return _pos; }
    }
    /// <summary>
    /// Index into the item's qualityParams. It picks the name, description and material, and it
    /// sets the threshold for the ownership check.
    /// </summary>
    public int itemQuality = 2;
    //---------------------------------------------------------------
    public Transform goodObject;
    /// <summary>
    /// cost is deducted per purchase and count is the remaining stock. Once count drops below 1,
    /// the button is disabled and the background hidden.
    /// </summary>
    public int cost;
    public int count; 
    //---------------------------------------------------------------
    public void InitializeDrawing(Rect pos, float guiDepth)
    {
        _pos = pos;
        Rect rect;

        if (goodObject.GetComponent<AddConsume>())
        {
            type = GoodTypes.Cunsume;
            AddConsume trigerer = goodObject.GetComponent<AddConsume>();
            lng_name = ClientSQL.GetTranslate(trigerer.unitName);
            lng_desc = ClientSQL.GetTranslate(trigerer.unitDesc);

            // Consumables use the good's "mesh" child in a 230x230 rect lifted 85 px and tilted.
            // Every MonoBehaviour on its game object is destroyed, so only the added Rotator runs.
            Transform child = goodObject.FindChild("mesh");
            rect = new Rect(pos.x - 15, pos.y - 85, 230, 230);

            object3D = new GUI3DObject(child, rect, AlignmentTypes.LowerCenter, guiDepth * 0.9F);

            object3D.transform.RotateAroundLocal(new Vector3(-1, 0, 0), 0.5235988F);
            Component[] components = object3D.transform.gameObject.GetComponents(typeof(MonoBehaviour));
            foreach (Component component in components)
                UnityEngine.Object.Destroy(component);
            object3D.transform.gameObject.AddComponent<Rotator>().axis = new Vector3(0, 0, -1);
        }
        else if (goodObject.GetComponent<Item>())
        {
            type = GoodTypes.Item;
            Item item = goodObject.GetComponent<Item>();
            // Name and description come from the chosen quality tier, so itemQuality must be a
            // valid qualityParams index.
            lng_name = ClientSQL.GetTranslate(item.qualityParams[itemQuality].name);
            lng_desc = ClientSQL.GetTranslate(item.qualityParams[itemQuality].descr);

            rect = new Rect(pos.x + 25, pos.y + 25, 150, 150);
            object3D = new GUI3DObject(item.transform, rect, AlignmentTypes.MiddleCenter, guiDepth * 0.9F);

            // The item's "back" child is removed and its "mesh" takes the tier's material. It
            // spins about -y rather than -z.
            UnityEngine.Object.Destroy(object3D.transform.FindChild("back").gameObject);
            object3D.transform.FindChild("mesh").renderer.material = item.qualityParams[itemQuality].material;
            object3D.transform.gameObject.AddComponent<Rotator>().axis = new Vector3(0, -1, 0);
        }
        else
        {
            // Any other object leaves type None with no model and logs an error. The background
            // panel below is still created.
            type = GoodTypes.None;
            Debug.LogError("Можно давать продавцу только вещи героя и триггеры AddConsume");
        }

        // The background extends 50 px past pos on every side, behind the model: pos
        // (100,200,200,200) gives (50,150,300,300). It starts hidden when stock is already empty.
        rect = new Rect(pos.x - 50, pos.y - 50, pos.width + 100, pos.height + 100);
        back3D = new GUI3DPanel(rect, guiDepth * 1.1F, Global.activeObj.normal3DBack);
        if (count < 1)
            back3D.transform.renderer.enabled = false;
    }
    //---------------------------------------------------------------
    public void FreeAfterDrawing()
    {
        // The null checks let this run on goods whose drawing was never initialized.
        if (object3D != null)
			object3D.Destroy();
        if (back3D != null)
			back3D.Destroy();
    }
    //---------------------------------------------------------------
    private static string lng_aYouSure = ClientSQL.GetTranslate("Вы уверены что хотите купить") + " ";
    private static string lng_notAnouthMoney = ClientSQL.GetTranslate("Недостаточно денег чтобы купить это!");
    private static string lng_buy = ClientSQL.GetTranslate("Да");
    private static string lng_alreadyHas = ClientSQL.GetTranslate("У вас уже есть этот предмет!");
    public void GUIDrawPrice()
    {
        // The button is clickable only while stock remains and no vendor dialog is open.
        // GUI.enabled is reset to true afterwards so later controls are not greyed out.
        GUI.enabled = count > 0 && Vendor.isEnabled;
        // Joystick.IsButton finds the button by this name. The name is built from the localized
        // name, so goods with equal names share it.
        GUI.SetNextControlName("vendorGood" + lng_name);

        if (type == GoodTypes.Item)
        {
            // Item labels show no count, while consumable labels show the remaining count in
            // parentheses.
            if (GUI.Button(pos, lng_name + "\n\n\n\n\n\n\n$" + cost, Defaults.instance.gameSkin.GetStyle("ShopGood")) || Joystick.IsButton(pos, "vendorGood" + lng_name))
				ButtonTryBuyItem();
        }
        else
        {
            if (GUI.Button(pos, lng_name + " (" + count + ")" + "\n\n\n\n\n\n\n$" + cost, Defaults.instance.gameSkin.GetStyle("ShopGood")) || Joystick.IsButton(pos, "vendorGood" + lng_name))
				ButtonTryBuyConsume();
        }

        GUI.enabled = true;
    }
    //---------------------------------------------------------------
    private bool CheckPlayerMoney()
    {
        // Money equal to cost passes. Otherwise a notice opens and the shop stays disabled until
        // the notice's callback re-enables it.
        if (Engine.money < cost)
        {
            Vendor.isEnabled = false;

            MenuInfo.Create(lng_notAnouthMoney, Vendor.activeVendor.gameObject, 3, delegate
            {
                Vendor.isEnabled = true;
            });
            return false;
        }

        return true;
    }
    //---------------------------------------------------------------
    private void ButtonTryBuyConsume()
    {
		// Capacity is checked before money, so a full slot never reports a money shortage. The
		// refusal text is picked at random from AddConsume.lng_noMoreItems.
		ConsumeTypes tryType = goodObject.GetComponent<AddConsume>().consumeType;

		if (!Consumes.IsCanAddConsume(tryType))
		{
			Vendor.isEnabled = false;

			MenuInfo.Create(AddConsume.lng_noMoreItems[UnityEngine.Random.Range(0, AddConsume.lng_noMoreItems.Length)],
				Vendor.activeVendor.gameObject,
				3,
				delegate
			{
				Vendor.isEnabled = true;
			});

			return;
		}

		if (!CheckPlayerMoney())
			return;

        // Consumables are bought without confirmation: money drops by cost, stock by one, and one
        // unit is added to Consumes.
        Engine.money -= cost;
        count--;
		Consumes.ChangeCountOf(tryType, 1);

        Vendor.isEnabled = true;
        SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);

        if (count < 1)
            back3D.transform.renderer.enabled = false;
    }
    //---------------------------------------------------------------
    private void ButtonTryBuyItem()
    {
        Item item = goodObject.GetComponent<Item>();

        Item heroItem;
        // A purchase is refused only when the hero already holds this item at itemQuality or
        // higher. Owning a lower tier still allows buying this one.
        if (HeroItems.current.TryGetValue(item.name, out heroItem) && heroItem.quality >= itemQuality)
        {
            Vendor.isEnabled = false;

            MenuInfo.Create(lng_alreadyHas, Vendor.activeVendor.gameObject, 3, delegate
            {
                Vendor.isEnabled = true;
            });
            return;
        }

        if (!CheckPlayerMoney())
            return;

		// Items need confirmation. The shop stays disabled while MenuConfirm is open; BuyItem runs
		// on yes, and the second delegate re-enables the shop.
		Vendor.isEnabled = false;

		MenuConfirm.Create(lng_aYouSure + lng_name + "?", lng_buy, Vendor.activeVendor.gameObject, 3,
			new VoidFunction(BuyItem),
			delegate
		{
			Vendor.isEnabled = true;
		});
    }
    //---------------------------------------------------------------
    private void BuyItem()
    {
		Vendor.isEnabled = true;
		SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);

		count--;
		if (count < 1)
			back3D.transform.renderer.enabled = false;

		// One item purchase closes the whole shop, which frees every good's panels. Only then are
		// the tier recorded in HeroItems and the cost deducted.
		Vendor.activeVendor.CloseShop();

		HeroItems.UpdateItem(goodObject.GetComponent<Item>().name, itemQuality);
		Engine.money -= cost;
    }
}

/// <summary>
/// A Unit that never attacks. Its Attack turn only decides whether the use button shows, and its
/// OnGui handlers switch between that button and the shop window.
/// </summary>
public class Vendor : Unit
{
    private bool isButtonShow = false;
    private float guiDepth = 6;
    private GUI3DPanel back;
    private GUI3DPanel backLight;
    private GUIStyle moneyStyle;
    private Rect buttonPos = new Rect(0, 0, 40.0F, 40.0F);
    private GUIStyle buttonStyle;
    //---------------------------------------------------------------
    public Good[] goods = null;
    //---------------------------------------------------------------
    private static string lng_choiseSomething = ClientSQL.GetTranslate("Выбери себе товар");
    //---------------------------------------------------------------
    public static Vendor activeVendor = null;
    /// <summary>
    /// activeVendor is the vendor whose shop is open, cleared by CloseShop. isEnabled gates every
    /// shop button.
    /// </summary>
    public static bool isEnabled = false;
    //---------------------------------------------------------------
    protected override void Start()
    {
        base.Start();

        buttonStyle = Defaults.instance.gameSkin.GetStyle("ButtonVendor");
        OnGui += new VoidFunction(GUIDrawUseButton);
    }
    //---------------------------------------------------------------
    protected override bool CheckTargetCommand(Tile target)
    {
        // Only active player units count as targets.
        return target is Unit && target.gameObject.activeSelf && target.team == TeamTypes.Player;
    }
    //---------------------------------------------------------------
    public override void Attack(out int deadCount, ref float startTime)
    {
        deadCount = 0;

        // The difference is signed, so the button also shows whenever the vendor is behind. With
        // the vendor at z 12, the active object at 8 gives 4 and shows it; at 20 it gives -8, also
        // shown.
        if (this.z - Engine.activeObject.z <= 5)
            isButtonShow = true;
        else
            isButtonShow = false;
    }
    //---------------------------------------------------------------
    private void OpenShop()
    {
        Vendor.activeVendor = null;
        Vendor.activeVendor = this;
        Vendor.isEnabled = true;

		// Takes control and hides the main GUI; CloseShop reverses both.
		Engine.GetControll();
        Engine.isShowGUI = false;
        Global.SetCursor(Global.activeObj.curArrow);

		// Swaps the use button for the shop window and the active object's consumables panel.
		// CloseShop removes these handlers and adds the button back.
		OnGui += new VoidFunction(GUIDrawShop);
        OnGui += new VoidFunction(Engine.activeObject.GetComponent<Consumes>().GUIDrawConsumes);
		OnGui -= new VoidFunction(GUIDrawUseButton);
		// The highlight panel starts at MenuInfo.getPos and is moved onto the hovered good by
		// GUIDrawShop.
		backLight = new GUI3DPanel(MenuInfo.getPos, guiDepth * 0.8F, Global.activeObj.select3DBack);

        Rect shopPos = new Rect((Screen.width - 830) * 0.5F,
            (Screen.height - 600) * 0.5F,
            830, 630);

        back = new GUI3DPanel(Defaults.instance.GUI3DWindow, shopPos, guiDepth);
        // goods needs at least three entries. The first three fill the top row in 250 px steps.
        // The rest go in a second row shifted by (6 - goods.Length) * 125: with five goods the two
        // lower ones sit at x offsets 200 and 450.
        for (int i = 0; i < 3; i++)
            goods[i].InitializeDrawing(new Rect(shopPos.x + 75 + 250 * i, shopPos.y + 120, 200, 200), guiDepth * 0.8F);
        for (int i = 3; i < goods.Length; i++)
            goods[i].InitializeDrawing(new Rect(shopPos.x + 75 + 250 * (i - 3) + (6 - goods.Length) * 125, shopPos.y + 350, 200, 200), guiDepth * 0.8F);

        moneyStyle = new GUIStyle(Defaults.instance.gameSkin.window);
        moneyStyle.alignment = TextAnchor.UpperLeft;

        SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
    }
    //---------------------------------------------------------------
    public void CloseShop()
    {
        activeVendor = null;

        Engine.FreeControll();
        Engine.isShowGUI = true;

        OnGui -= new VoidFunction(GUIDrawShop);
        OnGui -= new VoidFunction(Engine.activeObject.GetComponent<Consumes>().GUIDrawConsumes);
        // Also removes Hero.activeHero.GUIDrawButtonInventory, which OpenShop does not add.
        // Removing a delegate that is not in the list leaves it unchanged.
        OnGui -= new VoidFunction(Hero.activeHero.GUIDrawButtonInventory);
        OnGui += new VoidFunction(GUIDrawUseButton);

		if (back != null)
			back.Destroy();
		if (backLight != null)
			backLight.Destroy();
        // Each good's model and background are destroyed; OpenShop builds them again on the next
        // visit.
        foreach (Good good in goods)
            good.FreeAfterDrawing();

        SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
    }
    //---------------------------------------------------------------
	private void GUIDrawUseButton()
	{
		GUI.depth = 10;
		// Drawn only while the main GUI is shown and the last Attack turn found the active object
		// near. It is greyed out while control is held elsewhere.
		if (Engine.isShowGUI && isButtonShow)
        {
			GUI.enabled = Engine.IsControllIsFree();

			// WorldToScreenPoint counts y from the bottom and GUI rects count from the top, hence
			// the flip. The 40x40 button is centred on a point 1.2 units above the vendor.
			Vector2 screenPos = Camera.main.WorldToScreenPoint(this.transform.position + Vector3.up * 1.2F);

			buttonPos.x = screenPos.x - 20;
			buttonPos.y = Screen.height - screenPos.y - 20;

			// The position makes the control name distinct for each vendor.
			string controlName = "vendor" + this.transform.position;
			GUI.SetNextControlName(controlName);

			if (GUI.Button(buttonPos, string.Empty, this.buttonStyle) || Joystick.IsButton(buttonPos, controlName))
				OpenShop();
		}
	}
    //---------------------------------------------------------------
    private void GUIDrawShop()
    {
        GUI.skin = Defaults.instance.gameSkin;
        GUI.depth = (int)guiDepth;

        GUI.enabled = Vendor.isEnabled;

        // Centred like the 3D panel from OpenShop, but 800x600 instead of 830x630.
        Rect shopPos = new Rect((Screen.width - 800) * 0.5F, (Screen.height - 600) * 0.5F, 800, 600);

		Hero.GUIDrawMoney(shopPos);

        Rect textRect = new Rect(shopPos);
		textRect.height = 200;
        textRect.y -= 7;

        GUI.Box(textRect, lng_choiseSomething, GUI.skin.window);

        textRect = new Rect(shopPos.x + 270, shopPos.y + 65, 260, 2);
        // An always-checked toggle in the ExpProgress style draws a 2 px divider under the title.
        GUI.Toggle(textRect, true, string.Empty, GUI.skin.GetStyle("ExpProgress"));

        textRect = new Rect(shopPos.xMax - 60, shopPos.y + 20, 40, 40);
        GUI.SetNextControlName("vendorClose");

        if (GUI.Button(textRect, string.Empty, GUI.skin.GetStyle("Close")) || Joystick.IsButton(textRect, "vendorClose"))
        {
            CloseShop();
            // Returning here keeps this pass from touching backLight and the goods' panels, which
            // CloseShop has just destroyed.
            return;
        }

        bool findLight = false;
        Vector2 mousePos = Joystick.MyCursorPos();
        // The cursor is flipped into GUI coordinates. The highlight moves onto any in-stock good
        // under it and is hidden when there is none.
        mousePos.y = Screen.height - mousePos.y;
        foreach (Good good in goods)
        {
            if (Vendor.isEnabled && good.count > 0 && good.pos.Contains(mousePos))
            {
                backLight.position = good.pos;
                findLight = true;
                backLight.transform.renderer.enabled = true;
            }

            good.GUIDrawPrice();
        }

        if (!findLight)
            backLight.transform.renderer.enabled = false;
    }
    //---------------------------------------------------------------
    public override void SerializeParams(Stream stream)
    {
        base.SerializeParams(stream);
        // One int per good in array order, after the base parameters. LoadParams reads them in the
        // same order, so goods must keep its length and order between save and load.
        foreach (Good good in goods)
        {
            Serializer.SerializeInt(good.count, stream);
        }
    }
    //---------------------------------------------------------------
    public override void LoadParams(ref int index, byte[] data)
    {
        base.LoadParams(ref index, data);
        foreach (Good good in goods)
        {
            good.count = Serializer.GetInt(ref index, data);
        }
    }
    //---------------------------------------------------------------
}
