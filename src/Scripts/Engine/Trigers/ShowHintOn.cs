/*
 * Shows a translated hint when a unit of an allowed team, or the active object on this trigger's
 * row, sets off the trigger. OnTriger schedules ShowAfter on the TimeLine, passing the unit's
 * render transform. ShowAfter looks for a Unit at the offset tile to anchor to. In film mode it
 * passes the text to Helper.OnMessageIncome; otherwise it floats a Toking hint for ShowHintTime.
 * The text comes from ClientSQL by HintKey at Awake, and again whenever the editor button's
 * callback runs.
 */
using UnityEngine;

/// <summary>
/// Вызывает показ подсказки.
/// </summary>
public class ShowHintOn : DynamicTriger
{
    private string hintText = string.Empty;
    public string HintKey = string.Empty;
    public float ShowHintTime = 3f;
    /// <summary>
    /// Показывать кадр-кадр ?
    /// </summary>
    public bool isShowFilm; 
    /// <summary>
    /// Со стороны вражеского имени?
    /// </summary>
    public bool isEnemySpeech = true;
    public bool isFromRight;
    /// <summary>
    /// Смещение точки показа.
    /// </summary>
    public Vector3 relativeTarget_ = Vector3.zero;
    public TeamTypes activateTeams_ = TeamTypes.Player;

    public override TrigerTypes trigerType
    {
        get
        {
            return TrigerTypes.Dialog;
        }
    }


    protected override void Awake()
    {
        base.Awake();
        TranslateMessage();
    }

    private void TranslateMessage() 
    {
        hintText = ClientSQL.GetTranslate(HintKey);
    }

    public override float OnTriger(Unit fromUnit, float waitTime)
    {
        // && binds tighter than ||, so this passes on a team-mask overlap alone, or on a
        // horizontal-line trigger whose row equals the active object's row.
        if ((((int)fromUnit.team & (int)activateTeams_) > 0) || activationType == ActivationTypes.OnGorizontalLine && Engine.activeObject.z == z)
        {
            RemoveFromArrays();
            TimeLine.AddPoint(Time.time + waitTime + delayTime, ShowAfter, fromUnit.objectRender.transform);
            // PlayEffect in the base class reads soundOnTriger only after its delay, so clearing
            // it here silences film hints; the clip stays cleared on this instance.
            if (isShowFilm) { soundOnTriger = null; }
            return base.OnTriger(fromUnit, waitTime);
        }
        return 0f;
    }

    private void ShowAfter(TimePoint timePoint)
    {
        Vector3 floorPos = transform.position + relativeTarget_;
        // The (int) casts truncate: an offset point at x 2.7 indexes column 2.
        Tile floorTile = Engine.tiles[(int)floorPos.x, (int)floorPos.z];
        
        Transform targetForHint = null;
        if (floorTile && floorTile is Unit)
        {
            targetForHint = floorTile.transform.FindChild("mesh");
        }
        if (isShowFilm)
        {
            if (targetForHint)
            {
                Helper.OnMessageIncome(hintText, targetForHint, false, isEnemySpeech, isFromRight);
            }
            else
            {
                // timePoint.obj is the activating unit's render transform, set in OnTriger.
                Helper.OnMessageIncome(hintText, timePoint.obj as Transform, false, isEnemySpeech, isFromRight);
            }
        }
        else
        {
            Toking hint = Toking.CreateTokingHint(transform.position + Vector3.up * 0.7f + relativeTarget_, new GUIContent(hintText), ShowHintTime);
            if (targetForHint && targetForHint.renderer)
            {
                // Puts the hint on top of the target's bounds. For example, a center at y 1 with
                // extents.y 0.5 gives y 1.5. Parenting makes it follow the target.
                hint.transform.position = targetForHint.renderer.bounds.center + Vector3.up * targetForHint.renderer.bounds.extents.y;
                hint.transform.parent = targetForHint;
            }
        }
        Destroy(this.gameObject, playTime + 0.1f);
    }

    protected override void OnGUI()
    {
        base.OnGUI();
        GUI.skin = Defaults.instance.gameSkin;
        // x is 200·delayTime wrapped to the screen width, so a delay of 2.5 puts the button at
        // 500. y is flipped because screen points count from the bottom and GUI counts from the
        // top.
        TextEditor.GUIDrawButton(new Rect(200 * delayTime % Screen.width, Screen.height - Camera.main.WorldToScreenPoint(transform.position).y - 7f, 0, 0), HintKey, TranslateTypes.Dialog, TranslateMessage);
    }

    #region Save Load
    public override int Serialize(int i, int j, System.IO.Stream stream)
    {
        if (base.Serialize(i, j, stream) == 1)
        {
            stream.WriteByte((byte)16);
            Serializer.SerializeVector3(relativeTarget_, stream);
            Serializer.SerializeInt((int)activateTeams_, stream);
            return 1;
        }
        return 0;
    }

    public override void RestoreFromData(ref int index, byte[] data)
    {
        // Reads in the order Serialize writes after the base data. It skips the single byte
        // written as 16, then reads the offset and the team mask.
        index++;
        relativeTarget_ = Serializer.GetVector3(ref index, data);
        activateTeams_ = (TeamTypes)Serializer.GetInt(ref index, data);
    }
    #endregion



    protected virtual void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position + relativeTarget_, 0.25f);
    }
}
