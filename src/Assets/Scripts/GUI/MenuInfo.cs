/*
 * Shows a modal message box with one Ok button, added as a component to a target GameObject.
 * Create takes input control through Engine, switches the cursor to an arrow while remembering the
 * previous one, and stores the message and callback. OnGUI redraws the centered box every frame.
 * Ok, a joystick press, or Start, Space or Menu runs OnButtonOk, which calls DestroyMenu to
 * release control and restore the cursor, then invokes OnOk.
 */
using System.Collections;
using UnityEngine;

public class MenuInfo : MonoBehaviour
{
    protected string lng_title = lng_msg;
    protected GUIContent msgContent;
    private Texture2D backCursor;

    public int depth;

    public VoidFunction OnOk;

    private static string lng_msg = ClientSQL.GetTranslate("Сообщение"); 
    private static string lng_ok = ClientSQL.GetTranslate("Ok"); 

    public static MenuInfo Create(string message, GameObject target, int GUIDepth, VoidFunction OkFunc) {
        Engine.GetControll();

        MenuInfo menu = target.AddComponent<MenuInfo>();
        menu.backCursor = Global.cursorCurrent;
        Global.SetCursor(Global.activeObj.curArrow);
        
        menu.msgContent = new GUIContent(message);
        menu.depth = GUIDepth;

        menu.OnOk = OkFunc;

        return menu;
    }

    public static Rect getPos {
        get {
            // A fixed 320x240 box centered on screen; for example, at 1280x720 it sits at x=480,
            // y=240.
            return new Rect((Screen.width - 320) * 0.5f, (Screen.height - 240) * 0.5f, 320f, 240f);
        }
    }

    public static void CreateForTime(string message, float showTime, int GUIDepth) {
        MenuInfo menu = Create(message, Global.activeObj.gameObject, GUIDepth, delegate { });
        // The timed path calls DestroyMenu directly, so OnOk is not invoked when the time runs
        // out.
        menu.StartCoroutine(menu.DestroyMenuAfter(showTime));
    }

    IEnumerator DestroyMenuAfter(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        DestroyMenu();
    }

    protected virtual void OnGUI() {
        GUI.skin = Global.activeObj.gameSkin;
        GUI.depth = depth;

        Rect pos = getPos;
        Joystick.SetBox(pos);
        GUI.Box(pos, lng_title);
        Rect back = new Rect(pos.x + 32, pos.y + 54, pos.width - 64, 2);
        GUI.Toggle(back, true, string.Empty, GUI.skin.GetStyle("ExpProgress"));

        // Centers the message vertically around pos.y + 115 by subtracting half the text height
        // measured at the label width.
        back.y = pos.y + 115 - GUI.skin.label.CalcHeight(msgContent, back.width) * 0.5f;
        back.height = pos.height;
        GUI.Label(back, msg);

        back.height = 40;
        back.y = pos.y + 170;
        GUI.SetNextControlName("info"+lng_ok);
        if (GUI.Button(back, lng_ok, GUI.skin.GetStyle("ButtonGreen")) ||
            Joystick.IsButton(back, "info" + lng_ok))
        {
            OnButtonOk();
        }
    }

    private void OnButtonOk() {
        SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
        // DestroyMenu runs first, so control and cursor are already restored when the callback
        // executes.
        DestroyMenu();
        OnOk();
    }

    private void Update() {
        if (Input.GetButtonDown("JoystickStart") || Input.GetKeyDown(KeyCode.Space) || Input.GetButtonDown("Menu")) {
            OnButtonOk();
        }
    }

    protected virtual void DestroyMenu() {
        Engine.FreeControll();
        Global.SetCursor(backCursor);
        // Removes only this component, leaving the target GameObject in place.
        Destroy(this);
    }

    public string msg {
        get {
            return msgContent.text;
        }
        set {
            msgContent.text = value;
        }
    }
}
