/*
 * Shows a full-screen map panel during play. Awake marks which levels already have a ".dat" save
 * in the profile folder. The only button closes the panel and is enabled only while the active
 * hero is alive. CloseMenu additionally reopens the game menu on the engine object.
 */
using UnityEngine;
using System.IO;

public class MenuMap : MenuGame
{
    string[] levels = System.Enum.GetNames(typeof(LevelTypes));
    bool[] enableds;
    private string lng_map = ClientSQL.GetTranslate("Карта");

    void Awake()
    {
        enableds = new bool[levels.Length];
        // The loop stops before index 0, so the first level name is never checked and stays false.
        for (int i = levels.Length - 1; i > 0; i--)
        {
            enableds[i] = File.Exists(MenuLoad.savePath + Global.profile + "/" + levels[i] + ".dat");
        }
    }

    protected override void Start()
    {
        base.Start();
        // Sizes buttons to a third of the screen width after an 80-pixel allowance.
        buttonSize.x = (Screen.width - 80) / 3f;
    }

    protected override void OnGUI()
    {
        GUI.depth = 0;
        GUI.skin = Global.activeObj.gameSkin;
        menuPos = new Vector2(0f, 0f);
        GUI.Box(new Rect(menuPos.x, menuPos.y, Screen.width, Screen.height), lng_map + Global.profile);
        GUI.enabled = Hero.activeHero.lifePart > 0;
        if (GUI.Button(new Rect(menuPos.x + 20, menuPos.y + 40, buttonSize.x, buttonSize.y), lng_restore)) CloseMenuMap();
        GUI.enabled = true;
    }

    public override void CloseMenu()
    {
        DestroyMenuMap();
        // Reopens the game menu on the engine's object, unlike CloseMenuMap, which only removes
        // the map.
        Engine.activeObject.gameObject.AddComponent<MenuGame>();
    }

    public virtual void CloseMenuMap()
    {
        DestroyMenuMap();
    }

    private void DestroyMenuMap()
    {
        Engine.FreeControll();
        SetPauseState(false);
        Destroy(this);
    }
}
