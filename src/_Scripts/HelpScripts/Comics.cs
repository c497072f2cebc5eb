using UnityEngine;
using System.Collections;

[System.Serializable]
public class ComicsAction
{
	public AnimationClip animation;
	public float startTime;
	public float durationTime = 1;
	
	public ComicsAction(){}
}

[System.Serializable]
public class ComicsSlide
{
	private GUI3D.GUI3DObject obj;
	private Slide slideBeh;
	
	public string name;
    [HideInInspector] public Renderer renderer;
    public Texture picture;
    public string text;
	public Slide.TextVoiceType voiceType;
    public float startTime;
    public ComicsSlide[] subSlides;
    public AudioClip sound;
	public ComicsAction[] actions = new ComicsAction[0];
	
	//параметры для экранной позиции
	public bool isSaveAspect = true; //подкорректированный размер объекта с сохранением пропорции
	public Rect pos = new Rect(0, 0, 1, 1); //положение объекта в отностительных координатах
	public Rect absPos = new Rect(); //положение объекта в экранном пространстве
	public float durationTime = 1;
	public float depth = 1;
	
    public static float defCamAspect = 1.3333334f; //соотношение сторон стандартной камеры

    public Rect GetScreenPos()
    {
        Rect newPos = new Rect(
			(pos.x - 0.5f) * defCamAspect * Screen.height + 0.5f * Screen.width + absPos.x,
            pos.y * Screen.height + absPos.y,
            pos.width * Screen.width + absPos.width,
            pos.height * Screen.height + absPos.height
            );
        if (isSaveAspect && picture)
        {
            newPos.width += pos.height * picture.width / picture.height * Screen.height;
            newPos.height += pos.width * picture.height / picture.width * Screen.width;
        }
        newPos.x -= newPos.width * 0.5f;
        newPos.y -= newPos.height * 0.5f;

        return newPos;
    }
    public void SetObject(GUI3D.GUI3DPanel newObj)
    {
		obj = newObj;
		slideBeh = obj.transform.GetComponent<Slide>();
        if (!string.IsNullOrEmpty(text))
        {
            slideBeh.ShowComicText(text, voiceType);
        }
        renderer = slideBeh.objRenderer;
        if (picture) renderer.material.mainTexture = picture;
        else renderer.enabled = false;
    }
    public void RemoveObj()
    {
        if (obj != null)
        {
            obj.Destroy();
            obj = null;
        }
    }
    public IEnumerator PlayAction(ComicsAction action, int layer)
    {
		if (durationTime < action.startTime)
		{
			Debug.LogWarning("Error! Wrong action start time for " + name);
		}
		
		if (action.startTime > 0) yield return new WaitForSeconds(action.startTime);

        if (obj != null)
        {
            obj.transform.animation.AddClip(action.animation, action.animation.name);
        }
        else 
        {
			Debug.LogWarning("Error! No object to add them action at " + Time.time);
			yield break;
		}
        AnimationState aniState = obj.transform.animation[action.animation.name];
        aniState.speed = aniState.length / action.durationTime;
        aniState.layer = layer;
        obj.transform.animation.Play(aniState.name);
    }
}

//компонент основной логики комикса
public class Comics : MonoBehaviour
{
	private GUIStyle styleSkip;
	public static bool isGUIShow = true;
	
	private string lng_skip;
	
    public float timeScale = 5; //ускорение комикса 

    public Transform slidePref; //префаб самого изображения
    public float durationTime; //время показа комикса
    public AudioClip music;

    public bool isLoadFromLevelStart; //подгрузить сохранения с чекпоинта 
    public float debugStartTime; //для отладки - промотка комикса вперед

    public LevelTypes nextLocation = LevelTypes.ComicsIntro; //какую загружать локацию
    public bool isLoadPrevState = true;

    public ComicsSlide[] slides = new ComicsSlide[0];

    public bool isShowLoadLabel = true;
    public bool isShowScreenToBlack = true;
    public bool isShowSkipButton = true;
	
	//методы для обработки GUI
    VoidFunction OnUpdate = Global.NoAction;
    VoidFunction OnGui = Global.NoAction;

