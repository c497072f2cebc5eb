using UnityEngine;
using System.Collections;

//текст который проигрывает звук 
[System.Serializable]
public class ComicsText
{
	//параметры отрисовки
	private ComicsTextDraw textDrawBeh;
	public Transform snapObject;
	
	//параметры жизни на экране
	public float startTime;
	public float durationTime;
	
	//параметры отображения и озвучки
	public string textKey;
	public bool isDynamic;
	public float textSpeed = 20;
	public VoiseTypes voiseType;
	
	public void CreateObject()
	{
		textDrawBeh = snapObject.gameObject.AddComponent<ComicsTextDraw>();
		textDrawBeh.Show(textKey, isDynamic);
    }
	public void RemoveObject()
	{
		Object.Destroy(textDrawBeh);
	}
}

//компонент основной логики комикса
public class ComicsBlender : MonoBehaviour
{
	[System.Serializable]
	public class VoiseLibrary
	{
		public VoiseTypes type;
		public AudioClip[] sounds;
		public float soundLength = 0.1f;
	}
	
    public float timeScale = -1; //ускорение комикса 

    public Transform slidePref; //префаб самого изображения
    public float durationTime; //время показа комикса
    public AudioClip music;

    public LevelTypes nextLocation = LevelTypes.ComicsIntro; //какую загружать локацию
    public bool isLoadPrevState = true;

    public ComicsText[] objects = new ComicsText[0];
	public VoiseLibrary[] voiseDict = new VoiseLibrary[0];
	
	 //методы для обработки GUI
    VoidFunction OnUpdate = Global.NoAction;

    void Awake()
    {
        if (!isLoadPrevState)
        {
            Engine.isShowMenuDifficult = true;
            Engine.DoNotLoadFromStream();
        }
    }
    void Start()
    {
        if (music) //включить музыку
        {
            SoundMaster.PlayMusic(music);
        }
        foreach (ComicsText slide in objects)
        {
            StartCoroutine(ShowText(slide));
        }
		
        Invoke("StartCheckButtonDown", 1f);
        if (durationTime > 0) Invoke("LoadNextScene", durationTime);

    }

    IEnumerator ShowText(ComicsText slide)
    {
        yield return new WaitForSeconds(slide.startTime);

        slide.CreateObject();

		if (slide.durationTime > 0)
		{
			yield return new WaitForSeconds(slide.durationTime);
			slide.RemoveObject();
		}
    }

    void Update()
    {
        OnUpdate();
    }

    void StartCheckButtonDown()
    {
        OnUpdate += CheckAniKeyDown;
    }

    void CheckAniKeyDown()
    {
        if (Input.anyKey)
        {
            if (timeScale < 1)
            {
                LoadNextScene();
            }
            else
            {
                Time.timeScale = timeScale;
            }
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
            print(mousePos.x.ToString("0.000") + " " + mousePos.y.ToString("0.000") + " time " + Time.time.ToString("0.00"));
        }
    }

    void LoadNextScene()
    {
        print("Load Next Scene");
        Time.timeScale = 1;
        timeScale = 1;
        SoundMaster.PauseMusic();
        Application.LoadLevel(nextLocation.ToString());
    }
}
