/*
 * Runs the preorder screen shown after a comic, built on the credits scene it inherits from. A
 * coroutine reveals the screen in stages by growing the bitmask `showElements`, which OnGUI reads
 * each frame to decide what to draw. Once the last stage appears, a looping coroutine shakes the
 * buy button and pops up a random phrase beside it. That state lives in static fields, so the
 * public static button-drawing method can be used from other screens too. Leaving the scene goes
 * through one guarded coroutine that fades out and loads `nextLevel`.
 */
using UnityEngine;
using System.Collections;

public class ComicsPreorder : ComicsCredits {
	private static string lng_preorder = ClientSQL.GetTranslate("Предзаказ");
	private static string lng_buy = ClientSQL.GetTranslate("Купить");
	/// <summary>
	/// Phrases for the speech label next to the buy button; AnimateToking picks one at random on
	/// each pass of its loop.
	/// </summary>
	public static string[] lng_tryBuys = new string[] {
		ClientSQL.GetTranslate("Я же вижу что тебе хочется нажать."),
		ClientSQL.GetTranslate("Жми давай, я не сломаюсь."),
		ClientSQL.GetTranslate("Размышляешь купить или нет?"),
		ClientSQL.GetTranslate("Что тут думать. Надо брать."),
		ClientSQL.GetTranslate("Пока ты сомневаешся, у нас гномы голодают."),
		ClientSQL.GetTranslate("Я зелененькая как доллар, но это совпадение."),
		ClientSQL.GetTranslate("Давай придави меня как следует.")
	};

	public Texture2D screens;

	/// <summary>
	/// Pixel offset for the shake, set only to -2, 0 or 2 by AnimateToking; the button moves left
	/// and down by this amount.
	/// </summary>
	static float dPreorderPos = 0;
	private static string lng_tryBuy = string.Empty;
    /// <summary>
    /// Static, so its value outlives a scene load; Awake clears it for this reason.
    /// </summary>
    public static bool isShowToking = false;
    /// <summary>
    /// Stops ButtonNextLevel from running twice when both the Menu key and the Skip button fire.
    /// </summary>
    private bool isLoadingNext = false;

    private static float btmPreorderWidth = 160;
    protected void Awake () {
        isShowToking = false;
    }

    protected override void Start () {
        base.Start ();

        FadeOutIn fadeEffect = Instantiate(Defaults.instance.fadeEffect) as FadeOutIn;
        fadeEffect.isPlayOut = true;
    }

    void Update () {
        // Both the Menu key and the Skip button lead to ButtonNextLevel.
        if (Input.GetButtonDown ("Menu")) {
            StartCoroutine(ButtonNextLevel());
        }
        // A click skips the reveal: the staged animation stops and every element is shown at once.
        // AnimateButton is first stopped and then started by name, so only one shaking loop runs.
        if (Input.GetMouseButtonDown (0) || Input.GetMouseButtonDown (1)) {
            StopCoroutine ("AnimateElements");
            StopCoroutine ("AnimateButton");
            StartCoroutine ("AnimateButton");
            showElements = 31;
        }
    }

