/*
 * When a unit of the allowed team, or the active object on this trigger's row, sets it off, the
 * trigger takes control from Engine. After the wait and delay it hands control back and changes
 * the movie. Because the coroutine runs on Engine.activeObject, this trigger can be destroyed
 * independently of it. The movie name is saved as a length-prefixed string and read back in
 * RestoreFromData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VideoCanger : DynamicTriger
{
    private string movieName = string.Empty;
    public ParticleSystem movie_;
    public TeamTypes activateBy = TeamTypes.Player;

    public override TrigerTypes trigerType 
    {
        get 
        {
            return TrigerTypes.Action; 
        }
    }

    protected override void Awake()
    {
        base.Awake();
        movieName = movie_.name;
    }

    public override float OnTriger(Unit fromUnit, float waitTime)
    {
        if ((((int)fromUnit.team & (int)activateBy) > 0) || activationType == ActivationTypes.OnGorizontalLine && Engine.activeObject.z == z)
        {
            RemoveFromArrays();
            Engine.GetControll();
            Engine.activeObject.StartCoroutine(PlayEffectsAfter(fromUnit, waitTime + delayTime));
            return base.OnTriger(fromUnit, waitTime);
        }
        return 0f;
    }

    private IEnumerator PlayEffectsAfter(Unit fromUnit, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        Engine.FreeControll();
        // movieName starts as movie_'s name and may be replaced by restored data. Only a non-empty
        // name that differs from movie_ loads by name; otherwise movie_ itself is used.
        if (movieName != string.Empty && movie_.name != movieName) 
        {
            MovieControll.instance.LoadMovie(movieName);
        }
        else
        {
            MovieControll.instance.ChangeMovie(movie_);
        }
        Destroy(gameObject, playTime);
    }

    #region Save Load
    public override int Serialize(int i, int j, System.IO.Stream stream)
    {
        if (base.Serialize(i, j, stream) == 1)
        {
            // Writes a placeholder byte, then the string, then seeks back and writes the number of
            // bytes that follow. A 9-byte string gives 9. The cast keeps only the low 8 bits.
            long pos = stream.Position;
            stream.WriteByte((byte)0);
            Serializer.SerializeString(movieName, stream);
            stream.Position = pos;
            stream.WriteByte((byte)(stream.Length - pos - 1));
            stream.Position = stream.Length;
            return 1;
        }
        return 0;
    }

    public override void RestoreFromData(ref int index, byte[] data)
    {
        // Skips the length byte and reads the string directly.
        index++;
        movieName = Serializer.GetString(ref index, data);
    }
    #endregion
}
