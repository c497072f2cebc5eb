using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Класс главного меню игры и логика его кнопок.
/// </summary>
public class Menu : MonoBehaviour
{
	/// <summary>
	/// Ссылка на себя.
	/// </summary>
	public static Menu instance;

	#region Editor params
	/// <summary>
	/// Фоновая музыка главного меню.
	/// </summary>
	public AudioClip menuMusic;
	/// <summary>
	/// Текстура логотипа студии.
	/// </summary>
	public Texture2D calvilioLogo;
	/// <summary>
	/// Текстура логотипа студии под курсором.
	/// </summary>
	public Texture2D calvilioLogoActive;
	public Transform heroMesh;
	/// <summary>
	/// Части тела, которые необходимо показывать в главном меню.
	/// </summary>
	public Transform[] showMeshes=new Transform[0];
	/// <summary>
	/// Appearance delay in seconds.
	/// </summary>
	public float showAfter=2;
	#endregion

	/// <summary>
	/// The logo calvilio style.
	/// </summary>
	private GUIStyle styleLogo;
	/// <summary>
	/// Указатель на функцию отрисовки GUI. В зависимости от состояния изменяется.
	/// </summary>
	private VoidFunction OnGui = Global.NoAction;
	/// <summary>
	/// The button waiting time between appearance one by one.
	/// </summary>
	private float aniButtonWait=0.2f;
	/// <summary>
	/// Flag to show the main menu GUI.
	/// </summary>
	[HideInInspector]
	public bool isShowGUI = true;
	/// <summary>
	/// The flag of current language.
	/// </summary>
	private Languages selectedLang = Global.lang;	

	// размер кнопок
	private static Vector2 buttonSize = new Vector2 (260, 40);
	// Отступ по горизонтали между кнопками
	private static float buttonMarginHorizontal = 302;

	/// <summary>
	/// Локализация сообщений меню.
	/// </summary>
	private string lng_hello = ClientSQL.GetTranslate ("Привет", Global.lang) + ", ";
	private string lng_changeProfile = "! " + ClientSQL.GetTranslate("Хотите сменить профиль?" );
	private string lng_play=ClientSQL.GetTranslate("Играть", Global.lang);
	private string lng_achieve=ClientSQL.GetTranslate("Достижения");
	private string lng_config=ClientSQL.GetTranslate("Настройки", Global.lang);
	private string lng_exit=ClientSQL.GetTranslate("Выход", Global.lang);
	private string lng_msgExit=ClientSQL.GetTranslate("Вы действительно хотите выйти из игры?");
	private string lng_addNote=ClientSQL.GetTranslate("Отзыв");
    private string lng_noOneAchieve = ClientSQL.GetTranslate("У вас пока нет ни одного достижения!");

	private SortedList<float, GUIAchieve> achievements;
	private SortedList<float, GUIAchieve> achievementsLeft;
	private SortedList<float, GUIAchieve> achievementsRight;
	private Dictionary<Languages, Texture> langButtons;

	/// <summary>
	/// Запоминаем ссылку на себя и создаём стиль логотипа.
	/// </summary>
	void Awake()
	{
		instance = this;
		// hide preorder text on main menu
		ComicsPreorder.isShowToking = false;
		styleLogo = new GUIStyle();
		styleLogo.normal.background = calvilioLogo;
		styleLogo.hover.background = calvilioLogoActive;
		styleLogo.active.background = calvilioLogo;
	}

	/// <summary>
	/// Start is called just before any of the Update methods is called the first time.
	/// </summary>
	void Start ()
	{
		// Start background music
		if(menuMusic)
			SoundMaster.PlayMusic ( menuMusic );
        SoundMaster.PlayAmbience(Defaults.instance.soundSilent);

		// проверяем есть ли сохранения от текущего профиля
		if(!Directory.Exists(MenuLoad.savePath + Global.profile))
            Global.profile = ClientSQL.GetTranslate("Игрок");

		// language flag textures
		langButtons = new Dictionary<Languages, Texture> ();
		foreach (Languages lng in System.Enum.GetValues(typeof(Languages))) 
		{
			langButtons[lng] = Resources.Load ("Textures/flag" + lng, typeof(Texture)) as Texture;
			if(langButtons[lng] == null)
			{
				print("Can't find Textures/flag" + lng);
				langButtons[lng] = Defaults.instance.texDefault;
			}
		}

		StartCoroutine ("StartDrawButtonsAfter");

		if (!StringUtils.CheckASCIIPath (Application.dataPath)) 
		{
			MenuInfo.Create("Please move Bravada folder to another place on your disc! Application path may have latin characters only."
			                                                                  , gameObject, 0, Global.NoAction);
		}

		FadeOutIn fadeEffect = Instantiate( Defaults.instance.fadeEffect ) as FadeOutIn;
		fadeEffect.isPlayOut = true;
	}
	
