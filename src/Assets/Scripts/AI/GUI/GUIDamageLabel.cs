/*
 * Floats a damage text up the screen from a world point for one second. ShowDamage creates a
 * GameObject, optionally parented to a target, and starts CalcLabelPosAfter. That coroutine queues
 * labels for the same parent through transShowEndTimes so they start at least waitTimeForNext
 * apart. It then draws through Engine.OnEngineGUI and moves the label each frame through onUpdate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIDamageLabel : MonoBehaviour {
    /// <summary>
    /// Per parent transform, the earliest time the next label for it may start. Entries are pruned
    /// in OnDestroy and whenever the map grows past 20.
    /// </summary>
    public static Dictionary<Transform, float> transShowEndTimes = new Dictionary<Transform, float>();

    private Vector2 guiObjPos;
    private Rect pos;
    bool isWithUpdate;
    float startTime;
    /// <summary>
    /// Pixels per second; it is negative so the label rises, since GUI y grows downward.
    /// </summary>
    static float guiSpeed = -50f;
    static float showTime = 1, waitTimeForNext = 0.3f;

    public GUIStyle damageStyle;
    string _text;
    public string text {
        get { return _text; }
        set {
            _text = value;
        }
    }

    VoidFunction onUpdate = Global.NoAction;

    void GUIDraw() {
        GUI.Label(pos, _text, damageStyle);
    }

    void OnDestroy() {
        Engine.OnEngineGUI -= GUIDraw;

        Transform trans = transform.parent;

        if (trans) {
            float endTime;
            if (transShowEndTimes.TryGetValue(trans, out endTime)) {
                // Drops the entry only once its time has passed, so a reservation held by a queued
                // label is kept.
                if (endTime < Time.time)
                    transShowEndTimes.Remove(trans);
            }
        }
    }

    void Update() {
        onUpdate();
    }

    void UpdateLabelPos() {
        pos.y += guiSpeed * Time.deltaTime;
    }

    void GlobalUpdateLabelPos() {
        // Runs after CalcLabelPos has reset pos, so the offset covers the whole elapsed time: 0.5
        // s after start, the label sits 25 px above the projected point.
        pos.y += guiSpeed * (Time.time - startTime);
    }

    IEnumerator CalcLabelPosAfter(float waitTime) {
        yield return new WaitForSeconds(waitTime);

        Transform trans = transform.parent;
        if (trans) {
            float endTime;
            // Three labels for one parent at t = 0: the first finds no entry and stores 0.3. The
            // second sees 0.3, stores 0.6 and waits 0.3 s. The third stores 0.9 and waits 0.6 s.
            // They appear at 0, 0.3 and 0.6.
            if (transShowEndTimes.TryGetValue(trans, out endTime)) {
                if (endTime > Time.time) {
                    transShowEndTimes[trans] = endTime + waitTimeForNext;
                    yield return new WaitForSeconds(endTime - Time.time);
                }
                else {
                    transShowEndTimes[trans] = Time.time + waitTimeForNext;
                }
            }
            else {
                transShowEndTimes.Add(trans, Time.time + waitTimeForNext);
            }

            if (transShowEndTimes.Count > 20) {
                List<Transform> keyList = new List<Transform>(transShowEndTimes.Keys);
                foreach (Transform key in keyList) {
                    if (transShowEndTimes[key] < Time.time)
                        transShowEndTimes.Remove(key);
                }
            }
        }

        Engine.OnEngineGUI += GUIDraw;

        startTime = Time.time;
        // isWithUpdate is read only after the first yield, so ShowDamageUpdateGlobalPos can still
        // set it after ShowDamage returns.
        if (isWithUpdate) {
            onUpdate = CalcLabelPos;
            onUpdate += GlobalUpdateLabelPos;
        }
        else {
            CalcLabelPos();
            onUpdate = UpdateLabelPos;
        }

        Destroy(gameObject, showTime);
    }

    void CalcLabelPos() {
        guiObjPos = Camera.main.WorldToScreenPoint(transform.position);
        // A 400 × 50 rect, centred horizontally on the point, with its bottom edge on it. The y
        // value is flipped because screen points count up from the bottom.
        pos = new Rect(guiObjPos.x - 200f, Screen.height - guiObjPos.y - 50, 400, 50);
    }

    public static GUIDamageLabel ShowDamage(Vector3 worldPos, float waitTime, string text, GUIStyle style) {
        GameObject go = new GameObject("damageLabel");
        go.transform.position = worldPos;
        GUIDamageLabel gui = go.AddComponent<GUIDamageLabel>();
        gui.text = text;
        gui.damageStyle = style;

        gui.StartCoroutine(gui.CalcLabelPosAfter(waitTime));
        return gui;
    }

    public static GUIDamageLabel ShowDamage(Transform forTrans, float waitTime, string text, GUIStyle style) {
        GUIDamageLabel gui = ShowDamage(forTrans.position, waitTime, text, style);
        // Parenting makes the label follow forTrans and gives it a queue key; labels made with
        // only a world position are never staggered.
        gui.transform.parent = forTrans;
        return gui;
    }

    public static void ShowDamageUpdateGlobalPos(Transform forTrans, float waitTime, string text, GUIStyle style) {
        ShowDamage(forTrans, waitTime, text, style).isWithUpdate = true;
    }

}
