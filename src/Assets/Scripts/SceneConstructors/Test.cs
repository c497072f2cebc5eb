/*
 * Draws a fixed menu panel with three buttons that only print which one was pressed. Each button
 * fires on a mouse click or when Joystick.IsButton returns true for the same rectangle and control
 * name.
 */
using UnityEngine;

public class Test : MonoBehaviour {

    public Texture back;

    void OnGUI()
    {
        GUI.depth = 0;
        Rect r = new Rect(100, 100, 390, 300);
        GUI.DrawTexture(r, back);
        // The joystick gets the panel rectangle before any button is drawn.
        Joystick.SetBox(r);

        GUI.skin = Defaults.instance.gameSkin;
        GUIStyle btnGreen = Defaults.instance.gameSkin.GetStyle("ButtonGreen");

        r = new Rect(190, 120, 280, 40);
         GUI.SetNextControlName("Steam");
        if (GUI.Button(r, "Поддержать в Steam") || Joystick.IsButton(r, "Steam"))
        {
            print("button Steam");
        }

        r = new Rect(280, 176, 190, 40);
         GUI.SetNextControlName("Play");
        if (GUI.Button(r, "Играть demo", btnGreen) || Joystick.IsButton(r, "Play"))
        {
            print("button Play");
        }

        r = new Rect(330, 232, 140, 40);
        GUI.SetNextControlName("Download");
        if (GUI.Button(r, "Скачать", btnGreen) || Joystick.IsButton(r, "Download"))
        {
            print("button Download");
        }
    }//fn
}
