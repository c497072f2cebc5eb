/*
 * Provides an in-game editor for translation strings. A static drawing hook can put a small red
 * button beside text, and clicking that button attaches a TextEditor to the active object. The
 * editor pauses the game and loads the key's text in the current language and in Russian. On save
 * it writes both texts back and runs a refresh callback supplied by the caller.
 */
using UnityEngine;

public class TextEditor : MenuGame {
	public delegate void DrawFunction (Rect pos, string key, TranslateTypes type, VoidFunction updateFunc);
	/// <summary>
	/// Defaults to the no-op, so no edit buttons are drawn until this is reassigned, for example to
	/// GUIDrawButtonEdit.
	/// </summary>
	public static DrawFunction GUIDrawButton = new DrawFunction(DrawNothing);
	
	public static void DrawNothing(Rect pos, string key, TranslateTypes type, VoidFunction updateFunc) {
		}
	public static void GUIDrawButtonEdit (Rect pos, string key, TranslateTypes type, VoidFunction updateFunc) {
		// Only one editor is opened at a time; Unity's object check also treats a destroyed editor
		// as absent, so a new one can open after closing.
		if (!instance && GUI.Button(new Rect(pos.x,pos.y,10,10),string.Empty,GUI.skin.GetStyle("ButtonRed"))) {
			TextEditor newEditor = Global.activeObj.gameObject.AddComponent<TextEditor>();
			newEditor.key = key;
			newEditor.type = type;
			newEditor.onUpdateFunc = updateFunc;
			}
		}
	public static TextEditor instance;
	public string key;
	string lng_key;
	string rus_key;
	public TranslateTypes type=TranslateTypes.Dialog;
	public VoidFunction onUpdateFunc;
	
	protected virtual void Awake() {
		instance = this;
		}
	
	protected override void Start() {
		Engine.GetControll();
		SetPauseState(true);
		lng_key=ClientSQL.GetTranslate(key);
		rus_key=ClientSQL.GetTranslate(key,Languages.rus);
		}
	protected override void OnGUI() {
		if (!enabled) return;
		GUI.skin = Defaults.instance.gameSkin;
		GUI.depth=int.MinValue;
		if (Global.lang!=Languages.rus) { lng_key=GUI.TextArea(new Rect(Screen.width*0.5f,Screen.height*0.5f,400,300),lng_key);}
		rus_key=GUI.TextArea(new Rect(Screen.width*0.5f-400,Screen.height*0.5f,400,300),rus_key);
		// F3 or the green button saves both texts, then runs the callback so the caller can show
		// the new string, then closes.
		if (Event.current.keyCode == KeyCode.F3 || GUI.Button (new Rect(Screen.width*0.5f,Screen.height*0.5f-12,10,10),string.Empty, GUI.skin.GetStyle("ButtonGreen") ) ) {
			ClientSQL.SetTranslate(key,type,lng_key);
			ClientSQL.SetTranslate (key, type, rus_key, Languages.rus);
				if (onUpdateFunc != null) onUpdateFunc();
			SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
			CloseMenu();
			}
		if (GUI.Button (new Rect(Screen.width*0.5f-14,Screen.height*0.5f-12,10,10),string.Empty, GUI.skin.GetStyle("ButtonRed") ) ) {
			SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
			CloseMenu();
			}
		}
	
	public override void CloseMenu() {
		DestroyTextEditor();
		}
	void DestroyTextEditor() {
		// The enabled flag stops a second close from freeing control and unpausing twice, because
		// Destroy only takes effect later in the frame.
		if (enabled) {
			Engine.FreeControll();
			SetPauseState(false);
			Destroy(this);
			enabled=false;
			}
		}
}
