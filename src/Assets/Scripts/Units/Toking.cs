/*
 * Shows a text hint as a GUI label that removes its own GameObject after a set time.
 * CreateTokingHint builds the object, and SetParams schedules the destroy, stores the text and
 * style, then sizes and places the label. Screen-point hints put the label's bottom-left corner at
 * the given point, pushed back inside the right and top edges. World-point hints recompute the
 * spot from the camera before every draw. A time that is non-positive or omitted becomes 0.07
 * seconds per character, with a minimum of 2.
 */
using UnityEngine;

public class Toking : MonoBehaviour {
	
	private static float minShowTime = 2f;
	private static float width = 160f;
	private static float deltaX = 25f;
	
	private GUIStyle _style = new GUIStyle();
	
	private Vector2 _from = new Vector2();
	
	public GUIStyle style {
		get { return _style; }
		// Height is recalculated before position because the label is placed above from by its
		// height.
		set { _style = value; UpdateHeight(); UpdatePosition(); }
	}
	
	public string text {
		get { return cont.text; }
		set { cont.text = value; UpdateHeight(); UpdatePosition(); }
	}
	
	public Vector2 from {
		get { return _from; }
		set { _from = value; UpdatePosition(); }
	}
	
	private VoidFunction onGui = Global.NoAction;
	private Rect position = new Rect(0f, 0f, width, 30f);
	private GUIContent cont = new GUIContent();
	
	
	void OnGUI() {
		if (Engine.isShowGUI) {
			GUI.depth = 1;
			onGui();
			GUI.Label(position, cont, _style);
		}
	}
	
	void UpdateHeight() {
		// Width is fixed at 160, so only the height follows the text and style.
		position.height = _style.CalcHeight(cont, width);
	}
	
	void UpdatePosition() {
		position.x = _from.x;
		position.y = _from.y - position.height;
		// Example: from (1200, 50), height 60, screen 1280 wide: x 1200 gives xMax 1360, so x
		// moves left to 1120; y of -10 is raised to 0.
		if (position.xMax > Screen.width) {
			position.x -= position.xMax - Screen.width;
		}
		if (position.y < 0) {
			position.y = 0f;
		}
	}
	
	void Calc3DPosition() {
		Vector2 scrPos = Camera.main.WorldToScreenPoint(transform.position);
		// Screen coordinates count y from the bottom and GUI coordinates from the top, hence the
		// flip; the label starts deltaX to the left of the point and is not kept on screen.
		scrPos.y = Screen.height - scrPos.y;
		position.x = scrPos.x - deltaX;
		position.y = scrPos.y - position.height;
	}
	
	public void SetParams(Vector2 fromPos, GUIContent cont, float showTime, GUIStyle setStyle) {
		if (showTime <= 0) {
			showTime = GetDefaultShowTime(cont.text);
		}
		Destroy(this.gameObject, showTime);
		_from = fromPos;
		this.cont = cont;
		_style = setStyle;
		UpdateHeight();
		UpdatePosition();
	}
	
	static float GetDefaultShowTime(string text) {
		// Example: 50 characters give 3.5 seconds; 20 give 1.4, which is raised to 2.
		float showTime = text.Length * 0.07f;
		if (showTime < minShowTime)
			showTime = minShowTime;
		return showTime;
	}
	
	public static Toking CreateTokingHint(Vector2 fromPos, GUIContent cont, float showTime, GUIStyle setStyle) {
		GameObject curTokingObject = new GameObject();
		Toking newTH = curTokingObject.AddComponent<Toking>();
		newTH.SetParams(fromPos, cont, showTime, setStyle);
		return newTH;
	}
	
	public static Toking CreateTokingHint(Vector2 fromPos, GUIContent cont, GUIStyle setStyle) {
		return CreateTokingHint(fromPos, cont, GetDefaultShowTime(cont.text), setStyle);
	}
	
	public static Toking CreateTokingHint(Vector2 fromPos, GUIContent cont, float showTime) {
		return CreateTokingHint(fromPos, cont, showTime, Global.activeObj.gameSkin.GetStyle("Toking"));
	}
	
	public static Toking CreateTokingHint(Vector2 fromPos, GUIContent cont) {
		return CreateTokingHint(fromPos, cont, GetDefaultShowTime(cont.text), Global.activeObj.gameSkin.GetStyle("Toking"));
	}
	
	public static Toking CreateTokingHint(Vector3 worldPos, GUIContent cont, float showTime, GUIStyle setStyle) {
		GameObject curTokingObject = new GameObject();
		Toking newTH = curTokingObject.AddComponent<Toking>();
		
		// This runs in OnGUI before each label draw, so the hint follows the world point as the
		// camera moves and replaces the position that SetParams sets.
		newTH.onGui = newTH.Calc3DPosition;
		
		curTokingObject.transform.position = worldPos;
		newTH.Calc3DPosition();
		
		newTH.SetParams(newTH._from, cont, showTime, setStyle);
		return newTH;
	}
	
	public static Toking CreateTokingHint(Vector3 worldPos, GUIContent cont, float showTime) {
		return CreateTokingHint(worldPos, cont, showTime, Global.activeObj.gameSkin.GetStyle("Toking"));
	}
	
	public static Toking CreateTokingHint(Vector3 worldPos, GUIContent cont, GUIStyle setStyle) {
		return CreateTokingHint(worldPos, cont, GetDefaultShowTime(cont.text), setStyle);
	}
	
	public static Toking CreateTokingHint(Vector3 worldPos, GUIContent cont) {
		return CreateTokingHint(worldPos, cont, GetDefaultShowTime(cont.text), Global.activeObj.gameSkin.GetStyle("Toking"));
	}
}
