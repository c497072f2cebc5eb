/*
 * Keeps the player's consumable items: a static list holds each type's charges, cooldown and start
 * method, and the component draws them as a column of buttons at the right screen edge, plus an
 * optional 3 by 3 quick panel at the cursor. Pressing a button runs ButtonUseConsume, which
 * records the active ConsumeParams and calls the type's start method. That method takes engine
 * control, sets isUseState, previews the count minus one and points Unit.OnUseConsume,
 * Floor.OnGroundDown and StopActiveState at its handler or at a cancel routine. A handler spends
 * the charge, sets the cooldown, refreshes the fire background and ends the state through
 * UseStop(false); a cancel goes through UseStop with a sound. UpdateCallDowns ticks cooldowns and
 * resyncs souls, and Serialize and LoadConsumes save and restore each count and cooldown pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Consumes : DescrMonoBeh
{
    /// <summary>
    /// True from the moment a start method takes control until UseStop or UseTurnBackStop clears
    /// it; Update and GUIDrawConsumes read it to route right clicks and to choose which column to
    /// draw.
    /// </summary>
    static public bool isUseState = false;
    /// <summary>
    /// Cancel action for whatever consume is in progress; each start method points it at its own
    /// stop routine and the stop routines reset it to the no-op, so Update can call it on a right
    /// click without knowing the type.
    /// </summary>
    static public VoidFunction StopActiveState = new VoidFunction(Global.NoAction);

    static string lng_cantCopyInTactic = ClientSQL.GetTranslate("Нельзя создавать юнитов в тактическом режиме!");
    /// <summary>
    /// Unit name and level chosen before placement; UseSoulSelectCeil writes them and
    /// UseSoulHandler() reads them, so the placement click has to follow a UseSoulSelectCeil call.
    /// </summary>
    static string newUnitName;
    static int newUnitLevel;

    /// <summary>
    /// Confirmation menu opened by UseTurnBack; while it is open, floor clicks, unit clicks and the
    /// right-click cancel all go to its buttonCancel.
    /// </summary>
    static MenuConfirm activeConfirm;
    static string lng_confimUseUndo = ClientSQL.GetTranslate("Применить предмет отмена хода?");
    static string lng_use = ClientSQL.GetTranslate("Ок");
    static string lng_wrongTarget = ClientSQL.GetTranslate("Выберите другую цель");
    /// <summary>
    /// Set by UseTurnBackHandler just before Engine.UndoTurn; LoadConsumes overwrites every count
    /// from saved data, so it checks this flag to spend the TurnBack charge again and then clears
    /// it.
    /// </summary>
    static bool isUseTurnBack = false;

    static string lng_cantUseInTactic = ClientSQL.GetTranslate("Этот расходник нельзя использовать в тактическом режиме!");
    static string lng_selectEnemy = ClientSQL.GetTranslate("Выберите врага");
    static string lng_selectConsume = ClientSQL.GetTranslate("Выберите нужный предмет");

    /// <summary>
    /// Runtime record per type, kept in the static list: charges held, turns of cooldown left and
    /// the start method that begins using the item.
    /// </summary>
    class Consume
    {
        public int count;
        /// <summary>
        /// Turns left before the item can be used again; GUIDrawConsumes draws the item as a
        /// non-clickable label while this is above zero, UpdateCallDowns lowers it by one per call,
        /// and UpdateBack uses it to pick the fire colour.
        /// </summary>
        public int callDown;
        /// <summary>
        /// Upper bound read only by isNotMax; the list gives Soul 11, None and Mortire keep this
        /// default of 9, and the other types get 3. Nothing here clamps count itself.
        /// </summary>
        public int maxCount = 9;

        /// <summary>
        /// Default used by the None entry: invoking it only logs a message.
        /// </summary>
        public VoidFunction useConsume = delegate() { Debug.Log("Попытка применить ConsumeTypes.None;"); };

        public Consume() { }
        public Consume(VoidFunction useFunc) {
            this.useConsume = useFunc; 
        }
        public Consume(VoidFunction useFunc, int maxCount)
            : this(useFunc) 
        {
            this.maxCount = maxCount;
        }

        /// <summary>
        /// True while another charge still fits; GUIDrawConsumes uses it to decide which items a
        /// SuperChest may add, and IsCanAddConsume exposes it. Example: count 3 with maxCount 3
        /// gives false.
        /// </summary>
        public bool isNotMax {
            get { return count < maxCount; }
        }
    }

    // ---   --- //

    static void UseStop() { Consumes.UseStop(true); }
    /// <summary>
    /// Takes a Unit only so it can be assigned to Unit.OnUseConsume, which expects an
    /// Action&lt;Unit&gt;; the unit is ignored and the cancel sound plays, as with the
    /// parameterless form.
    /// </summary>
    static void UseStop(Unit unit) { Consumes.UseStop(true); }
    /// <summary>
    /// Common end of a consume state: gives engine control back, clears isUseState, resets all
    /// three click hooks to no-ops and restores the arrow cursor. playSound true plays the item's
    /// cancel sound or the default undo sound; handlers that actually spent the item pass false and
    /// play the use sound themselves.
    /// </summary>
    static void UseStop(bool playSound) {
        Engine.FreeControll();
        Consumes.isUseState = false;
        // The start methods preview the count minus one in the button text; writing the real count
        // back undoes that preview on cancel and shows the new value after a handler has
        // decremented it, which is why every handler decrements before calling this.
        Consumes.activeConsumeParams.content.text = Consumes.list[Consumes.activeConsumeParams.type].count.ToString();
        Global.SetCursor(Global.activeObj.curArrow);
        Floor.OnGroundDown = new VoidFunction(Global.NoAction);
        Consumes.StopActiveState = new VoidFunction(Global.NoAction);
        Unit.OnUseConsume = null;
        // With a pinned description the hero's panel comes back, otherwise the item panel opened
        // by ShowConsume is removed.
        if (DescrMonoBeh.isDescPin) { Hero.activeHero.ShowDescription(); }
        else { DescrMonoBeh.RemoveDescription(); }

        if (playSound) {
            if (Consumes.activeConsumeParams.cancelSound) {
                SoundMaster.PlayUISound(Consumes.activeConsumeParams.cancelSound);
            } else {
                SoundMaster.PlayUISound(Defaults.instance.soundButtonUndo);
            }
        }
    }

    // ---  Use Consume Soul   --- //

    static void UseSoul() {
        // First Soul step: waits for a click on a unit rather than a tile, and no charge is spent
        // here; UseSoulHandler() spends it later when a unit is placed.
        Debug.Log("Try use soul.");

        // Returning here changes no state of this class, although ButtonUseConsume has already
        // made Soul the active item and shown its description.
        if (!Engine.IsControllIsFree()) { return; }
        if (Engine.isTacticState) {
            MenuInfo.Create(Consumes.lng_cantCopyInTactic, Consumes.instance.gameObject, 0, delegate() { });
            return;
        }

        Engine.GetControll();
        Consumes.isUseState = true;
        // Preview only: the button shows one charge less while the state is active, and UseStop
        // writes the real count back.
        Consumes.activeConsumeParams.content.text = (Consumes.list[ConsumeTypes.Soul].count - 1).ToString();
        Global.SetCursor(Global.activeObj.curSelectUnit);
        // A unit click goes to UseSoulHandler(Unit), while a floor click or a right click cancels.
        Unit.OnUseConsume = new System.Action<Unit>(Consumes.UseSoulHandler);
        Floor.OnGroundDown = new VoidFunction(Consumes.UseStop);
        Consumes.StopActiveState = new VoidFunction(Consumes.UseStop);

        // takeSound is a Unity object, so this tests its implicit bool; an empty slot falls back
        // to the default press sound.
        if (Consumes.activeConsumeParams.takeSound) {
            SoundMaster.PlayUISound(Consumes.activeConsumeParams.takeSound);
        }
        else {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
        }

        GUIBigLabel.Show(FireOfSoul.lng_selectUnit);
    }
    /// <summary>
    /// Cancels the selection state first, with the cancel sound, and then hands a buyable unit to
    /// its hire button; any other unit only gets a timed message. No charge is spent here.
    /// </summary>
    static void UseSoulHandler(Unit fromUnit) {
        Consumes.UseStop();
        if (fromUnit.isCanBuy) {
            DescrMonoBeh.RemoveDescription(true);
            fromUnit.ButtonHireUnit();
        } else {
            MenuInfo.CreateForTime(ClientSQL.GetTranslate("Этого юнита нельзя клонировать!"), 2f, 5);
        }
    }
    /// <summary>
    /// Second Soul step, public so other code can start placing a unit of the given name and level.
    /// It does not check whether control is free; it takes control, makes Soul the active item
    /// itself through ShowConsume, and inverts the hooks of UseSoul: a floor click places the unit
    /// and a unit click cancels.
    /// </summary>
    static public void UseSoulSelectCeil(string name, int level) {
        Debug.Log("Use Soul Select Ceil.");

        Engine.GetControll();
        Consumes.isUseState = true;
        // Sets activeConsumeParams to the Soul slot, which the following lines and UseStop read;
        // the lookup relies on showParams being indexed by the numeric ConsumeTypes value.
        Consumes.instance.ShowConsume(Consumes.instance.showParams[(int)ConsumeTypes.Soul]);
        Consumes.activeConsumeParams.content.text = (Consumes.list[ConsumeTypes.Soul].count - 1).ToString();
        Global.SetCursor(Global.activeObj.curSelectCeil);
        Unit.OnUseConsume = new System.Action<Unit>(Consumes.UseStop);
        Floor.OnGroundDown = new VoidFunction(Consumes.UseSoulHandler);
        Consumes.StopActiveState = new VoidFunction(Consumes.UseStop);

        if (Consumes.activeConsumeParams.takeSound) {
            SoundMaster.PlayUISound(Consumes.activeConsumeParams.takeSound);
        }
        else {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
        }

        Consumes.newUnitName  = name;
        Consumes.newUnitLevel = level;

        // Highlights the active object's move cells as a guide; the placement click itself is
        // checked separately against GetPlayerMoveRect.
        Engine.activeObject.ShowCeilsForMove();
        GUIBigLabel.Show(Floor.lng_selectPosition);
    }
    /// <summary>
    /// Places the unit chosen in UseSoulSelectCeil on the clicked cell. The click must hit the
    /// ground plane, fall inside the player's move rectangle and land on an empty tile; then the
    /// unit is spawned for the player at full life, the oldest active soul is consumed and one Soul
    /// charge is spent. A missed ray, an occupied tile or a missing prefab ends the state with the
    /// cancel sound.
    /// </summary>
    static void UseSoulHandler() {
        if (Engine.isTacticState) {
            MenuInfo.Create(Consumes.lng_cantCopyInTactic, Consumes.instance.gameObject, 0, delegate() { });
            return;
        }

        // Получаем точки где был клик мышью
        Ray fireToGround = Camera.main.ScreenPointToRay(Joystick.MyCursorPos());
        // The ray from the camera through the cursor is intersected with the y = 0 plane facing
        // up; enter receives the distance along the ray, and Raycast returns false when the ray
        // runs parallel to the plane or away from it.
        Plane playGroundPlane = new Plane(Vector3.up, Vector3.zero);
        float enter = 0.0f;

        if (playGroundPlane.Raycast(fireToGround, out enter)) {
            Vector3 cursorPos = fireToGround.GetPoint(enter);
            // Rounding snaps the hit to the nearest cell, so a hit at (3.4, 0, 6.6) selects tile
            // (3, 7).
            cursorPos.x = Mathf.Round(cursorPos.x);
            cursorPos.z = Mathf.Round(cursorPos.z);
            cursorPos.y = 0;

            Unit newUnit = null;
            Unit etalon  = null;
            Rect posRect = Engine.activeObject.GetPlayerMoveRect();

            // The rect is tested in x/z space, so cursorPos.z serves as the vector's y.
            if (!posRect.Contains(new Vector2(cursorPos.x, cursorPos.z))) {
                Consumes.UseStop();
                MenuInfo.CreateForTime(ClientSQL.GetTranslate("You must select free ceil for creation!"), 2f, 4);
                return;
            }

            // Only a null tile counts as free; any occupant sends the code to the message branch
            // below.
            if (Engine.tiles[(int)cursorPos.x, (int)cursorPos.z] == null) {
                Debug.Log("Создаем юнита");
                // etalon is the prefab found by name; if it is missing nothing has been spent yet,
                // so the state is simply cancelled.
                etalon = Serializer.GetUnitEtalon(Consumes.newUnitName);
                if (etalon) { newUnit = UnityEngine.Object.Instantiate(etalon, new Vector3(cursorPos.x, 0, cursorPos.z), etalon.transform.rotation) as Unit; }
                else {
                    Debug.LogError("Can't load unit from resourses by name:" + Consumes.newUnitName);
                    Consumes.UseStop();
                    return;
                }
                // Requires at least one active soul: the oldest is destroyed and removed from the
                // front of the list, so activeSouls[0] afterwards refers to the next soul.
                Engine.activeSouls[0].Destroy();
                Engine.activeSouls.RemoveAt(0);
                newUnit.name  = Consumes.newUnitName;
                newUnit.SetCommandTo(TeamTypes.Player);
                newUnit.SetLevel(Consumes.newUnitLevel);
                // SetLevel runs first, so maxLife already matches the new level when life is
                // filled.
                newUnit.life  = newUnit.maxLife;
                newUnit.UpdateLifeColor();

                Achievements.AddAchieve("Manager", newUnit.name, 1);

                // Decrement and test in one step; with charges left, the cooldown becomes the
                // turns until the next soul regenerates. Example: regenForwardPos 14 at
                // forwardTurnNumber 11 gives callDown 3. With none left the cooldown is left as it
                // was.
                if ((Consumes.list[ConsumeTypes.Soul].count -= 1) > 0) {
                    Consumes.list[ConsumeTypes.Soul].callDown = Engine.activeSouls[0].regenForwardPos - Engine.forwardTurnNumber;
                }
                Consumes.activeConsumeParams.UpdateBack();
                if (Consumes.activeConsumeParams.useEffect != null) {
                    UnityEngine.Object.Instantiate(Consumes.activeConsumeParams.useEffect, cursorPos, Consumes.activeConsumeParams.useEffect.rotation);
                }
                if (Consumes.activeConsumeParams.useSound) {
                    SoundMaster.PlayEffectAfter(0f, Consumes.activeConsumeParams.useSound, cursorPos);
                } else {
                    SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                }

                // Ends the state without the cancel sound, after the count changed, so UseStop
                // shows the new value; the new unit's description then replaces the one UseStop
                // just set.
                Consumes.UseStop(false);
                newUnit.ShowDescription();
                // The coroutine runs on the new unit, so its lifetime is tied to that unit rather
                // than to this component.
                newUnit.StartCoroutine(ShowMeshAfterEffect(newUnit));
                return;
            } else {
                MenuInfo.CreateForTime(ClientSQL.GetTranslate("You must select free ceil for creation!"), 2f, 5);
            }
        }
        Consumes.UseStop();
    }
    /// <summary>
    /// Hides the new unit's model and cell marker and holds engine control for one second after
    /// placement, then releases control, shows both renderers again and rebuilds the active
    /// object's speed list.
    /// </summary>
    static IEnumerator ShowMeshAfterEffect(Unit unit) {
        unit.objectRender.enabled = unit.ceilRender.enabled = false;
        Engine.GetControll();
        yield return new WaitForSeconds(1f);
        Engine.FreeControll();
        unit.objectRender.enabled = unit.ceilRender.enabled = true;
        Engine.activeObject.UpdateSpeedList();
        yield break;
    }

    // ---  Use Consume TurnBack  --- //

    static void UseTurnBack() {
        // Starts an undo: takes control without checking that it is free and opens a confirmation
        // menu whose confirm runs UseTurnBackHandler and whose cancel runs UseTurnBackStop. Unlike
        // the other items the cursor is left unchanged.
        Debug.Log("Try use turn back.");

        Engine.GetControll();
        Consumes.isUseState = true;
        Consumes.activeConsumeParams.content.text = (Consumes.list[ConsumeTypes.TurnBack].count - 1).ToString();
        Consumes.activeConfirm = MenuConfirm.Create(Consumes.lng_confimUseUndo, Consumes.lng_use, Engine.activeObject.gameObject, -1, new VoidFunction(Consumes.UseTurnBackHandler), new VoidFunction(Consumes.UseTurnBackStop));
        // Floor clicks, unit clicks and the right-click cancel all go through the menu's cancel
        // button rather than straight to UseTurnBackStop, so each exit takes the menu's own cancel
        // path.
        Floor.OnGroundDown = new VoidFunction(Consumes.activeConfirm.buttonCancel);
        Unit.OnUseConsume = delegate(Unit unit) { Consumes.activeConfirm.buttonCancel(); };
        Consumes.StopActiveState = new VoidFunction(Consumes.activeConfirm.buttonCancel);

        if (Consumes.activeConsumeParams.takeSound) {
            SoundMaster.PlayUISound(Consumes.activeConsumeParams.takeSound);
        } else {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
        }
    }
    /// <summary>
    /// TurnBack's counterpart of UseStop: the same reset of control, hooks, cursor and button text,
    /// but with no sound, and the hero's description is restored only when a hero is set and still
    /// has life.
    /// </summary>
    static void UseTurnBackStop() {
        Engine.FreeControll();
        Consumes.isUseState = false;
        Consumes.activeConsumeParams.content.text = Consumes.list[ConsumeTypes.TurnBack].count.ToString();
        Global.SetCursor(Global.activeObj.curArrow);

        Floor.OnGroundDown = new VoidFunction(Global.NoAction);
        Consumes.StopActiveState = new VoidFunction(Global.NoAction);
        Unit.OnUseConsume = null;

        if (DescrMonoBeh.isDescPin && Hero.activeHero && Hero.activeHero.life > 0) {
            Hero.activeHero.ShowDescription();
        } else {
            DescrMonoBeh.RemoveDescription();
        }
    }
    /// <summary>
    /// Spends the charge and ends the state, then flags the spend before Engine.UndoTurn runs, so
    /// LoadConsumes can spend it again if saved counts are loaded afterwards.
    /// </summary>
    static void UseTurnBackHandler() {
        Consumes.list[ConsumeTypes.TurnBack].count--;
        Consumes.UseTurnBackStop();
        isUseTurnBack = true;
        MenuGame.SetPauseState(false);

        // Any MenuLoad component on the active object is disabled before the undo starts.
        MenuLoad menuLoad = Engine.activeObject.gameObject.GetComponent<MenuLoad>();
        if (menuLoad) { menuLoad.enabled = false; }

        Engine.UndoTurn();
    }
    
    // ---  Use Consume Heal  --- //

    static void UseHeal() {
        // Same start pattern as the other unit-targeted items; a unit of any team can receive the
        // heal.
        Debug.Log("Try use heal.");
        if (!Engine.IsControllIsFree()) { return; }

        Engine.GetControll();
        Consumes.isUseState = true;
        Consumes.activeConsumeParams.content.text = (Consumes.list[ConsumeTypes.Heal].count - 1).ToString();
        Global.SetCursor(Global.activeObj.curSelectUnit);
        Unit.OnUseConsume = new System.Action<Unit>(Consumes.UseHealHandler);
        Floor.OnGroundDown = new VoidFunction(Consumes.UseStop);
        Consumes.StopActiveState = new VoidFunction(Consumes.UseStop);

        if (Consumes.activeConsumeParams.takeSound) {
            SoundMaster.PlayUISound(Consumes.activeConsumeParams.takeSound);
        } else {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
        }

        GUIBigLabel.Show(FireOfSoul.lng_selectUnit);
    }
    /// <summary>
    /// Heals by the maximum life a unit of the hero's level has, capped at the target's own
    /// maxLife. Example: GetMaxLife returns 400 and the target has 150 of 300 life: 150 + 400 =
    /// 550, capped to 300.
    /// </summary>
    static void UseHealHandler(Unit fromUnit) {
        Consumes.list[ConsumeTypes.Heal].count--;
        // The cooldown is the inspector value of the active ConsumeParams; it is set before
        // UpdateBack so the fire colour reflects it.
        Consumes.list[ConsumeTypes.Heal].callDown = Consumes.activeConsumeParams.callDown;
        Consumes.activeConsumeParams.UpdateBack();

        Consumes.UseStop(false);
        fromUnit.ShowDescription();

        float healVolume = LevelUpSettings.GetMaxLife(Hero.activeHero.level);
        fromUnit.life = Mathf.Min(fromUnit.maxLife, fromUnit.life + healVolume);
        fromUnit.UpdateLifeColor();

        // The floating label shows healVolume cut to an int, 400 in the example above.
        GUIDamageLabel.ShowDamage(fromUnit.objectRender.transform, 0, ((int)healVolume).ToString(), Global.activeObj.gameSkin.GetStyle("HealLabel"));
        if (Consumes.activeConsumeParams.useEffect != null) {
            UnityEngine.Object.Instantiate(Consumes.activeConsumeParams.useEffect, fromUnit.objectRender.transform.position, Consumes.activeConsumeParams.useEffect.rotation);
        }
        if (Consumes.activeConsumeParams.useSound) {
            SoundMaster.PlayEffectAfter(0f, Consumes.activeConsumeParams.useSound, fromUnit.transform.position);
        } else {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
        }

        // Any heal clears the active object's isNeedHeal flag.
        Engine.activeObject.isNeedHeal = false;

        Achievements.AddAchieve("Consumer", 1);
    }

    // ---  Use Consume Level Up  --- //

    static void UseLevelUp() {
        Debug.Log("Try use level up.");
        if (!Engine.IsControllIsFree()) { return; }

        Engine.GetControll();
        Consumes.isUseState = true;
        Consumes.activeConsumeParams.content.text = (Consumes.list[ConsumeTypes.LevelUp].count - 1).ToString();
        Global.SetCursor(Global.activeObj.curSelectUnit);
        Unit.OnUseConsume = new System.Action<Unit>(Consumes.UseLevelUpHandler);
        Floor.OnGroundDown = new VoidFunction(Consumes.UseStop);
        Consumes.StopActiveState = new VoidFunction(Consumes.UseStop);

        if (Consumes.activeConsumeParams.takeSound) {
            SoundMaster.PlayUISound(Consumes.activeConsumeParams.takeSound);
        } else {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
        }

        GUIBigLabel.Show(FireOfSoul.lng_selectUnit);
    }
    /// <summary>
    /// Spends a LevelUp charge on the clicked unit, of any team, and grants it a large block of
    /// experience.
    /// </summary>
    static void UseLevelUpHandler(Unit fromUnit) {
        Consumes.list[ConsumeTypes.LevelUp].count--;
        Consumes.list[ConsumeTypes.LevelUp].callDown = Consumes.activeConsumeParams.callDown;
        Consumes.activeConsumeParams.UpdateBack();

        Consumes.UseStop(false);
        fromUnit.ShowDescription();

        // Grants 1050 experience, computed against the target's own level and with zero delay;
        // experience is then cut back to at most 995.
        fromUnit.AddExp(1050, fromUnit.level, 0);
        fromUnit.UpdateLifeColor();
        fromUnit.experience = Mathf.Min(995, fromUnit.experience); // Чтобы нельзя было уровнем выше чем игроку получить
        if (Consumes.activeConsumeParams.useEffect != null) {
            UnityEngine.Object.Instantiate(Consumes.activeConsumeParams.useEffect, fromUnit.objectRender.transform.position, Consumes.activeConsumeParams.useEffect.rotation);
        }
        // Only the first queued turn-end action runs, and only when the queue is not empty.
        if (Engine.onTurnEnd.Count > 0) { Engine.onTurnEnd.Dequeue().Invoke(); }   // Убираем показ надписи о победе

        if (Consumes.activeConsumeParams.useSound) {
            SoundMaster.PlayEffectAfter(0f, Consumes.activeConsumeParams.useSound, fromUnit.transform.position);
        } else {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
        }

        Achievements.AddAchieve("Consumer", 1);
    }

    // ---  Use Consume Shield  --- //

    static void UseShield() {
        Debug.Log("Try use shield.");
        if (!Engine.IsControllIsFree()) { return; }

        Engine.GetControll();
        Consumes.isUseState = true;
        Consumes.activeConsumeParams.content.text = (Consumes.list[ConsumeTypes.Shield].count - 1).ToString();
        Global.SetCursor(Global.activeObj.curSelectUnit);
        Unit.OnUseConsume = new System.Action<Unit>(Consumes.UseShieldHandler);
        Floor.OnGroundDown = new VoidFunction(Consumes.UseStop);
        Consumes.StopActiveState = new VoidFunction(Consumes.UseStop);

        if (Consumes.activeConsumeParams.takeSound) {
            SoundMaster.PlayUISound(Consumes.activeConsumeParams.takeSound);
        } else {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
        }

        GUIBigLabel.Show(FireOfSoul.lng_selectUnit);
    }
    /// <summary>
    /// Spends a Shield charge on the clicked unit, of any team.
    /// </summary>
    static void UseShieldHandler(Unit fromUnit) {
        Consumes.list[ConsumeTypes.Shield].count--;
        Consumes.list[ConsumeTypes.Shield].callDown = Consumes.activeConsumeParams.callDown;
        Consumes.activeConsumeParams.UpdateBack();

        Consumes.UseStop(false);
        fromUnit.ShowDescription();

        // Keeps the larger of the current shield and half the max life for the hero's level, so a
        // stronger shield is never lowered. Example: GetMaxLife 400 gives 200; a unit already at
        // 250 keeps 250.
        fromUnit.defenceShield = Mathf.Max(fromUnit.defenceShield, LevelUpSettings.GetMaxLife(Hero.activeHero.level) * 0.5f);
        if (Consumes.activeConsumeParams.useEffect != null) {
            UnityEngine.Object.Instantiate(Consumes.activeConsumeParams.useEffect, fromUnit.objectRender.transform.position, Consumes.activeConsumeParams.useEffect.rotation);
        }
        if (Consumes.activeConsumeParams.useSound) {
            SoundMaster.PlayEffectAfter(0f, Consumes.activeConsumeParams.useSound, fromUnit.transform.position);
        } else {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
        }

        Achievements.AddAchieve("Consumer", 1);
    }

    // ---  Use Consume Cookies  --- //

    static void UseCookies() {
        // Cookies start: refused in tactic state; here a floor click places the cookie and a unit
        // click cancels.
        Debug.Log("Try use cookies.");
        if (!Engine.IsControllIsFree()) { return; }
        if (Engine.isTacticState) {
            MenuInfo.Create(Consumes.lng_cantUseInTactic, Consumes.instance.gameObject, 0, delegate() { });
            return;
        }

        Engine.GetControll();
        Consumes.isUseState = true;
        Consumes.activeConsumeParams.content.text = (Consumes.list[ConsumeTypes.Cookies].count - 1).ToString();
        Global.SetCursor(Global.activeObj.curSelectCeil);
        Unit.OnUseConsume   = new System.Action<Unit>(Consumes.UseStop);
        Floor.OnGroundDown  = new VoidFunction(Consumes.UseCookiesHandler);
        Consumes.StopActiveState = new VoidFunction(Consumes.UseStop);

        if (Consumes.activeConsumeParams.takeSound) {
            SoundMaster.PlayUISound(Consumes.activeConsumeParams.takeSound);
        } else {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
        }

        GUIBigLabel.Show(Floor.lng_selectPosition);
    }
    /// <summary>
    /// Spawns the ZCookie unit prefab from Resources on an empty clicked cell, for the player at
    /// the hero's level and full life, then spends a charge. Unlike Soul placement there is no
    /// move-rectangle check, only the null-tile test; a missed ray or an occupied tile cancels with
    /// the cancel sound.
    /// </summary>
    static void UseCookiesHandler() {
        // Получаем точки где был клик мышью
        Ray fireToGround = Camera.main.ScreenPointToRay(Joystick.MyCursorPos());
        Plane playGroundPlane = new Plane(Vector3.up, Vector3.zero);
        float enter = 0.0f;

        if (playGroundPlane.Raycast(fireToGround, out enter)) {
            Vector3 cursorPos = fireToGround.GetPoint(enter);       // Запрашиваем позицию в кторой был произведен last click
            cursorPos.x = Mathf.Round(cursorPos.x);
            cursorPos.z = Mathf.Round(cursorPos.z);
            cursorPos.y = 0;                                        // выравниваем положение относительно клетки

            if (Engine.tiles[(int)cursorPos.x, (int)cursorPos.z] == null) {
                String fileName  = "ZCookie";
                Transform trans = Resources.Load("Units/" + fileName, typeof(Transform)) as Transform;
                trans = UnityEngine.Object.Instantiate(trans, cursorPos, trans.rotation) as Transform;
                trans.name = fileName;
                Unit cookie = trans.gameObject.GetComponent<Unit>();
                // Team is assigned directly on the field here, whereas the Soul path goes through
                // SetCommandTo.
                cookie.team = TeamTypes.Player;
                cookie.SetLevel(Hero.activeHero.level);
                cookie.life = cookie.maxLife;

                Consumes.list[ConsumeTypes.Cookies].count--;
                Consumes.list[ConsumeTypes.Cookies].callDown = Consumes.activeConsumeParams.callDown;
                Consumes.activeConsumeParams.UpdateBack();

                Consumes.UseStop(false);
                if (Consumes.activeConsumeParams.useEffect != null) {
                    UnityEngine.Object.Instantiate(Consumes.activeConsumeParams.useEffect, cursorPos, Consumes.activeConsumeParams.useEffect.rotation);
                }
                if (Consumes.activeConsumeParams.useSound) {
                    SoundMaster.PlayEffectAfter(0f, Consumes.activeConsumeParams.useSound, cursorPos);
                } else {
                    SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                }

                Achievements.AddAchieve("Consumer", 1);
                return;
            }
        }
        Consumes.UseStop();
    }

    // ---  Use Consume Mine  --- //

    static void UseMine() {
        Debug.Log("Try use mine.");
        if (!Engine.IsControllIsFree()) { return; }
        if (Engine.isTacticState) {
            MenuInfo.Create(Consumes.lng_cantUseInTactic, Consumes.instance.gameObject, 0, delegate() { });
            return;
        }

        Engine.GetControll();
        Consumes.isUseState = true;
        Consumes.activeConsumeParams.content.text = (Consumes.list[ConsumeTypes.Mine].count - 1).ToString();
        Global.SetCursor(Global.activeObj.curSelectCeil);
        Unit.OnUseConsume = new System.Action<Unit>(Consumes.UseStop);
        Floor.OnGroundDown = new VoidFunction(Consumes.UseMineHandler);
        Consumes.StopActiveState = new VoidFunction(Consumes.UseStop);

        if (Consumes.activeConsumeParams.takeSound) {
            SoundMaster.PlayUISound(Consumes.activeConsumeParams.takeSound);
        } else {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
        }

        GUIBigLabel.Show(Floor.lng_selectPosition);
    }
    /// <summary>
    /// Spawns the MineConsume trigger prefab on an empty clicked cell and sets its damage to 1.5
    /// times the max life for the hero's level, then spends a charge. Example: GetMaxLife 400 gives
    /// 600 damage. A missed ray or an occupied tile cancels.
    /// </summary>
    static void UseMineHandler() {
        // Получаем точки где был клик мышью
        Ray fireToGround = Camera.main.ScreenPointToRay(Joystick.MyCursorPos());
        Plane playGroundPlane = new Plane(Vector3.up, Vector3.zero);
        float enter = 0.0f;

        if (playGroundPlane.Raycast(fireToGround, out enter)) {
            Vector3 cursorPos = fireToGround.GetPoint(enter);       // Запрашиваем позицию в кторой был произведен last click
            cursorPos.x = Mathf.Round(cursorPos.x);
            cursorPos.z = Mathf.Round(cursorPos.z);
            cursorPos.y = 0;                                        // выравниваем положение относительно клетки

            if (Engine.tiles[(int)cursorPos.x, (int)cursorPos.z] == null) {
                String fileName = "MineConsume";
                Transform trans = Resources.Load("Trigers/" + fileName, typeof(Transform)) as Transform;
                trans = UnityEngine.Object.Instantiate(trans, cursorPos, trans.rotation) as Transform;
                trans.name = fileName;
                DealDamage damage = trans.gameObject.GetComponent<DealDamage>();
                damage.damage_ = LevelUpSettings.GetMaxLife(Hero.activeHero.level) * 1.5f;

                Consumes.list[ConsumeTypes.Mine].count--;
                Consumes.list[ConsumeTypes.Mine].callDown = Consumes.activeConsumeParams.callDown;
                Consumes.activeConsumeParams.UpdateBack();
                
                Consumes.UseStop(false);
                if (Consumes.activeConsumeParams.useEffect != null) {
                    UnityEngine.Object.Instantiate(Consumes.activeConsumeParams.useEffect, cursorPos, Consumes.activeConsumeParams.useEffect.rotation);
                }
                if (Consumes.activeConsumeParams.useSound) {
                    SoundMaster.PlayEffectAfter(0f, Consumes.activeConsumeParams.useSound, cursorPos);
                } else {
                    SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
                }

                Achievements.AddAchieve("Consumer", 1);
                return;
            }
        }

        Consumes.UseStop();
    }

    // ---  Use Consume Bomd  --- //

    static void UseBomb() {
        // Bomb start: both a unit click and a floor click detonate, so the player can aim at a
        // unit or at an empty cell.
        Debug.Log("Try use bomb.");
        if (!Engine.IsControllIsFree()) { return; }
        if (Engine.isTacticState) {
            MenuInfo.Create(Consumes.lng_cantUseInTactic, Consumes.instance.gameObject, 0, delegate() { });
            return;
        }

        Engine.GetControll();
        Consumes.isUseState = true;
        Consumes.activeConsumeParams.content.text = (Consumes.list[ConsumeTypes.Bomd].count - 1).ToString();
        Global.SetCursor(Global.activeObj.curSelectCeil);
        // The method group resolves to the UseBombHandler(Unit) overload because the delegate is
        // Action<Unit>; the next line picks the parameterless one for VoidFunction.
        Unit.OnUseConsume = new System.Action<Unit>(Consumes.UseBombHandler);
        Floor.OnGroundDown = new VoidFunction(Consumes.UseBombHandler);
        Consumes.StopActiveState = new VoidFunction(Consumes.UseStop);

        if (Consumes.activeConsumeParams.takeSound) {
            SoundMaster.PlayUISound(Consumes.activeConsumeParams.takeSound);
        } else {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
        }

        GUIBigLabel.Show(Floor.lng_selectPosition);
    }
    /// <summary>
    /// Floor entry point: converts the cursor to a point on the y = 0 plane and passes it on
    /// unrounded; SelectBombTargets does the rounding.
    /// </summary>
    static void UseBombHandler() {
        // Получаем точки где был клик мышью
        Ray fireToGround = Camera.main.ScreenPointToRay(Joystick.MyCursorPos());
        Plane playGroundPlane = new Plane(Vector3.up, Vector3.zero);
        float enter = 0.0f;

        if (playGroundPlane.Raycast(fireToGround, out enter)) {
            Vector3 cursorPos = fireToGround.GetPoint(enter);       // Запрашиваем позицию в кторой был произведен last click
            UseBombHandler(cursorPos);
        }
    }
    /// <summary>
    /// Unit entry point: aims at the position of the unit's rendered model.
    /// </summary>
    static void UseBombHandler(Unit fromUnit) {
        UseBombHandler(fromUnit.objectRender.transform.position);
    }
    /// <summary>
    /// Spends the charge and ends the state first, then damages every unit on the target cell and
    /// its four neighbours with 75 plus 15% of the max life for the hero's level. Example:
    /// GetMaxLife 400 gives 75 + 60 = 135.
    /// </summary>
    static void UseBombHandler(Vector3 position) {
        Consumes.list[ConsumeTypes.Bomd].count--;
        Consumes.list[ConsumeTypes.Bomd].callDown = Consumes.activeConsumeParams.callDown;
        Consumes.activeConsumeParams.UpdateBack();
        Consumes.UseStop(false);

        List<Unit> targets = SelectBombTargets(position);
        float bombDamage = 75 + LevelUpSettings.GetMaxLife(Hero.activeHero.level) * 0.15f;
        float deltaTime;
        Dictionary<Unit, Vector3> killStats = new Dictionary<Unit, Vector3>(targets.Count);

        for (int i = targets.Count -1; i > -1; i--) {
            Unit unit = targets[i];
            // Units of team None are passed at most life - 1, so a unit with 50 life against 135
            // receives 49; every other team takes the full amount.
            if (unit.team == TeamTypes.None) { deltaTime = unit.InputDamage(bombDamage < unit.life ? bombDamage : unit.life -1, DamageTypes.Physic, Time.time + 0.2f, false); }
            else { deltaTime = unit.InputDamage(bombDamage, DamageTypes.Physic, Time.time + 0.2f, false); }

            // Each killed unit is recorded once, keyed by the unit: x holds the time InputDamage
            // returned, y its level and z the experience it is worth. A unit listed twice by
            // SelectBombTargets still gives one record.
            if (unit.life <= 0) { killStats[unit] = new Vector3(deltaTime, unit.level, Engine.activeObject.expGainForEnemy * unit.ExpCoefForUnit); }
        }

        foreach (Unit unit in Engine.playerUnits) {
            // Every player unit receives experience for each kill, with a delay of the returned
            // time minus now minus 0.1 seconds.
            foreach (Vector3 kill in killStats.Values) { unit.AddExp(kill.z, (int)kill.y, kill.x - Time.time -0.1f); }
        }
        if (Consumes.activeConsumeParams.useEffect != null) {
            UnityEngine.Object.Instantiate(Consumes.activeConsumeParams.useEffect, position, Consumes.activeConsumeParams.useEffect.rotation);
        }
        if (Consumes.activeConsumeParams.useSound) {
            SoundMaster.PlayEffectAfter(0f, Consumes.activeConsumeParams.useSound, position);
        } else {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
        }

        Achievements.AddAchieve("Consumer", 1);
    }
    /// <summary>
    /// Collects units on the cell nearest attackPos and on its four orthogonal neighbours, at most
    /// five entries. Coordinates are clamped to 1..width and 1..height before neighbours are read,
    /// so the tiles array must reach index 0 and width + 1 on x and height + 1 on y. Example: (0.4,
    /// 0, 7.6) becomes (1, 8), and tiles (1,8), (2,8), (0,8), (1,9) and (1,7) are checked. Nulls
    /// and non-unit tiles are skipped; a unit filling several of these tiles is added once per
    /// tile.
    /// </summary>
    static List<Unit> SelectBombTargets(Vector3 attackPos) {
        List<Unit> result = new List<Unit>(5);
        Tile tile;
        int x = Mathf.Clamp(Mathf.RoundToInt(attackPos.x), 1, Engine.activeObject.width);
        int y = Mathf.Clamp(Mathf.RoundToInt(attackPos.z), 1, Engine.activeObject.height);

        tile = Engine.tiles[x, y];
        if (tile is Unit) { result.Add(tile as Unit); }

        tile = Engine.tiles[x +1, y];
        if (tile is Unit) { result.Add(tile as Unit); }

        tile = Engine.tiles[x -1, y];
        if (tile is Unit) { result.Add(tile as Unit); }

        tile = Engine.tiles[x, y+1];
        if (tile is Unit) { result.Add(tile as Unit); }

        tile = Engine.tiles[x, y-1];
        if (tile is Unit) { result.Add(tile as Unit); }

        return result;
    }

    // ---  Use Consume Paralyze  --- //

    static void UseParalyze() {
        // Paralyze start: any unit click goes to the handler, which rejects wrong targets itself.
        Debug.Log("Try use paralyse.");

        if (!Engine.IsControllIsFree()) { return; }

        Engine.GetControll();
        Consumes.isUseState = true;
        Consumes.activeConsumeParams.content.text = (Consumes.list[ConsumeTypes.Paralyze].count - 1).ToString();
        Global.SetCursor(Global.activeObj.curSelectUnit);
        Unit.OnUseConsume = new System.Action<Unit>(Consumes.UseParalizeHandler);
        Floor.OnGroundDown = new VoidFunction(Consumes.UseStop);
        Consumes.StopActiveState = new VoidFunction(Consumes.UseStop);

        if (Consumes.activeConsumeParams.takeSound) {
            SoundMaster.PlayUISound(Consumes.activeConsumeParams.takeSound);
        } else {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
        }

        GUIBigLabel.Show(Consumes.lng_selectEnemy);
    }
    static void UseParalizeHandler(Unit fromUnit) {
        // && binds tighter than ||, so a target is refused if its team has any of the None, Player
        // or Friend bits, or if it is a BigUnit with the Boss bit. A refusal cancels with the
        // cancel sound and spends nothing.
        if ((fromUnit.team & (TeamTypes.None | TeamTypes.Player | TeamTypes.Friend)) > 0 || fromUnit is BigUnit && (fromUnit.team & TeamTypes.Boss) > 0) {
            Consumes.UseStop();
            MenuInfo.Create(Consumes.lng_wrongTarget, Engine.activeObject.gameObject, 3, delegate() { });
            return;
        }

        Consumes.list[ConsumeTypes.Paralyze].count--;
        Consumes.list[ConsumeTypes.Paralyze].callDown = Consumes.activeConsumeParams.callDown;
        Consumes.activeConsumeParams.UpdateBack();

        Consumes.UseStop(false);
        fromUnit.ShowDescription();

        Debug.Log("Call paralize function");
        // The target is paralyzed for 3 turns.
        fromUnit.SetParalizeTurns(3);

        if (Consumes.activeConsumeParams.useEffect != null) {
            UnityEngine.Object.Instantiate(Consumes.activeConsumeParams.useEffect, fromUnit.objectRender.transform.position, Consumes.activeConsumeParams.useEffect.rotation);
        }
        if (Consumes.activeConsumeParams.useSound) {
            SoundMaster.PlayEffectAfter(0f, Consumes.activeConsumeParams.useSound, fromUnit.transform.position);
        } else {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
        }

        Achievements.AddAchieve("Consumer", 1);
    }

    // ---  Use Consume SuperChest  --- //

    static void UseSuperChest() {
        // SuperChest start: both clicks only cancel; the choice is made in GUIDrawConsumes, which
        // in this state shows the other items as buttons and calls UseSuperChestHandler with the
        // one pressed.
        Debug.Log("Try use SuperChest.");

        if (!Engine.IsControllIsFree()) { return; }

        Engine.GetControll();
        Consumes.isUseState = true;
        Consumes.activeConsumeParams.content.text = (Consumes.list[ConsumeTypes.SuperChest].count - 1).ToString();
        Global.SetCursor(Global.activeObj.curSelectUnit);
        Unit.OnUseConsume = new System.Action<Unit>(Consumes.UseStop);
        Floor.OnGroundDown = new VoidFunction(Consumes.UseStop);
        Consumes.StopActiveState = new VoidFunction(Consumes.UseStop);

        if (Consumes.activeConsumeParams.takeSound) {
            SoundMaster.PlayUISound(Consumes.activeConsumeParams.takeSound);
        } else {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
        }

        GUIBigLabel.Show(Consumes.lng_selectConsume);
    }
    /// <summary>
    /// Spends one SuperChest charge and adds one charge of the chosen type through ChangeCountOf,
    /// which refreshes every button text and fire; the effect and sound are placed at the hero.
    /// </summary>
    static void UseSuperChestHandler(ConsumeParams selectedConsume) {
        Consumes.list[ConsumeTypes.SuperChest].count--;
        Consumes.list[ConsumeTypes.SuperChest].callDown = Consumes.activeConsumeParams.callDown;
        Consumes.activeConsumeParams.UpdateBack();

        // UseStop runs while activeConsumeParams is still the SuperChest slot, so it rewrites that
        // slot's text; the chosen type's text is updated by ChangeCountOf afterwards.
        Consumes.UseStop(false);
        ChangeCountOf(selectedConsume.type, 1);
        if (Consumes.activeConsumeParams.useEffect != null) {
            UnityEngine.Object.Instantiate(Consumes.activeConsumeParams.useEffect, Hero.activeHero.objectRender.transform.position, Consumes.activeConsumeParams.useEffect.rotation);
        }
        if (Consumes.activeConsumeParams.useSound) {
            SoundMaster.PlayEffectAfter(0f, Consumes.activeConsumeParams.useSound, Hero.activeHero.transform.position);
        } else {
            SoundMaster.PlayUISound(Defaults.instance.soundButtonPress);
        }

        Achievements.AddAchieve("Consumer", 1);
    }

    // ---  Use Consume Mortire  --- //

    static void UseMortire() {
        // Mortire start: clicks go to the active Mortire's handlers instead of a handler in this
        // class, no count preview is written, and no default sound plays when takeSound is empty.
        Debug.Log("Try use mortire.");
        if (!Engine.IsControllIsFree()) { Debug.Log("Can't use mortire - controlls is locked"); return; }
        if (Engine.isTacticState) {
            MenuInfo.Create(Consumes.lng_cantUseInTactic, Consumes.instance.gameObject, 0, delegate() { });
            return;
        }

        Engine.GetControll();
        Consumes.isUseState = true;
        Global.SetCursor(Global.activeObj.curSelectCeil);
        Unit.OnUseConsume = new System.Action<Unit>(Mortire.activeMortire.UseMortireHandler);
        Floor.OnGroundDown = new VoidFunction(Mortire.activeMortire.UseMortireHandler);
        Consumes.StopActiveState = new VoidFunction(Consumes.UseStop);

        if (Consumes.activeConsumeParams.takeSound) {
            SoundMaster.PlayUISound(Consumes.activeConsumeParams.takeSound);
        }

        Mortire.activeMortire.ShowAttackArea();
    }

    // ---  Функции для обращения к числу расходуемых  --- //

    static public int GetCountOf(ConsumeTypes type) { return list[type].count; }
    /// <summary>
    /// Writes the count without clamping to 0 or maxCount and refreshes every button text; callers
    /// that must respect the limit check IsCanAddConsume first.
    /// </summary>
    static public void SetCountOf(ConsumeTypes type, int newCount) {
        list[type].count = newCount;
        Consumes.instance.UpdateCountent();
    }
    static public bool IsCanAddConsume(ConsumeTypes type) { return list[type].isNotMax; }
    /// <summary>
    /// deltaCount may be negative, and the sum is not clamped: count 3 with maxCount 3 and delta 1
    /// gives 4. All fire backgrounds are refreshed as well.
    /// </summary>
    static public void ChangeCountOf(ConsumeTypes type, int deltaCount) {
        Consumes.SetCountOf(type, Consumes.list[type].count + deltaCount);
        Consumes.instance.UpdateBacks();
    }

    /// <summary>
    /// Lowers each cooldown by one and floors it at zero, so a negative value is reset to 0. Soul
    /// is then resynced with the engine: its count becomes the number of active souls and, with any
    /// left, its cooldown becomes the turns until the first one regenerates, replacing the
    /// decrement. Example: regenForwardPos 10 at turn 12 gives -2, clamped to 0.
    /// </summary>
    static public void UpdateCallDowns() {
        foreach (KeyValuePair<ConsumeTypes, Consume> kv in list) {
            if (kv.Value.callDown > 0) { kv.Value.callDown--; } else { kv.Value.callDown = 0; }
        }

        Consume soul = Consumes.list[ConsumeTypes.Soul];
        soul.count = Engine.activeSouls.Count;
        instance.showParams[(int)ConsumeTypes.Soul].content.text = soul.count.ToString();
        if (soul.count > 0) {
            soul.callDown = Engine.activeSouls[0].regenForwardPos - Engine.forwardTurnNumber;
        }

        if (soul.callDown < 0) { soul.callDown = 0; }
        instance.UpdateBacks();
    }

    // ---   Работа с сердализаций   --- //

    static public void Serialize(System.IO.Stream stream){
        // Writes two ints per entry, count then callDown, in the dictionary's enumeration order;
        // with the twelve entries in list that is 24 ints, None included.
        foreach (Consume item in list.Values) {
            Serializer.SerializeInt(item.count, stream);
            Serializer.SerializeInt(item.callDown, stream);
        }
    }
    /// <summary>
    /// Reads the same 24 ints back in key order, which must match the order Serialize wrote them
    /// in; index is advanced past them for the caller. Adding or reordering entries in list changes
    /// this layout.
    /// </summary>
    static public void LoadConsumes(ref int index, byte[] data) {
        foreach (ConsumeTypes type in list.Keys) {
            list[type].count    = Serializer.GetInt(ref index, data);
            list[type].callDown = Serializer.GetInt(ref index, data);
        }

        if (isUseTurnBack) {
            isUseTurnBack = false;
            list[ConsumeTypes.TurnBack].count--;
        }

        // Whatever value was saved, TurnBack has a one-turn cooldown after every load.
        list[ConsumeTypes.TurnBack].callDown = 1;
        instance.UpdateCountent();
    }

    // ---   Utils for consume   --- //

    [System.Serializable]
    public class ConsumeParams
    {
        /// <summary>
        /// The 3D fire behind the button and its controller; both stay null until CreateBack, so
        /// UpdateBack and any change of isShowBack must not run before it.
        /// </summary>
        private GUI3D.GUI3DObject   fireObj;
        private FireController      fireControll;

        /// <summary>
        /// Must name this slot's entry in list; the slot's index in showParams is also expected to
        /// equal the numeric value of type, since code looks slots up as showParams[(int)type].
        /// </summary>
        public  ConsumeTypes        type;
        public string               name = "Отмена хода";
        public string               descr = string.Empty;
        /// <summary>
        /// Cooldown in turns given to the item after each use; handlers copy it into the list
        /// entry.
        /// </summary>
        public int                  callDown = 0;
        /// <summary>
        /// Awake puts icoBlocked in the style's normal state and icoNormal in its on state, so a
        /// Toggle drawn as on shows icoNormal and a Label shows icoBlocked; icoHiden is drawn when
        /// the item is not shown as a button.
        /// </summary>
        public Texture2D            icoNormal;
        public Texture2D            icoBlocked;
        public Texture2D            icoHiden;

        /// <summary>
        /// Optional per-item effect and sounds; handlers fall back to the default press sound when
        /// useSound is empty, and UseStop falls back to the undo sound when cancelSound is empty.
        /// </summary>
        public Transform            useEffect;
        public AudioClip            useSound;
        public AudioClip            takeSound;
        public AudioClip            cancelSound;

        /// <summary>
        /// Model whose renderer bounds ShowConsume uses to scale the description view.
        /// </summary>
        public Transform            object3D;

        [HideInInspector]
        public string               lng_name;
        [HideInInspector]
        public string               lng_descr;
        /// <summary>
        /// Its text holds the displayed count, which during an active use is the count - 1 preview.
        /// </summary>
        [HideInInspector]
        public GUIContent           content;
        [HideInInspector]
        public GUIStyle             style;

        private bool                _isShowBack = false;
        /// <summary>
        /// Only a real change reaches the fire controller, so setting false on a slot whose back
        /// was never created, such as slot 0 in HideBacksAll, leaves the null controller untouched.
        /// </summary>
        public  bool isShowBack {
            get { return _isShowBack; }
            set {
                if (value != _isShowBack) {
                    fireControll.IsVisible(value);
                } 
                _isShowBack = value;
            }
        }

        // --- Утилиты для работы с пульсированием огня --- //

        public ConsumeParams() { }

        /// <summary>
        /// Places the fire at the right screen edge, 64 pixels per slot index, so slot 1 lands at y
        /// 54, the same start GUIDrawConsumes uses for its first button. _isShowBack is set true so
        /// that a later isShowBack = false, as in Start, really hides the new fire.
        /// </summary>
        public void CreateBack(int pos) {
            fireObj = new GUI3D.GUI3DObject(Global.activeObj.fireSoul.transform, new Rect(UnityEngine.Screen.width - 64, pos * 64 - 10, 64, 64), GUI3D.AlignmentTypes.MiddleCenter, DescrMonoBeh.gui3DInfoDistance * 0.9f);
            fireControll = fireObj.transform.GetComponent<FireController>();
            _isShowBack  = true;
        }

        public void UpdateBack() {
            fireControll.UpdateSize();
            // The colour index is callDown clamped to the colours array: with five colours,
            // callDown 7 uses index 4 and callDown 0 uses index 0.
            fireControll.SetColor(fireControll.colors[Mathf.Clamp(Consumes.list[type].callDown, 0, fireControll.colors.Length - 1)]);
        }

        public void UpdateTranslates() {
            lng_descr = ClientSQL.GetTranslate(descr);
            lng_name = ClientSQL.GetTranslate(name);
        }
    }

    // ---   --- //

    static private Dictionary<ConsumeTypes, Consume> list = new Dictionary<ConsumeTypes, Consume>() {
        { ConsumeTypes.None,       new Consume() },
        { ConsumeTypes.Soul,       new Consume(new VoidFunction(UseSoul), 11) },
        { ConsumeTypes.TurnBack,   new Consume(new VoidFunction(UseTurnBack), 3) },
        { ConsumeTypes.Heal,       new Consume(new VoidFunction(UseHeal), 3) },
        { ConsumeTypes.Bomd,       new Consume(new VoidFunction(UseBomb), 3) },
        { ConsumeTypes.LevelUp,    new Consume(new VoidFunction(UseLevelUp), 3) },
        { ConsumeTypes.Shield,     new Consume(new VoidFunction(UseShield), 3) },
        { ConsumeTypes.Cookies,    new Consume(new VoidFunction(UseCookies), 3) },
        { ConsumeTypes.Mine,       new Consume(new VoidFunction(UseMine), 3) },
        { ConsumeTypes.Paralyze,   new Consume(new VoidFunction(UseParalyze), 3) },
        { ConsumeTypes.SuperChest, new Consume(new VoidFunction(UseSuperChest), 3) },
        { ConsumeTypes.Mortire,    new Consume(new VoidFunction(UseMortire)) }
    };

    // ---   Тело основного класса   --- //

    static Consumes.ConsumeParams activeConsumeParams;

    /// <summary>
    /// Set by the last Awake that ran; many static methods reach the component through it, so one
    /// Consumes must exist in the scene before they are called.
    /// </summary>
    static public Consumes instance;
    /// <summary>
    /// Inspector slots indexed by ConsumeTypes value; slot 0 is skipped by the loops that draw
    /// buttons or create backs, and the quick panel reads slots 1 to 9, so at least ten entries are
    /// needed.
    /// </summary>
    public Consumes.ConsumeParams[] showParams;
    bool isShowQuickPanel = false;
    /// <summary>
    /// Screen rect of the quick panel, 208 by 208 and centred on the cursor when the panel opened.
    /// </summary>
    Rect quickPanelPos = default(Rect);

    // ---   --- //

    protected override void Awake() {
        // Registers the component before anything reads instance, then writes every slot's count
        // into its content.
        Consumes.instance = this;
        this.UpdateCountent();

        // Each slot gets its own copy of the shared button style, so its two backgrounds can
        // differ.
        GUIStyle commonStyle = Defaults.instance.gameSkin.GetStyle("ButtonConsume");
        foreach (ConsumeParams item in this.showParams) {
            item.style = new GUIStyle(commonStyle);
            item.style.normal.background = item.icoBlocked;
            item.style.onNormal.background = item.icoNormal;
            item.UpdateTranslates();
        }
    }
    /// <summary>
    /// Creates and hides a fire back for each slot from 1 up, then hooks drawing into the engine
    /// GUI event and fire hiding into OnHideGUI.
    /// </summary>
    protected void Start() {
        for (int i = 1; i < this.showParams.Length; i++) {
            ConsumeParams param = this.showParams[i];
            param.CreateBack(i);
            param.UpdateBack();
            param.isShowBack = false;
        }
        Engine.OnEngineGUI += new VoidFunction(this.GUIDrawConsumes);
        Engine.OnHideGUI += new VoidFunction(this.HideBacksAll);
    }
    void Update() {
        // A right click cancels the running consume through StopActiveState and closes the quick
        // panel; both can happen on the same click.
        if (Consumes.isUseState && Input.GetMouseButtonDown(1)) { Consumes.StopActiveState.Invoke(); }
        if (isShowQuickPanel    && Input.GetMouseButtonDown(1)) { Consumes.QuickConsume(false); }
    }
    /// <summary>
    /// Writes every slot's actual count into its button text from slot 1 up, replacing any count -
    /// 1 preview.
    /// </summary>
    public void UpdateCountent() {
		for (int j = 1; j < this.showParams.Length; j++) {
            ConsumeParams param = this.showParams[j];
            param.content.text = Consumes.list[param.type].count.ToString();
		}
    }

    public void UpdateBacks() { for (int i = 1; i < this.showParams.Length; i++) { this.showParams[i].UpdateBack(); } }
    protected override void OnGUI() {
        GUI.skin = Defaults.instance.gameSkin;
        GUI.depth = 5;
        base.OnGui();
    }
    /// <summary>
    /// Draws the item column at the right edge, one 64 pixel slot per item from y 54, in one of
    /// three modes: with control free, ready items are clickable; while a consume is active, only
    /// the active item, or for SuperChest the addable items, reacts; otherwise items show but do
    /// nothing. Each branch also shows or hides the fire backs.
    /// </summary>
    public void GUIDrawConsumes() {
        // 64 * 11 = 704

        float prevScale = 0f;
        // Below 700 pixels the column is scaled by height / 740 around a pivot near the top right.
        // Example: height 592 gives 0.8, and the closing block multiplies by 1 / 0.8 = 1.25 to
        // undo it.
        if (Screen.height < 700) {
            prevScale = Screen.height / 740f;
            GUIUtility.ScaleAroundPivot(new Vector2(prevScale, prevScale), new Vector2(Screen.width - 24, 60));
        }

        Rect rect = new Rect(UnityEngine.Screen.width - 64, 54, 64f, 64f);

        if (Engine.IsControllIsFree()) {
            for (int i = 1; i < this.showParams.Length; i++) {
                ConsumeParams param = this.showParams[i];
                if (Consumes.list[param.type].count > 0) {
                    // A cooling item is drawn as a Label, with the blocked icon and no input.
                    if (Consumes.list[param.type].callDown > 0) { GUI.Label(rect, param.content, param.style); } 
                    else {
                        GUI.SetNextControlName("consume" + i);
                        // The Toggle is drawn as on and returns false on the frame it is clicked,
                        // which is the use signal; Joystick.IsButton gives the same signal for
                        // controller input on the named control.
                        if (GUI.Toggle(rect, true, param.content, param.style) == false || Joystick.IsButton(rect, "consume" + i)) {
                            ButtonUseConsume(param);
                        }
                    }
                    param.isShowBack = true;
                }
                else {
                    GUI.DrawTexture(rect, param.icoHiden);
                    param.isShowBack = false;
                }
                rect.y += rect.height;
            }
        }
        else if (Consumes.isUseState) {
            // Soul's slot is always drawn hidden and the loop starts at 2, which lines up only
            // while Soul sits at slot 1; items below their maxCount become buttons that pick the
            // chest's reward, full ones are labels.
            if (Consumes.activeConsumeParams.type == ConsumeTypes.SuperChest) {
                ConsumeParams param = this.showParams[(int)ConsumeTypes.Soul];
                GUI.DrawTexture(rect, param.icoHiden);
                param.isShowBack = false;
                rect.y += rect.height;

                for (int i = 2; i < this.showParams.Length; i++) {
                    param = showParams[i];
                    if (Consumes.list[param.type].isNotMax) {
                        GUI.SetNextControlName("consume" + i);
                        if (GUI.Toggle(rect, true, param.content, param.style) == false || Joystick.IsButton(rect, "consume" + i)) {
                            UseSuperChestHandler(param);
                        }
                    }
                    else { GUI.Label(rect, param.content, param.style); }
                    rect.y += rect.height;
                }
            } 
            else {
                for (int i = 1; i < this.showParams.Length; i++) {
                    ConsumeParams param = showParams[i];
                    // Only the active item stays a button, and pressing it again cancels the use,
                    // as a right click does.
                    if (Consumes.activeConsumeParams == param) {
                        GUI.enabled = true;
                        GUI.SetNextControlName("consume" + i);
                        if (GUI.Toggle(rect, true, param.content, param.style) == false || Joystick.IsButton(rect, "consume" + i)) {
                            Consumes.StopActiveState.Invoke();
                        }
                        param.isShowBack = true;
                    } else {
                        GUI.DrawTexture(rect, param.icoHiden);
                        param.isShowBack = false;
                    }
                    rect.y += rect.height;
                }
            }
        }
        else {
            // Control is held by something other than a consume: items keep their normal look, but
            // the Toggle result is ignored, so clicks do nothing.
            for (int i = 1; i < this.showParams.Length; i++) {
                ConsumeParams param = this.showParams[i];
                if (Consumes.list[this.showParams[i].type].count > 0) {
                    if (Consumes.list[param.type].callDown > 0) { GUI.Label(rect, param.content, param.style); }
                    else { GUI.Toggle(rect, true, param.content, param.style); }
                    param.isShowBack = true;
                }
                else {
                    GUI.DrawTexture(rect, param.icoHiden);
                    param.isShowBack = false;
                }
                rect.y += rect.height;
            }
        }

        if (Screen.height < 700) {
            prevScale = 1f / prevScale;
            GUIUtility.ScaleAroundPivot(new Vector2(prevScale, prevScale), new Vector2(Screen.width - 24, 60));
        }
    }
    /// <summary>
    /// ShowConsume must come first: it sets activeConsumeParams, which every start method then
    /// reads and writes.
    /// </summary>
    public void ButtonUseConsume(ConsumeParams param) {
        this.ShowConsume(param);
        Consumes.list[param.type].useConsume.Invoke();
    }
    void HideBacksAll() { foreach (ConsumeParams param in showParams) { param.isShowBack = false; } }
    /// <summary>
    /// Makes the slot the active item and fills the inherited description fields; objectHeight
    /// scales the model to the default height, so defaultObjectHeight 1 and a renderer extent of
    /// 0.5 on y give 2.
    /// </summary>
    void ShowConsume(ConsumeParams toShow) {
        Consumes.activeConsumeParams = toShow;

        objectRenderer  = toShow.object3D.renderer;
        objectHeight    = DescrMonoBeh.defaultObjectHeight / objectRenderer.bounds.extents.y;
        lng_desc        = toShow.lng_descr;
        lng_name        = toShow.lng_name;
        ShowDescription();
    }

    // ---  Быстрое использование расходников  --- //

    static public void QuickConsume() { if (Consumes.instance) Consumes.QuickConsume(!Consumes.instance.isShowQuickPanel); }
    /// <summary>
    /// Does nothing when the panel is already in the requested state, so the GUI handler is never
    /// added twice or removed when absent. Opening centres a 208 by 208 rect on the cursor, with y
    /// flipped to GUI coordinates: on a 768 pixel screen a cursor at (500, 300) gives a rect at
    /// (396, 364).
    /// </summary>
    static public void QuickConsume(bool isShow) {
        if (Consumes.instance && isShow != Consumes.instance.isShowQuickPanel) {
            if (Consumes.instance.isShowQuickPanel) {
                // A new delegate for the same instance and method compares equal, so -= removes
                // the one added on opening.
                Engine.OnEngineGUI -= new VoidFunction(Consumes.instance.GUIDrawQuickPanel);
                Consumes.instance.isShowQuickPanel = false;
            } else {
                Vector3 cursorPos = Joystick.MyCursorPos();
                Consumes.instance.quickPanelPos = new Rect(cursorPos.x - 104, UnityEngine.Screen.height - cursorPos.y - 104, 208, 208);
                Engine.OnEngineGUI += new VoidFunction(Consumes.instance.GUIDrawQuickPanel);
                Consumes.instance.isShowQuickPanel = true;
            }
        }
    }
    /// <summary>
    /// Lays items 1 to 9 out as a 3 by 3 grid of 64 pixel buttons with 8 pixel gaps, 3 × 64 + 2 × 8
    /// = 208 wide. Pressing a ready item closes the panel and uses it; when control is not free no
    /// buttons are drawn, but the distance check below still runs.
    /// </summary>
    void GUIDrawQuickPanel() {
        Rect rect = new Rect(quickPanelPos.x, quickPanelPos.y, 64f, 64f);

        if (Engine.IsControllIsFree()) {
            for (int i = 1; i < 10; i++) {
                ConsumeParams param = this.showParams[i];

                if (Consumes.list[param.type].count > 0) {
                    if (Consumes.list[param.type].callDown > 0) { GUI.Label(rect, param.content, param.style); } 
                    else {
                        GUI.SetNextControlName("consume" + i);
                        if (GUI.Toggle(rect, true, param.content, param.style) == false || Joystick.IsButton(rect, "consume" + i)) {
                            QuickConsume(false);
                            ButtonUseConsume(param);
                        }
                    }
                    param.isShowBack = true;
                }
                else {
                    GUI.DrawTexture(rect, param.icoHiden);
                    param.isShowBack = false;
                }

                // The rect moves after item i is drawn, so item i sits in column (i - 1) % 3 and
                // row (i - 1) / 3; item 4, for example, goes to column 0, row 1, at offset (0,
                // 72).
                rect.x = quickPanelPos.x + (rect.width + 8) * (i % 3);
                rect.y = quickPanelPos.y + (rect.height + 8) * (i / 3);
            }
        }

        // Cursor y is flipped to GUI coordinates to match quickPanelPos.
        Vector2 nguiCursorPos = Joystick.MyCursorPos();
        nguiCursorPos.y = UnityEngine.Screen.height - nguiCursorPos.y;

        if (!quickPanelPos.Contains(nguiCursorPos)) {
            // The panel closes only once the cursor is outside the rect and farther from its
            // centre than the panel's width, compared squared: 250 pixels away gives 62500 >
            // 43264, so it closes.
            if ((nguiCursorPos - quickPanelPos.center).sqrMagnitude > Mathf.Pow(quickPanelPos.width, 2)) {
                QuickConsume(false);
            }
        }
    }
}
