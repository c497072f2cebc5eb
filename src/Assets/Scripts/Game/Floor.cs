/*
 * Turns presses and drags on the ground collider into moves of Engine.activeObject. A press takes
 * the engine's control and records where it started. On release, a press that follows the last
 * release within doubleClickTime issues a zero-argument turn calculation; otherwise a cursor that
 * travelled past MinDragForMove issues a drag move. A long drag while only one action is pending
 * frees control early and moves on every drag frame. UpdateArrowPos runs through OnUpdate only
 * between press and release. While Consumes.isUseState is set, presses go to OnGroundDown instead.
 */
using UnityEngine;


public class Floor : MonoBehaviour
{
	public static Floor instance;

	static int MinDragForMove = 10;
	/// <summary>
	/// Drag distance after which movement starts before release; it is larger than MinDragForMove,
	/// the distance needed on release.
	/// </summary>
	static int MinDragForAutoMove = 80;
	static float defaulArrowAlfa = 0.4f;

	public static string lng_selectPosition = ClientSQL.GetTranslate("Select position!");

    public static VoidFunction OnGroundDown = Global.NoAction;

	VoidFunction OnUpdate = Global.NoAction;

	static Plane grondPlane = new Plane(Vector3.up, Vector3.zero);

	float lastMouseUp, lastMouseDown;
	public bool isControllMy;
	Vector3 startDragPos;
	Vector3 start3DDragPos;
	Transform arrowTrans;
	bool isIFreeControllForTurn;
	Material arrowMat;
	
	void Awake()
	{
		instance = this;
	}
    void Start()
    {
		arrowTrans = Global.activeObj.moveArrow;
		arrowMat = arrowTrans.GetChild(0).renderer.material;
    }

	void OnMouseDown()
	{
        if (Consumes.isUseState)
        {
            OnGroundDown();
        }
        else
        {
            lastMouseDown = Time.realtimeSinceStartup;
            if (DescrMonoBeh.activeDescriptionObj != null && !DescrMonoBeh.isPin)
            {
                SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
            }
            DescrMonoBeh.RemoveDescription();
            if (!isControllMy && Engine.IsControllIsFree())//!isControllMy - это чтобы не хватать при тачах под ваш пальцем
            {
                isControllMy = true;
                isIFreeControllForTurn = false;
                Engine.GetControll();
                startDragPos = Joystick.MyCursorPos();
                start3DDragPos = Camera.main.transform.InverseTransformPoint(ScreenPointToGround(startDragPos));
                OnUpdate += UpdateArrowPos;
            }
        }
	}
	void OnMouseUp()
	{
		// Skipped when a long drag already freed control, so FreeControll is not called twice and
		// the release adds no extra move.
		if(isControllMy && !isIFreeControllForTurn)
		{
			Engine.FreeControll();

			if(lastMouseUp+Global.doubleClickTime>Time.realtimeSinceStartup)
			{
                Engine.activeObject.UnSafeCalcTurn(0f);
			}
			else
			{
				Vector3 moveVec = Joystick.MyCursorPos()-startDragPos;
				if(moveVec.magnitude>MinDragForMove)
					Engine.activeObject.UnSafeDragToMove(new Vector3(moveVec.x, 0, moveVec.y*1.3f));
			}
		}
		isControllMy = false;
        lastMouseUp = Time.realtimeSinceStartup;
		OnUpdate -= UpdateArrowPos;
        // Parks the arrow far above the ground to hide it until the next press.
        arrowTrans.position = new Vector3(0, 1000, 0);

	}

	void OnMouseDrag()
    {
        if (isControllMy && ((isIFreeControllForTurn && Engine.IsControllIsFree()) || (!isIFreeControllForTurn && Engine.totalActions==1)))
        {
            if(Vector3.Distance(startDragPos, Joystick.MyCursorPos()) > MinDragForAutoMove)
            {
			    if(!isIFreeControllForTurn)
			    {
				    Engine.FreeControll();
				    isIFreeControllForTurn = true;
			    }
			
			    Vector3 moveVec = Joystick.MyCursorPos()-startDragPos;
				Engine.activeObject.UnSafeDragToMove(new Vector3(moveVec.x, 0, moveVec.y));
            }
        }
	}

	void Update()
	{
		OnUpdate();
	}

	void UpdateArrowPos()
	{
		// The arrow shows only once the press has lasted doubleClickTime/3, which is 0.1 s with
		// the default 0.3, so quick taps draw nothing.
		if(isControllMy && lastMouseDown+Global.doubleClickTime/3<Time.realtimeSinceStartup)
		{
			arrowTrans.localPosition = start3DDragPos;
			
			Vector3 longTap = ScreenPointToGround(Joystick.MyCursorPos());
			arrowTrans.LookAt(longTap);
			// Arrow length tracks cursor distance within 1..2: at 1.5 the scale becomes (0.67, 1,
			// 1.5) and alpha 0.4*1.5 = 0.6.
			float scale = Mathf.Clamp((longTap-arrowTrans.position).magnitude, 1, 2);
			arrowTrans.localScale = new Vector3(1/scale, 1, scale);

			Color col = arrowMat.color;
			col.a = defaulArrowAlfa * scale;
			arrowMat.color = col;
		}
	}
	static Vector3 ScreenPointToGround(Vector3 mousePosition) 
	{
        Ray ray = Camera.main.ScreenPointToRay(mousePosition);
        float depth;
        grondPlane.Raycast(ray, out depth);
		return ray.GetPoint(depth);
	}
}
