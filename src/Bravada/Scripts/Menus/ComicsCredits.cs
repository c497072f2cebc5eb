/*
 * Shows a static credits screen over a background fitted to screen height, revealing its parts in
 * stages. Start builds hover styles for the logo and site buttons and starts AnimateElements,
 * which sets bits of showElements over about 1.3 seconds. OnGUI draws only the parts whose bits
 * are set. A mouse click in Update stops that coroutine and sets every bit at once. The Menu
 * button, or a click on the full-screen button after the last stage, loads nextLevel.
 */
using UnityEngine;
using System.Collections;

public class ComicsCredits : MonoBehaviour {
    public LevelTypes nextLevel = LevelTypes.Preorder;
    /// <summary>
    /// Bit mask of revealed parts: 1 logo, 2 text, 4 rights line and site button, 8 links and the
    /// full-screen next button; it is 15 once all are shown.
    /// </summary>
    protected int showElements = 0;
    protected GUIStyle styleLogo;
    protected GUIStyle styleSite;
    public Texture backGround;
    public Texture2D logo;
    public Texture2D logoSelected;
    public Texture2D site;
    public Texture2D siteSelected;
    public Texture allRights;

    public Texture text;
    public Texture texYoutube;
    public Texture texTwitter;
    public Texture texFacebook;
    public Texture texVK;

    public AudioClip music;



    protected virtual void Start () {
        styleLogo = new GUIStyle ();
        styleLogo.normal.background = logo;
        styleLogo.hover.background = logoSelected;
        styleLogo.active.background = logo;
        styleSite = new GUIStyle ();
        styleSite.normal.background = site;
        styleSite.hover.background = siteSelected;
        styleSite.active.background = site;
        // Started by name so that Update can stop it with StopCoroutine and the same string.
        StartCoroutine ("AnimateElements");

        if (music) {
            SoundMaster.PlayMusic(music);
        }
    }

    void Update () {
        if (Input.GetButtonDown ("Menu")) {
            ButtonNextLevel();
        }
        if (Input.GetMouseButtonDown (0) || Input.GetMouseButtonDown (1)) {
            // Stopping first matters because the coroutine adds rather than sets bits: left
            // running, 255 + 8 would give 263, whose 8 bit is clear, hiding the last stage again.
            StopCoroutine ("AnimateElements");
            showElements = 255;
        }
    }

    void OnGUI () {
        GUI.depth = 5;
        // Keeps the background's aspect at full screen height; the int product and division
        // truncate before becoming float, e.g. 720 * 1920 / 1080 = 1280, centered with
        // (Screen.width - 1280) / 2 on each side.
        float backWidth = Screen.height * backGround.width / backGround.height;
        GUI.DrawTexture (new Rect ((Screen.width - backWidth) * 0.5f, 0, backWidth, Screen.height), backGround);

        // Centers the logo in the gap above the centered text: with a 720 high screen, 400 high
        // text and a 100 high logo, y = ((720 - 400) * 0.5 - 100) * 0.5 = 30.
        Rect pos = new Rect ((Screen.width - logo.width) * 0.5f, ((Screen.height - text.height)*0.5f - logo.height)*0.5f, logo.width, logo.height);
        GUI.SetNextControlName ("creditsLogo");
        if ((showElements & 1) > 0) {
            // Either a mouse click or the joystick selecting the control of this name plays the
            // press sound and opens the site.
            if (GUI.Button (pos, string.Empty, styleLogo) || Joystick.IsButton(pos, "creditsLogo")) {
                SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                OpenSite ();
            }
        }

        if ((showElements & 2) > 0) {
            GUI.DrawTexture (new Rect ((Screen.width - text.width) * 0.5f, (Screen.height - text.height) * 0.5f + 10,
                                       text.width, text.height), text);
        }

        if ((showElements & 4) > 0) {
            GUI.DrawTexture (new Rect ((Screen.width - allRights.width) * 0.5f, Screen.height - allRights.height - 60,
                                       allRights.width, allRights.height), allRights);
            pos = new Rect ((Screen.width - site.width) * 0.5f, Screen.height - allRights.height - 80 - site.height, site.width, site.height);
            GUI.SetNextControlName ("creditsSite");
            if (GUI.Button (pos, string.Empty, styleSite) || Joystick.IsButton(pos, "creditsSite")) {
                SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                OpenSite ();
            }
        }

        if ((showElements & 8) > 0) {
            // Icons run leftward from 240 px left of center, each 40 px further: center-240, -280,
            // -320, -360, leaving 8 px between the 32 px icons.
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
            // Placed 220 px right of center, 10 px above the icon row, reusing pos.y from the last
            // icon.
            pos = new Rect (Screen.width*0.5f+220, pos.y-10, 150, 40);
            GUI.SetNextControlName ("creditsGreenlight");
            if (GUI.Button (pos, string.Empty, style) || Joystick.IsButton(pos, "creditsGreenlight")) {
                SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                Application.OpenURL ("http://steamcommunity.example/sharedfiles/filedetails/?id=0");
            }

            GUI.depth = 6;
            // A full-screen button, so a click anywhere that no other button takes moves on to
            // nextLevel.
            pos = new Rect (0, 0, Screen.width, Screen.height);
            GUI.SetNextControlName ("creditsNext");
            if (GUI.Button (pos, string.Empty, Defaults.instance.gameSkin.scrollView) || Joystick.IsButton(pos, "creditsNext")) {
                ButtonNextLevel();
            }
        }
    }

    private void ButtonNextLevel () {
        SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
        // The scene is loaded by the enum member's name, so each LevelTypes value used here must
        // match a scene name.
        Application.LoadLevel(nextLevel.ToString());
    }

	protected void OpenSite () {
        print ("Open Site");
        // Russian picks one page, every other language the other.
        if (Global.lang == Languages.rus) {
            Application.OpenURL ("http://studio.example/index.html");
        } else {
            Application.OpenURL ("http://studio.example/index_eng.html");
        }
	}

    protected virtual IEnumerator AnimateElements () {
        // Stages appear about 0.3, 0.7, 1.0 and 1.3 seconds after Start.
        yield return new WaitForSeconds (0.3f);
        showElements++; //Logo

        yield return new WaitForSeconds (0.4f);
        showElements += 2; //Подзаголовок
        yield return new WaitForSeconds (0.3f);
        showElements += 4; //All rights
        yield return new WaitForSeconds (0.3f);
        showElements += 8; //Social links
    }
}
