/*
 * Shows queued dialogue messages one at a time in a letterboxed film overlay, with typewriter
 * text, an optional 3D model of the speaker and a bat helper that flies in and out. Callers use
 * the static OnMessageIncome, which routes to the single activeHelper. AddMessage pushes each
 * message into five parallel queues; when nothing is showing it takes control from Engine, hooks
 * the GUI and key-check delegates, builds the film strips and calls NextMessage. NextMessage
 * dequeues one entry from every queue, starts the UpdateDisplayText coroutine (which may start
 * PlayVoises) and builds the speaker model and its backdrop. A click, Return or the Wait button
 * first reveals the whole text, then closes the message, moving to the next one or hiding the
 * overlay and releasing control after a short delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Helper : MonoBehaviour
{
    /// <summary>
    /// OnGui and OnUpdate start as no-ops; AddMessage adds GUIDrawFilm and CheckKeyPress to them
    /// and HideHelper removes them, so drawing and key checks run only while a message is showing.
    /// </summary>
    private VoidFunction OnGui = Global.NoAction;
    private VoidFunction OnUpdate = Global.NoAction;
	/// <summary>
	/// Set to a wing-flap sound by StartPlayFlapSound and reset to a no-op in ShowsHelperDepart;
	/// PlayWingSound invokes whatever it currently holds.
	/// </summary>
	private VoidFunction OnPlayBatWing = Global.NoAction;

    /// <summary>
    /// These five queues are parallel: AddMessage enqueues into all five and NextMessage dequeues
    /// from all five, so they must stay in step to describe the same message.
    /// </summary>
    private Queue<string> messages = new Queue<string>();
    private Queue<Transform> objects3D = new Queue<Transform>();
    private Queue<bool> isArrows = new Queue<bool>();
    private Queue<bool> isByHelper = new Queue<bool>();
    private Queue<bool> isFromRight = new Queue<bool>();
    /// <summary>
    /// Null means no message is showing; isHelperShowing and both typing loops test this.
    /// </summary>
    private string activeMessage;
    /// <summary>
    /// True while the bat helper is on screen; NextMessage reads the previous value to choose
    /// between arrival, departure or no animation.
    /// </summary>
    private bool isActiveByHelper;
    private bool isEnemySpeech;
    private bool isRight;

    /// <summary>
    /// Holds the full text plus a trailing newline and is used only to measure the box height, so
    /// the box keeps its size while letters appear.
    /// </summary>
    private GUIContent contFullMessage = new GUIContent();
    /// <summary>
    /// The already typed prefix of activeMessage.
    /// </summary>
    private string displayString = string.Empty;
    
    private GUI3D.GUI3DObject active3DObj;
    private GUI3D.GUI3DPanel obj3DBackground;
    
    private GUI3D.GUI3DPanel panelBottom;
    private GUI3D.GUI3DPanel panelTop;
    private Material matBottom;
    private Material matTop;
    private Material matObjBack;
    public Texture filmTop, filmBottom, objectBackground;
    public Transform effectRedArrows;
    public AudioClip soundBatMoveIn, soundBatMoveOut, soundBatWing;
    /// <summary>
    /// On a 1080-pixel-high screen the helper's model square is 270 pixels.
    /// </summary>
    static float objectScreenSize = 0.25f; // % of display size
    static float unitSize = 200f; // pix size of 3D unit
    static string lng_next = ClientSQL.GetTranslate("Продолжить");
    /// <summary>
    /// Width grows with the translated label: a 9-character label gives 9*15+40 = 175 pixels.
    /// </summary>
    static Vector2 buttonSize = new Vector2(lng_next.Length * 15 + 40, 40f);
    
    /// <summary>
    /// Set in Awake; OnMessageIncome dereferences it, so a Helper must have awoken before any
    /// message is sent.
    /// </summary>
    public static Helper activeHelper = null;
    public bool isHelperShowing
    {
        get { return activeMessage != null; }
    }

    private void Awake()
    {
        activeHelper = this;

        // Three unlit transparent materials for the bottom strip, top strip and model backdrop,
        // built once and reused by every panel created later.
        matBottom = new Material(Shader.Find("Unlit/Transparent"));
        matBottom.mainTexture = filmBottom;
        matTop = new Material(Shader.Find("Unlit/Transparent"));
        matTop.mainTexture = filmTop;
        matObjBack = new Material(Shader.Find("Unlit/Transparent"));
        matObjBack.mainTexture = objectBackground;
    }
    private void Start()
    {
        transform.localRotation = Quaternion.LookRotation(new Vector3(1, 0, 0) - transform.localPosition);
        // The bat action clips on layer 1 play over the flying loop on layer 0.
        animation["AniBatDepart"].layer = 1;
        animation["AniBatArrive"].layer = 1;
        animation["AniBatWaiting"].layer = 1;
        animation["ani_bat_fly"].layer = 0;
        animation.Play("ani_bat_fly");
        // Starting the departure clip at 0.9 and clamping it holds the bat in its departed pose
        // from the start.
        animation["AniBatDepart"].wrapMode = WrapMode.ClampForever;
        animation["AniBatDepart"].normalizedTime = 0.9f;
        animation.Play("AniBatDepart");
    }
    private void OnGUI()
    {
        OnGui();
    }
    private void Update()
    {
        OnUpdate();
    }
    private void GUIDrawFilm()
    {
        GUI.depth = 3;
        GUI.skin = Global.activeObj.gameSkin;
        // The text box is 750 pixels wide with its height measured from the full message; on the
        // left it starts 290 pixels left of screen center and sits 20 pixels from the top, and
        // anything other than enemy speech without the helper is moved to 80 pixels above the
        // bottom.
        Rect rect = new Rect(Screen.width * 0.5f - 490 + unitSize, 20,
                        750, GUI.skin.GetStyle("HelperText").CalcHeight(contFullMessage, 750));
        if (!isEnemySpeech || isActiveByHelper)
            rect.y = Screen.height - 80 - rect.height;
        // Right-side text ends 290 pixels right of center, so x = center + 490 - 200 - 750 =
        // center - 460.
        if (isRight)
            rect.x = Screen.width * 0.5f + 490 - unitSize - rect.width;
        // Clicking the text itself acts like the continue button.
        if (GUI.Button(rect, displayString, GUI.skin.GetStyle("HelperText")))
            OnButtonPress();
        // The continue button is centered on the text box and overlaps its bottom edge by 70% of
        // its own height.
        if (GUI.Button(new Rect(rect.x + (rect.width - buttonSize.x) * 0.5f, rect.y + rect.height - buttonSize.y * 0.7f, buttonSize.x, buttonSize.y), lng_next,
                    GUI.skin.GetStyle("ButtonGreen")))
            OnButtonPress();
    }

    private void AddMessage(string newMessage, Transform messageObject, bool isHelperMsg, bool isShowArrowsOrEnemy, bool isRightMessage)
    {
        messages.Enqueue(newMessage);
        objects3D.Enqueue(messageObject);
        isByHelper.Enqueue(isHelperMsg);
        isArrows.Enqueue(isShowArrowsOrEnemy);
        isFromRight.Enqueue(isRightMessage);
        // Only a message arriving while nothing is showing starts the display; later ones wait in
        // the queues until CloseActiveMessage.
        if (activeMessage == null)
        {
            // Control is taken and Engine's GUI hidden for the whole burst; HideHelper reverses
            // both.
            Engine.GetControll();
            Engine.isShowGUI = false;
            OnGui += GUIDrawFilm;
            OnUpdate += CheckKeyPress;
            // The bottom strip is 140 pixels high and the top strip as high as its texture; both
            // extend one pixel past each screen edge.
            panelBottom = new GUI3D.GUI3DPanel(new Rect(-1, Screen.height - 140, Screen.width+2, 141),
                                                8, matBottom);
            panelTop = new GUI3D.GUI3DPanel(new Rect(-1, -1, Screen.width+2, filmTop.height),
                                                8, matTop);
            NextMessage();
        }
    }
    private void StartPlayFlapSound()
    {
        audio.volume = SoundMaster.EffectsVolume;
        OnPlayBatWing = () => { audio.PlayOneShot(soundBatWing); };
        SetBatAnimationSpeed(1);
    }
    private void UpdateBatAnimationSpeed(TimePoint timePoint)
    {
        // The time point's integer field i is used directly as the wing animation speed.
        SetBatAnimationSpeed(timePoint.i);
    }
    public void SetBatAnimationSpeed(int newSpeed)
    {
        animation["ani_bat_fly"].speed = newSpeed;
    }
    private void NextMessage()
    {
        // Dequeue throws on an empty queue; NextMessage is only called right after an enqueue or
        // when messages.Count is above zero.
        activeMessage = messages.Dequeue();
        contFullMessage.text = activeMessage + "\n";
        displayString = string.Empty;
        // The typing coroutine is started by name so that this name-based stop can cancel the
        // previous message's typing.
        StopCoroutine("UpdateDisplayText");
        
        bool isHelperMessage = isByHelper.Dequeue();
        Transform messageObj = objects3D.Dequeue();
        isEnemySpeech = isArrows.Dequeue();
        isRight = isFromRight.Dequeue();

        if (isHelperMessage)
        {
            
            // If the helper is already showing, typing starts at once; otherwise it waits 0.7
            // seconds while the bat speeds its wings, plays its arrival and queues its waiting
            // pose.
            if (isActiveByHelper)
            {
                StartCoroutine("UpdateDisplayText", 0f);
            }
            else
            {
                StartCoroutine("UpdateDisplayText", 0.7f);
                SetBatAnimationSpeed(5);
                animation.CrossFade("AniBatArrive", 0.1f);
                animation.PlayQueued("AniBatWaiting");
                SoundMaster.PlayEffectAfter(0f, soundBatMoveIn, transform.position);
            }
            isActiveByHelper = true;
            if (messageObj)
            {
                // The model gets a square 25% of screen height wide, centered horizontally, 100
                // pixels above vertical center; on 1920x1080 that is 270 pixels at x 825, y 305.
                active3DObj = GUI3D.Create(messageObj,
                    new Rect((Screen.width - Screen.height * objectScreenSize) * 0.5f,
                              Screen.height * (1 - objectScreenSize) * 0.5f - 100,
                              Screen.height * objectScreenSize,
                              Screen.height * objectScreenSize),
                    GUI3D.AlignmentTypes.LowerCenter, 3);

                active3DObj.transform.gameObject.AddComponent<Rotator>().axis = new Vector3(0, 0, -1);
                active3DObj.transform.Rotate(new Vector3(-15, 0, -15), Space.World);

                // The backdrop is a square twice the model's size centered on where the model's
                // bounds center projects; y is flipped because screen points count from the bottom
                // and GUI rects from the top.
                Vector3 centerOnScreen = Camera.main.WorldToScreenPoint(active3DObj.transform.renderer.bounds.center);
                Rect rect = new Rect(
                    centerOnScreen.x - objectScreenSize * Screen.height,
                    Screen.height - centerOnScreen.y - objectScreenSize * Screen.height,
                    2 * objectScreenSize * Screen.height,
                    2 * objectScreenSize * Screen.height);

                obj3DBackground = new GUI3D.GUI3DPanel(rect, 7, matObjBack);
                if (isEnemySpeech)
                {
                    // The arrows are first parented to the camera so their local rotation copies
                    // the prefab's, then reparented to the model so they follow it.
                    Transform arrows = Instantiate(effectRedArrows) as Transform;
                    arrows.parent = Camera.main.transform;
                    arrows.position = active3DObj.transform.renderer.bounds.center;
                    arrows.localRotation = effectRedArrows.rotation;
                    arrows.localScale = active3DObj.transform.localScale;
                    arrows.parent = active3DObj.transform;
                } 
            }
            else 
            {
                active3DObj = null;
            }
        }
        else
        {
            // Switching from the helper to another speaker delays typing 0.5 seconds while the bat
            // departs.
            if (isActiveByHelper)
            {
                StartCoroutine("UpdateDisplayText", 0.5f);
                ShowsHelperDepart();
            }
            else
            {
                StartCoroutine("UpdateDisplayText", 0f);
            }
            isActiveByHelper = false;
            if (messageObj)
            {
                // Other speakers get a 200-pixel square 512 pixels left of center at the top;
                // non-enemy speech moves to the bottom with a small x tilt, and enemy speech gets
                // a y turn depending on side.
                Rect rect = new Rect(Screen.width * 0.5f - 512,
                                     10,
                                     unitSize, unitSize);
                Vector3 activeRotation = new Vector3(-18, 0, -30);
                if (!isEnemySpeech)
                {
                    rect.y = Screen.height - unitSize;
                    activeRotation.x = 5;
                }
                else
                {
                    // The turn scales with aspect ratio: on 16:9 it is 3 * 1.78, about 5.3
                    // degrees.
                    if (isRight)
                        activeRotation.y = -3f * Screen.width / Screen.height;
                    else
                        activeRotation.y = 3f * Screen.width / Screen.height;
                }
                // Right-side speakers mirror the square to 512 pixels right of center and flip the
                // z tilt.
                if (isRight)
                {
                    rect.x = Screen.width * 0.5f + 512 - unitSize;
                    activeRotation.z = 30;
                }
                active3DObj = GUI3D.Create(messageObj, rect,
                    GUI3D.AlignmentTypes.LowerCenter, 3);
                if (!Global.isHealthBars)
                {
                    Renderer[] childrens = active3DObj.transform.GetComponentsInChildren<Renderer>();
                    foreach (Renderer renderer in childrens)
                        renderer.material.color = Color.white;
                }
                // Particle systems under the model are switched off in the copy.
                ParticleSystem[] particles = active3DObj.transform.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem particle in particles)
                    particle.gameObject.SetActive(false);

                // For skinned models the rect height is derived from the source object's skinned
                // bounds depth: depth 1 gives 200 / 1 * 2 = 400 pixels and y = 200 - 400 + 10 =
                // -190; the backdrop then spans three units around it.
                SkinnedMeshRenderer skin = active3DObj.transform.GetComponentInChildren<SkinnedMeshRenderer>();
                if (skin)
                {
                    active3DObj.transform.animation.Play("aniWait");
                    active3DObj.transform.Rotate(new Vector3(0, activeRotation.z, 0), Space.World);
                    active3DObj.transform.Rotate(new Vector3(activeRotation.x * 2, 0, 0), Space.Self);

                    skin = messageObj.GetComponentInChildren<SkinnedMeshRenderer>();
                    rect.height = unitSize / skin.bounds.size.z*2;
                    rect.y = unitSize - rect.height + 10;
                    active3DObj.position = rect;

                    rect = new Rect(rect.x - unitSize, 0 - unitSize, 3 * unitSize, 3 * unitSize);
                }
                else
                {
                    active3DObj.transform.Rotate(activeRotation, Space.World);
                    Vector3 size = messageObj.renderer.bounds.size;
                    // Tall enemy models are pushed down 200 pixels per unit above 1: height 1.5
                    // gives y = 110.
                    if (isEnemySpeech && size.y > 1)
                    {
                        rect.y = unitSize * (size.y - 1) + 10;
                        active3DObj.position = rect;
                    }

                    Vector3 centerOnScreen = Camera.main.WorldToScreenPoint(active3DObj.transform.renderer.bounds.center);
                    rect = new Rect(
                        centerOnScreen.x - unitSize,
                        Screen.height - centerOnScreen.y - unitSize,
                        2 * unitSize,
                        2 * unitSize);
                }
                obj3DBackground = new GUI3D.GUI3DPanel(rect, 7, matObjBack);
                
                // Models that have an aniWait clip are placed under a new pivot rotated 90 degrees
                // about world x, keeping the model's local position, rotation and scale, before
                // aniWait is played.
                if (active3DObj.transform.animation &&
                    active3DObj.transform.animation["aniWait"])
                {
                    GameObject newObj = new GameObject("tempFromHelperCS");
                    newObj.transform.parent = active3DObj.transform.parent;
                    newObj.transform.localPosition = active3DObj.transform.localPosition;
                    newObj.transform.localRotation = active3DObj.transform.localRotation;
                    newObj.transform.Rotate(new Vector3(90,0,0),Space.World);
                    newObj.transform.localScale = active3DObj.transform.localScale;
                    active3DObj.transform.parent = newObj.transform;
                    active3DObj.transform.animation.Play("aniWait");
                } 
            }
            else 
            {
                active3DObj = null;
                obj3DBackground = null;
            }
        }
    }
    /// <summary>
    /// After the delay, appends one letter per step, waiting letterWaitTime, twice that after a
    /// comma or period and five times after ? or !; it stops once activeMessage is null or fully
    /// shown, including when OnButtonPress fills displayString.
    /// </summary>
    public IEnumerator UpdateDisplayText(float afterTime)
    {
        yield return new WaitForSeconds(afterTime);
        StopCoroutine("PlayVoises");
        // A looping voice plays for the helper or for right-side non-enemy speech; the per-letter
        // blips below cover the other speakers.
        if(isActiveByHelper || (!isEnemySpeech && isRight))
            StartCoroutine("PlayVoises");

        int count = -1;
        Vector3 pos = transform.position;
        AudioClip[] soundUnitVoises = isRight ? Defaults.instance.soundsEnemy1 : Defaults.instance.soundsEnemy2;
        while (activeMessage != null && displayString.Length < activeMessage.Length)
        {
            char letter = activeMessage[displayString.Length];
            displayString += letter;
            count++;

            Global.SetCursor(Global.activeObj.curArrow);
            
            // Blips play only for enemy speech without the helper; count resets on spaces, so
            // within a word letters 1, 3, 4 and 6 of each seven sound, and the very first letter,
            // at count 0, is silent.
            if (!isActiveByHelper && isEnemySpeech && letter != ' ')
            {
                if (count % 7 == 1 || count % 7 == 3 || count % 7 == 4 || count % 7 == 6)
                    SoundMaster.PlayEffectAfter(0, soundUnitVoises[Random.Range(0, soundUnitVoises.Length)], pos);
            }
            else
            {
                count = 0;
            }
            if(letter == '?' || letter == '!')
                yield return new WaitForSeconds(ComicsTextDraw.letterWaitTime*5);
            else if (letter == ',' || letter == '.')
                yield return new WaitForSeconds(ComicsTextDraw.letterWaitTime * 2);
            else
                yield return new WaitForSeconds(ComicsTextDraw.letterWaitTime);
        }
    }
    /// <summary>
    /// Starts at a random clip and cycles through helper or hero voices, waiting each clip's
    /// length; while ?, ., , or ! is among the last two typed characters it waits two letter times
    /// instead, giving pauses at punctuation.
    /// </summary>
    private IEnumerator PlayVoises()
    {
        AudioClip[] voises = isActiveByHelper? Defaults.instance.soundsHelper : Defaults.instance.soundsHero;
        AudioClip voise = voises[0];
        Vector3 pos = transform.position;
        int i = Random.Range(0, voises.Length);
        char[] stopChars = new char[]{'?','.', ',', '!'};
        while (activeMessage != null && displayString.Length < activeMessage.Length)
        {
            if (displayString.Length == 0 || displayString.IndexOfAny(stopChars, displayString.Length >= 2 ? displayString.Length - 2 : 0) == -1)
            {
                // Wraps before indexing: with 3 clips and i at 2 it plays clip 2, then the next
                // pass wraps 3 to 0.
                i %= voises.Length;
                voise = voises[i++];
                SoundMaster.PlayEffectAfter(0, voise, pos);
                yield return new WaitForSeconds(voise.length);
            }
            else
            {
                yield return new WaitForSeconds(ComicsTextDraw.letterWaitTime * 2);
            }
        }
    }
    private void OnButtonPress()
    {
        // The first press reveals the rest of the text, which also ends the typing loop; a press
        // on fully shown text closes the message.
        if (activeMessage.Length > displayString.Length)
        {
            displayString = activeMessage;
        }
        else
        {
            CloseActiveMessage();
        }
    }
    public void CloseActiveMessage()
    {
        // NextMessage always creates a backdrop together with a model, so both are destroyed here
        // before NextMessage can overwrite the references.
        if (active3DObj != null)
        {
            active3DObj.Destroy();
            active3DObj = null;
            obj3DBackground.Destroy();
            obj3DBackground = null;
        }
        if (messages.Count > 0)
        {
            NextMessage();
        }
        else
        {
            HideHelper();
        }
    }
    private void HideHelper()
    {
        // Clearing activeMessage ends both typing coroutines at their next loop check and makes
        // isHelperShowing false.
        activeMessage = null;
        OnGui -= GUIDrawFilm;
        OnUpdate -= CheckKeyPress;
        panelBottom.Destroy();
        panelTop.Destroy();
        // Control is released 0.31 seconds later; if it is still not free after that, the blocked
        // cursor is shown.
        StartCoroutine(FreeControllAfter(0.31f));
        Engine.isShowGUI = true;
        // The bat departs only if the last message was the helper's.
        if (isActiveByHelper)
        {
            ShowsHelperDepart();
        }
    }
    private void ShowsHelperDepart()
    {
        // Sets isActiveByHelper false, so the next helper message plays the arrival again.
        animation["ani_bat_fly"].speed = 5f;
        animation.Play("AniBatDepart");
        SoundMaster.PlayEffectAfter(0f, soundBatMoveOut, transform.position);
        OnPlayBatWing = Global.NoAction;
        isActiveByHelper = false; 
    }
    IEnumerator FreeControllAfter(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        Engine.FreeControll();
        if(!Engine.IsControllIsFree())
            Global.SetCursor(Global.activeObj.curArrawBlocked);
    }
    private void CheckKeyPress()
    {
        // Only Return or the Wait input button advance the message.
        if (Input.anyKeyDown)
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetButtonDown("Wait"))
            {
                OnButtonPress();
            }
    }
    private void PlayWingSound()
    {
        OnPlayBatWing();
    }
    /// <summary>
    /// Shorthand for a helper message on the left side.
    /// </summary>
    public static void OnMessageIncome(string newMessage, Transform messageObj, bool isShowArrows)
    {
        OnMessageIncome(newMessage, messageObj, true, isShowArrows, false);
    }
    public static void OnMessageIncome(string newMessage, Transform messageObj, bool isHelper, bool isArrowsOrEnemy, bool isRight)
    {
        activeHelper.AddMessage(newMessage, messageObj, isHelper, isArrowsOrEnemy, isRight);
    }
}
