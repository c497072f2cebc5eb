/*
 * On its first Update it hides the GUI, sets up the wooden sword, calls Engine.SaveToLevel for
 * Level1_1 with this object's clip names, loads the profile's chapter.dat and disables itself so
 * it runs once.
 */
using UnityEngine;

public class NewGamePreloader : MonoBehaviour {
    //Первый уровень первой главы игры. Необходимые данные для начала игры
    public AudioClip music;
    public AudioClip ambience;

    void Awake () {
        Engine.DoNotLoadFromStream ();
    }

    void Update () {
        Engine.isShowGUI = false;
        HeroItems.UpdateItem("WoodenSword", 0);
        Hero.activeHero.GiveHeroWoodenSword ();
        Engine.SaveToLevel (LevelTypes.Level1_1, true, music.name, ambience.name, true, false);
        Engine.isShowFadeIn = false;
        Engine.LoadFrom (MenuLoad.savePath+Global.profile+"/chapter.dat");
        enabled = false;
    }
}
