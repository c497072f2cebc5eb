/*
 * Shows a text box with a close button, anchored above a screen point or a world transform. It
 * holds Engine control from Start until OnDestroy. Changing the style, text or anchor recomputes
 * the box height and position, and the button is placed at the bottom centre of the box. For world
 * anchors, onGui re-projects the position at the start of every OnGUI call. A button click, Space
 * or Enter closes it.
 */
using UnityEngine;

public class GUIMessage : MonoBehaviour {
    bool isCloseNext;
    static float width = 200, _buttonHeight = 30;
    static string lng_close = ClientSQL.GetTranslate("Закрыть");
    Transform _position3D;
    GUIStyle _buttonStyle;
    Vector2 _from;
    GUIStyle _style = new GUIStyle();
    GUIContent _cont = new GUIContent();
    Rect _position = new Rect(0,0, width, 30);
    Rect _buttonPos = new Rect();
    float _buttonWidth = 50;

    VoidFunction onGui = Global.NoAction;

    void Awake() {
        _buttonStyle = Global.activeObj.gameSkin.button;
        // Both out parameters write _buttonWidth, so it ends as the maximum width of the close
        // caption.
        _buttonStyle.CalcMinMaxWidth(new GUIContent(lng_close), out _buttonWidth, out _buttonWidth);
    }

    void Start() {
        Engine.GetControll();
    }

    void OnDestroy() {
        Engine.FreeControll();
    }

    public GUIStyle style {
        get { return _style; }
        set {
            _style = value;

            UpdateHeight();
            UpdatePosition();
        }
    }

    public string text {
        get { return _cont.text; }
        set {
            _cont.text = value;

            UpdateHeight();
            UpdatePosition();
        }
    }

    public Vector2 from {
        get { return _from; }
        set {
            _from = value;

            UpdatePosition();
        }
    }

    void OnGUI() {
        onGui();
           
        GUI.depth = 5;
        GUI.Label(_position, _cont, _style);
        
        // The key flag is set after this check, so a key press closes the message on a later OnGUI
        // call.
        if (isCloseNext || GUI.Button(_buttonPos, lng_close, _buttonStyle)) {
            Destroy(gameObject);
        }

        if (Input.GetKeyDown(KeyCode.Space)
            || Input.GetKeyDown(KeyCode.KeypadEnter)
            || Input.GetKeyDown(KeyCode.Return)) {
            isCloseNext = true;
        }
    }

    void UpdateHeight() {
        // Text height at the fixed 200 px width, plus room for the button row.
        _position.height = _style.CalcHeight(_cont, width) + _buttonHeight;
    }

    void UpdatePosition() {
        _position.x = _from.x;
        _position.y = _from.y - _position.height;

        // Keeps the box inside the right and top screen edges. Example: from (700, 50), height 80,
        // screen 800 wide: x becomes 600, and y is clamped from -30 to 0.
        if (_position.xMax > Screen.width) {
            _position.x -= _position.xMax - Screen.width;
        }

        if (_position.y < 0) {
            _position.y = 0;
        }
        UpdateButtonPos();
    }

    void Calc3DPosition() {
        Vector2 scrn = Camera.main.WorldToScreenPoint(_position3D.position);
        // Screen y counts up from the bottom and GUI y down from the top. No edge clamping happens
        // on this path.
        scrn.y = Screen.height - scrn.y;
        _position.x = scrn.x;
        _position.y = scrn.y - _position.height;

        UpdateButtonPos();
    }

    void UpdateButtonPos() {
        // Centred horizontally, with its bottom sitting the style's bottom padding above the box's
        // bottom edge.
        _buttonPos = new Rect(
            _position.x + (_position.width - _buttonWidth) * 0.5f,
            _position.y + _position.height - (_style.padding.bottom + _buttonHeight),
            _buttonWidth,
            _buttonHeight
            );
    }

    public void SetParams(Vector2 fromPos, GUIContent cont, GUIStyle setStyle) {
        _from = fromPos;
        _cont = cont;
        _style = setStyle;

        UpdateHeight();
        UpdatePosition();
    }

    public static GUIMessage CreateMessage(Vector2 fromPos, GUIContent cont, GUIStyle setStyle) {
        GameObject go = new GameObject();
        GUIMessage gui = go.AddComponent<GUIMessage>();
        gui.SetParams(fromPos, cont, setStyle);
        return gui;
    }

    public static GUIMessage CreateMessage(Vector2 fromPos, GUIContent cont) {
        return CreateMessage(fromPos, cont, Global.activeObj.gameSkin.GetStyle("Toking"));
    }

    public static GUIMessage CreateMessage(Vector3 worldPos, GUIContent cont, GUIStyle setStyle) {
        GameObject go = new GameObject();
        GUIMessage gui = go.AddComponent<GUIMessage>();
        // The new GameObject marks a fixed world point. onGui keeps re-projecting it, which
        // overrides the placement SetParams makes from _from.
        gui.onGui = gui.Calc3DPosition;
        go.transform.position = worldPos;
        gui._position3D = go.transform;
        gui.Calc3DPosition();
        gui.SetParams(gui._from, cont, setStyle);
        return gui;
    }
    public static GUIMessage CreateMessage(Vector3 worldPos, GUIContent cont) {
        return CreateMessage(worldPos, cont, Global.activeObj.gameSkin.GetStyle("Toking"));
    }


    public static GUIMessage CreateMessage(Transform trans, GUIContent cont, GUIStyle setStyle) {
        GameObject go = new GameObject();
        GUIMessage gui = go.AddComponent<GUIMessage>();
        gui.onGui = gui.Calc3DPosition;
        // Tracks the given transform itself, so the box follows it; the new GameObject is only
        // positioned there, not parented.
        go.transform.position = trans.position;
        gui._position3D = trans;
        gui.Calc3DPosition();
        gui.SetParams(gui._from, cont, setStyle);
        return gui;
    }
    public static GUIMessage CreateMessage(Transform trans, GUIContent cont) {
        return CreateMessage(trans, cont, Global.activeObj.gameSkin.GetStyle("Toking"));
    }

}
