/*
 * Shows one large, full-width caption near the top of the screen after a delay, for about two
 * seconds. Show builds a throwaway GameObject with this component, sizes the text, and starts
 * ShowAfter. When the delay ends, the previous activeLabel component is destroyed and this one
 * starts drawing, either through Engine.OnEngineGUI or through its own OnGUI. The GameObject
 * destroys itself waitTime + showTime seconds after it is created.
 */
using System.Collections;
using UnityEngine;

public class GUIBigLabel : MonoBehaviour {
    public static GUIBigLabel activeLabel;


    private Rect pos;
    private GUIContent cont;
    GUIStyle labelStyle = new GUIStyle();
    VoidFunction onGui = Global.NoAction;
    bool isEngineGUI = true;

    static float showTime = 2f, top = 100;
    public string text {
        get { return cont.text; }
        // Rebuilds the rect from labelStyle, so the style must be assigned first. The rect is the
        // full screen width at y = top, with the height the style needs at the text's maximum
        // width.
        set {
            cont = new GUIContent(value);
            float minW, maxW;
            labelStyle.CalcMinMaxWidth(cont, out minW, out maxW);
            pos = new Rect(0, top, Screen.width, labelStyle.CalcHeight(cont, maxW));
        }
    }

    void OnDestroy() {
        if (isEngineGUI)
            Engine.OnEngineGUI -= ShowGUI;
    }

    void OnGUI() {
        onGui();
    }

    IEnumerator ShowAfter(float waitTime) {
        yield return new WaitForSeconds(waitTime);

        if (activeLabel != null)
            Destroy(activeLabel);
        activeLabel = this;
        // Only the engine subscription needs undoing in OnDestroy; onGui goes away with the
        // component.
        if (isEngineGUI)
            Engine.OnEngineGUI += ShowGUI;
        else onGui += ShowGUI;
    }

    void ShowGUI() {
        GUI.depth = 5;
        GUI.Label(pos, cont, labelStyle);
    }

    public static void Show(float waitTime, string text, GUIStyle style, bool isEngineGUI) {
        GameObject go = new GameObject("bigLabel");
        GUIBigLabel gui = go.AddComponent<GUIBigLabel>();
        gui.labelStyle = style;
        gui.isEngineGUI = isEngineGUI;
        // Set after the style and engine flag, because the setter measures with labelStyle.
        gui.text = text;
        gui.StartCoroutine(gui.ShowAfter(waitTime));
        Destroy(go, waitTime + showTime);
    }

    public static void Show(float waitTime, string text, bool isEngineGUI) {
        Show(waitTime, text, Defaults.instance.gameSkin.GetStyle("BigLabel"), isEngineGUI);
    }

    public static void Show(float waitTime, string text) {
        // This overload draws through the component's own OnGUI; Show(text) uses the engine event
        // with no delay.
        Show(waitTime, text, false);
    }

    public static void Show(string text) {
        Show(0, text, Defaults.instance.gameSkin.GetStyle("BigLabel"), true);
    }

}