    void Awake()
    {
		lng_skip = ClientSQL.GetTranslate("Skip");
		
        if (!isLoadPrevState)
        {
            Engine.isShowMenuDifficult = true;
            Engine.DoNotLoadFromStream();
        }
    }
    void Start()
    {
		isGUIShow = true;
        if (music) //включить музыку
        {
            SoundMaster.PlayMusic(music);
        }
        //отключить все звуки и диалоги
		SoundMaster.PlayAmbience(Defaults.instance.soundSilent);
		
		styleSkip = Defaults.instance.gameSkin.GetStyle("SkipComics");
		
        if (Application.isEditor)
        {
            foreach (ComicsSlide slide in slides)
            {
                slide.startTime -= debugStartTime;
                if (slide.startTime >= 0) StartCoroutine(ShowSlide(slide));
            }
        }
        else
        {
            foreach (ComicsSlide slide in slides)
            {
                StartCoroutine(ShowSlide(slide));
            }
        }
        Invoke("StartCheckButtonDown", 1f);
        if (durationTime > 0) StartCoroutine(LoadNextSceneAfter(durationTime));

    }

    IEnumerator ShowSlide(ComicsSlide slide)
    {
        yield return new WaitForSeconds(slide.startTime);

        slide.SetObject(new GUI3D.GUI3DPanel(slidePref, slide.GetScreenPos(), slide.depth));
		foreach (ComicsSlide subSlide in slide.subSlides) 
			StartCoroutine(ShowSlide(subSlide));

        for (int i = 0; i < slide.actions.Length; i++)
        {
			StartCoroutine(slide.PlayAction(slide.actions[i], i));
        }
		
		if (slide.sound)
		{
			SoundMaster.PlayEffectAfter(0, slide.sound, transform.position);
		}

		if (slide.durationTime > 0)
		{
			yield return new WaitForSeconds(slide.durationTime);
			slide.RemoveObj();
		}
    }

    void Update()
    {
        OnUpdate();
    }

    void OnGUI()
    {
        OnGui();	
    }

    void StartCheckButtonDown()
    {
		OnGui += GUIDrawSkipButton;
        OnUpdate += CheckAniKeyDown;
    }

	void GUIDrawSkipButton()
	{
		if (durationTime > 0 && isGUIShow && isShowSkipButton)
        {
            GUI.SetNextControlName("comicsSkip");
			Rect rect = new Rect(Screen.width-130, 10, 120, 40);
            if (GUI.Button(rect, lng_skip, styleSkip) || Joystick.IsButton(rect, "comicsSkip"))
            {
                StartCoroutine(LoadNextSceneAfter(0));
            }
        }	
	}
    void CheckAniKeyDown()
    {
		//ускорение при зажатой клавише
        if (Debug.isDebugBuild || Input.anyKey) //если включён Debug
        {
            if (timeScale > 0) Time.timeScale = timeScale; 
        }
        else
        {
            Time.timeScale = 1;
        }

        if (Debug.isDebugBuild && Input.anyKeyDown)
        {
            Vector3 mousePos = Joystick.MyCursorPos();
            mousePos.y = Screen.height - mousePos.y;
            mousePos.y /= Screen.height;
            mousePos.x -= Screen.width * 0.5f;
            mousePos.x = mousePos.x / Screen.height / ComicsSlide.defCamAspect + 0.5f;
            print(mousePos.x.ToString("0.000") + " " + mousePos.y.ToString("0.000"));
        }
    }

    private IEnumerator LoadNextSceneAfter(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        print("Load Next Scene");
        Time.timeScale = 1;
        timeScale = 1;
		SoundMaster.PlayMusic(Defaults.instance.soundSilent);

		isGUIShow = false;
        if (isShowLoadLabel)
        {
            GUIBigLabel.Show(0, ClientSQL.GetTranslate("Загрузка"), false);
        }

        if (isShowScreenToBlack)
        {
            FadeOutIn fadeEffect = Object.Instantiate(Defaults.instance.fadeEffect) as FadeOutIn;
            fadeEffect.isPlayOut = false; //проиграть анимацию закрытия
            yield return new WaitForSeconds(fadeEffect.playTime);
        }
        else
        {
            Engine.isShowFadeOut = false;
        }

        if (isLoadFromLevelStart)
        {
            Engine.LoadFrom(MenuLoad.savePath + Global.profile + "/levelStart.dat");
        }
        else
        {
            Application.LoadLevel(nextLocation.ToString());
        }
    }
}
