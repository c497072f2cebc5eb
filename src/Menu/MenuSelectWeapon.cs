/*
 * Shows a weapon choice as two square image toggles, plays a sound when the selection changes and
 * then shows a button. The button makes the matching Hero active and removes the other one from
 * the arrays. It then saves the game for Level1_1 with the next music and loads the saved start
 * file.
 */
using UnityEngine;

public class MenuSelectWeapon : MonoBehaviour
{
    /// <summary>
    /// Stays None until the first click, and while it is None the confirm button is hidden.
    /// </summary>
    private enum SelectTypes : int { None, First, Second }

    private SelectTypes selected = SelectTypes.None;
    public Texture firstWeapon;
    public Hero firstHero;
    public Texture secondWeapon;
    public Hero secondHero;
    public AudioClip soundSelect;
    public AudioClip music;
    public AudioClip nextLevelMusic;

    private string lng_choise = ClientSQL.GetTranslate("Взять");

    private Vector2 buttonSize = new Vector2(120, 40);
    private float margin = 64;

    private void Awake()
    {
        Engine.DoNotLoadFromStream();
    }

    private void Start()
    {
        Engine.OnEngineGUI = Global.NoAction;
        Engine.GetControll();
        if (music)
            SoundMaster.PlayMusic(music);
    }

    private void OnGUI()
    {
        GUI.skin = Defaults.instance.gameSkin;

        // Square side that fits two squares and three margins across and two margins down, e.g.
        // 1280x720 gives min(544, 592) = 544.
        float bs = Mathf.Min((Screen.width - margin * 3) * 0.5f, Screen.height - margin * 2);
        // E.g. the first square starts at x 64, y 88; the second is shifted by 544 + 64 to x 672.
        Rect pos = new Rect((Screen.width - margin) * 0.5f - bs, (Screen.height - bs) * 0.5f, bs, bs);
        if (GUI.Toggle(pos, selected == SelectTypes.First, firstWeapon, GUI.skin.GetStyle("ButtonSelectWeapon")))
        {
            if (selected != SelectTypes.First)
                SoundMaster.PlayUISound(soundSelect);            
            selected = SelectTypes.First;
        }
        pos.x += pos.width + margin;
        if (GUI.Toggle(pos, selected == SelectTypes.Second, secondWeapon, GUI.skin.GetStyle("ButtonSelectWeapon")))
        {
            if (selected != SelectTypes.Second)
                SoundMaster.PlayUISound(soundSelect);
            selected = SelectTypes.Second;
        }

        if (selected != SelectTypes.None)
        {
            // Centres the button in the space below the squares.
            pos = new Rect((Screen.width - buttonSize.x) * 0.5f, pos.yMax + (Screen.height - pos.yMax - buttonSize.y) * 0.5f,
                buttonSize.x, buttonSize.y);
            if (GUI.Button(pos, lng_choise))
            {
                SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                switch (selected)
                {
					case SelectTypes.First:
						Hero.activeHero = firstHero;
						secondHero.RemoveFromArrays(false);
						break;
					// Only Second can reach this branch, because None is excluded above.
					default:
						Hero.activeHero = secondHero;
						firstHero.RemoveFromArrays(false);
						break;
                }
				Engine.SaveToLevel(LevelTypes.Level1_1, true, nextLevelMusic.name, Defaults.instance.soundSilent.name);
				// Loads back the file that the line above has just saved for the current profile.
				Engine.LoadFrom(MenuLoad.savePath + Global.profile + "/levelStart.dat");
            }
        }
    }
}
