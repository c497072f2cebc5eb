/*
 * Achievement popup built on MenuInfo. Create takes control, hides the game GUI and attaches the
 * menu to the active object, or to the menu instance if there is none. DestroyMenu shows the game
 * GUI again.
 */
using UnityEngine;

public class MenuAchieve : MenuInfo {
	/// <summary>
	/// Translated once, when the class is first used.
	/// </summary>
	private static string lng_achieve = ClientSQL.GetTranslate("Достижение")+":\n";

	private Texture picture;

	public static MenuAchieve Create(Achieve achi, VoidFunction okFunc) {
		return Create(achi, okFunc, 5);
	}

	public static MenuAchieve Create(Achieve achi, VoidFunction okFunc, int guiDepth) {
		Engine.GetControll();
		Engine.isShowGUI = false;
		Global.SetCursor(Global.activeObj.curArrow);
		
		MenuAchieve menu = (Engine.activeObject ? Engine.activeObject.gameObject : Menu.instance.gameObject).AddComponent<MenuAchieve>();
		menu.msgContent = new GUIContent(lng_achieve + achi.lng_progress);
		if(achi.type != Achieve.AchieveTypes.Instant) {
			menu.msgContent.text += " - "+achi.GetProgressToShow();
		}
		menu.depth = guiDepth;
		menu.OnOk = okFunc;
		menu.lng_title = achi.lng_descr;
		menu.picture = achi.pictures[achi.GetDifficult()-1];

		return menu;
	}

	#region Unity default methods  override
	protected override void OnGUI() {
		GUI.enabled = true;
		base.OnGUI();
		// Draws the 128-pixel icon horizontally centred after the base GUI, so it sits on top of
		// it.
		GUI.DrawTexture(new Rect((Screen.width-128)*0.5f, (Screen.height-240)*0.5f - 152f, 128, 128), picture);
    }
	#endregion

	#region Override MenuInfo
	protected override void DestroyMenu() {
		Engine.isShowGUI = true;
		base.DestroyMenu();
	}
	#endregion
}