    void OnGUI () {
        GUI.depth = 5;
        // Scales the background so its height fills the screen and its aspect ratio is kept; it is
        // then centred horizontally.
        float backWidth = Screen.height * backGround.width / backGround.height;

        // Puts the logo in the gap above the screenshots. For example, with a 1080 px screen, 500
        // px screenshots and a 100 px logo, y = ((580/2) - 100 - 80)/2 = 55.
        Rect pos = new Rect ((Screen.width - logo.width) * 0.5f, ((Screen.height - screens.height)*0.5f - logo.height - 80)*0.5f, logo.width, logo.height);
        if ((showElements & 1) > 0) {
            GUI.DrawTexture (new Rect ((Screen.width - backWidth) * 0.5f, 0, backWidth, Screen.height), backGround);
            GUI.SetNextControlName ("preorderLogo");
            if ((showElements & 1) > 0) {
                if (GUI.Button (pos, string.Empty, styleLogo) || Joystick.IsButton(pos, "preorderLogo")) {
                    SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                    if (Global.lang == Languages.rus) {
                        Application.OpenURL ("http://studio.example/game/index.html");
                    } else {
                        Application.OpenURL ("http://studio.example/game/index_eng.html");
                    }
                }
            }
        }

        if ((showElements & 2) > 0) {
            // The screenshots are centred and then raised 60 px.
            GUI.DrawTexture (new Rect ((Screen.width - screens.width) * 0.5f,
                                       (Screen.height - screens.height) * 0.5f - 60,
                                       screens.width, screens.height), screens);
        }

        if ((showElements & 16) > 0) {
            // The top of the button sits at (height + screens.height)/2, which is 60 px below the
            // bottom of the raised screenshots.
            pos = new Rect ((Screen.width - btmPreorderWidth) * 0.5f, ((Screen.height + screens.height)*0.5f), btmPreorderWidth, 40);
            GUIDrawPreorderButton (pos);
        }

        if ((showElements & 4) > 0) {
            GUI.DrawTexture (new Rect ((Screen.width - allRights.width) * 0.5f, Screen.height - allRights.height - 60,
                                       allRights.width, allRights.height), allRights);
            pos = new Rect ((Screen.width - site.width) * 0.5f, Screen.height - allRights.height - 80 - site.height, site.width, site.height);
            GUI.SetNextControlName ("preorderSite");
            if (GUI.Button (pos, string.Empty, styleSite) || Joystick.IsButton(pos, "preorderSite")) {
                SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                OpenSite ();
            }
        }

        if ((showElements & 8) > 0) {
            // The social icons start 240 px left of centre and step 40 px further left each time,
            // so they sit at -240, -280, -320 and -360.
            pos = new Rect (Screen.width*0.5f-240, Screen.height - allRights.height - 80 - site.height, 32, 32);
            GUIStyle style = Defaults.instance.gameSkin.GetStyle("Texture");

            GUI.SetNextControlName ("creditsYoutube");
            if (GUI.Button (pos, texYoutube , style) || Joystick.IsButton(pos, "creditsYoutube")) {
                Application.OpenURL ("http://youtube.example/user/studioVideo");
            }
            pos.x -= 40;

            GUI.SetNextControlName ("creditsTwitter");
            if (GUI.Button (pos, texTwitter, style) || Joystick.IsButton(pos, "creditsTwitter")) {
                Application.OpenURL ("http://twitter.example/StudioTeam");
            }
            pos.x -= 40;

            GUI.SetNextControlName ("creditsVK");
            if (GUI.Button (pos, texVK , style) || Joystick.IsButton(pos, "creditsVK")) {
                Application.OpenURL ("http://vk.example/gamepage");
            }
            pos.x -= 40;

            GUI.SetNextControlName ("creditsFacebook");
            if (GUI.Button (pos, texFacebook , style) || Joystick.IsButton(pos, "creditsFacebook")) {
                Application.OpenURL ("http://facebook.example/studio.team");
            }

            style = Defaults.instance.gameSkin.GetStyle ("ButtonGreenlight");
            // This button goes to the right of centre, 10 px higher than the icon row so it lines
            // up with the 32 px icons despite being 40 px tall.
            pos = new Rect (Screen.width*0.5f+220, pos.y-10, 150, 40);
            GUI.SetNextControlName ("creditsGreenlight");
            if (GUI.Button (pos, string.Empty, style) || Joystick.IsButton(pos, "creditsGreenlight")) {
                SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                Application.OpenURL ("http://steamcommunity.example/sharedfiles/filedetails/?id=0");
            }

            GUI.depth = 6;
            pos = new Rect (Screen.width-100, 20, 80, 40);
            GUI.SetNextControlName ("creditsNext");
            if (GUI.Button (pos, "Skip", Defaults.instance.gameSkin.GetStyle("SkipComics")) || Joystick.IsButton(pos, "creditsNext")) {
                StartCoroutine(ButtonNextLevel());
            }
        }
    }

