/*
 * Reveals translated 3D texts in order of their z position. A text stays hidden while its integer
 * z exceeds the shared currentShow threshold. Show enables the text, plays its animation if it was
 * hidden, and raises the threshold to its z.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUI3DText : MonoBehaviour {
    public static List<GUI3DText> allTexts = new List<GUI3DText>(8);
    public static int currentShow = 10;

    void Awake() {
        allTexts.Clear();
    }
    void Start() {
        UpdateVisible();
        allTexts.Add(this);

        TextMesh tm = GetComponent(typeof(TextMesh)) as TextMesh;
        tm.text = ClientSQL.GetTranslate(tm.text);
    }

    public void UpdateVisible() {
        if (currentShow < (int)transform.position.z) {
            renderer.enabled = false;
        }
        else {
            Show();
        }
    }

    public void Show() {
		if (!renderer.enabled) {
			animation.Play(PlayMode.StopAll);
		}
        renderer.enabled = true;
        currentShow = Mathf.Max(currentShow, (int)transform.position.z);
    }

}
