/*
 * Shows help images one by one in a centred 800x600 panel, with a Next button until the last one
 * and an OK button that closes the menu. Closing releases input control and removes the component.
 * It then reopens the game menu if the tutorial came from there, or otherwise shows the translated
 * scene name as a big label.
 */
using UnityEngine;

public class MenuTuition : MenuGame
{
	private string lng_next = ClientSQL.GetTranslate("Следующий");
	private string lng_ok = ClientSQL.GetTranslate("Ок");
	
    private Texture texture;
    private int textureCount = 3;
    /// <summary>
    /// 1-based page index; the last page is reached when it equals textureCount.
    /// </summary>
    private int textureCurrent = 1;
    public bool isFromGameMenu = false;
	
    protected override void Start()
    {
        Engine.GetControll();
        LoadTexture(textureCurrent);
    }

    protected override void OnGUI()
    {
        GUI.depth = 1;
        GUI.skin = Global.activeObj.gameSkin;
		menuPos = new Vector2(Screen.width / 2 - 400, Screen.height / 2 - 300);
		
        Rect backRect = new Rect(menuPos.x, menuPos.y, 800, 600);
        GUI.Box(backRect, string.Empty, GUI.skin.window);

        GUIDrawCloseButton();
		GUI.DrawTexture(backRect, texture);
        // Centres the button horizontally, 515 pixels below the panel top.
        backRect = new Rect(menuPos.x + 400 - buttonSize.x * 0.5f, menuPos.y + 515, buttonSize.x, buttonSize.y);
        if (textureCurrent < textureCount)
        {
            if (GUI.Button(backRect, lng_next, GUI.skin.GetStyle("ButtonGreen")))
            {
                SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                textureCurrent++;
                LoadTexture(textureCurrent);
            }
        }
        else
        {
            if (GUI.Button(backRect, lng_ok, GUI.skin.GetStyle("ButtonGreen")))
            {
                SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                CloseMenu();
            }
        }
    }

    private void LoadTexture(int number)
    {
        // E.g. page 2 loads "Textures/help2"; the "as" cast gives null if the asset is not a
        // Texture.
        texture = Resources.Load("Textures/help" + number) as Texture;
    }

    public override void CloseMenu()
    {
        DestroyMenu();
        if (isFromGameMenu)
            gameObject.AddComponent<MenuGame>();
        else
            GUIBigLabel.Show(ClientSQL.GetTranslate(Application.loadedLevelName));
    }

    private void DestroyMenu()
    {
        Engine.FreeControll();
        Destroy(this);
    }
}
