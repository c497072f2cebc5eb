/*
 * Shows a difficulty picker over a paused game and hides it when the player confirms. Start loads
 * the portrait pair for the current difficulty and picks the OK style, then a coroutine waits one
 * second before taking input control from Engine, hiding its GUI and setting isShowMenu. Until
 * that flag is set OnGUI draws nothing. The three toggles write Global.difficultLevel directly and
 * reload the portraits. OK hands control back, unpauses and removes this component, in that order,
 * before announcing the level name.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Класс отображения и работы меню выбора сложности
/// </summary>
public class MenuDifficult : MenuGame 
{
	/// <summary>
	/// The height of a difficult label.
	/// </summary>
	private static float lineHeight = 85;

	/// <summary>
	/// Локализация.
	/// </summary>
	string lng_easy=ClientSQL.GetTranslate(DifficultTypes.Easy.ToString());
	string lng_normal=ClientSQL.GetTranslate(DifficultTypes.Normal.ToString());
	string lng_hard=ClientSQL.GetTranslate(DifficultTypes.Hard.ToString());
	string[] lng_descs=new string[]{ClientSQL.GetTranslate("Комическое описание сложности Easy"),
		ClientSQL.GetTranslate("Комическое описание сложности Normal"),
		ClientSQL.GetTranslate("Комическое описание сложности Hard")};
	string lng_ok=ClientSQL.GetTranslate("Играть");
	string lng_selectDifficult = ClientSQL.GetTranslate ("Выберите сложность");
	Texture dwarf;
	Texture enemy;

	/// <summary>
	/// The game style of the OK button.
	/// </summary>
	GUIStyle styleOk;

	/// <summary>
	/// Флаг отображения меню.
	/// </summary>
	bool isShowMenu = false;
	/// <summary>
	/// Начало отображения меню. Заморозка игры.
	/// </summary>
	protected override void Start()
	{
		UpdateTextures ();
		// The level Level1_1 gets the skin's plain button style for OK; every other level gets the
		// green one.
		if(Application.loadedLevelName == LevelTypes.Level1_1.ToString ())
		{
			styleOk = Global.activeObj.gameSkin.button;
		}
		else
		{
			styleOk = Global.activeObj.gameSkin.GetStyle("ButtonGreen");
		}
		StartCoroutine (StartWhenFree ());
	}
	IEnumerator StartWhenFree()
	{
		yield return new WaitForSeconds (1);
		Engine.GetControll ();
		Engine.isShowGUI = false;
		isShowMenu = true;
		Global.SetCursor (Global.activeObj.curArrow);
	}
	/// <summary>
	/// OnGUI is called for rendering and handling GUI events.
	/// </summary>
	protected override void OnGUI()
	{
		if(!isShowMenu)
			return;
		GUI.depth = 1;
		GUI.skin = Global.activeObj.gameSkin;
		// Below 600 pixels of height the whole menu shrinks around the screen centre, so a
		// 480-high screen draws at 0.8 scale and the 600-high panel still fits.
		if(Screen.height < 600 && !Joystick.isJoystickMouse)
		{
			float widthInRatio = (float)Screen.height / 600f;
			GUIUtility.ScaleAroundPivot( new Vector2(widthInRatio, widthInRatio)
			                            , new Vector2( Screen.width * 0.5f, Screen.height * 0.5f) );
		}
		
		// Centres the 800x600 panel; on a 1280x720 screen menuPos is (240, 60).
		menuPos = new Vector2 ( Screen.width / 2 - 400
		                       , Screen.height / 2 - 300);
		
		GUI.DrawTextureWithTexCoords (new Rect (menuPos.x - 15, menuPos.y, 830, 630)
			                              , Defaults.instance.GUIAtlas
			                              , new Rect (0, 0.38476562f, 830/1024f, 630/1024f));
		Rect posButton = new Rect ( menuPos.x, menuPos.y, 800, 600 );
		
		GUIDrawWindowName (lng_selectDifficult, posButton);
		GUIDrawCloseButton ();

		// Easy
		posButton = new Rect ( (Screen.width - buttonSize.x) * 0.5f, menuPos.y + 130, buttonSize.x, buttonSize.y );
		GUI.SetNextControlName("diff" + lng_easy);
		if (GUI.Toggle (posButton, Global.difficultLevel == DifficultTypes.Easy
		               , lng_easy, GUI.skin.button)
			|| Joystick.IsButton(posButton, "diff" + lng_easy) )
		{
			// GUI.Toggle keeps returning true for the already selected option on every frame, so
			// this check stops the sound and texture reload from repeating.
			if(Global.difficultLevel != DifficultTypes.Easy)
			{
				SoundMaster.PlayUISound ( Defaults.instance.soundButtonPress );
				Global.difficultLevel = DifficultTypes.Easy;
				UpdateTextures ();
			}
		}
		// Normal
		posButton.y += lineHeight;
		GUI.SetNextControlName("diff" + lng_normal);
		if (GUI.Toggle (posButton, Global.difficultLevel == DifficultTypes.Normal
		               , lng_normal, GUI.skin.button)
			|| Joystick.IsButton(posButton, "diff" + lng_normal) )
		{
			if(Global.difficultLevel != DifficultTypes.Normal)
			{
				SoundMaster.PlayUISound ( Defaults.instance.soundButtonPress );
				Global.difficultLevel = DifficultTypes.Normal;
				UpdateTextures ();
			}
		}
		// Hard
		posButton.y += lineHeight;
		GUI.SetNextControlName("diff" + lng_hard);
		if (GUI.Toggle (posButton, Global.difficultLevel == DifficultTypes.Hard
		               , lng_hard, GUI.skin.button)
			|| Joystick.IsButton(posButton, "diff" + lng_hard) )
		{
			if(Global.difficultLevel != DifficultTypes.Hard)
			{
				SoundMaster.PlayUISound ( Defaults.instance.soundButtonPress );
				Global.difficultLevel = DifficultTypes.Hard;
				UpdateTextures ();
			}
		}
		// info label
		posButton = new Rect (menuPos.x + 130, posButton.y + lineHeight + 20, 540, 500);
		// Entry i is shown for the difficulty whose integer value is i, so the array must follow
		// the order Easy, Normal, Hard.
		GUI.Label (posButton, lng_descs[(int)Global.difficultLevel]);
		// изображение портретов
		posButton = new Rect (menuPos.x, posButton.y + lineHeight, 400 - buttonSize.x*0.5f, 400 - buttonSize.x*0.5f);
		// Centres the portrait vertically between the panel top and the y reached so far: top =
		// menuPos.y + (span - height) / 2.
		posButton.y = (posButton.y - menuPos.y - posButton.height) * 0.5f + menuPos.y;
		GUI.DrawTexture (posButton, dwarf);
		// Right-aligns the enemy portrait inside the 800-wide panel, mirroring the dwarf on the
		// left.
		posButton.x = menuPos.x + 800 - posButton.width;
		GUI.DrawTexture (posButton, enemy);
		// Ok
		posButton = new Rect ( menuPos.x + 400 - buttonSize.x * 0.5f, menuPos.y + 515, buttonSize.x, buttonSize.y );
		GUI.SetNextControlName("diff" + lng_ok);
		if (GUI.Button (posButton, lng_ok, styleOk)
		    || Joystick.IsButton(posButton, "diff" + lng_ok) )
		{
			SoundMaster.PlayUISound ( Defaults.instance.soundButtonPress );
			MonoBehaviour.print ("button close");
			CloseMenu ();
		}
	}

	void UpdateTextures()
	{
		// Texture names are built from the enum name, so every difficulty needs matching enemy and
		// dwarf resources; a missing one leaves the field null.
		enemy = Resources.Load ("Textures/enemy" + Global.difficultLevel) as Texture;
		dwarf = Resources.Load ("Textures/dwarf" + Global.difficultLevel) as Texture;
	}
	/// <summary>
	/// Закрытие меню
	/// </summary>
	public override void CloseMenu()
	{
		
		// Destroy takes effect only after the current frame, so the label below is still shown
		// from this call.
		DestroyMenu ();
		GUIBigLabel.Show (ClientSQL.GetTranslate ( Application.loadedLevelName ));
	}
	/// <summary>
	/// Освобождение управления, снятие паузы и удаление меню.
	/// </summary>
	void DestroyMenu()
	{
		Engine.FreeControll ();
		Engine.isShowGUI = true;
		// Unpausing here is what resumes the game frozen while the menu was open.
		SetPauseState ( false );
		Destroy ( this );
	}
}