	/// <summary>
	/// Initializes the achievements sorted lists
	/// </summary>
	void OnEnable()
	{
		achievements = new SortedList<float, GUIAchieve>(new AchieveComparer());
		achievementsLeft = new SortedList<float, GUIAchieve>(new AchieveComparer());
		achievementsRight = new SortedList<float, GUIAchieve>(new AchieveComparer());

		float key;
		foreach(Achieve ach in Achievements.current.Values)
			if(ach.GetDifficult() > 0)
			{
				key = ach.GetInportance();
				if(ach.type == Achieve.AchieveTypes.Steam)
				{
					achievements.Add (key, new GUIAchieve(ach));
				}
				else
				{
					while(achievementsLeft.ContainsKey(key))
						key += 0.01f;
					achievementsLeft.Add(key, new GUIAchieve(ach));
				}
			}

		// distribute on columns
		if(achievementsLeft.Count > 3)
		{
			int half = achievementsLeft.Count / 2;
			List<float> left = new List<float> ();
			int i = 0;
			foreach(float f in achievementsLeft.Keys)
			{
				if(i >= half)
					left.Add (f);
				i++;

			}
			foreach(float f in left)
			{
				achievementsRight.Add (f, achievementsLeft[f]);
				achievementsLeft.Remove(f);
			}
		}
	}

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	void Update()
	{
		// начало показа кнопок при нажатии любой клавиши
		if ( Input.anyKeyDown )
		{
			// делаем кнопки появляющимися
			OnGui -= GUIDrawButtons;
			OnGui += GUIDrawButtons;
			showButtons = 0xff;

			StopCoroutine ("SayPreorder");
			StartCoroutine ("SayPreorder");

			// Exit game
			if( Input.GetButtonDown ("Menu") )
				ButtonMenu();
		}
	}

	/// <summary>
	/// OnGUI is called for rendering and handling GUI events.
	/// </summary>
	void OnGUI()
	{
		if(isShowGUI)
			OnGui();
	}

