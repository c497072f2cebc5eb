/*
 * Displays a texture splash when a matching unit fires the trigger: the texture appears enlarged
 * at screen centre, shrinks into its aligned position, then blinks for showTime seconds before the
 * object is destroyed. DoShowTex drives this by adding and removing GUIDrawTexture on
 * Engine.OnEngineGUI and AnimateResize on onUpdate, and both read and write screenPos.
 */
using UnityEngine;
using System.Collections;

public class ShowSplashTexture : DynamicTriger 
{
    public enum AlignTypes { TopLeft, TopRight, ButtomLeft }
    public float showTime = 5f;
    public Texture2D texture;
    public Rect _pos = new Rect(0, 0, 1, 1);
    public AlignTypes _align;
    public TeamTypes _activateBy;

    private Rect startPos, endPos, screenPos;
    private float startTime;
    private static float blinkTime = 0.5f, startAnimationLength = 1f;

    public override TrigerTypes trigerType
    {
        get
        {
            return TrigerTypes.Action;
        }
    }

    public override float OnTriger(Unit fromUnit, float waitTime)
    {
        // Fires when the unit's team flags overlap _activateBy, or, for horizontal-line triggers,
        // when the active object is on this trigger's z.
        if ((((int)fromUnit.team & (int)_activateBy) > 0) || activationType == ActivationTypes.OnGorizontalLine && Engine.activeObject.z == z)
        {
            RemoveFromArrays();
            StartCoroutine(DoShowTex(waitTime + delayTime));
            return base.OnTriger(fromUnit, waitTime);
        }
        return 0f;
    }

    private IEnumerator DoShowTex(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        endPos = _pos;
        if (_align == AlignTypes.TopRight) { endPos.x += Screen.width; }
        if (_align == AlignTypes.ButtomLeft) { endPos.y += Screen.height; }

        // Integer division happens first: with a 720-pixel screen and a 120-high rect, 720 / 3 =
        // 240, so sizeKoef = 2 and the start rect is twice the size, centred.
        float sizeKoef = Screen.height / 3 / endPos.height;
        startPos = endPos;
        startPos.width *= sizeKoef;
        startPos.height *= sizeKoef;
        startPos.x = (Screen.width - startPos.width) * 0.5f;
        startPos.y = (Screen.height - startPos.height) * 0.5f;

        screenPos = startPos;
        Engine.OnEngineGUI += GUIDrawTexture;

        // The enlarged image is held still for 30% of startAnimationLength, then shrinks over the
        // remaining 70%.
        yield return new WaitForSeconds(startAnimationLength * 0.3f);
        startTime = Time.time;
        onUpdate += AnimateResize;

        yield return new WaitForSeconds(startAnimationLength * 0.7f);
        onUpdate -= AnimateResize;
        screenPos = endPos;
        Engine.OnEngineGUI -= GUIDrawTexture;

        // With the defaults, 5 / 0.5 gives 10, so the loop runs 11 times: even counts show the
        // texture and odd counts hide it.
        int count = 0, countTotal = (int)(showTime / blinkTime);
        while (count <= countTotal)
        {
            if (count % 2 == 0) { Engine.OnEngineGUI += GUIDrawTexture; }
            else { Engine.OnEngineGUI -= GUIDrawTexture; }

            count++;
            yield return new WaitForSeconds(blinkTime);
        }

        Engine.OnEngineGUI -= GUIDrawTexture;
        Destroy(this.gameObject);
    }

    private void AnimateResize()
    {
        // Elapsed time is divided by 0.7 of the animation length, so the factor goes from 0 to 1
        // over the shrink, and Lerp clamps anything beyond 1.
        float timeKoef = (Time.time - startTime) / startAnimationLength / 0.7f;
        screenPos = new Rect( Mathf.Lerp(startPos.x, endPos.x, timeKoef),
                              Mathf.Lerp(startPos.y, endPos.y, timeKoef),
                              Mathf.Lerp(startPos.width, endPos.width, timeKoef),
                              Mathf.Lerp(startPos.height, endPos.height, timeKoef) );
    }

    private void GUIDrawTexture() { GUI.DrawTexture(screenPos, texture); }

    private VoidFunction onUpdate = () => { };

    private void Update() { onUpdate(); }
    #region Save Load

    public override int Serialize(int i, int j, System.IO.Stream stream)
    {
        if (base.Serialize(i, j, stream) == 1)
        {
            // A marker byte written after the base data; RestoreFromData skips it with index++ and
            // must read the fields in this same order.
            stream.WriteByte((byte)24);
            Serializer.SerializeInt((int)_align, stream);
            Serializer.SerializeRect(_pos, stream);
            Serializer.SerializeInt((int)_activateBy, stream);
            return 1;
        }
        return 0;
    }

    public override void RestoreFromData(ref int index, byte[] data)
    {
        index++;
        _align = (AlignTypes)Serializer.GetInt(ref index, data);
        _pos = Serializer.GetRect(ref index, data);
        _activateBy = (TeamTypes)Serializer.GetInt(ref index, data);
    }
    #endregion
}
