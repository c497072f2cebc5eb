/*
 * Life and damage grow as 120 or 50 times 2^(level/10), doubling every ten levels, so level 10
 * gives 240 life.
 */
using UnityEngine;

public class LevelUpSettings  {
	#region Level Up parameters
	static float MaxLifeFirstLevel=120;
	static float MaxDamageFirstLevel=50;
	#endregion

	public static float[] koefs = {10,10,10,10,10,9,8,7,6,5,4,4,3,2.7f,2.3f,2f,1.8f,1.6f,1.4f,1.2f,1,0.8f,0.6f,0.4f,0.2f,0.1f,0.08f,0.06f,0.04f,0.02f,0.02f,0.01f,0.01f,0.01f,0.01f,0.01f,0.01f,0.01f,0.01f,0.01f,0.01f};
	/// <summary>
	/// Index = 20-target+from+Global.expKoefByLevelDiff, clamped to 0–40. With an offset of 0,
	/// equal levels give 1 and a target five levels higher gives 2.
	/// </summary>
	public static float GetKoef(int fromLevel, int targetLevel) {
		return koefs[Mathf.Clamp(20-targetLevel+fromLevel+Global.expKoefByLevelDiff,0,koefs.Length-1)];
		}

	static float GetMultiplyByLevel(int level) {
		return	Mathf.Pow(2,level*0.1f);
		}

	public static float GetMaxLife(int level) {
		return	MaxLifeFirstLevel * GetMultiplyByLevel(level);
		}
	public static float GetMaxDamage(int level) {
		return	MaxDamageFirstLevel * GetMultiplyByLevel(level);
		}
}