	private int showButtons = 0;
	private bool isNewGamePressed=false;
	/// <summary>
	/// GUI drawing main buttons. Event handling on button press.
	/// </summary>
	void GUIDrawButtons() 
	{
		GUI.skin = Global.activeObj.gameSkin;
		GUI.enabled = !isMessage;
		GUI.depth = 4;
		// Отрисовка панели меню в середине экрана
		menuPos = new Vector2((Screen.width-buttonSize.x)/2 - buttonMarginHorizontal, Screen.height*640/768 );

		Rect posButton = new Rect( menuPos.x, menuPos.y, buttonSize.x, buttonSize.y );
		Rect posButtonFly;
		GUI.SetNextControlName("menuAchieve");
		if((showButtons & 1) > 0)
			if( GUI.Button( posButton, lng_achieve)
			   || Joystick.IsButton.Invoke(posButton, "menuAchieve"))
			{
				isShowAchieve = !isShowAchieve;

				if(achievements.Count + achievementsLeft.Count + achievementsRight.Count == 0)
				{
					isMessage = true;
					MenuInfo.Create(lng_noOneAchieve, gameObject, 3, () => 
					{
						isShowAchieve = !isShowAchieve;
						isMessage = false;
					});
				}

			}
		posButton.x += buttonMarginHorizontal;
		// Играть
		GUI.SetNextControlName("menuPlay");
		if((showButtons & 2) > 0)
			if( GUI.Button( posButton, lng_play , GUI.skin.GetStyle("ButtonGreen"))
				|| Joystick.IsButton.Invoke(posButton, "menuPlay"))
			{
				SoundMaster.PlayUISound ( Defaults.instance.soundButtonPress );
				ButtonPlay();
			}
		posButton.x += buttonMarginHorizontal;
		// Настройки
		GUI.SetNextControlName("menuOptions");
		if((showButtons & 4) > 0)
			if( GUI.Button( posButton, lng_config)
				|| Joystick.IsButton.Invoke(posButton, "menuOptions"))
			{
				SoundMaster.PlayUISound ( Defaults.instance.soundButtonPress );
				gameObject.AddComponent<MenuOptions>();
				isShowGUI = false;
			}

		if((showButtons & 32) > 0)
		{
			// Профиль
			posButton = new Rect(0, Screen.height*705/768f, Screen.width, 26);
			GUI.SetNextControlName("menuProfile");
			if( GUI.Button( posButton, lng_hello + Global.profile + lng_changeProfile 
				, GUI.skin.GetStyle("ButtonProfile") )
				|| Joystick.IsButton.Invoke(posButton, "menuProfile"))
			{
				SoundMaster.PlayUISound ( Defaults.instance.soundButtonPress );
				ButtonChangeProfile();
			}
			// версия
			GUI.Label( new Rect(Screen.width*0.5f + Screen.height*185/768f, Screen.height*520/768f, 100, 26), "v " + Global.buildVersion.ToString("0.000") + (Global.isDemo ? " demo" : string.Empty)
				, GUI.skin.GetStyle("ButtonProfile") );
			
			// выход
			posButton = new Rect(Screen.width-60, 20 , 40, 40 );
			GUI.SetNextControlName("menuExit");
			if( !GUI.Toggle( posButton, true, string.Empty, GUI.skin.GetStyle("Close"))
				|| Joystick.IsButton.Invoke(posButton, "menuExit"))
			{
				SoundMaster.PlayUISound ( Defaults.instance.soundButtonUndo );
				ButtonExit();
			}
			// credits
			posButton = new Rect(Screen.width - 254, 25, 172, 26);
			GUI.SetNextControlName("menuCredits");
			if( GUI.Button( posButton, string.Empty, styleLogo ) 
				|| Joystick.IsButton.Invoke(posButton, "menuCredits"))
			{
				isMessage = true;
				StartCoroutine ( ButtonCredits() );
			}
			// QA
			posButton = new Rect(56, 50, 150, 40);
			GUI.SetNextControlName("menuGreenLight");
			if( GUI.Button( posButton, string.Empty , GUI.skin.GetStyle("ButtonGreenlight") )
				|| Joystick.IsButton.Invoke(posButton, "menuGreenLight") )
			{
				SoundMaster.PlayUISound ( Defaults.instance.soundButtonPress );
				Application.OpenURL( "http://steamcommunity.com/sharedfiles/filedetails/?id=132480936" );
			}
			if(Global.isDemo)
				ComicsPreorder.GUIDrawPreorderButton (new Rect (50, 130, 160, 40));

			// language buttons
			posButton = new Rect(Screen.width - 80, 160, 68, 48);
			GUIStyle styleLang = GUI.skin.GetStyle ("Texture");
			foreach(KeyValuePair<Languages, Texture> item in langButtons) 
			{
				GUI.SetNextControlName("menuLang" + item.Key);
				if( GUI.Button(posButton, item.Value, styleLang) || Joystick.IsButton.Invoke(posButton, "menuLang" + item.Key))
				{
					SoundMaster.PlayUISound ( Defaults.instance.soundButtonPress );
					isMessage = true;
					selectedLang = item.Key;
					MenuConfirm.Create( ClientSQL.GetTranslate( MenuOptions.msg_restartToApplyLang, item.Key )
					                   , ClientSQL.GetTranslate("Ok", item.Key), ClientSQL.GetTranslate("Отмена", item.Key), gameObject, GUI.depth - 1
					                   , GUI.skin.GetStyle("ButtonRed")
					                   , ButtonChangeLang
					                   , GUI.skin.GetStyle("ButtonGreen")
					                   , () => isMessage = false );
				}
				posButton.y += posButton.height + 8;
			}

			GUI.depth ++;
			Joystick.SetBox.Invoke(new Rect(0, 0, Screen.width, Screen.height));
			// вывод достижений
			if(isShowAchieve)
			{
				posButtonFly = new Rect(20, Screen.height - 186 - 54, 64, 64);
				foreach(GUIAchieve item in achievementsLeft.Values)
				{
					isMessage |= item.GUIDrawAchieve(posButtonFly, gameObject, GUI.depth - 2);
					posButtonFly.y -= posButtonFly.width + 24;
				}
				posButtonFly = new Rect(104, Screen.height - 186 - 54, 64, 64);
				foreach(GUIAchieve item in achievementsRight.Values)
				{
					isMessage |= item.GUIDrawAchieve(posButtonFly, gameObject, GUI.depth - 2);
					posButtonFly.y -= posButtonFly.width + 24;
				}
				posButtonFly = new Rect(Screen.width - 168, Screen.height - 186 - 54, 64, 64);
				foreach(GUIAchieve item in achievements.Values)
				{
					isMessage |= item.GUIDrawAchieve(posButtonFly, gameObject, GUI.depth - 2);
					posButtonFly.y -= posButtonFly.width + 24;
				}
			}
		}
	}
	/// <summary>
	/// The off-centered graphic user interface position.
	/// </summary>
	Vector2 menuPos;
	bool isMessage = false;
	bool isShowAchieve = false;
	#region Button events
	/// <summary>
	/// Играть.
	/// </summary>
	void ButtonPlay()
	{
		// проверяем, если уже были прохождения
		if( Directory.Exists(MenuLoad.savePath + Global.profile) )
		{
			// выявляем состояния главного меню
			isShowGUI = false;
			gameObject.AddComponent<MenuLoad>();
		}
		else
		{
			isNewGamePressed = true;
			ButtonChangeProfile();
		}
	}
	/// <summary>
	/// Выбор другого профиля
	/// </summary>
	void ButtonChangeProfile()
	{
		gameObject.AddComponent<MenuProfile>();
		enabled = false;
	}
	/// <summary>
	/// Кнопка закрытия панели достижения.
	/// </summary>
	void ButtonAchieveOk()
	{
		isMessage = false;
	}
	/// <summary>
	/// Нажатия кнопки меню Esc
	/// </summary>
	void ButtonMenu()
	{
		MenuGame inGameMenu = gameObject.GetComponent<MenuGame>();
		if(inGameMenu == null)
		{
			SoundMaster.PlayUISound ( Defaults.instance.soundButtonUndo );
			ButtonExit ();
		}
		else
		{
			inGameMenu.CloseMenu();
			SoundMaster.PlayUISound ( Defaults.instance.soundButtonUndo );
		}
	}
	/// <summary>
	/// Запрос подтверждения выхода из игры.
	/// </summary>
	void ButtonExit()
	{
		if(GetComponent<MenuConfirm>() == null)
		{
			MenuConfirm.Create(lng_msgExit, lng_exit, gameObject, GUI.depth - 1, ButtonExitGame, () => isMessage = false );
		}
	}
	void ButtonChangeLang()
	{
		Global.lang = selectedLang;
		ClientSQL.SaveConfigParams ();
		ButtonExitGame ();
	}
	void ButtonExitGame()
	{
		print ("Application quit");
		Application.Quit();
	}
	#endregion

