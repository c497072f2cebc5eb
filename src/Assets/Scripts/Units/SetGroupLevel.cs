/*
 * Raises every Unit under this object to at least newLevel (a negative value counts as 0) and
 * refills its life; each Hero also gets newLevel / 5 ability level-ups, handed out in turn.
 */
using UnityEngine;

public class SetGroupLevel : MonoBehaviour {
	public int newLevel = 0;

	// Use this for initialization
	void Start () {
		newLevel = Mathf.Max(newLevel, 0);
		Unit[] units= transform.GetComponentsInChildren<Unit>();
		foreach (Unit u in units) {
			if (u.level < newLevel) {
				u.SetLevel(newLevel);
			}
			u.life = u.maxLife;
			if (u is Hero) {
				// newLevel 12 gives two level-ups: abilities 0 and 1 each go up by one.
				int dif = newLevel / 5;
				int abilityIndex = 0;
				while (dif > 0) {
					(u as Hero).abilities[abilityIndex].level ++;
					abilityIndex ++;
					abilityIndex = abilityIndex % (u as Hero).abilities.Length;
					dif --;
				}
			}
		}
	}
}
