/*
 * Holds the forward turn number at which a soul fire regenerates, fixed at construction from the
 * current forward turn plus difficulty-based delays.
 */
using UnityEngine;

public class FireOfSoul
{

    public static string lng_selectUnit = ClientSQL.GetTranslate("Select unit!");

    int _regenForwardPos;
    public int regenForwardPos
    {
        get
        {
            return _regenForwardPos;
        }
    }

	public FireOfSoul():this(Engine.forwardTurnNumber + Global.fireSoulRegen + Global.fireSoulRegenAfterSell)
    {
        
    }

    /// <summary>
    /// Healthier units regenerate sooner: with fireSoulRegen 5, lifePart 0.4 adds
    /// RoundToInt(0.6*5)=3 turns.
    /// </summary>
    public FireOfSoul(float lifePart):this(Engine.forwardTurnNumber + Global.fireSoulRegenAfterSell + Mathf.RoundToInt((1 - lifePart) * Global.fireSoulRegen))
    {
		
    }

	public FireOfSoul(int regenPos)
	{
        _regenForwardPos = regenPos;
	}

	public void Destroy()
	{

	}
}
