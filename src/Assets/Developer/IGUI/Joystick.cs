/*
 * Lets a gamepad drive a drawn cursor in place of the mouse. Pushing the right stick past 0.5 sets
 * isJoystickMouse, which locks the hardware cursor, installs GUIDrawCursor as Global.onGUI and
 * swaps the static delegates MyCursorPos, IsButton, SetBox and Slider to joystick versions; a left
 * mouse click swaps them back. While active, Update moves cursorRect by the stick axes and a
 * coroutine keeps it on screen. A JoystickA press resets countGUIcalls and the hover list, so
 * OnGUI's next calls first focus the hovered GUI control, then let IsButton report it pressed, or
 * raycast into the scene to forward OnMouseDown/Drag/Up to the hit object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Joystick : MonoBehaviour
{
	#region fields
	public static Joystick instance;
	
	/// <summary>
	/// Pixels per second at full stick deflection; Awake replaces it with half the screen height,
	/// so on a 768-pixel screen the cursor travels 384 pixels per second.
	/// </summary>
	private static float cursorSpeed = 512.0f;
	public static float axisMoveToStart = 0.7f;
	
	/// <summary>
	/// GUI-space rectangle (y grows downward) where the cursor texture is drawn; its center is the
	/// hotspot for every hit test.
	/// </summary>
	public static Rect cursorRect = new Rect(0,0,32,32);
	
	public delegate Vector3 Vector3Delegate();
	public static Vector3Delegate MyCursorPos = new Vector3Delegate(MouseCursorPos);
	
	/// <summary>
	/// Hovered control names keyed by GUI.depth; SortedList walks keys in ascending order, so OnGUI
	/// focuses the lowest-depth entry first, and each depth keeps only the last name written to it.
	/// </summary>
	private static SortedList<int, string> focusedControlls = new SortedList<int, string>();
	
	/// <summary>
	/// Stops the same control from reporting a press twice; Update clears it on each new JoystickA
	/// press.
	/// </summary>
	private static string pressedControll = string.Empty;
	
	public delegate bool ButtonDelegate(Rect pos, string buttonName);
	public static ButtonDelegate IsButton = new ButtonDelegate(_IsButtonNoAction);

	public delegate void BoxDelegate(Rect pos);
	public static BoxDelegate SetBox = new BoxDelegate(_SetBoxNoAction);

	public delegate float SliderDelegate(Rect pos, float value, float size, float start, float end, GUIStyle style, GUIStyle thumb, bool horiz, int id, string sliderName);
	public static SliderDelegate Slider = new SliderDelegate(_SliderNoAction);

	private bool isADrag = false;
	private GameObject dragObject;
	private float lastRealtime;

	/// <summary>
	/// The getter reads Screen.lockCursor, so a cursor already locked counts as joystick mode; the
	/// setter returns early when unchanged, so Update's repeated sets do not restart the clamp
	/// coroutine or reset the position.
	/// </summary>
	public static bool isJoystickMouse
	{
		get
		{
			return Screen.lockCursor;
		}
		set
		{
			if (value == Screen.lockCursor)
				return;
			if (value)
			{
				cursorRect.x = Input.mousePosition.x;
				// Mouse y counts up from the bottom while GUI y counts down: mouse y 100 on a
				// 768-pixel screen gives 668.
				cursorRect.y = Screen.height-Input.mousePosition.y;
				Global.onGUI = GUIDrawCursor;
				MyCursorPos = new Vector3Delegate(JoystickCursorPos);
				IsButton = new ButtonDelegate(_IsButton);
				SetBox = new BoxDelegate(_SetBox);
				Slider = new SliderDelegate(_Slider);
				Screen.lockCursor = true;
				// The clamp loop ends on its own once lockCursor goes false, so nothing needs to
				// stop it.
				instance.StartCoroutine(instance.ClampCursorPos());
			}
			else
			{
				print("Joystick disconnect");
				Global.onGUI = Global.NoAction;
				MyCursorPos = new Vector3Delegate(MouseCursorPos);
				IsButton = new ButtonDelegate(_IsButtonNoAction);
				SetBox = new BoxDelegate(_SetBoxNoAction);
				Slider = new SliderDelegate(_SliderNoAction);
				Screen.lockCursor = false;
			}
		}
	}

	#endregion

	#region metods
	void Awake ()
	{
		instance = this;
		cursorSpeed = Screen.height*0.5f;
		lastRealtime = Time.realtimeSinceStartup;
		if (Screen.lockCursor)
			StartCoroutine(ClampCursorPos());
	}

	void Update ()
	{
		// Real time rather than Time.deltaTime keeps the cursor moving while timeScale is zero.
		float realDeltaTime = Time.realtimeSinceStartup - lastRealtime;
		lastRealtime = Time.realtimeSinceStartup;
		if (Input.GetAxis("JoystickRight") > 0.5f)
			isJoystickMouse = true;
		if (isJoystickMouse)
		{
			if (Input.GetMouseButtonDown(0))
			{
				isJoystickMouse = false;
				return;
			}
			
			float move = realDeltaTime*cursorSpeed;
			cursorRect.x += Input.GetAxis("JoystickRight")*move;
			cursorRect.y += Input.GetAxis("JoystickUp")*move;
			
			// Starting the count from zero makes the next OnGUI calls 1 and 2 handle focus and
			// press in that order.
			if (Input.GetButtonDown ("JoystickA"))
			{
				countGUIcalls = 0;
				focusedControlls.Clear();
				pressedControll = string.Empty;
			}
			if (isADrag)
			{
				if (Input.GetButtonUp("JoystickA"))
					OnAUp();
				else
					OnADrag();
			}
			if (Engine.IsControllIsFree() && CheckJoystickAxis())
				return;
		}
	}

	public static bool CheckJoystickAxis()
	{
		// The forward axis is negated into z; once either component passes the threshold, the
		// whole vector, including a small other component, is passed on.
		Vector3 axisXZ = new Vector3(Input.GetAxis("JoystickMoveRight"), 0, -Input.GetAxis("JoystickMoveForward"));
		if (Mathf.Abs(axisXZ.z) > axisMoveToStart || Mathf.Abs(axisXZ.x) > axisMoveToStart)
		{
			Engine.activeObject.UnSafeDragToMove(axisXZ);
			return true;
		}
		return false;
	}

	void OnADown()
	{
		RaycastHit hit;
		if (Physics.Raycast(Camera.main.ScreenPointToRay(MyCursorPos()), out hit))
		{
			isADrag = true;
			dragObject = hit.transform.gameObject;
			// If the handler throws, isADrag is cleared, so Update never sends OnMouseDrag or
			// OnMouseUp for this object.
			try
			{
				dragObject.SendMessage("OnMouseDown");
			}
			catch (System.Exception exc)
			{
				Debug.Log(exc.Message);
				isADrag = false;
			}
			
			// Only the plain arrow becomes the pressed arrow, so other cursor shapes are left
			// alone; OnAUp reverses it.
			if (Global.cursorCurrent == Global.activeObj.curArrow)
				Global.SetCursor(Global.activeObj.curArrowPressed); 
			print("on mouse down "+dragObject.name);
		}
	}

	void OnADrag()
	{
		try
		{
			dragObject.SendMessage("OnMouseDrag", SendMessageOptions.DontRequireReceiver);
		}
		catch (System.Exception exc)
		{
			Debug.Log(exc.Message);
			isADrag = false;
		}
	}

	void OnAUp()
	{
		isADrag = false;
		dragObject.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
		if (Global.cursorCurrent == Global.activeObj.curArrowPressed)
			Global.SetCursor(Global.activeObj.curArrow);
		print("on mouse up "+dragObject.name);
	}

	static Vector3 JoystickCursorPos()
	{
		// Cursor center in screen space (y up): a 32x32 rect at (100, 200) on a 768-pixel screen
		// gives (116, 552).
		return new Vector3(cursorRect.x+cursorRect.width*0.5f, Screen.height-(cursorRect.y+cursorRect.height*0.5f), 0);
	}

	static Vector3 MouseCursorPos()
	{
		return Input.mousePosition;
	}

	IEnumerator ClampCursorPos()
	{
		while (Screen.lockCursor)
		{
			yield return new WaitForSeconds(0.3f*Time.timeScale);
			// Limits the center to the screen: with width 32, x stays in [-16, Screen.width-16].
			cursorRect.x = Mathf.Clamp(cursorRect.x, -cursorRect.width*0.5f, Screen.width-cursorRect.width*0.5f);
			cursorRect.y = Mathf.Clamp(cursorRect.y, -cursorRect.height*0.5f, Screen.height-cursorRect.height*0.5f);
		}
	}

	public static void GUIDrawCursor()
	{
		// int.MinValue depth draws the cursor above every other GUI element.
		GUI.depth = int.MinValue;
		GUI.DrawTexture(cursorRect, Global.cursorCurrent);
	}

	private static bool _IsButton(Rect pos, string buttonName)
	{
		if (pos.Contains(cursorRect.center))
		{
			focusedControlls[GUI.depth] = buttonName;
			// A press counts only when this control is enabled, already focused by OnGUI, not yet
			// reported, A is held, and countGUIcalls is 1 or 2, which limits it to the first OnGUI
			// calls after A went down.
			if (GUI.enabled && countGUIcalls < 3 && (Input.GetButton ("JoystickA")) && pressedControll!=buttonName && GUI.GetNameOfFocusedControl() == buttonName && countGUIcalls > 0)
			{
				pressedControll = buttonName;
				instance.StartCoroutine("ColorizePressedCursor");
				return true;
			}
		}
		return false;
	}

	IEnumerator ColorizePressedCursor()
	{
		if (Global.cursorCurrent == Global.activeObj.curArrow)
			Global.SetCursor(Global.activeObj.curArrowPressed);
		yield return new WaitForSeconds(0.1f*Time.timeScale);
		if (Global.cursorCurrent == Global.activeObj.curArrowPressed)
			Global.SetCursor(Global.activeObj.curArrow);
	}

	private static bool _IsButtonNoAction(Rect pos, string buttonName)
	{
		return false;
	}

	private static void _SetBox(Rect pos)
	{
		if (pos.Contains(cursorRect.center))
		{
			focusedControlls[GUI.depth] = "GUIBox";
			// A box takes the hover slot at its depth, so a box above a button wins focus; it only
			// flashes the cursor when no named control is focused.
			if (GUI.enabled && countGUIcalls < 3 && (Input.GetButton ("JoystickA")) && GUI.GetNameOfFocusedControl() == string.Empty && countGUIcalls > 0)
			{
				instance.StartCoroutine("ColorizePressedCursor");
			}
		}
	}

	private static void _SetBoxNoAction(Rect pos)
	{
	}

	private static float _Slider(Rect pos, float value, float size, float start, float end, GUIStyle style, GUIStyle thumb, bool horiz, int id, string sliderName)
	{
		// The name lets GUI.GetNameOfFocusedControl match sliderName inside IsButton.
		GUI.SetNextControlName(sliderName);
		float _value = GUI.Slider(pos, value, size, start, end, style, thumb, horiz, id);
		if (IsButton(pos, sliderName))
		{
			float percent;
			if (horiz)
				percent = (cursorRect.center.x - pos.xMin)/pos.width;
			else
				percent = (cursorRect.center.y - pos.yMin)/pos.height;
			// Moves the thumb's center to the cursor: xMin 100, width 200, cursor x 150 gives
			// percent 0.25; start 0, end 10, size 2 gives 2.5-1 = 1.5.
			_value = start+percent*(end-start)-size*0.5f;
		}
		return _value;
	}

	private static float _SliderNoAction(Rect pos, float value, float size, float start, float end, GUIStyle style, GUIStyle thumb, bool horiz, int id, string sliderName)
	{
		return GUI.Slider(pos, value, size, start, end, style, thumb, horiz, id);
	}

	public static int SelectionGrid(Rect position, int current, string[] values, int xCount, string gridName)
	{
		Rect buttonRect = position;
		// Cells are split with 8-pixel gaps: width 400 over 3 columns gives (400-16)/3 = 128; 7
		// values give yCount 3.
		buttonRect.width = (buttonRect.width-(xCount-1)*8)/xCount;
		int yCount = Mathf.CeilToInt((float)values.Length/xCount);
		buttonRect.height = (buttonRect.height-(yCount-1)*8)/yCount;
		for (int i=0; i<values.Length; i++)
		{
			GUI.SetNextControlName(gridName+i);
			// A mouse toggle or a joystick press selects a cell; when several match, the last cell
			// in the loop wins.
			if (GUI.Toggle(buttonRect, i==current, values[i], GUI.skin.button) || IsButton(buttonRect, gridName+i))
				current = i;
			buttonRect.x += buttonRect.width+8;
			if (i%xCount == xCount-1)
			{
				buttonRect.y += buttonRect.height+8;
				buttonRect.x -= (buttonRect.width+8)*xCount;
			}
		}
		return current;
	}

	/// <summary>
	/// OnGUI calls since the last JoystickA press; IsButton and SetBox read it to tell the focus
	/// pass from the press pass.
	/// </summary>
	private static int countGUIcalls = 0;
	
	private void OnGUI()
	{
		countGUIcalls++;
		// Even calls focus at most one pending control, clear its entry and return; because call 2
		// is even, OnADown runs only when no GUI control is pending focus, so a press over the GUI
		// never starts a scene drag.
		if (countGUIcalls%2 == 0)
			foreach (KeyValuePair<int, string> focusedControll in focusedControlls)
			{
				if (focusedControll.Value != string.Empty)
				{
					GUI.FocusControl(focusedControll.Value);
					focusedControlls[focusedControll.Key] = string.Empty;
					return;
				}
			}
				
		if (countGUIcalls == 2 && (Input.GetButton ("JoystickA")))
		{
			OnADown();
		}
	}
	#endregion
}
