/*
 * Runs the load menu, both inside a level and from the main menu, depending on whether an Engine
 * component sits on the same object. Start lists the current profile's save files and maps each
 * bare name to its path. It also builds button labels that carry each save's turn progress and
 * orders the checkpoint, level-start and chapter saves by that progress. OnGUI draws these buttons
 * and asks for confirmation before LoadFrom hands a file to Engine.LoadFrom. The new-game path
 * runs ButtonNewGame, then QuestShowHelp, then StartHelpLevel and the StartLevel0 coroutine.
 * DestroyMenu undoes what Start set up: control, GUI visibility, pause and the preview photo.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class MenuLoad : MenuGame
{
    /// <summary>
    /// Same folder without the trailing slash, e.g. "save/" becomes "save", for the Directory
    /// calls.
    /// </summary>
    public static string saveDirectory { get { return savePath.TrimEnd('/'); } }
    public static string savePath { get { return (Application.platform == RuntimePlatform.IPhonePlayer ? "Bravada.app/save/" : (Application.platform == RuntimePlatform.Android ? "/sdcard/Bravada/save/" : "save/")); } }

    /// <summary>
    /// Creation failure is only logged, so callers that then read the folder can still fail.
    /// </summary>
    public static void CheckSaveDirectory()
    {
        if (!Directory.Exists(saveDirectory))
        {
            try { Directory.CreateDirectory(saveDirectory); }
            catch (System.Exception ex)
            {
                Debug.LogError("Error! Can't create " + saveDirectory + " directory. " + ex.Message);
            }
        }
    }

    private int guiDepth;

    private string lng_load = ClientSQL.GetTranslate("Загрузка");
    private string lng_continue = ClientSQL.GetTranslate("Продолжить");
    private string lng_undoTurn = ClientSQL.GetTranslate("Ход назад");
    private string lng_checkPoint = ClientSQL.GetTranslate("Чекпоинт");
    private string lng_levelStart = ClientSQL.GetTranslate("Начало уровня");
    private string lng_chapterStart = ClientSQL.GetTranslate("Начало Главы");
    private string lng_newGame = ClientSQL.GetTranslate("Новая игра");
    private string lng_msgLoad = ClientSQL.GetTranslate("Вы действительно хотите загрузить") + " ";
    private string lng_msgNewGame = ClientSQL.GetTranslate("Новая игра приведет к потере текущего прогресса!");
    private string lng_msgShowHelp = ClientSQL.GetTranslate("Хотите пройти обучение?");
    private string lng_ok = ClientSQL.GetTranslate("Ok");
    private string lng_new = ClientSQL.GetTranslate("Новая");
    private string lng_cancel = ClientSQL.GetTranslate("Отмена");
    private string lng_turn = ClientSQL.GetTranslate("ход") + " ";

    private bool isGameMenu = true;
    private Dictionary<string, string> saves = new Dictionary<string, string>();
    /// <summary>
    /// Keys are progress values, so iterating Values yields the most advanced save first.
    /// </summary>
    private SortedList<int, string> sortedSaves = new SortedList<int, string>(new SortIntDescending());

    private class SortIntDescending : IComparer<int>
    {
        int IComparer<int>.Compare(int a, int b)
        {
            // Negated difference puts larger keys first: Compare(5, 3) is -2, so 5 sorts before 3.
            return b - a;
        }
    }

    private Dictionary<string, string> saveButtonNames = new Dictionary<string, string>();

    protected override void Start()
    {
        Engine.GetControll();
        Engine.isShowGUI = false;
        SetPauseState(true);
        Global.SetCursor(Global.activeObj.curArrow);
        // An Engine on this object means the menu was opened during play, not from the main menu.
        isGameMenu = GetComponent<Engine>() != null;
        if (isGameMenu)
            CreateFoto();
        else
        {
            // create static picture from random unit selected
            SetPauseState(false);
            Unit unit = Menu.instance.showMeshes[Random.Range(0, Menu.instance.showMeshes.Length)].GetComponent<Unit>();
            unit.startObjectDirection = Vector3.up;
            unit.LoadTranslates();
            CreateFoto(unit);
        }

        // Each file becomes an entry keyed by its bare name, e.g. "save/Player/check.dat" with
        // profile "Player" loses its last four characters and then "save/Player" and "/", leaving
        // "check".
        string[] files = Directory.GetFiles(savePath + Global.profile);
        foreach (string file_ in files)
        {
            string file = file_.Replace("\\", "/");
            string saveName = file;
            saveName = saveName.Substring(0, saveName.Length - 4);
            saveName = saveName.Replace(savePath + Global.profile, string.Empty);
            saveName = saveName.Replace("/", string.Empty);
            print(saveName);
            // Dictionary.Add throws if two files reduce to the same bare name.
            saves.Add(saveName, file);
        }
        AddToSortedList("check", lng_checkPoint);
        AddToSortedList("levelStart", lng_levelStart);
        AddToSortedList("chapter", lng_chapterStart);
        // The continue save gets a label but stays out of sortedSaves, because OnGUI draws it
        // separately.
        if (saves.ContainsKey("save")) saveButtonNames.Add("save", lng_continue + " (" + lng_turn + Engine.GetProgressFromFile(saves["save"]) + ')');
    }

    /// <summary>
    /// Registers one known save kind only if its file was found, labelling it with its stored turn.
    /// </summary>
    private void AddToSortedList(string saveName, string buttonName)
    {
        if (saves.ContainsKey(saveName))
        {
            int progress = Engine.GetProgressFromFile(saves[saveName]);
            saveButtonNames.Add(saveName, buttonName + " (" + lng_turn + progress + ')');
            while (sortedSaves.ContainsKey(progress)) progress--;
            sortedSaves.Add(progress, saveName);
        }
    }

    protected override void OnGUI()
    {
        GUI.depth = guiDepth;
        GUI.skin = Global.activeObj.gameSkin;
        // for low resolutions
        if (Screen.height < 600 && !Joystick.isJoystickMouse)
        {
            float k = Screen.height / 600f;
            GUIUtility.ScaleAroundPivot(new Vector2(k, k), new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
            back.position = new Rect((Screen.width - 830 * k) * 0.5f, (Screen.height - 600 * k) * 0.5f, 830 * k, 630 * k);
        }

        // Centres an 800x600 window whatever the scale.
        menuPos = new Vector2(Screen.width / 2 - 400, Screen.height / 2 - 300);
        Rect menu = new Rect(menuPos.x, menuPos.y, 800, 600);
        GUIDrawWindowName(lng_load, menu);

        menu = new Rect(menuPos.x + 452 - 30, menuPos.y + 132, buttonSize.x + 60, buttonSize.y);

        if (isGameMenu)
        {
            // With a living hero the undo row is skipped, and moving up one margin lets the first
            // load button take its place.
            if (Hero.activeHero && Hero.activeHero.lifePart > 0) menu.y -= buttonMargin;
            else
            {
                // Undoing a turn is enabled only while at least one TurnBack consumable remains.
                GUI.enabled = Consumes.GetCountOf(ConsumeTypes.TurnBack) > 0;
                GUI.SetNextControlName("load" + lng_undoTurn);
                // The label shows the turn that undoing returns to.
                if (GUI.Button(menu, lng_undoTurn + '(' + (Engine.forwardTurnNumber - 1) + ')', GUI.skin.GetStyle("ButtonGreen")) || Joystick.IsButton(menu, "load" + lng_undoTurn))
                    Consumes.instance.ButtonUseConsume(Consumes.instance.showParams[(int)ConsumeTypes.TurnBack]);
                GUI.enabled = true;
            }
        }
        else
        {
            GUIDrawCloseButton();
            GUI.SetNextControlName("loadSave");
            if (saves.ContainsKey("save"))
            {
                // The continue save loads at once, without the confirmation the other saves get.
                if (GUI.Button(menu, saveButtonNames["save"], GUI.skin.GetStyle("ButtonGreen")) || Joystick.IsButton(menu, "loadSave"))
                {
                    SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                    LoadFrom(saves["save"]);
                }
            }
        }

        // load buttons
        string buttonName = string.Empty;
        foreach (string saveName in sortedSaves.Values)
        {
            menu.y += buttonMargin;
            buttonName = saveButtonNames[saveName];
            // Control names let Joystick.IsButton find and trigger the same button for gamepad
            // navigation.
            GUI.SetNextControlName("load" + buttonName);
            if (GUI.Button(menu, buttonName) || Joystick.IsButton(menu, "load" + buttonName))
            {
                // Copied into a local so each confirmation closure loads the file of its own
                // button.
                string fileName = saves[saveName];
                SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                // The lower depth draws the dialog above this menu.
                MenuConfirm.Create(lng_msgLoad + buttonName + '?', lng_load, gameObject, GUI.depth - 1,
                    () => { LoadFrom(fileName); },
                    () => { Global.NoAction(); });
            }
        }
        // button status
        menu.y += buttonMargin * 2;
        if (isGameMenu)
        { // cancel
            GUI.SetNextControlName("load" + lng_cancel);
            if (GUI.Button(menu, lng_cancel, GUI.skin.GetStyle("ButtonRed")) || Joystick.IsButton(menu, "load" + lng_cancel))
            {
                SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
                CloseMenu();
            }
        }
        else
        { // new game
            GUI.SetNextControlName("load" + lng_newGame);
            if (GUI.Button(menu, lng_newGame, GUI.skin.GetStyle("ButtonRed")) || Joystick.IsButton(menu, "load" + lng_newGame))
            {
                SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                ButtonNewGame();
            }
        }
        GUI.enabled = true;
        // Show Unit's name and description
        menu = new Rect(menuPos.x + 70, menuPos.y + 385, 330, 170);
        GUI.Label(menu, lng_unitName);
        menu.y += 42;
        GUI.Label(menu, lng_descr, GUI.skin.GetStyle("UnitParamsLeft"));
    }

    private void LoadFrom(string fileName)
    {
        print("Load from file " + fileName);
        // On failure an info box appears and the menu stays open; only a successful load removes
        // it.
        if (!Engine.LoadFrom(fileName))
        {
            MenuInfo.Create(ClientSQL.GetTranslate("Can''t load from") + " " + fileName, gameObject, guiDepth - 1, () => { });
        }
        else
            DestroyMenu();
    }

    private void ButtonNewGame()
    {
        // Confirmation is asked only when progress could be lost: during play or when a chapter
        // save exists.
        if (isGameMenu || saves.ContainsKey("chapter"))
        {
            MenuConfirm.Create(lng_msgNewGame, lng_new, gameObject, GUI.depth - 1,
                () => { QuestShowHelp(); },
                () => { Global.NoAction(); });
        }
        else
        {
            QuestShowHelp();
        }
    }

    private void QuestShowHelp()
    {
        // With a chapter save the player chooses tutorial or intro; declining loads the
        // ComicsIntro scene. Without one the tutorial level starts directly.
        if (saves.ContainsKey("chapter"))
        {
            MenuConfirm.Create(lng_msgShowHelp, lng_ok, gameObject, GUI.depth - 1,
                () => { StartHelpLevel(); },
                () => { DestroyMenu(); Application.LoadLevel(LevelTypes.ComicsIntro.ToString()); });
        }
        else
        {
            StartHelpLevel();
        }
    }

    private void StartHelpLevel()
    {
        DestroyMenu();
        // The coroutine runs on Menu.instance because this component is destroyed, which would
        // stop coroutines started on it.
        Menu.instance.StartCoroutine(StartLevel0());
    }

    /// <summary>
    /// Forces easy difficulty, blocks loading from a stream, waits out the fade, then loads Level0.
    /// </summary>
    public static IEnumerator StartLevel0()
    {
        Global.difficultLevel = DifficultTypes.Easy;
        Engine.DoNotLoadFromStream();
        GUI3DText.currentShow = 10;
        GUIBigLabel.Show(0f, ClientSQL.GetTranslate("Загрузка"), false);
        FadeOutIn fadeEffect = Instantiate(Defaults.instance.fadeEffect) as FadeOutIn;
        fadeEffect.isPlayOut = false;
        yield return new WaitForSeconds(fadeEffect.playTime);
        print("load Level 0");
        Application.LoadLevel(LevelTypes.Level0.ToString());
    }

    /// <summary>
    /// Returns to whichever menu opened this one: a fresh MenuGame during play, or the main Menu's
    /// GUI.
    /// </summary>
    public override void CloseMenu()
    {
        DestroyMenu();
        if (isGameMenu)
        {
            gameObject.AddComponent<MenuGame>();
        }
        else
        {
            gameObject.GetComponent<Menu>().isShowGUI = true;
        }
    }

    private void DestroyMenu()
    {
        Engine.FreeControll();
        Engine.isShowGUI = true;
        SetPauseState(false);
        DestroyFoto();
        Destroy(this);
    }
}
