/*
 * Draws a comic caption and picture over a world object through IMGUI. ShowGUIText translates a
 * key, fits the label between the object's projected corners and reveals it letter by letter with
 * pauses and voice clips. SetPicture bakes the object's material into a render texture drawn at
 * the same rectangle. All drawing runs through the OnGui delegate chain, which is invoked only
 * while Comics.isGUIShow is set.
 */
using UnityEngine;
using System.Collections;
using System;

public class Slide : MonoBehaviour {

	private string text;
	private TextVoiceType voiceType;
	private float textWidth;
    private GUIStyle style;

	private Rect pos;

	private Texture picture;
	private RenderTexture resultPicture;

	private int depth;

	public Color color = Color.white;
	public Transform objTrans;
	public Renderer objRenderer;

	/// <summary>
	/// Drawing methods are appended to this chain, and OnGUI calls it at the depth set by
	/// UpdateGUIPos.
	/// </summary>
	private VoidFunction OnGui = Global.NoAction;
	private VoidFunction OnUpdate = Global.NoAction;

	private string displayString = string.Empty;
	public enum TextVoiceType {
		None,
		Hero,
		Helper,
		Enemy1,
		Enemy2
	}

	public void StartUpdatePos() {

	}

	public void StopUpdatePos() {

	}

	public void StartUpdateAlpha() {

	}

	public void StopUpdateAlpha() {

	}

	void Awake() {
		picture = new Texture2D(4,4);
		resultPicture = new RenderTexture(4, 4, 0);
	}

	void Start() {
		style = Defaults.instance.gameSkin.GetStyle("ComicsText");
	}

	void OnGUI() {
		if(Comics.isGUIShow) {
			GUI.depth = depth;
			OnGui();
		}
	}

	void LateUpdate() {
		OnUpdate();
	}

	public void UpdateGUIPos() {
		// Projects the unit quad's top-left and bottom-right local corners to screen space.
		Vector3 up = Camera.main.WorldToScreenPoint(objTrans.TransformPoint(new Vector3(-0.5f, 0.5f, 0)));
		Vector3 down = Camera.main.WorldToScreenPoint (objTrans.TransformPoint (new Vector3 (0.5f, -0.5f, 0)));
		// Farther objects get a larger GUI.depth and so draw beneath nearer ones.
		depth = Mathf.FloorToInt(up.z*1000);

		float minText; 

		style.CalcMinMaxWidth(new GUIContent(text), out minText, out textWidth);

		// Centers the one-line text width between the corners and flips y into GUI space. Corners
		// at x 100 and 300 with a textWidth of 150 give x 125.
		pos = new Rect((down.x+up.x - textWidth) * 0.5f, Screen.height - up.y, 
		               down.x - up.x, up.y - down.y);
	}

	public void UpdatePictureAlpha() {
        Graphics.Blit(picture, resultPicture, objRenderer.material);
	}

	IEnumerator UpdatePicAlphaAfter(float time) {
		yield return new WaitForSeconds(time);
		UpdatePictureAlpha();
	}

	public void ShowComicText(string key, TextVoiceType voiceType) {
        SetGUIStyle("ComicsText");
		this.voiceType = voiceType;
		ShowGUIText(key);
	}

    public void SetGUIStyle(string styleName) {
        style = Defaults.instance.gameSkin.GetStyle(styleName);
    }

	public void ShowGUIText(string key) {
		text = ClientSQL.GetTranslate(key);
		displayString = string.Empty;
		UpdateGUIPos();
		// Cancels a running reveal so the new text starts from its first letter. Removing before
		// adding keeps GUIDrawText in the chain only once.
		StopCoroutine("UpdateDisplayText");
		StartCoroutine("UpdateDisplayText", 0f);
		OnGui -= GUIDrawText;
		OnGui += GUIDrawText;
	}

	public IEnumerator UpdateDisplayText(float afterTime) {
		yield return new WaitForSeconds(afterTime);

		StopCoroutine("PlayVoices");
		if(voiceType == TextVoiceType.Hero || voiceType == TextVoiceType.Helper) {
			StartCoroutine("PlayVoices");
		}
		int count = -1;
		Vector3 pos = transform.position;
		AudioClip[] soundUnitVoises = null;

		if (voiceType == TextVoiceType.Enemy1) {
			soundUnitVoises = Defaults.instance.soundsEnemy1;
		} else if (voiceType == TextVoiceType.Enemy2) {
			soundUnitVoises = Defaults.instance.soundsEnemy2;
		}

		while(displayString.Length < text.Length) {
			char letter = text[displayString.Length];
			displayString += letter;
			count++;
			
			if(soundUnitVoises != null && letter != ' ') {
				// Enemy clips play on letters whose run count mod 7 is 1, 3, 4 or 6, and a space
				// resets the count. In Hello, the e, the second l and the o sound.
				if(count%7==1 || count%7==3 || count%7==4 || count%7==6) {
					SoundMaster.PlayEffectAfter(0,soundUnitVoises[UnityEngine.Random.Range(0,soundUnitVoises.Length)], pos);
				}
			} else {
				count = 0;
			}

			// Punctuation lengthens the pause: five letter times after ? or !, two after a comma
			// or period.
			if(letter == '?' || letter == '!')
				yield return new WaitForSeconds(ComicsTextDraw.letterWaitTime * 5);
			else if(letter == ',' || letter == '.')
				yield return new WaitForSeconds(ComicsTextDraw.letterWaitTime * 2);
			else
				yield return new WaitForSeconds(ComicsTextDraw.letterWaitTime);
		}
	}

	IEnumerator PlayVoices() {
		AudioClip[] voises = null;
		if(voiceType == TextVoiceType.Helper) {
			voises = Defaults.instance.soundsHelper;
		} else {
			voises = Defaults.instance.soundsHero;
		}

		AudioClip voise = voises[0];

		Vector3 pos = transform.position;
		int i = UnityEngine.Random.Range(0,voises.Length);
		char[] stopChars = new char[]{'?','.',',','!'};
		while(displayString.Length < text.Length) {
			// Plays the next clip in turn, starting at a random index, and waits its length. If a
			// stop character is among the last two shown letters, it waits two letter times
			// instead.
			if(displayString.Length == 0 || displayString.IndexOfAny(stopChars, displayString.Length >= 2 ? displayString.Length - 2 : 0) == -1) {
				i%=voises.Length;
				voise = voises[i++];
				SoundMaster.PlayEffectAfter(0,voise, pos);
				yield return new WaitForSeconds(voise.length);
			} else {
				yield return new WaitForSeconds(ComicsTextDraw.letterWaitTime*2);
			}
		}
	}

	void GUIDrawText() {
        GUI.Label(pos, displayString, style);
    }

	public void SetPicture(Texture newPicture) {
		picture = newPicture;
		// Frees the old render texture before making one sized to the new picture.
		Destroy(resultPicture);
        resultPicture = new RenderTexture(picture.width, picture.height, 0);

        UpdateGUIPos();
        UpdatePictureAlpha();
		StartCoroutine(SetsDrawTextureAfter(0.2f));
	}

	IEnumerator SetsDrawTextureAfter(float time) {
		yield return new WaitForSeconds(time);
		OnGui += GUIDrawTexture;
	}

	void GUIDrawTexture() {
        GUI.DrawTexture(pos, resultPicture);
    }
	
}
