/*
 * Pause menu shown during play. Start takes control, nearly stops time, hides the game GUI and
 * builds a 3D portrait of a random unit. OnGUI draws the menu window with Continue, Load, Options,
 * Feedback and Exit buttons beside that unit's name and description. Load, Options and Feedback
 * add the next menu component and then call DestroyMenuGame, which reverses everything Start did.
 * Exit asks for confirmation and runs ExitLevel as a coroutine. Subclasses reuse the static layout
 * values, GUIDrawWindowName and the close-button helper.
 */
using UnityEngine;
using System.Collections;

public class MenuGame : MonoBehaviour
{
    /// <summary>
    /// Recomputed at the start of every OnGUI; GUIDrawCloseButton reads it, so it is only valid
    /// after OnGUI has run in the frame.
    /// </summary>
    protected static Vector2 menuPos;
    protected GUI3D.GUI3DPanel back;
    protected GUI3D.GUI3DPanel fotoBack;
    protected GUI3D.GUI3DObject foto;
    protected string lng_descr, lng_unitName;
    /// <summary>
    /// True while the exit confirmation is open, which greys out every button of this menu.
    /// </summary>
    private bool isMessage;

    protected static float buttonMargin = 70f;
    public static float windowNameHeight = 70f;
    protected static Vector2 buttonSize = new Vector2(260f, 40f);
    public static float gui3DMenuDepth = 3f;

    private string lng_menu = ClientSQL.GetTranslate("Меню"); 
    private string lng_load = ClientSQL.GetTranslate("Загрузка", Global.lang); 
    private string lng_config = ClientSQL.GetTranslate("Настройки", Global.lang); 
    protected string lng_restore = ClientSQL.GetTranslate("Продолжить", Global.lang);
    private string lng_exit = ClientSQL.GetTranslate("Выход", Global.lang); 
    private string lng_report = ClientSQL.GetTranslate("Отзыв", Global.lang);

    private string lng_msgExit = ClientSQL.GetTranslate("Вы действительно хотите выйти из игры?");

    private string lng_showHelp = ClientSQL.GetTranslate("Показать обучение");

    protected virtual void Start() {
        Engine.GetControll();
        SetPauseState(true);

        Engine.isShowGUI = false;
        Global.SetCursor(Global.activeObj.curArrow);

        CreateFoto();
    }

    /// <summary>
    /// Makes up to 10 random picks from Engine.activeUnits, keeping the first that is not a boss,
    /// not a Hero and has a collider. If none qualifies it uses the "Dwarf4_2blaster2" etalon,
    /// loading its translations and facing it up.
    /// </summary>
    protected void CreateFoto() {
        Unit foundUnit = null;
        int iteration = 0;
        do {
            foundUnit = Engine.activeUnits[Random.Range(0, Engine.activeUnits.Count)];
            if (foundUnit.team != TeamTypes.Boss && !(foundUnit is Hero) && foundUnit.collider) {
                break;
            }
        } while (++iteration < 10);

        // The counter reaches 10 only when no pick passed the check, because a successful pick
        // breaks out before the increment.
        if (iteration >= 10) {
            foundUnit = Serializer.GetUnitEtalon("Dwarf4_2blaster2");
            foundUnit.LoadTranslates();
            foundUnit.startObjectDirection = Vector3.up;
        }

        CreateFoto(foundUnit);
    }

    /// <summary>
    /// The unit needs child transforms named "mesh" and "ceil". The window backdrop is an 830x630
    /// panel centred on screen.
    /// </summary>
    protected void CreateFoto(Unit unit) {
        back = new GUI3D.GUI3DPanel(Defaults.instance.GUI3DWindow, new Rect(Screen.width/2 - 415, Screen.height/2 - 300, 830, 630), gui3DMenuDepth);
        Renderer meshRend = unit.transform.FindChild("mesh").renderer;
        Renderer ceilRend = unit.transform.FindChild("ceil").renderer;
        lng_descr = unit.lng_desc;
        lng_unitName = unit.lng_name + ":";
        // Shorter meshes get a bigger frame: height 0.6 gives margin 0.2 and radius 240, while
        // height 1.4 gives margin -0.2 and radius 160. The back plate below is shifted by 200 *
        // margin, here +40 or -40 px.
        float margin = (1f - meshRend.bounds.size.y)*(0.5f);
        float radius = (200f) * (1f + margin);
        foto = new GUI3D.GUI3DObject(meshRend.transform, new Rect((Screen.width - radius) * 0.5f - 160, Screen.height * 0.5f - (radius) + 45, radius, radius), GUI3D.AlignmentTypes.LowerCenter, gui3DMenuDepth * 0.8f);
        // The StartRRotate component is removed from the portrait before its rotation is set from
        // the unit's start direction.
        Destroy(foto.transform.GetComponent<StartRRotate>());
        foto.transform.localRotation = Quaternion.LookRotation(unit.startObjectDirection);

        // A copy of the ceil renderer is placed under the portrait at zero offset and unit scale,
        // switched to an unlit transparent shader and turned to follow the portrait's parent
        // forward.
        Transform ceil = Instantiate(ceilRend.transform) as Transform;
        ceil.parent = foto.transform;
        ceil.renderer.material.shader = Shader.Find("Unlit/Transparent");
        ceil.localPosition = Vector3.zero;
        ceil.localScale = Vector3.one;
        ceil.localRotation = Quaternion.LookRotation(foto.transform.InverseTransformDirection(foto.transform.parent.TransformDirection(Vector3.forward)), foto.transform.InverseTransformDirection(Vector3.up));


        foreach (ParticleSystem parts in foto.transform.GetComponentsInChildren<ParticleSystem>()) {
            Destroy(parts);
        }
        foto.transform.renderer.material.color = Color.white;
        // This RotateAround overload takes radians, hence Deg2Rad: the model is tilted -30° around
        // its own forward axis, then -10° around the camera's right axis.
        foto.transform.RotateAround(foto.transform.forward, -30 * Mathf.Deg2Rad);
        foto.transform.RotateAround(Camera.main.transform.right, -10f * Mathf.Deg2Rad);

        Rect backPos = Unit.GUIGetSelectBackPos(foto.position);
        backPos.y += 200f * margin;
        fotoBack = new GUI3D.GUI3DPanel(backPos, gui3DMenuDepth * 0.9f, Global.activeObj.normal3DBack);
    }