	/// <summary>
	/// Кнопки GUI, включая кнопку "Играть", показываются по очереди после задержки.
	/// </summary>
	IEnumerator StartDrawButtonsAfter()
	{
		yield return new WaitForSeconds(showAfter);
		OnGui -= GUIDrawButtons;
		OnGui += GUIDrawButtons;
		showButtons |= 1;
		
		yield return new WaitForSeconds(aniButtonWait);
		showButtons |= 3;
		
		yield return new WaitForSeconds(aniButtonWait);
		showButtons |= 7;
		
		yield return new WaitForSeconds(aniButtonWait);
		showButtons |= 15;
		
		yield return new WaitForSeconds(aniButtonWait);
		showButtons |= 31;

		yield return new WaitForSeconds(aniButtonWait);
		showButtons |= 63;

		yield return new WaitForSeconds(aniButtonWait);
		showButtons |= 127;

		yield return new WaitForSeconds(1);
		StopCoroutine ("SayPreorder");
		StartCoroutine ("SayPreorder");
	}

	/// <summary>
	/// Проверки начатия новой игры и старта 0 эпизода для туториала.
	/// </summary>
	public bool CheckIsNewGame()
	{
		if(isNewGamePressed)
			StartCoroutine (MenuLoad.StartLevel0 ());
		return isNewGamePressed;

	}
	IEnumerator ButtonCredits()
	{
		// отключение кнопок
		showButtons = 0;
		StopCoroutine ("StartDrawButtonsAfter");
		// ждать загрузки и проигрывания анимации затухания
		GUIBigLabel.Show (0, ClientSQL.GetTranslate ("Загрузка"));
		FadeOutIn fadeEffect = Instantiate( Defaults.instance.fadeEffect ) as FadeOutIn;
		fadeEffect.isPlayOut = false;

		yield return new WaitForSeconds( fadeEffect.playTime );

		// переход на уровень Credits
		Application.LoadLevel (LevelTypes.Credits.ToString());
	}
	IEnumerator SayPreorder ()
	{
		return ComicsPreorder.AnimateToking ();
	}

	/// <summary>
	/// Achieve compare to put in a sorted list.
	/// </summary>
	private class AchieveComparer : IComparer<float>
	{
		public AchieveComparer() {}
		int IComparer<float>.Compare(float x, float y)
		{
			return y.CompareTo(x);
		}
	}
}
