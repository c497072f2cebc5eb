/*
 * Turns a unit into a mortar that gets ready during one attack turn next to a unit, fires on a
 * later turn, then rests for a turn. Attack moves state from 0 (not ready) to 1 (prepared) to 2
 * (fired) and back to 0, looking only at adjacent units. When a player unit is beside it, a button
 * drawn over the mortar, or a click on the mortar, starts the Consumes flow. UseMortireHandler
 * then takes the cursor's ground point and passes it to ArtilleryAttack if it lies within range.
 * When a non-player unit with isUnitDesrc set is adjacent, the mortar instead fires at the
 * player's move area at once.
 */
using UnityEngine;

public class Mortire : Unit {
	public static Mortire activeMortire;
	Rect buttonPos = new Rect(0, 0, 40, 40);	
	private int state = 0;
	private bool isPlayable = false;
	public Consumes.ConsumeParams mortireParams;
	
	public AnimationClip mortirePrepared;
	public int fireRange = 10;
	
	private static string lng_prepared = ClientSQL.GetTranslate("Prepared");
	private static string lng_outOfRange = ClientSQL.GetTranslate("Кликай в подсвеченной зоне для атаки");
	
	protected override void Start()
	{
		base.Start();
		
		mortireParams.UpdateTranslates();
		objectRenderer.animation.AddClip(mortirePrepared, "aniPrepared");
	}
	
	protected override bool CheckTargetCommand(Tile target)
	{
		return (target is Unit && target.gameObject.activeSelf && !(target.team==TeamTypes.None));
	}
	
	public override void Attack(out int deadCount, ref float startTime)		
	{		
		deadCount = 0;
		// State 2 means a shot was fired; this call only resets state to 0, which gives one turn
		// of rest.
		if (state >= 2) {
			state = 0;
			return;
		}
		// hitRange is briefly set to 1 so the all-around search returns only neighbours, then
		// restored to fireRange for shooting.
		hitRange = 1;
		activeTargets = Unit.STFunctions [AttackTypes.AllAround] (this);
		hitRange = fireRange;
		if (state == 1) {  // ready for shoot
			state = 0;
			isPlayable = false;
			foreach (Unit u in activeTargets) {
				state = 1;
				if (u.isUnitDesrc) {
					if (u.team == TeamTypes.Player) {
						isPlayable = true;
						// The handler is removed before it is added, so repeated turns don't
						// attach the button twice.
						OnGui -= GUIDrawUseButton;
						OnGui += GUIDrawUseButton;
					} else {
						isPlayable = false;
						state = 2;
						hitRange = 0;						
						EnemyShoot();
						break;
					}
				}
			}			
			if (!isPlayable)
				OnGui -= GUIDrawUseButton;
		} else {  // not ready
			state = 0;
			isPlayable = false;
			foreach (Unit u in activeTargets) {
				state = 1;	
				objectRenderer.animation.CrossFade("aniPrepared");
				if (u.isUnitDesrc && u.team == TeamTypes.Player) {
					isPlayable = true;     
					GUIDamageLabel.ShowDamage(objectRenderer.transform, 0f, lng_prepared, Global.activeObj.gameSkin.GetStyle("CritLabel"));
					OnGui += GUIDrawUseButton;
					break;
				}
			}
		}
	}
	
	protected virtual void EnemyShoot() {
		if (ArtilleryAttack.instance is ArtilleryAttack)  {
			print("Выстрел врага");
			Rect playerRect = Engine.activeObject.GetPlayerMoveRect();
			playerRect.width -= 1;
			if (ArtilleryAttack.instance.EnemyShoot(z, playerRect)) {
				ShowShoot();
			}
		}
	}
	
	void PlayerShoot() {
		if (!Engine.IsControllIsFree() || !(ArtilleryAttack.instance is ArtilleryAttack))
			return;
		activeMortire = this;
		Consumes.instance.ButtonUseConsume (mortireParams);
	}
	
	public void UseMortireHandler() {
		// The shot point is where the cursor ray meets the y = 0 plane; if the ray misses that
		// plane, nothing happens and the consume state stays on.
		Ray convertedRay = Camera.main.ScreenPointToRay(Joystick.MyCursorPos());
		Plane floor = new Plane(Vector3.up, Vector3.zero);
		float distance;
		if (floor.Raycast(convertedRay, out distance))
		{
			hitRange = 0;
			ShowAttackArea();
			hitRange = fireRange;
			UseMortireHandler(convertedRay.GetPoint(distance));
		}
	}
	
	public void UseMortireHandler(Unit fromUnit) {
		UseMortireHandler();
	}
	
	void UseMortireHandler(Vector3 position) {
		// Input and cursor state are reset before the range check, so an out-of-range click ends
		// the use and the button must be pressed again.
		Engine.FreeControll();
		Consumes.isUseState = false;
		Global.SetCursor(Global.activeObj.curArrow);
		Floor.OnGroundDown = Global.NoAction;
		Consumes.StopActiveState = Global.NoAction;
		Unit.OnUseConsume = null;
		
		// Distance is the larger axis gap, rounded: a mortar at (5,5) and a click at (12.4, 8)
		// give 7.4, which rounds to 7 and is within 10; a click at x 15.6 gives 11 and is refused.
		int distance = Mathf.RoundToInt(Mathf.Max(Mathf.Abs(position.x - x), Mathf.Abs(position.z - z)));
		if (distance > hitRange) {
			GUIBigLabel.Show(lng_outOfRange);
			return;
		}
		isPlayable = false;
		// Firing sets state 2, so the next Attack call only rests.
		state = 2;
		hitRange = 0;
		ArtilleryAttack.instance.ShootAt(new Vector2(position.x, position.z));
		
		ShowShoot();
	}
	
	protected void ShowShoot() {
		StartCoroutine(ArtilleryAttack.instance.ShowShotAfter(0f, objectRenderer.transform));
		OnGui -= GUIDrawUseButton;
	}
	
	void GUIDrawUseButton() {
		if (Engine.isShowGUI) {
			GUI.enabled = Engine.IsControllIsFree();
			Vector2 unitScreenPosition = Camera.main.WorldToScreenPoint(transform.position + Vector3.up);
			// The 40x40 button is centred on the point one unit above the mortar; GUI y grows
			// downward, so the screen y is flipped.
			buttonPos.x = unitScreenPosition.x - 20;
			buttonPos.y = (Screen.height - unitScreenPosition.y) - 20;
			// The name includes the position, so each mortar's button is a separate control for
			// Joystick.IsButton.
			string cnName = "mortire" + transform.position;
			GUI.SetNextControlName(cnName);
			if (GUI.Button (buttonPos, string.Empty, Global.activeObj.gameSkin.GetStyle ("ButtonPrepared")) || Joystick.IsButton(buttonPos, cnName)) {				
				PlayerShoot();
			}
		}
	}
	
	protected override void OnMouseUp() {
		base.OnMouseUp();
		print("mortire mouse up");
		if (isPlayable) {
			PlayerShoot();
		}
	}
}