    /// <summary>
    /// Valid only after CreateFoto has filled all three objects.
    /// </summary>
    protected void DestroyFoto() {
        back.Destroy();
        foto.Destroy();
        fotoBack.Destroy();
    }

    protected virtual void OnGUI() {
        GUI.depth = 0;
        GUI.skin = Global.activeObj.gameSkin;

        // The backdrop panel is resized to match the scaled GUI, e.g. scale 0.8 gives 664x504
        // centred; this is skipped in joystick-mouse mode.
        if (Screen.height < 600 && !Joystick.isJoystickMouse) {
            float scale = Screen.height / 600f;
            GUIUtility.ScaleAroundPivot(new Vector2(scale, scale), new Vector2 (Screen.width * 0.5f, Screen.height * 0.5f));
            back.position = new Rect((Screen.width - 830f * scale)*0.5f, (Screen.height - 600f * scale)*0.5f, 830f*scale, 630f * scale);
        }

        GUI.enabled = !isMessage;
        
        menuPos = new Vector2(Screen.width/2 - 400, Screen.height/2 - 300);

        Rect pos = new Rect(menuPos.x, menuPos.y, 800, 600);
        GUIDrawWindowName(lng_menu, pos);

        // Continue is disabled once the hero's lifePart is 0 or less, the same condition CloseMenu
        // checks.
        GUI.enabled = Hero.activeHero.lifePart > 0 && !isMessage;

        pos = new Rect(menuPos.x + 452, menuPos.y + 132, buttonSize.x, buttonSize.y);
        GUI.SetNextControlName("menu" + lng_restore);
        if (GUI.Button(pos, lng_restore, GUI.skin.GetStyle("ButtonGreen")) ||
            Joystick.IsButton(pos, "menu" + lng_restore))
        {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
            // Returning right after teardown stops the rest of this frame's GUI from drawing with
            // the component already destroyed.
            DestroyMenuGame();
            return;
        }

        GUI.enabled = !isMessage;
        pos.y += buttonMargin;
        GUI.SetNextControlName("menu" + lng_load);
        if (GUI.Button(pos, lng_load) ||
            Joystick.IsButton(pos, "menu" + lng_load))
        {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
            // The next menu is added before this one is destroyed, so the game object always
            // carries a menu component.
            gameObject.AddComponent<MenuLoad>();
            DestroyMenuGame();
            return;
        }

        pos.y += buttonMargin;
        GUI.SetNextControlName("menu" + lng_config);
        if (GUI.Button(pos, lng_config) ||
            Joystick.IsButton(pos, "menu" + lng_config))
        {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
            gameObject.AddComponent<MenuOptions>();
            DestroyMenuGame();
            return;
        }

        pos.y += buttonMargin;
        GUI.SetNextControlName("menu" + lng_report);
        if (GUI.Button(pos, lng_report) ||
            Joystick.IsButton(pos, "menu" + lng_report))
        {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
            ButtonReport();
        }

        pos.y += buttonMargin;
        GUI.SetNextControlName("menu" + lng_exit);
        if (GUI.Button(pos, lng_exit, GUI.skin.GetStyle("ButtonRed")) ||
            Joystick.IsButton(pos, "menu" + lng_exit))
        {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
            isMessage = true;
            // The coroutine runs on Engine.activeObject because ExitLevel destroys this component,
            // and Unity stops coroutines owned by a destroyed behaviour. Cancelling only clears
            // isMessage.
            MenuConfirm.Create(lng_msgExit, lng_exit, gameObject, GUI.depth - 1,
                new VoidFunction(delegate {
                    Engine.activeObject.StartCoroutine(ExitLevel());
                }),
                new VoidFunction(delegate { isMessage = false; }));
        }

        pos = new Rect(menuPos.x + 70, menuPos.y + 385, 330f, 170f);
        GUI.Label(pos, lng_unitName);
        pos.y += 42f;
        GUI.Label(pos, lng_descr, GUI.skin.GetStyle("UnitParamsLeft"));

        // Editor-only debugging: a difficulty selector and a list of achievement progress for
        // entries that are not info and whose first showProgress value is above 2.
        if (Application.isEditor) {
            Global.difficultLevel = (DifficultTypes)GUI.SelectionGrid(new Rect(menuPos.x + 20, menuPos.y + 20, 300f, 40f), (int)Global.difficultLevel, System.Enum.GetNames(typeof(DifficultTypes)), 3);

            pos = new Rect(menuPos.x + 20f, menuPos.y + 80f, 300f, 40f);
            foreach (Achieve achieve in Achievements.current.Values) {
                if (achieve.type != Achieve.AchieveTypes.info && achieve.showProgress[0] > 2) {
                    GUI.Label(pos, achieve.name + " " + (achieve.progress + achieve.accumulation.Count) + " (" + achieve.showProgress[0] + ',' + achieve.showProgress[1] + ',' + achieve.showProgress[2] + ')');
                    pos.y += 20f;
                }
            }
        }
    }

