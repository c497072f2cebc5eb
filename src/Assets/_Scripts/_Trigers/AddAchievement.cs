/*
 * A trigger that, when a unit of an allowed team fires it, advances an achievement. It also fires
 * on a horizontal-line trigger when the active object stands on its row. On firing it takes itself
 * out of the engine's arrays and schedules its own destruction. The progress sent is setProgress_,
 * or the difficulty level plus one. Save data is a length-prefixed block holding the progress and
 * the achievement name. RestoreFromData reads them back in that order and reloads the asset by
 * name.
 */
using UnityEngine;
using System.IO;

public class AddAchievement : DynamicTriger
{
    public Achieve achievePref_;
	public int setProgress_;
    /// <summary>
    /// Used as a bit mask: the trigger passes when fromUnit.team shares any bit with it.
    /// </summary>
    public TeamTypes activateBy_ = TeamTypes.Player;
    //---------------------------------------------------------------
    public override TrigerTypes trigerType
    {
        get { return TrigerTypes.ChangeParam; }
    }
    //---------------------------------------------------------------
    public override float OnTriger(Unit fromUnit, float waitTime)
    {
        if (((int)fromUnit.team & (int)activateBy_) > 0 || (activationType == ActivationTypes.OnGorizontalLine && Engine.activeObject.z == z))
        {
            RemoveFromArrays();
            Destroy(gameObject, waitTime + playTime + delayTime + 1);
            // A setProgress_ of zero or less falls back to difficulty plus one, so a
            // difficultLevel of 2 sends progress 3.
            Achievements.UpdateAchieve(achievePref_.name, (setProgress_ > 0) ? setProgress_ : (int) Global.difficultLevel + 1);
            return base.OnTriger(fromUnit, waitTime);
        }
		else
			return 0;
    }
    //---------------------------------------------------------------
    public override int Serialize(int i, int j, Stream stream)
    {
        if (base.Serialize(i, j, stream) == 1)
        {
            long startpos = stream.Position;
            // Placeholder length byte; it is overwritten below once the payload size is known.
            stream.WriteByte(0);
            Serializer.SerializeInt(setProgress_, stream);
            Serializer.SerializeString(achievePref_.name, stream);

            stream.Position = startpos;
            // The length is the count of bytes written after the placeholder, stream.Length -
            // startpos - 1. The stream is then returned to its end so later writes append.
            stream.WriteByte((byte)(stream.Length - startpos - 1));
            stream.Position = stream.Length;
            return 1;
        }
        return 0;
    }
    //---------------------------------------------------------------
    public override void RestoreFromData(ref int index, byte[] data)
    {
        // Skips the length byte, then reads the int and the string in the order Serialize wrote
        // them.
        index++;

        setProgress_ = Serializer.GetInt(ref index, data);
        string achieveName = Serializer.GetString(ref index, data);

        // The asset is looked up by name under the Achievements resource folder, and a failed
        // lookup is logged.
        achievePref_ = Resources.Load("Achievements/" + achieveName, typeof(Achieve)) as Achieve;

        if (!achievePref_)
            Debug.LogError("Could'n load Achieve(" + achieveName + ") from recouses");
    }
    //---------------------------------------------------------------
}
