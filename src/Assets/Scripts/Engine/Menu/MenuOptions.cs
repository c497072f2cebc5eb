/*
 * Shows a settings window with immediate-mode GUI for music, ambience and effects volume, screen
 * resolution, quality level, grid and health bars. Start takes control, pauses, and copies the
 * current global and sound values into a private Options object, which OnGUI edits each frame. A
 * coroutine pushes the edited volumes to SoundMaster every half second so changes can be heard
 * before they are saved. ButtonApply writes the copy to Global and to the config store. CloseMenu
 * reloads the saved volumes, discarding any unapplied preview, then removes this component and
 * hands control back.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MenuOptions : MenuGame
{
    /// <summary>
    /// Row spacing: labels start at y+125 and step down by this amount, giving rows at 125, 189,
    /// 253, 317, 381 and 445.
    /// </summary>
    private static float lineHeight = 64;
    public static string msg_restartToApplyLang = "Нужно перезагрузить приложение для применения настроек языка!";

    override protected void Start()
    {
        // Taking control and pausing here is undone by DestroyMenu, so the two must stay paired.
        Engine.GetControll();
        SetPauseState(true);
        Engine.isShowGUI = false;

        textStyle = Defaults.instance.gameSkin.GetStyle("MenuLabel");

        // Each name is translated into its own language by casting the index i to Languages, which
        // relies on enum values running 0, 1, 2… in GetNames order.
        lng_langs = System.Enum.GetNames(typeof(Languages));
        for (int i = 0; i < lng_langs.Length; i++)
        {
            lng_langs[i] = ClientSQL.GetTranslate(lng_langs[i], (Languages)i);
        }

        // The index into this array is what the selection grid returns and what is stored as
        // qualityLevel.
        lng_videoQualities = QualitySettings.names;
        for (int i = 0; i < lng_videoQualities.Length; i++)
        {
            lng_videoQualities[i] = ClientSQL.GetTranslate(lng_videoQualities[i]);
        }

        // This is a working copy. Global settings change only in ButtonApply, and sound changes
        // only through the preview coroutine.
        options = new Options();
        options.lang = (int)Global.lang;
        options.sfxVolume = SoundMaster.EffectsVolume;
        options.musicVolume = SoundMaster.MusicVolume;
        options.ambienceVolume = SoundMaster.AmbienceVolume;
        options.qualityLevel = Global.qualityLevel;
        options.isShowGrid = Global.isShowGrid;
        options.isHealthBars = Global.isHealthBars;

        // The loop runs until the component is destroyed, because Unity stops a behaviour's
        // coroutines when Destroy(this) takes effect.
        StartCoroutine(ShowSoundOption());
    }

    /// <summary>
    /// Cleared while the resolution submenu is open so OnGUI draws nothing, then set back by that
    /// submenu's callback.
    /// </summary>
    private bool isShow = true;
    /// <summary>
    /// Field initializers run when the component is created, before Start, so they use the
    /// Global.lang value of that moment.
    /// </summary>
    private string lng_options = ClientSQL.GetTranslate("Настройки", Global.lang);
    private string lng_back = ClientSQL.GetTranslate("Назад", Global.lang);
    private string lng_apply = ClientSQL.GetTranslate("Применить", Global.lang);
    private string lng_music = ClientSQL.GetTranslate("Музыка");
    private string lng_sfx = ClientSQL.GetTranslate("Звуки");
    private string lng_ambience = ClientSQL.GetTranslate("Ambience");
    private string lng_grid = ClientSQL.GetTranslate("Сетка");
    private string lng_video = ClientSQL.GetTranslate("Графика");
    private string lng_lang = ClientSQL.GetTranslate("Language");
    private string lng_healthBars = ClientSQL.GetTranslate("Health Bars");
    private string lng_screen = ClientSQL.GetTranslate("Экран");

    private string[] lng_langs;
    private string[] lng_videoQualities;
    private GUIStyle textStyle;

    override protected void OnGUI()
    {
        GUI.depth = 0;
        GUI.skin = Global.activeObj.gameSkin;
        // Skin and depth are set before this check, so they are applied even while hidden.
        if (!isShow) return;
        // The layout is built for 800x600. On shorter screens everything is scaled around the
        // screen centre, so a height of 480 gives k = 0.8.
        if (Screen.height < 600)
        {
            float k = Screen.height / 600f;
            GUIUtility.ScaleAroundPivot(new Vector2(k, k), new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));
        }

        menuPos = new Vector2(Screen.width / 2 - 400, Screen.height / 2 - 300);
        // The background extends 15 px past the menu on each side and 30 px below it.
        GUI.DrawTextureWithTexCoords(new Rect(menuPos.x - 15, menuPos.y, 830, 630), Defaults.instance.GUIAtlas,
            new Rect(0, 0.38476562f, 0.8105469f, 0.6152344f));
        Rect menu = new Rect(menuPos.x, menuPos.y, 800, 600);
        GUIDrawWindowName(lng_options, menu);
        GUIDrawCloseButton();

        int selectedInt = 0;
        Rect labelPos = new Rect(menuPos.x + 100, menuPos.y + 125, 300, lineHeight);
        GUI.Label(labelPos, lng_music, textStyle);
        // Slider Music
        menu = new Rect(menuPos.x + 270, menuPos.y + 116, buttonSize.x, buttonSize.y);
        options.musicVolume = Joystick.Slider(menu, options.musicVolume, 0.08f, 0,
            0.8f, GUI.skin.horizontalSlider, GUI.skin.horizontalSliderThumb, true, 1, "optionsMusic");
        // Slider Ambience
        labelPos.y += lineHeight;
        GUI.Label(labelPos, lng_ambience, textStyle);
        menu.y += lineHeight;
        options.ambienceVolume = Joystick.Slider(menu, options.ambienceVolume, 0.1f, 0,
            1f, GUI.skin.horizontalSlider, GUI.skin.horizontalSliderThumb, true, 2, "optionsAmb");
        // Slider Sfx
        labelPos.y += lineHeight;
        GUI.Label(labelPos, lng_sfx, textStyle);
        menu.y += lineHeight;
        options.sfxVolume = Joystick.Slider(menu, options.sfxVolume, 0.1f, 0,
            1f, GUI.skin.horizontalSlider, GUI.skin.horizontalSliderThumb, true, 3, "optionsSFX");
        // screen resolution
        labelPos.y += lineHeight;
        GUI.Label(labelPos, lng_screen, textStyle);
        GUI.SetNextControlName("optionsScreen");
        menu.y += lineHeight;
        // A mouse click or a joystick press opens the resolution menu, and this window hides until
        // that menu's callback runs.
        if (GUI.Button(menu, ResolutionHelper.Print(SetScreenResolution.GetCurrentResolution())) || Joystick.IsButton(menu, "optionsScreen"))
        {
            isShow = false;
            MenuResolution.Create(gameObject, GUI.depth, () => { isShow = true; });
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
        }
        // Video Quality level
        labelPos.y += lineHeight;
        GUI.Label(labelPos, lng_video, textStyle);
        menu.y += lineHeight;
        menu.width = buttonSize.x * 1.53f;
        selectedInt = Joystick.SelectionGrid(menu, options.qualityLevel, lng_videoQualities, lng_videoQualities.Length, "optionsGraphics");
        // The sound plays only when the selection changes, so redrawing with the same choice stays
        // silent.
        if (options.qualityLevel != selectedInt)
        {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
            options.qualityLevel = selectedInt;
        }
        // Grid
        labelPos.y += lineHeight;
        GUI.Label(labelPos, lng_grid, textStyle);
        menu.y += lineHeight;
        menu.width = buttonSize.y;
        GUI.SetNextControlName("optionsGrid");
        // GUI.Toggle returns a value different from the stored one only on a click that frame. The
        // flag is inverted rather than assigned, so a joystick press toggles it the same way, and
        // a click plus a press in one frame flips it once.
        if (options.isShowGrid != GUI.Toggle(menu, options.isShowGrid, string.Empty) || Joystick.IsButton(menu, "optionsGrid"))
        {
            options.isShowGrid = !options.isShowGrid;
            if (options.isShowGrid) SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
            else SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
        }

        // Health bars
        labelPos.x = Screen.width * 0.5f + 10;
        GUI.Label(labelPos, lng_healthBars, textStyle);
        menu.x = labelPos.x + 200;
        GUI.SetNextControlName("optionsHealth");
        if (options.isHealthBars != GUI.Toggle(menu, options.isHealthBars, string.Empty) || Joystick.IsButton(menu, "optionsHealth"))
        {
            options.isHealthBars = !options.isHealthBars;
            if (options.isHealthBars) SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
            else SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
        }

        // cancel
        menu = new Rect(menuPos.x + 400 + buttonSize.y * 0.25f, menuPos.y + 517, buttonSize.x, buttonSize.y);
        GUI.SetNextControlName("optionsBack");
        if (GUI.Button(menu, lng_back) || Joystick.IsButton(menu, "optionsBack"))
        {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
            CloseMenu();
        }
        // apply
        menu.x -= menu.width + menu.height * 0.5f;
        GUI.SetNextControlName("optionsApply");
        if (GUI.Button(menu, lng_apply, GUI.skin.GetStyle("ButtonGreen")) || Joystick.IsButton(menu, "optionsApply"))
        {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
            ButtonApply();
        }
    }

    private IEnumerator ShowSoundOption()
    {
        while (true)
        {
            // At timeScale 1 this gives a half-second interval between pushes of the copy's
            // volumes to SoundMaster.
            yield return new WaitForSeconds(0.5f * Time.timeScale);

            SoundMaster.MusicVolume = options.musicVolume;
            SoundMaster.AmbienceVolume = options.ambienceVolume;
            // The beep plays only when the effects volume changed, 20 units in front of the main
            // camera, so the new level can be heard.
            if (SoundMaster.EffectsVolume != options.sfxVolume)
            {
                SoundMaster.EffectsVolume = options.sfxVolume;
                SoundMaster.PlayEffectAfter(0f, Defaults.instance.defaultSoundBeep,
                    Camera.main.transform.TransformPoint(Vector3.forward * 20));
            }
        }
    }

    private void ButtonApply()
    {
        // Compared before Global.lang is overwritten on the next line.
        bool needRestart = (Global.lang != (Languages)options.lang);
        Global.lang = (Languages)options.lang;
        // Volumes are stored as strings with ToString and read back with float.Parse in CloseMenu,
        // so both conversions must use the same format.
        ClientSQL.SetConfigParam("musicVolume", options.musicVolume.ToString());
        ClientSQL.SetConfigParam("sfxVolume", options.sfxVolume.ToString());
        ClientSQL.SetConfigParam("ambienceVolume", options.ambienceVolume.ToString());

        Global.qualityLevel = options.qualityLevel;
        Global.isShowGrid = options.isShowGrid;
        // Units are recoloured only when the health-bar setting actually changes. Each is reset to
        // white, then its life colour is reapplied.
        if (Global.isHealthBars != options.isHealthBars)
        {
            Global.isHealthBars = options.isHealthBars;
            foreach (Unit unit in Engine.activeUnits)
            {
                unit.SetColor(Color.white);
                unit.UpdateLifeColor();
            }
        }
        ClientSQL.SaveConfigParams();

        if (needRestart)
        {
            string msg = ClientSQL.GetTranslate(msg_restartToApplyLang);
            // A lower GUI.depth is drawn on top, so the notice appears above this window.
            MenuInfo.Create(msg, gameObject, GUI.depth - 1, () => { });
        }
    }

    public override void CloseMenu()
    {
        // restore old configs
        SoundMaster.MusicVolume = float.Parse(ClientSQL.GetConfigParam("musicVolume"));
        SoundMaster.EffectsVolume = float.Parse(ClientSQL.GetConfigParam("sfxVolume"));
        SoundMaster.AmbienceVolume = float.Parse(ClientSQL.GetConfigParam("ambienceVolume"));

        DestroyMenu();
        // DestroyMenu runs first, but Destroy takes effect only at the end of the frame, so this
        // branch still runs. In the game it adds a fresh MenuGame, and otherwise it reshows the
        // Menu component.
        if (gameObject.GetComponent<Engine>())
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
        SetPauseState(false);
        Destroy(this);
    }

    /// <summary>
    /// Holds the pending values between Start and ButtonApply.
    /// </summary>
    private class Options
    {
        public int lang;
        public float sfxVolume;
        public float musicVolume;
        public float ambienceVolume;
        public int qualityLevel;
        public bool isShowGrid;
        public bool isHealthBars;
    }

    private Options options;
}