    /// <summary>
    /// Places the close button in the top-right corner of the 800-wide window at menuPos.
    /// </summary>
    protected void GUIDrawCloseButton() {
        GUI.SetNextControlName("menuClose");
        Rect pos = new Rect(menuPos.x + 800 - 60, menuPos.y + 23, 40, 40);
        if (GUI.Button(pos, string.Empty, GUI.skin.GetStyle("Close")) ||
            Joystick.IsButton(pos, "menuClose"))
        {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
            CloseMenu();
        }
    }

    /// <summary>
    /// Draws a full-screen box behind the window and registers that area with Joystick.SetBox. It
    /// then draws the titled window and a 2 px ExpProgress toggle as a divider at windowNameHeight
    /// below the top.
    /// </summary>
    public static void GUIDrawWindowName(string name, Rect pos) {
        //разделитель окон
        GUI.Box(new Rect(0f, 0f, Screen.width, Screen.height), string.Empty, GUI.skin.scrollView);
        Joystick.SetBox(new Rect(0f, 0f, Screen.width, Screen.height));
        GUI.Box(pos, name, GUI.skin.window);
        GUI.Toggle(new Rect(pos.x + 270f, pos.y + windowNameHeight, buttonSize.x, 2), true, string.Empty, GUI.skin.GetStyle("ExpProgress"));
    }

    /// <summary>
    /// Does nothing while the hero's lifePart is 0 or less, so the menu cannot be dismissed after
    /// death.
    /// </summary>
    public virtual void CloseMenu() {
        if (Hero.activeHero.lifePart > 0) {
            DestroyMenuGame();
        }
    }

    /// <summary>
    /// Saves the current game through Engine.SaveCurrent before quitting the application.
    /// </summary>
    private void ExitGame() {
        Engine.SaveCurrent();
        print("Application quit");
        Application.Quit();
    }

    /// <summary>
    /// DestroyMenuGame first restores timeScale to 1, so the fade wait runs in normal time.
    /// Progress is saved only if the hero is still alive, then MainMenu is loaded.
    /// </summary>
    IEnumerator ExitLevel() {
        DestroyMenuGame();
        GUIBigLabel.Show(0f, ClientSQL.GetTranslate("Загрузка"), false);
        FadeOutIn fadeEffect = (Instantiate(Defaults.instance.fadeEffect) as FadeOutIn);
        fadeEffect.isPlayOut = false;
        yield return new WaitForSeconds(fadeEffect.playTime);

        if (Hero.activeHero.lifePart > 0) {
            Engine.SaveCurrent();
        }
        Application.LoadLevel("MainMenu");
    }

    /// <summary>
    /// Tears this menu down before adding MenuFeedback, whose Start takes control again.
    /// </summary>
    private void ButtonReport() {
        DestroyMenuGame();
        gameObject.AddComponent<MenuFeedback>();
    }

    /// <summary>
    /// Reverses Start: releases control, unpauses, shows the game GUI, removes the portrait and
    /// destroys the component.
    /// </summary>
    private void DestroyMenuGame() {
        Engine.FreeControll();
        SetPauseState(false);
        Engine.isShowGUI = true;
        DestroyFoto();
        Destroy(this);
    }

    /// <summary>
    /// Time is slowed to 0.01 rather than stopped. fixedDeltaTime is scaled with it (0.02 * 0.01 =
    /// 0.0002), so physics still steps about 50 times per real second.
    /// </summary>
    public static void SetPauseState(bool isPause) {
        if (isPause)
            Time.timeScale = 0.01f;
        else
            Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
    }
}
