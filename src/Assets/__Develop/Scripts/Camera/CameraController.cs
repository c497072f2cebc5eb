/*
 * Moves and tilts the camera each frame. Update adds two static world velocities: trans eases the
 * camera back to the home pose recorded in Awake, and myTrans carries the shake. Update also turns
 * the view slightly toward the cursor. DoCameraShake drives myTrans, then starts
 * MoveCameraToStartLocalPosition, which steers trans until the camera is home.
 */
using UnityEngine;
using System.Collections;
using static GUI3D;

public class CameraController : MonoBehaviour {

	private static Vector3 trans = Vector3.zero;
	public static Vector3 startPos {
		get {
			return cameraPosition;
		}
	}

	public static Vector3 myTrans = Vector3.zero;
	private static Vector3 cameraPosition;
	private static Quaternion cameraRotation;
	public static CameraController activeCamera;
	private static float helperSize = 120;
	public Transform helperPref;
	private GUI3DObject helperObj;
	private static Rect helperPos = GetHelperPos();

	void Awake() {
		activeCamera = this;
		trans = Vector3.zero;
		myTrans = Vector3.zero;
		cameraPosition = Camera.main.transform.localPosition;
		cameraRotation = Camera.main.transform.localRotation;
	}

	void Start() {
		helperPos = GetHelperPos();
		helperObj = new GUI3DObject(helperPref, helperPos, AlignmentTypes.LowerCenter, 5);
	}

	/// <summary>
	/// The helper is a square of helperSize, its left edge at screen centre minus 512 plus half the
	/// size, 40 pixels above the bottom; on 1920x1080 that is x 508, y 920.
	/// </summary>
	private static Rect GetHelperPos() {
		return new Rect(Screen.width*0.5f - 512 + helperSize*0.5f, Screen.height - helperSize - 40, helperSize, helperSize);
	}

	void Update() {
		// Clamping the step to 0.05 s keeps a long frame from throwing the camera far.
		float minDelta = Mathf.Min(Time.deltaTime, 0.05f);
		transform.Translate((trans+myTrans)*minDelta, Space.World);
		helperPos = GetHelperPos();
		helperObj.position = helperPos;

		Vector3 cur = Joystick.MyCursorPos();

		Quaternion ang = Quaternion.LookRotation(transform.forward + 
		                                         transform.right	* (cur.x - Screen.width*0.5f) /	Screen.width + 
		                                         transform.up		* (cur.y - Screen.height*0.5f) / Screen.height, Vector3.up);
		// Only 1% of the cursor tilt is kept, so the view stays close to the home rotation.
		ang = Quaternion.Lerp(cameraRotation, ang, 0.01f);
		transform.localRotation = Quaternion.Lerp(transform.localRotation, ang, Time.deltaTime*8);
	}

	public IEnumerator DoCameraShake(float waitTime, float shakeSwing, int shakeCount, float timeToShake) {
		yield return new WaitForSeconds(waitTime);
		Vector3 lastShakeDir = myTrans;
		Vector3 startDir = UnityEngine.Random.insideUnitSphere;
		for(int i = 0; i<shakeCount; ++i) {
			if(i%2==0) {
				lastShakeDir = startDir * shakeSwing * shakeCount - lastShakeDir;
			} else {
				lastShakeDir = -startDir * shakeSwing * shakeCount - lastShakeDir;
			}
			myTrans += lastShakeDir;
			// The swing shrinks by 1/(1.5·count) of itself each step; with count 4 it is
			// multiplied by 5/6 each time.
			shakeSwing-=shakeSwing/(shakeCount*1.5f);
			yield return new WaitForSeconds(timeToShake/shakeCount);
		}
		myTrans = Vector3.zero;
		StartCoroutine(MoveCameraToStartLocalPosition());
	}

	//Need for final move from shake.
	public IEnumerator MoveCameraToStartLocalPosition() {
		float speedAcceleration = 9;
		Vector3 direction = cameraPosition - transform.localPosition;
		float magnitude = direction.magnitude;
		float lastTime = Time.time;
		float maxSpeed = moveSpeed;
		while(magnitude > 0.015f) {
			// Far from home the speed cap grows with distance; at 3 units the cap is moveSpeed·2.
			if(magnitude > 2.0f) {
				maxSpeed = moveSpeed * (magnitude - 1f);
			} else {
				maxSpeed = moveSpeed;
			}
			if(magnitude > 0.5) {
				trans = Mathf.Min(maxSpeed, trans.magnitude + speedAcceleration*(Time.time-lastTime)) * direction.normalized;
			} else {
				// Within 0.5 units the speed eases down as moveSpeed·sqrt(2·distance): 0.5 gives
				// moveSpeed, 0.125 gives half of it.
				trans = moveSpeed * Mathf.Sqrt(magnitude*2) * direction.normalized;
			}
			lastTime = Time.time;
			yield return null;
			direction = cameraPosition - transform.localPosition;
			magnitude = direction.magnitude;
		}
		trans = Vector3.zero;
	}


	/// <summary>
	/// Snaps activeCamera home at once and stops any return velocity; Awake must have run first.
	/// </summary>
	public static void ResetCameraPosition() {
		trans = Vector3.zero;
		activeCamera.transform.localPosition = cameraPosition;
	}

	public static Vector3 mobileLightMoveDir = new Vector3(0,1.1f,-5.7f);
	public float moveSpeed = 3f;
}
