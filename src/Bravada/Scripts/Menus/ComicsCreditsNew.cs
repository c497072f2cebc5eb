/*
 * Shows a credits screen whose names cycle through pages of the credits array, with the logo, site
 * and Skip buttons revealed in stages. AnimateElements sets the bits of showElements, while
 * CreditsShow separately advances creditsNumber every 8 seconds and resets textAlpha so each page
 * fades in again. A click on the full-screen button calls ButtonNextTitle to turn the page at once
 * and restart that timer. Leaving goes through ButtonNextLevel, which clears the mask, plays a
 * fade with isPlayOut false and loads nextLevel after its playTime.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ComicsCreditsNew : MonoBehaviour {
    public LevelTypes nextLevel = LevelTypes.Preorder;
    protected int showElements = 0;
    protected GUIStyle styleLogo;
    protected GUIStyle styleSite;
    
    public Texture2D logo;
    public Texture2D logoSelected;
    public Texture2D site;
    public Texture2D siteSelected;

    public AudioClip music;

    //Титры
    public CreditsText [] credits;
    /// <summary>
    /// Index of the page shown, kept below credits.Length by the modulo in both methods that
    /// advance it.
    /// </summary>
    protected int creditsNumber = 0;
    /// <summary>
    /// Opacity of the current page, reset to 0 on each page turn and raised by OnGUI.
    /// </summary>
    protected float textAlpha = 0; //Титры
    /// <summary>
    /// Time.time at the last OnGUI call, used to measure the time since the previous draw.
    /// </summary>
    private float lastDrawTime; //Титры

    /// <summary>
    /// Maps an entry's TextTypes to a skin style; Normal and Title, the two enum members, are both
    /// filled in Start.
    /// </summary>
    protected Dictionary<TextTypes, GUIStyle> textStyles;


    void Start () {
        styleLogo = new GUIStyle ();
        styleLogo.normal.background = logo;
        styleLogo.hover.background = logoSelected;
        styleLogo.active.background = logo;
        styleSite = new GUIStyle ();
        styleSite.normal.background = site;
        styleSite.hover.background = siteSelected;
        styleSite.active.background = site;
        textStyles = new Dictionary<TextTypes, GUIStyle> {
            { TextTypes.Normal, Defaults.instance.gameSkin.GetStyle("CreditsText") },
            { TextTypes.Title, Defaults.instance.gameSkin.GetStyle("CreditsNames") },
        };

        StartCoroutine ("AnimateElements");
        StartCoroutine ("CreditsShow");
        if (music) SoundMaster.PlayMusic(music);

        // Creates a fade effect with isPlayOut true as the screen opens; ButtonNextLevel creates
        // another with it false before leaving.
        FadeOutIn fadeEffect = Instantiate(Defaults.instance.fadeEffect) as FadeOutIn;
        fadeEffect.isPlayOut = true;
    }

    void Update () {
        if (Input.GetButtonDown ("Menu")) {
            StartCoroutine(ButtonNextLevel());
        }
        if (Input.GetMouseButtonDown (0) || Input.GetMouseButtonDown (1)) {
            StopCoroutine ("AnimateElements");
            showElements = 255;
        }
    }

    void OnGUI () {
        GUI.depth = 5;
        GUI.skin = Defaults.instance.gameSkin;

        Rect pos = new Rect (Screen.width*0.2f-logo.width*0.5f, 
                             Screen.height*0.98f - logo.height,
                             logo.width, logo.height);
        GUI.SetNextControlName ("creditsLogo");
        if ((showElements & 1) > 0) {
            if (GUI.Button (pos, string.Empty, styleLogo) || Joystick.IsButton(pos, "creditsLogo")) {
                SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                OpenSite ();
            }
        }

        //Титры
        if ((showElements & 2) > 0) {
            // Adds half the seconds since the last draw, so a page reaches full opacity about 2
            // seconds after a turn; extra OnGUI calls in the same frame add 0 because Time.time is
            // unchanged.
            textAlpha += (Time.time - lastDrawTime)/2;
            GUI.color = new Color(1,1,1,textAlpha);
            Text[] credit = credits[creditsNumber].creditNames;
            // The page block starts 320 px above the logo's top, reusing pos.y from the logo rect.
            pos = new Rect(Screen.width*0.2f-100, pos.y-320, 200, 40);
            foreach (Text elem in credit) {
                if (elem.name != string.Empty) {
                    GUI.Label (pos, elem.name, textStyles[elem.type]);
                }
                // Rows step 36 px even for empty names, so an empty entry leaves a blank row.
                pos.y += 36;
            }
        }
        // Updated even while the text is hidden, so the first visible frame adds only one frame's
        // time rather than everything since Start.
        lastDrawTime = Time.time;
        GUI.color = Color.white;

        if ((showElements & 4) > 0) {
            pos = new Rect ((Screen.width - 200) * 0.5f, Screen.height * 0.98f - 40, 200, 40);
            GUI.Label (pos, "All rights reserved 2014", GUI.skin.GetStyle ("CreditsText"));

            pos = new Rect ((Screen.width - site.width) * 0.5f, pos.y-6-site.height, site.width, site.height);
            GUI.SetNextControlName ("creditsSite");
            if (GUI.Button (pos, string.Empty, styleSite) || Joystick.IsButton(pos, "creditsSite")) {
                SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                OpenSite ();
            }

            // Placed 150 px plus 22% of the screen width to the right of the site button's left
            // edge, on the same row.
            pos = new Rect (pos.x+150+Screen.width*0.22f, pos.y, 150, 40);
            GUI.SetNextControlName ("creditsGreenlight");
            if (GUI.Button (pos, string.Empty, GUI.skin.GetStyle ("ButtonGreenlight")) || Joystick.IsButton(pos, "creditsGreenlight")) {
                SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                Application.OpenURL ("http://steamcommunity.example/sharedfiles/filedetails/?id=0");
            }
        }

        if ((showElements & 8) > 0) {
            GUI.depth = 6;
            pos = new Rect (Screen.width-100, 20, 80, 40);
            GUI.SetNextControlName ("creditsNext");
            if (GUI.Button (pos, "Skip", GUI.skin.GetStyle("SkipComics")) || Joystick.IsButton(pos, "creditsNext")) {
                StartCoroutine(ButtonNextLevel());
            }

            GUI.depth = 6;
            pos = new Rect (0, 0, Screen.width, Screen.height);
            GUI.SetNextControlName ("creditsNext");
            if (GUI.Button (pos, string.Empty, Defaults.instance.gameSkin.scrollView) || Joystick.IsButton(pos, "creditsNext")) {
                // Turns the credits page instead of leaving; only Skip and the Menu button leave
                // this screen.
                ButtonNextTitle();
            }
        }
    }

    private IEnumerator ButtonNextLevel () {
        SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
        // Clearing the mask hides every part while the loading label and fade play.
        showElements = 0;
		GUIBigLabel.Show(0, ClientSQL.GetTranslate("Загрузка"));

        FadeOutIn fadeEffect = Instantiate(Defaults.instance.fadeEffect) as FadeOutIn;
        fadeEffect.isPlayOut = false;
        // Waits the fade's playTime so the fade can finish before the scene changes.
        yield return new WaitForSeconds(fadeEffect.playTime);
        Application.LoadLevel(nextLevel.ToString());
    }

	protected void OpenSite () {
        print ("Open Site");
        if (Global.lang == Languages.rus) {
            Application.OpenURL ("http://studio.example/index.html");
        } else {
            Application.OpenURL ("http://studio.example/index_eng.html");
        }
	}

    protected virtual IEnumerator AnimateElements () {
        yield return new WaitForSeconds (0.3f);
        showElements++; //Logo
        yield return new WaitForSeconds (0.1f);
        showElements += 2; //Титры
        yield return new WaitForSeconds (0.1f);
        showElements += 4; //All rights
        yield return new WaitForSeconds (0.4f);
        showElements += 8; //Skip
    }
    
    //Титры. Отображение
    protected IEnumerator CreditsShow () {
        while (true) {
            yield return new WaitForSeconds(8);
            // Wraps around: with 3 pages the index goes 0, 1, 2, 0.
            creditsNumber = ++creditsNumber % credits.Length;
            textAlpha = 0;
        }
    }

    // По нажатию
    protected void ButtonNextTitle () {
        // Restarting the coroutine gives the new page a full 8 seconds instead of what was left of
        // the old wait.
        StopCoroutine("CreditsShow");
        creditsNumber = ++creditsNumber % credits.Length;
        textAlpha = 0;
        StartCoroutine("CreditsShow");
    }

    //Титры
    public enum TextTypes { Normal, Title };
    /// <summary>
    /// Serializable so Unity can show these nested types in the inspector as part of the credits
    /// array.
    /// </summary>
    [Serializable]
    public class Text {
        /// <summary>
        /// Picks the row's style through textStyles.
        /// </summary>
        public TextTypes type;
        public string name = string.Empty;
    }
    [Serializable]
    public class CreditsText {
        /// <summary>
        /// One page of rows, drawn top to bottom.
        /// </summary>
        public Text [] creditNames;
    }
}
