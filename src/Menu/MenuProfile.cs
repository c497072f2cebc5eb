/*
 * Runs a profile picker drawn with Unity's immediate-mode GUI every frame: each subfolder of the
 * save directory is a profile that the player can select, create (with a 3D head preview) or
 * delete after confirmation. The isNew flag switches between list mode and creation mode.
 * isMessage disables the controls while a MenuInfo or MenuConfirm dialog is open, and the dialog's
 * ButtonMsgOk callback clears it. Choosing a profile, either directly or right after creating it,
 * stores it in Global.profile, saves the config, reloads progress, re-enables the Menu component
 * on the same GameObject and destroys this component.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using static GUI3D;

public class MenuProfile : MonoBehaviour
{
    private string saveDirectory { get { return MenuLoad.saveDirectory; } }
    private Vector2 menuPos;
    private static Vector2 fotoSize = new Vector2(150, 150);
    private static Vector2 buttonSize = new Vector2(260, 40);
    /// <summary>
    /// Vertical step between stacked controls: a 24 px gap plus the 40 px button height, so 64.
    /// </summary>
    private float buttonVertMargin = 24 + buttonSize.y;
    private Vector2 scrollPos = Vector2.zero;
    /// <summary>
    /// Equal to the button height (40) and added on both sides of the list so the scrollbar has
    /// room.
    /// </summary>
    private float scrollWidth = buttonSize.y;
    private bool isMessage = false;
    private string[] profiles;
    private bool isNew = false;
    private string newProfile = ClientSQL.GetTranslate("Имя_игрока", Global.lang);
	/// <summary>
	/// Index into profiles, where -1 means nothing is selected. It gates the OK and Delete buttons,
	/// Return and closing.
	/// </summary>
	private int selectItem = -1;
	/// <summary>
	/// Makes the first click inside the name field clear the default text once; nothing shown
	/// resets it afterwards.
	/// </summary>
	private bool isTextClick;
    /// <summary>
    /// Heads are keyed by name in sorted order, so the fallback in ShowFoto picks them
    /// alphabetically.
    /// </summary>
    private SortedList<string, Head> heads = new SortedList<string, Head>(Head.LoadAllHeads());
    private GUI3DObject heroFoto = null;
    private GUI3DPanel background;
    private GUI3DPanel guiBackLight = null;
    private Head selectedHead = null;

    private string lng_ok = ClientSQL.GetTranslate("Ок");
    private string lng_prifileExist = ClientSQL.GetTranslate("Такой профиль уже есть");
    private string lng_cantCreate = ClientSQL.GetTranslate("Не могу создать профиль");
    private string lng_deleteProfile = ClientSQL.GetTranslate("Удалить профиль");
    private string lng_cancel = ClientSQL.GetTranslate("Отмена");
    private string lng_newProfile = ClientSQL.GetTranslate("Новый профиль");
    private string lng_playersProfiles = ClientSQL.GetTranslate("Выбери профиль");
    private string lng_create = ClientSQL.GetTranslate("Создать");
    private string lng_delete = ClientSQL.GetTranslate("Удалить");

    private void Start()
    {
        background = new GUI3DPanel(Defaults.instance.GUI3DWindow,
            new Rect(Screen.width * 0.5f - 830 * 0.5f, Screen.height * 0.5f - 600 * 0.5f, 830, 630),
            MenuGame.gui3DMenuDepth
            );
        // Makes sure the folder exists before UpdateProfileList calls Directory.GetDirectories,
        // which throws on a missing directory.
        MenuLoad.CheckSaveDirectory();
        UpdateProfileList();
        // When no profiles exist, creation mode opens straight away.
        if (profiles.Length == 0)
            ButtonNewProfile();
    }

    void Update()
    {
        // Return is ignored while a dialog is open. Otherwise it creates the profile in creation
        // mode, or confirms the current selection in list mode.
        if (!isMessage && Input.GetKeyDown(KeyCode.Return))
        {
            if (isNew)
                ButtonCreateProfile();
            else
            {
                if (selectItem > -1)
                    ButtonSelectProfile();
            }
        }

        // The "Menu" input works as back: it cancels creation, or confirms a selected profile.
        if (Input.GetButtonDown("Menu"))
        {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
            ButtonClose();
        }
    }

    /// <summary>
    /// GetDirectories returns full paths, so the savePath prefix is stripped in both its slash and
    /// backslash forms. For example, "Saves/Bob" and "Saves\Bob" both become "Bob" when savePath is
    /// "Saves/".
    /// </summary>
    private void UpdateProfileList()
    {
        profiles = Directory.GetDirectories(saveDirectory);
        string saveDirBackSlash = MenuLoad.savePath;
        saveDirBackSlash = saveDirBackSlash.Replace('/', '\\');
        for (int i = 0; i < profiles.Length; i++)
        {
            profiles[i] = profiles[i].Replace(MenuLoad.savePath, string.Empty);
            profiles[i] = profiles[i].Replace(saveDirBackSlash, string.Empty);
            if (Global.profile == profiles[i])
                selectItem = i;
        }
		List<string> localProfiles = new List<string>();
		int pos = 0;
		foreach (string s in profiles)
		{
			// Entries that still contain '/' were not stripped and are dropped. pos counts only
			// the kept entries, so selectItem indexes the filtered array.
			if (!s.Contains(@"/"))
			{
				localProfiles.Add(s);
				if (Global.profile == s)
					selectItem = pos;
				pos++;
			}
		}
		profiles = localProfiles.ToArray();
    }

    void OnGUI()
    {
        GUI.skin = Global.activeObj.gameSkin;
        // Below 600 px of height the whole GUI is scaled around the screen centre. For example,
        // 480 px gives a scale of 0.8, and the background becomes 664x504, centred.
        if (Screen.height < 600)
        {
            float scale = (float)Screen.height / 600;
            GUIUtility.ScaleAroundPivot(new Vector2(scale, scale), new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
            background.position = new Rect((Screen.width - 830 * scale) * 0.5f, (Screen.height - 600 * scale) * 0.5f, 830 * scale, 630 * scale);
        }
        // Limits joystick navigation to the window area.
        Joystick.SetBox(background.position);

		menuPos = new Vector2(Screen.width / 2 - 400, Screen.height / 2 - 300);
        // The first control sits 270 px right of and 116 px below the top-left corner of the
        // centred 800x600 window.
        Rect rect = new Rect(menuPos.x + 270, menuPos.y + 116, buttonSize.x, buttonSize.y);
        GUI.depth = 1;
        if (isNew)
        {            
            MenuGame.GUIDrawWindowName(lng_newProfile, new Rect(menuPos.x, menuPos.y, 800, 600));
            
            GUI.enabled = !isMessage;
            rect.y += 180;
            // The typed text passes through getFileName on every frame, so newProfile always holds
            // its result.
            newProfile = GUI.TextField(rect, newProfile).getFileName();

            Event ev = Event.current;
            if (!isMessage && ev.type == EventType.KeyDown && ev.keyCode == KeyCode.Return)
                ButtonCreateProfile();

            if (ev.type == EventType.MouseDown && !isTextClick && rect.Contains(ev.mousePosition))
            {
                newProfile = string.Empty;
                isTextClick = true;
            }
            
            rect.y += buttonVertMargin;
            GUI.SetNextControlName("profileOk");
            if (GUI.Button(rect, lng_ok) || Joystick.IsButton(rect, "profileOk"))
            {
                SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                ButtonCreateProfile();
            }

            rect.y += buttonVertMargin;
            GUI.SetNextControlName("profileCancel");
            if (GUI.Button(rect, lng_cancel, GUI.skin.GetStyle("ButtonGreen")) ||
                Joystick.IsButton(rect, "profileCancel"))
            {
                SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
                ButtonCancelCreation();
            }

            rect = new Rect(menuPos.x + 800 - 60, menuPos.y + 25, 40, 40);
            GUI.SetNextControlName("profileClose");
            if (GUI.Button(rect, string.Empty, GUI.skin.GetStyle("Close")) ||
                Joystick.IsButton(rect, "profileClose"))
            {
                SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
                ButtonClose();
            }
        }
        else
        {
            MenuGame.GUIDrawWindowName(lng_playersProfiles, new Rect(menuPos.x, menuPos.y, 800, 600));
            GUI.enabled = !isMessage;
            // The visible area is five rows tall (5 × 64 = 320 px), and the content height is the
            // number of profiles times 64.
            scrollPos = GUI.BeginScrollView(new Rect(rect.x - scrollWidth, rect.y, rect.width + 2 * scrollWidth, buttonVertMargin * 5),
                scrollPos, new Rect(rect.x - scrollWidth, rect.y, rect.width + scrollWidth, buttonVertMargin * profiles.Length));
            for (int i = 0; i < profiles.Length; i++)
            {
                GUI.SetNextControlName("profile" + i);
                // Toggle returns true every frame for the selected row, so the sound plays only
                // when the index changes. Clicking the selected row again leaves it selected.
                if (GUI.Toggle(rect, i == selectItem, profiles[i], GUI.skin.button) ||
                    Joystick.IsButton(rect, "profile" + i))
                {
                    if (selectItem != i)
                        SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                    selectItem = i;
                }
                rect.y += buttonVertMargin;
            }
            GUI.EndScrollView();

            GUIStyle okStyle;
            GUIStyle createStyle;
            // The green highlight goes to OK when profiles exist, and to Create otherwise.
            if (profiles.Length > 0)
            {
                createStyle = GUI.skin.button;
                okStyle = GUI.skin.GetStyle("ButtonGreen");
            }
            else
            {
                createStyle = GUI.skin.GetStyle("ButtonGreen");
                okStyle = GUI.skin.button;
            }
            // The button row sits six list rows below the list top: 116 + 6 × 64 = 500 px under
            // menuPos.
            rect.y = menuPos.y + 116 + buttonVertMargin * 6;
            rect.width = 200;
            // margin = 64 − 40 + 200 = 224, the distance between the left edges of the three
            // 200-wide buttons. rect.x centres the 648 px trio.
            float margin = (buttonVertMargin - rect.height + rect.width);
            rect.x = (Screen.width - margin * 2 - rect.width) * 0.5f;

            GUI.enabled = !isMessage;
            GUI.SetNextControlName("profileSelect");
            // OK and Delete are drawn only when something is selected. Create keeps its middle
            // slot either way.
            if (selectItem > -1)
            {
                if (GUI.Button(rect, lng_ok, okStyle) ||
                    Joystick.IsButton(rect, "profileSelect"))
                {
                    SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                    ButtonSelectProfile();
                }
            }
            rect.x += margin;
            GUI.SetNextControlName("profileCreate");
            if (GUI.Button(rect, lng_create, createStyle) ||
                Joystick.IsButton(rect, "profileCreate"))
            {
                SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                ButtonNewProfile();
            }
            rect.x += margin;
            GUI.SetNextControlName("profileDelete");
            if (selectItem > -1)
            {
                if (GUI.Button(rect, lng_delete, GUI.skin.GetStyle("ButtonRed")) ||
                    Joystick.IsButton(rect, "profileDelete"))
                {
                    SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                    // isMessage blocks input until one of the dialog callbacks runs:
                    // DeleteSelectProfile or ButtonMsgOk.
                    isMessage = true;
                    MenuConfirm.Create(lng_deleteProfile + " " + profiles[selectItem] + "?",
                        lng_delete, gameObject, GUI.depth - 1, DeleteSelectProfile, ButtonMsgOk);
                }
            }

            // In list mode, closing means confirming a profile, so the close button stays disabled
            // without a selection.
            GUI.enabled = selectItem > -1 && !isMessage;
            rect = new Rect(menuPos.x + 800 - 60, menuPos.y + 25, 40, 40);
            GUI.SetNextControlName("profileClose");
            if (GUI.Button(rect, string.Empty, GUI.skin.GetStyle("Close")) ||
                Joystick.IsButton(rect, "profileClose"))
            {
                SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
                ButtonClose();
            }
        }
		GUI.enabled = true;
    }

    void ButtonMsgOk()
    {
        isMessage = false;
    }

    private void ButtonClose()
    {
        if (isNew)
            ButtonCancelCreation();
        else
        {
            if (selectItem >= 0)
                ButtonSelectProfile();
        }
    }

    private void ButtonCreateProfile()
    {
        // A folder that already exists shows an info dialog and creates nothing.
        if (Directory.Exists(MenuLoad.savePath + newProfile))
        {
            isMessage = true;
            MenuInfo.Create(lng_prifileExist, gameObject, GUI.depth - 1, ButtonMsgOk);
        }
        else
        {
            try
            {
                Directory.CreateDirectory(MenuLoad.savePath + newProfile);
            }
            catch (System.Exception err)
            {
                // A failed directory creation shows the exception message and returns, keeping
                // creation mode open.
                isMessage = true;
                MenuInfo.Create(lng_cantCreate + err.Message, gameObject, GUI.depth - 1, ButtonMsgOk);
                return;
            }
            // The order matters. The profile file is written with the chosen head, the preview
            // objects are destroyed, the list is rescanned, and only then is the profile selected.
            // SelectProfile destroys this component.
            HeroItems.CreateNewProfileFile(newProfile, selectedHead);
            ButtonCancelCreation();
            UpdateProfileList();
            SelectProfile(newProfile);
            Menu menu = gameObject.GetComponent<Menu>();
            // Overrides the enabling done in SelectProfile, leaving Menu disabled when
            // CheckIsNewGame returns true.
            menu.enabled = !menu.CheckIsNewGame();
        }
    }

    private void ButtonSelectProfile()
    {
        // Needs a valid selectItem, and every caller checks it before calling.
        SelectProfile(profiles[selectItem]);
    }

    private void SelectProfile(string profileName)
    {
        print("select profile " + profileName);
        Global.profile = profileName;
        ClientSQL.SaveConfigParams();
        HeroItems.ReLoadProgress();
        background.Destroy();
        Menu menu = gameObject.GetComponent<Menu>();
        menu.enabled = true;
        Destroy(this);
    }

    /// <summary>
    /// Deletes the folder recursively. On failure it reopens a message dialog. The list is
    /// rescanned and the selection cleared in both cases.
    /// </summary>
    private void DeleteSelectProfile()
    {
        isMessage = false;
        try
        {
            Directory.Delete(MenuLoad.savePath + profiles[selectItem], true);
        }
        catch (System.Exception err)
        {
            isMessage = true;
            MenuInfo.Create("Can't delete profile " + profiles[selectItem] + " " + err.Message,
                gameObject, GUI.depth - 1, ButtonMsgOk);
        }
        UpdateProfileList();
        selectItem = -1;
    }

    private void ButtonNewProfile()
    {        
        isNew = true;
        // The default name is cut to the text after its last '/'. "New_Profile" has none, so
        // LastIndexOf returns −1, the start index becomes 0 and the whole name is kept.
        newProfile = "New_Profile";
        newProfile = StringUtils.removeSlashesSpaces(newProfile);
        newProfile = newProfile.Substring(
            Mathf.Clamp(newProfile.LastIndexOf('/') + 1, 0, newProfile.Length - 1)
            );

        // The 150x150 head preview is centred 180 px above the screen middle, with a backlight
        // panel placed behind it.
        Rect headRect = new Rect((Screen.width - fotoSize.x) * 0.5f,
            Screen.height * 0.5f - 180, fotoSize.x, fotoSize.y);
        heroFoto = new GUI3DObject(Menu.instance.heroMesh.transform, headRect,
            AlignmentTypes.LowerCenter, MenuGame.gui3DMenuDepth * 0.8f);
        guiBackLight = new GUI3DPanel(Unit.GUIGetSelectBackPos(headRect), MenuGame.gui3DMenuDepth * 0.9f, 
            Global.activeObj.normal3DBack);
        ShowFoto("_Default");
    }

    /// <summary>
    /// Destroys the preview objects made in ButtonNewProfile. It is reached only while isNew is
    /// true, which only ButtonNewProfile sets.
    /// </summary>
    private void ButtonCancelCreation()
    {
        isNew = false;
        heroFoto.Destroy();
        guiBackLight.Destroy();
    }

    private void ShowFoto(string name)
    {
        // If the requested head is missing or null, the first non-null head in key order is used.
        // With no heads at all, the preview is left unchanged.
        if (!heads.TryGetValue(name, out selectedHead) || selectedHead == null)
        {
            Debug.LogWarning("Could not load hero head " + name);
            if (heads.Count > 0)
            {
                foreach (Head head in heads.Values)
                {
                    selectedHead = head;
                    if (selectedHead != null)
                        break;
                }
            }
            else
            {
                Debug.LogError("Could not load any hero head!");
                return;
            }
        }

        // Removes the previous "head" child before cloning the chosen head's "mesh" child. The
        // clone's local transform is reset so it sits at the preview origin at unit scale.
        Transform localHead = heroFoto.transform.FindChild("head");
        if (localHead)
            Destroy(localHead.gameObject);

        localHead = Instantiate(selectedHead.transform.FindChild("mesh")) as Transform;
        localHead.name = "head";
        localHead.parent = heroFoto.transform;
        localHead.localPosition = Vector3.zero;
        localHead.localScale = Vector3.one;
        localHead.localRotation = Quaternion.identity;
    }
}