    /// <summary>
    /// Draws the buy button, offset by the current shake, along with the phrase label when
    /// AnimateToking has turned it on. The link it opens depends on the demo flag and the language.
    /// </summary>
    public static void GUIDrawPreorderButton (Rect pos) {
        pos.x += -dPreorderPos;
        pos.y += dPreorderPos;
        GUI.SetNextControlName ("preorderButton");
        if (GUI.Button (pos, lng_buy, Global.activeObj.gameSkin.GetStyle ("ButtonGreen")) || Joystick.IsButton(pos, "preorderButton")) {
            if (Global.isDemoDesura) {
                Application.OpenURL ("http://desura.example/games/game");
            } else {
                if (Global.lang == Languages.rus) {
                    Application.OpenURL ("http://studio.example/game/play.php");
                } else {
                    Application.OpenURL ("http://studio.example/game/play_eng.php");
                }
            }
        }
        if (isShowToking) {
            GUIStyle style = Global.activeObj.gameSkin.GetStyle("Toking");
            float height = style.CalcHeight(new GUIContent(lng_tryBuy), btmPreorderWidth);
            // Adding dPreorderPos back cancels the shake, so the label stays in place. It starts
            // at 70% of the button width (112 px for 160) and sits just above the button,
            // overlapping it by 5 px.
            pos = new Rect(pos.x + dPreorderPos + pos.width*0.7f, pos.y - dPreorderPos - height+5f, btmPreorderWidth, height);
            GUI.Label (pos, lng_tryBuy, style);
        }
    }

    private IEnumerator ButtonNextLevel () {
        if (isLoadingNext) yield break;
        isLoadingNext = true;
        SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
        // Clearing the mask hides every element while the loading label and fade play.
        showElements = 0;
		GUIBigLabel.Show(0, ClientSQL.GetTranslate("Загрузка"));

        FadeOutIn fadeEffect = Instantiate(Defaults.instance.fadeEffect) as FadeOutIn;
        fadeEffect.isPlayOut = false;
        // The level is loaded only after the fade-out has played for its full time.
        yield return new WaitForSeconds(fadeEffect.playTime);
        Application.LoadLevel(nextLevel.ToString());
    }

	/// <summary>
	/// A wrapper with an instance method name, so Update and AnimateElements can start and stop the
	/// shared static loop by string.
	/// </summary>
	private IEnumerator AnimateButton () {
		return AnimateToking();
	}

    protected override IEnumerator AnimateElements () {
        yield return new WaitForSeconds (0.5f);
        showElements = 1; //Logo
        yield return new WaitForSeconds (0.3f);
        showElements = 3; //Screens
        yield return new WaitForSeconds (0.3f);
        showElements = 7; //All rights
        yield return new WaitForSeconds (0.2f);
        showElements = 15; //Social links
        yield return new WaitForSeconds (0.3f);
        showElements = 31; //Preorder button
        StartCoroutine ("AnimateButton");
    }

    /// <summary>
    /// Never ends on its own; only StopCoroutine halts it. Each pass waits 1 s, then shakes through
    /// 2, 0, -2, 0, 2 at 0.05 s steps. After that it shows a phrase for 2 s with the offset back at
    /// 0.
    /// </summary>
    public static IEnumerator AnimateToking () {
        yield return new WaitForSeconds (2);
        float wait = 0.05f;
        while (true) {
            yield return new WaitForSeconds (1);
            dPreorderPos = 2;
            yield return new WaitForSeconds (wait);
            dPreorderPos = 0;
            yield return new WaitForSeconds (wait);
            dPreorderPos = -2;
            yield return new WaitForSeconds (wait);
            dPreorderPos = 0;
            yield return new WaitForSeconds (wait);
            dPreorderPos = 2;
            yield return new WaitForSeconds (wait);
			// Random.Range with int arguments excludes the upper bound, so the index covers all
			// seven phrases.
			lng_tryBuy = ComicsPreorder.lng_tryBuys[Random.Range(0, ComicsPreorder.lng_tryBuys.Length)];
            isShowToking = true;
            dPreorderPos = 0;
            yield return new WaitForSeconds (2);
            isShowToking = false;
        }
    }
}
