/*
 * Shows a description window for a clicked object. A click calls ShowDescription, which closes any
 * open description and hooks GUIDrawDescription into the OnGui delegate that OnGUI calls every
 * frame. It also builds a 3D backing panel and a spinning model from the object's "mesh" renderer.
 * The shared static activeDescriptionObj tracks the shown object. HideDescription unhooks drawing
 * and destroys the 3D parts, but the argument-free RemoveDescription skips this while the static
 * pin flag is set.
 */
using UnityEngine;

public class DescrMonoBeh : MonoBehaviour {
	
	public static Rect descBoxPos { get {return new Rect(10, 10, 320, 240); } } // центральный раздел окна
	protected static Rect panelPos { get {return new Rect(-5, 8, 350, 270); } }	// Панель
	/// <summary>
	/// The pin toggle sits 12 px right of and 195 px below the description box origin, giving a
	/// 40×40 square at (22, 205).
	/// </summary>
	protected static Rect pinRect { get { return new Rect (descBoxPos.x + 12, descBoxPos.y + 195, 40, 40); } }
	
	protected static float defaultObjectHeight	= 54;
	
	protected GUI3D.GUI3DPanel panel3D;
	protected GUI3D.GUI3DObject object3D;
	
	// флаг необходимости оставить окно для описания открытым или закрыть.
	protected static bool isDescPin = false;
	public static bool isPin { get { return isDescPin; } }
	protected static float gui3DInfoDistance = 5;
	
	public static DescrMonoBeh activeDescriptionObj = null;
	protected VoidFunction OnGui = Global.NoAction;
	
	[HideInInspector]
	public string lng_name;
	
	public string lng_desc;
	
	public string unitName = "unitName";
	public string unitDesc = "Short comic description.";
	
	
	private Rect objectPos { get {
			// A square of side objectHeight, centred on x=170 with its bottom edge at y=210. For
			// example, objectHeight 54 gives (143, 156, 54, 54).
			return new Rect( 170 - objectHeight * 0.5f, 210 - objectHeight, objectHeight, objectHeight); } // Объект
	}
	
	protected float objectHeight = 1;
	protected Renderer objectRenderer;
	public Renderer objectRender { get { return objectRenderer; } }

	private static GUIStyle tempStyle = null;
	private static GUIContent tempContent = new GUIContent();
	
	public void LoadTranslates () {
		lng_name = ClientSQL.GetTranslate(unitName);
		lng_desc = ClientSQL.GetTranslate(unitDesc);
	}
	
	protected virtual void Awake () {
		
		LoadTranslates ();
		// Высчитывается высота, которую должен иметь объект на панеле описания
		if (collider) {
			Transform mesh = transform.FindChild("mesh");
			objectRenderer = mesh ? mesh.renderer : null;
			// Scales the model so its world half-height maps to defaultObjectHeight GUI units. For
			// example, extents.y 0.5 gives 108. Without a collider, objectHeight stays 1 and
			// objectRenderer stays unset.
			if (objectRenderer == null)
				Debug.LogWarning ("Не могу найти объект \"mesh\" для " + name + "(" + lng_name + ")");
			else
				objectHeight = defaultObjectHeight / objectRenderer.bounds.extents.y;
		}
	}
	
	
	protected virtual void OnMouseDown () {
		// Блокировка, проверяющая - перееклячается ли активность на новую
		//  OnMouseDown - закрытие открытой подсказки. Когда Mouse Up - на нажатии по активному объекту - выбор его активным.
		if (activeDescriptionObj != null) {
			// A click inside the open description box is ignored, so clicking on the window
			// neither replaces nor closes it.
			if (descBoxPos.Contains (GUI3D.ScreenToGUIPoint(Input.mousePosition))) {
				return;
			}}
		
		if (Engine.IsControllIsFree()) {
			ShowDescription ();
		}
	}
	
	public static void RemoveDescription () {
		// While pinned this passes false, so the window stays up. ShowDescription passes true so
		// that a pinned window is still replaced.
		RemoveDescription (!isDescPin);
	}
	
	public static void RemoveDescription (bool isHideGUI) {
		if (activeDescriptionObj != null) {
			activeDescriptionObj.HideDescription (isHideGUI);
		 }
		// The attack area cube of Global.activeObj is hidden whether or not a description was
		// open.
		if (Global.activeObj) 
			Global.activeObj.attackAreaCube.renderer.enabled = false;
	}
	
