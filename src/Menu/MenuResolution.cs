/*
 * Runs a screen-resolution menu that applies each choice at once and reverts it unless the player
 * confirms. Create attaches the component, takes input control and swaps the cursor. Start turns
 * the supported resolutions into grid labels and finds the current one. Each resolution or
 * windowed-mode change in OnGUI first starts ConfirmNewRes with the old settings and then applies
 * the new ones. The OK button, the close button and the Start, Space or Menu keys all go through
 * OnButtonOk, which tears the menu down and then calls OnOk.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class ResolutionHelper
{
    /// <summary>
    /// Builds the grid label as width, "x", height, ":" and refresh rate, e.g. "1920x1080:60".
    /// </summary>
    public static string Print(this Resolution res)
    {
        return res.width + "x" + res.height + ":" + res.refreshRate;
    }
}

public class MenuResolution : MonoBehaviour
{
    /// <summary>
    /// Number of one-second countdown ticks before an unconfirmed change is reverted.
    /// </summary>
    private static int timeToConfirm = 10;
    private static string lng_title = ClientSQL.GetTranslate("Разрешение экрана");
    private static string lng_ok = ClientSQL.GetTranslate("Ok");
    private static string lng_isWindowed = ClientSQL.GetTranslate("Оконный режим");
    private static string lng_resIsOk = ClientSQL.GetTranslate("Подтвердите что вы видите это сообщение.");
    /// <summary>
    /// The leading newline and the spaces let the countdown read as message, new line, remaining
    /// label, number and seconds label.
    /// </summary>
    private static string lng_timeToRestore = "\n" + ClientSQL.GetTranslate("Осталось времени") + " ";
    private static string lng_seconds = " " + ClientSQL.GetTranslate("сек") + ".";

    /// <summary>
    /// An 800x600 window centred on screen, e.g. on 1920x1080 it starts at x 560 and y 240.
    /// </summary>
    public static Rect getPos { get { return new Rect((Screen.width - 800) * 0.5f, (Screen.height - 600) * 0.5f, 800, 600); } }
    /// <summary>
    /// Set false while a confirmation is open, so the menu cannot be changed again until the player
    /// answers.
    /// </summary>
    private bool isEnabled = true;
    private Texture2D backCursor;

    private string[] resNames;
    /// <summary>
    /// Index shared by supportedReses and resNames; it stays 0 if the current resolution is not in
    /// the list.
    /// </summary>
    private int currentResNumber;
    
    private List<Resolution> supportedReses;
    public int depth;
    public VoidFunction OnOk;

    /// <summary>
    /// Saves the active cursor so that DestroyMenu can restore it after the menu shows the arrow.
    /// </summary>
    public static MenuResolution Create(GameObject target, int GUIDepth, VoidFunction OkFunc)
    {
        Engine.GetControll();
        MenuResolution scrRes = target.AddComponent<MenuResolution>();
        scrRes.backCursor = Global.cursorCurrent;
        Global.SetCursor(Global.activeObj.curArrow);
        scrRes.depth = GUIDepth;
        scrRes.OnOk = OkFunc;        
        return scrRes;
    }
    
    private IEnumerator DestroyMenuAfter(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        DestroyMenu();
    }

    private void Start()
    {
        supportedReses = SetScreenResolution.GetSupportedResesList();
        print("Supported reses count " + supportedReses.Count);
       
        // resNames is parallel to supportedReses, so a grid index picks the matching Resolution
        // directly.
        resNames = new string[supportedReses.Count];
        int pos = 0;
        Resolution currentRes = SetScreenResolution.GetCurrentResolution();
        foreach (Resolution r in supportedReses)
        {
            resNames[pos] = r.Print();
            // If several entries match, the last match wins.
            if (SetScreenResolution.IsResEqual(currentRes, r))
                currentResNumber = pos;
            pos++;
        }
    }

    private void OnGUI()
    {
        GUI.skin = Global.activeObj.gameSkin;
        GUI.depth = depth;
        GUI.enabled = isEnabled;

        if (Screen.height < 600)
        {
            // E.g. a height of 480 gives a scale of 0.8 about the screen centre, so the 600-high
            // layout still fits.
            float scale = (float)Screen.height / 600;
            GUIUtility.ScaleAroundPivot(new Vector2(scale, scale), new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
        }

		Rect rect = getPos;

        // The backdrop is 15 pixels wider on each side than the window and uses a sub-rectangle of
        // the GUI atlas in normalized coordinates.
        GUI.DrawTextureWithTexCoords(new Rect(rect.x - 15, rect.y, 830, 630), Defaults.instance.GUIAtlas,
            new Rect(0, 0.38476562f, 0.8105469f, 0.6152344f));

        MenuGame.GUIDrawWindowName(lng_title, rect);

        GUI.SetNextControlName("menuClose");
        Rect pos = new Rect(rect.x + 800 - 60, rect.y + 23, 40, 40);
        if (GUI.Button(pos, string.Empty, GUI.skin.GetStyle("Close")) || Joystick.IsButton(pos, "menuClose"))
        {
            OnButtonOk();
            SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
        }

        //resolutions
        pos = new Rect(rect.x + 60, rect.y + 120, rect.width - 60 * 2, 280);
        // Column count is the number of resolutions over six, rounded up, e.g. 14 resolutions give
        // 3 columns.
        int resNumber = Joystick.SelectionGrid(pos, currentResNumber, resNames, Mathf.CeilToInt(resNames.Length / 6f), "resolutions");
        if (resNumber != currentResNumber)
        {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
            // Started before SetResolution and before currentResNumber moves, so the coroutine
            // captures the old resolution and fullscreen state to revert to.
            StartCoroutine(ConfirmNewRes(GUI.depth - 1, supportedReses[currentResNumber], Screen.fullScreen));
            Screen.SetResolution(supportedReses[resNumber].width, supportedReses[resNumber].height, Screen.fullScreen);
            currentResNumber = resNumber;
        }

        //fullScreen
        float width;
        // The same variable receives both the min and max outputs, so it ends up holding the max
        // width.
        GUI.skin.GetStyle("MenuLabel").CalcMinMaxWidth(new GUIContent(lng_isWindowed), out width, out width);

        // Centres the label, a 20-pixel gap and the 40-pixel toggle as one group.
        pos = new Rect((Screen.width - width - 20 - 40) * 0.5f, rect.y + 450, width, 64);
        GUI.Label(pos, lng_isWindowed, GUI.skin.GetStyle("MenuLabel"));
        pos = new Rect(pos.xMax + 20,
            pos.y - 12, 40, 40);
        GUI.SetNextControlName("resWindowed");
        // True when the toggle returns a value different from the current windowed state, meaning
        // it was clicked, or when the joystick presses it.
        if (!Screen.fullScreen != GUI.Toggle(pos, !Screen.fullScreen, string.Empty) || 
            Joystick.IsButton(pos, "resWindowed"))
        {
            // The sound is chosen from the state before the switch.
            if (!Screen.fullScreen)
                SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
            else
                SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
            StartCoroutine(ConfirmNewRes(GUI.depth - 1, supportedReses[currentResNumber], Screen.fullScreen));
            ChangeFullScreen();
        }

        //ok
        rect = new Rect(rect.x + 800 * 0.5f - 260 * 0.5f, rect.y + 517, 260, 40);
        GUI.SetNextControlName("resOk");
        if (GUI.Button(rect, lng_ok, GUI.skin.GetStyle("ButtonGreen")) || Joystick.IsButton(rect, "resOk"))
        {
            OnButtonOk();
        }
    }

    /// <summary>
    /// If the current resolution is in the supported list, only the fullscreen flag flips.
    /// Otherwise it falls back to Screen.currentResolution and moves the grid selection to it if it
    /// is listed.
    /// </summary>
    private void ChangeFullScreen()
    {
        Resolution currRes = SetScreenResolution.GetCurrentResolution();
        bool canChangeFullScreen = false;

        foreach (Resolution item in supportedReses)
        {
            if (SetScreenResolution.IsResEqual(item, currRes))
            {
                Screen.SetResolution(currRes.width, currRes.height, !Screen.fullScreen);
                canChangeFullScreen = true;
                break;
            }
        }
        
        if (!canChangeFullScreen)
        {
            int pos = 0;
            foreach (Resolution item in supportedReses)
            {
                if (SetScreenResolution.IsResEqual(item, Screen.currentResolution))
                {
                    currentResNumber = pos;
                    break;
                }
                pos++;
            }
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, !Screen.fullScreen);
        }
    }

    /// <summary>
    /// The confirm delegate only re-enables the menu. The cancel delegate restores prevRes and the
    /// old fullscreen flag, finds prevRes again in the list and re-enables the menu.
    /// </summary>
    private IEnumerator ConfirmNewRes(int guiDepth, Resolution prevRes, bool isPrevFullScreen)
    {
        isEnabled = false;
        MenuConfirm confirm = MenuConfirm.Create(lng_resIsOk, lng_ok, gameObject, guiDepth,
            delegate { isEnabled = true; },
            delegate { Screen.SetResolution(prevRes.width, prevRes.height, isPrevFullScreen); currentResNumber = supportedReses.IndexOf(prevRes); isEnabled = true; });
        int times = 0;
        // A destroyed Unity object tests false, so the loop stops as soon as the player answers.
        // The message counts down 10, 9, … 1.
        while (confirm && times < timeToConfirm)
        {
            confirm.msg = lng_resIsOk + lng_timeToRestore + (timeToConfirm - times) + lng_seconds;
            times++;
            // WaitForSeconds counts scaled time, so waiting Time.timeScale seconds is about one
            // real second while timeScale is above zero.
            yield return new WaitForSeconds(Time.timeScale);
        }
        // The time ran out without an answer, so the change is reverted through the cancel path.
        if (confirm)
            confirm.buttonCancel();
    }

	/// <summary>
	/// Destroy only takes effect at the end of the frame, so OnOk still runs after DestroyMenu.
	/// </summary>
	private void OnButtonOk()
	{
        SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
		DestroyMenu();
        OnOk.Invoke();
	}

    private void Update()
    {
        if (Input.GetButtonDown("JoystickStart") || Input.GetKeyDown(KeyCode.Space) 
            || Input.GetButtonDown("Menu"))
        {
            OnButtonOk();
        }
    }

    /// <summary>
    /// Removes only this component; the GameObject stays.
    /// </summary>
    protected virtual void DestroyMenu()
    {
		Engine.FreeControll();
		Global.SetCursor(backCursor);
		Destroy(this);
    }
}
