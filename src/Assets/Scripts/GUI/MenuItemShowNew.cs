/*
 * Shows one item as a modal 3D card with a "take" button, then gives the item to the hero. Create
 * takes control from the engine, hides the main GUI and attaches the component to
 * Engine.activeObject. It builds a back panel, a highlight panel and a rotating copy of the item's
 * model. OnGUI (button or joystick) and Update (Return or Space) both lead to ButtonTake, which
 * tears the menu down before calling Hero.activeHero.ShowItem.
 */
using UnityEngine;
using static GUI3D;

public class MenuItemShowNew : MonoBehaviour {

	private GUI3DObject foto;
	private GUI3DPanel back, backLight;
	private int depth;

	private static string lng_take = ClientSQL.GetTranslate("Взять");

	private string itemName;

	/// <summary>
	/// Uses a default GUI depth of 5.
	/// </summary>
	public static MenuItemShowNew Create(Item item) {
		return Create(item,5);
	}
	public static MenuItemShowNew Create(Item item, int guiDepth) {
		Engine.GetControll();
		Global.SetCursor(Global.activeObj.curArrow);
		Engine.isShowGUI=false;
		MenuItemShowNew newMenu = Engine.activeObject.gameObject.AddComponent<MenuItemShowNew>();
		newMenu.itemName = item.name;
		newMenu.depth = guiDepth;
		// The layers get depths scaled from guiDepth: with guiDepth 5, the back panel is at 5, the
		// highlight at 4.5 and the model at 4.
		newMenu.backLight = new GUI3DPanel(MenuInfo.getPos, guiDepth*0.9f, Global.activeObj.normal3DBack);
		Rect sizePos = newMenu.backLight.position;
		// The back panel is the highlight rect grown 15 px on each side and 20 px taller, so
		// 200x150 at x=100 becomes 230x170 at x=85.
		sizePos.x -= 15;
		sizePos.width += 30;
		sizePos.height += 20;
		newMenu.back = new GUI3DPanel(Defaults.instance.GUI3DBox,sizePos,guiDepth);
		
		sizePos = newMenu.backLight.position;
		sizePos.height -= 60;
		newMenu.foto = new GUI3DObject(item.transform, sizePos, AlignmentTypes.MiddleCenter,  guiDepth*0.8f);
		
		// On the copied model, the child named "back" is removed and the "mesh" child takes the
		// item's own material.
		foreach (Transform child in newMenu.foto.transform) {
			if (child.name == "back") Destroy(child.gameObject);
			if (child.name == "mesh") child.renderer.material = item.myParams.material;
		}
		newMenu.foto.transform.gameObject.AddComponent<Rotator>();
		return newMenu;
	}
	void OnGUI() {
		GUI.skin = Defaults.instance.gameSkin;
		GUI.depth = depth;
		Joystick.SetBox(back.position);
		
		// The button is 120x40, centred horizontally, with its top 60 px below the screen centre.
		Rect posTake = new Rect(Screen.width*0.5f-60,Screen.height*0.5f+60,120,40);
		GUI.SetNextControlName("itemTake");
		if (GUI.Button(posTake,lng_take,GUI.skin.GetStyle("ButtonGreen"))
			|| Joystick.IsButton(posTake,"itemTake")
			) {
				ButtonTake();
		}
	}
	void Update() {
		if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space)) ButtonTake();
	}
	void ButtonTake() {
		// The menu is torn down before ShowItem runs, so control is already released when the hero
		// takes the item.
		DestroyMenu();
		Hero.activeHero.ShowItem(itemName);
	}
	public void DestroyMenu() {
		Engine.FreeControll();
		// If control is still held after this release, the cursor switches to the blocked arrow.
		if (!Engine.IsControllIsFree()) Global.SetCursor(Global.activeObj.curArrawBlocked);
		Engine.isShowGUI=true;
		back.Destroy();
		backLight.Destroy();
		if (foto!=null) { foto.Destroy();}
		Destroy(this);
	}
}