	public virtual void ShowDescription () {
		SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
		// Закрытие перед этим открытого описания
		RemoveDescription (true);
		// Скрипт вывода инфо о объекте
		OnGui += new VoidFunction (GUIDrawDescription);
		activeDescriptionObj = this;
		
		// Панелька информации.
		panel3D = new GUI3D.GUI3DPanel (Defaults.instance.GUI3DBox, panelPos, gui3DInfoDistance);

		// Модель для комнатки
		object3D = new GUI3D.GUI3DObject (objectRenderer.transform, objectPos, GUI3D.AlignmentTypes.LowerCenter, gui3DInfoDistance * 0.9f); 
		// Делается задом-наперед 
		object3D.transform.RotateAroundLocal (new Vector3 (-1,0, -Camera.main.aspect * 0.13f), Mathf.PI / 6);
		
		// Удаление всех скриптов на этом модельке
		Component[] scrClear = object3D.transform.gameObject.GetComponents (typeof(MonoBehaviour));
		foreach (Component c in scrClear)
			Destroy (c);
		
		// The Rotator is added after the strip loop, so it is not removed with the other scripts.
		object3D.transform.gameObject.AddComponent<Rotator> ().axis = new Vector3 (0, 0, -1);
	}
	
	protected virtual void HideDescription (bool isHideGUI) {
		if (isHideGUI) {
			activeDescriptionObj = null;
			// Removing the same method undoes the += from ShowDescription. OnGui started as
			// Global.NoAction, so it stays callable after removal.
			OnGui -= new VoidFunction (GUIDrawDescription);
			if (panel3D != null) {
				panel3D.Destroy();
				panel3D = null;
			}
			if (object3D != null) {
				object3D.Destroy();
				object3D = null;
			}
		}
	}
	
	protected virtual void OnGUI () {
		GUI.depth = 5;
		OnGui ();
	}
	
	protected virtual void GUIDrawDescription () {	
		GUI.skin = Global.activeObj.gameSkin;
		GUI.depth = 5;
		Rect rect = descBoxPos;
	
		if (panel3D != null)
			panel3D.position = panelPos;
		
		Joystick.SetBox (rect);
		
		GUI.Box (rect, lng_name, GUI.skin.GetStyle("UnitName"));
		TextEditor.GUIDrawButton (rect, unitName, TranslateTypes.Description, LoadTranslates);
		
		GUIStyle styleLine = GUI.skin.GetStyle ("ExpProgress");
		// Draws a 256×2 separator 32 px in and 58 px down from the box, using the background
		// texture of the ExpProgress style.
		rect = new Rect (rect.x + 32, rect.y + 58, 256, 2);
		GUI.DrawTexture (rect, styleLine.onNormal.background);
		
		GUIDrawPin ();
		GUIDrawDesc (lng_desc);
	}
	
	
	
	protected static void GUIDrawPin () {
		GUI.SetNextControlName ("infoPin");
		bool newState = GUI.Toggle (pinRect, isDescPin, string.Empty, GUI.skin.GetStyle("Pin"));
		// The toggle click and the joystick button both flip the flag the same way. Pinning plays
		// the press sound and unpinning plays the undo sound.
		if (newState != isDescPin || Joystick.IsButton (pinRect, "infoPin")) {
			isDescPin = !isDescPin;
			 if (isDescPin) SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
			else SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
			}
	}
	
	protected void GUIDrawDesc (string descText) {
		tempStyle = GUI.skin.GetStyle ("InfoText");
		tempContent.text = descText;
		// The text column starts right of the panel at x=355 and is Screen.width−555 wide (725 at
		// 1280). Its height is measured from the wrapped text.
		Rect rect = new Rect (355, 10, Screen.width - 430 - 125, 0);
		rect.height = tempStyle.CalcHeight (tempContent, rect.width);
		GUI.Label (rect, tempContent, tempStyle);
		TextEditor.GUIDrawButton (rect, unitDesc, TranslateTypes.Description, LoadTranslates);
	}
	
	protected virtual void OnDestroy () {
		// Only the object being displayed tears down the shared window and drawing hook.
		if (activeDescriptionObj == this) {
			HideDescription (true);
		}
	}
}
