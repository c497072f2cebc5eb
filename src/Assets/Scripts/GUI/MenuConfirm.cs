/*
 * A modal Ok/Cancel dialog that lives as a component on a target GameObject. Create adds the
 * component, stores the message, button labels, styles, GUI depth and both callbacks, and calls
 * Engine.GetControll, which DestroyMenu pairs with Engine.FreeControll. Each frame OnGUI draws a
 * centered box with a title, a separator line, the message and two buttons. Update also maps
 * JoystickStart or Space to confirm and Menu to cancel. Either path closes the dialog first, then
 * runs the chosen callback and plays a sound.
 */
using UnityEngine;


/// <summary>
/// Общий класс меню, имеющих выбора Ok/Cancel
/// </summary>
public class MenuConfirm : MonoBehaviour 
{
	private static string lng_confirm = ClientSQL.GetTranslate("Подтверждение");
	private static string lng_cancel = ClientSQL.GetTranslate("Отмена");
	public string msg{
		get{return msgContent.text;}
		set{msgContent.text = value;}
	}
	private GUIContent msgContent;
	/// <summary>
	/// Set by DestroyMenu, so a second confirm or cancel in the same frame returns early instead of
	/// running a callback twice before Destroy takes effect at frame end.
	/// </summary>
	private bool isClosed;

	public string btnConfimText;
	public string btnCancelText;
	public int depth;
	
	public VoidFunction OnConfirm;
	public GUIStyle styleConfim;
	
	public VoidFunction OnCancel;
	public GUIStyle styleCancel;

	public static MenuConfirm Create(string message, string confirmBtnText, GameObject target, int GUIDepth
	                                 , VoidFunction ConfirmFunc, VoidFunction CancelFunc)
	{
		// Short overload: uses the shared translated cancel label, a red confirm style and a green
		// cancel style from the default skin.
		return Create (message, confirmBtnText, lng_cancel, target, GUIDepth, Defaults.instance.gameSkin.GetStyle ("ButtonRed")
		               , ConfirmFunc, Defaults.instance.gameSkin.GetStyle ("ButtonGreen"), CancelFunc);
	}
	public static MenuConfirm Create(string message, string confirmBtnText, string cancelBtnText, GameObject target, int GUIDepth
	                                 , GUIStyle styleConfirm, VoidFunction ConfirmFunc
	                                 , GUIStyle styleCancel, VoidFunction CancelFunc)
	{
		Engine.GetControll ();
		MenuConfirm instance 	  = target.AddComponent<MenuConfirm> ();
		instance.msgContent       = new GUIContent ( message );
		instance.btnConfimText    = confirmBtnText;
		instance.btnCancelText    = cancelBtnText;
		instance.depth            = GUIDepth;
		instance.styleConfim      = styleConfirm;
		instance.OnConfirm		  = ConfirmFunc;
		instance.styleCancel  	  = styleCancel;
		instance.OnCancel 	      = CancelFunc;
		return instance;
	}
	void Update()
	{
		if(Input.GetButtonDown ("JoystickStart") || Input.GetKeyDown (KeyCode.Space))
			ButtonConfim();
		if(Input.GetButtonDown ("Menu"))
			buttonCancel();
	}
	void OnGUI()
	{
		GUI.skin = Global.activeObj.gameSkin;
		GUI.depth = depth;
		// Fixed 320x240 box centered on screen; on 1024x768 it starts at (352, 264).
		Rect r = new Rect (  (Screen.width - 320) * 0.5f,  (Screen.height - 240) * 0.5f, 320, 240);
		Joystick.SetBox (r);
		GUI.Box (r, lng_confirm);
		Rect textPos = new Rect (r.x + 32, r.y + 54, r.width - 64, 2);
		// линия под название
		GUI.Toggle (textPos, true, string.Empty, GUI.skin.GetStyle("ExpProgress"));
		// Основное сообщение
		textPos.y = r.y + 115 - GUI.skin.label.CalcHeight (msgContent, textPos.width) * 0.5f;
		// Message is centered around r.y+115: a text 40 px tall starts at r.y+95.
		textPos.height = r.height;
		GUI.Label (textPos, msg);

		textPos.width = 120;
		textPos.height = 40;
		textPos.y = r.y + 170;
		// Ok
		GUI.SetNextControlName("confirm" + btnConfimText);
		if( GUI.Button( textPos, btnConfimText, styleConfim) || Joystick.IsButton(textPos, "confirm" + btnConfimText) )
		{
			ButtonConfim();
		}
		// Buttons are 120 wide, so stepping 136 leaves a 16 px gap between them.
		textPos.x += 136;
		// No
		GUI.SetNextControlName("confirm" + btnCancelText);
		if( GUI.Button( textPos, btnCancelText, styleCancel) || Joystick.IsButton(textPos, "confirm" + btnCancelText) )
		{
			buttonCancel();
		}
	}
	void ButtonConfim()
	{
		if (isClosed)
			return;
		DestroyMenu ();
		OnConfirm ();
		SoundMaster.PlayUISound ( Defaults.instance.soundButtonPress );
	}
	public void buttonCancel()
	{
		if (isClosed)
			return;
		DestroyMenu ();
		OnCancel ();
		SoundMaster.PlayUISound ( Defaults.instance.soundButtonUndo );
	}
	void DestroyMenu()
	{
		isClosed = true;
		Engine.FreeControll ();
		Destroy (this);
	}
}
