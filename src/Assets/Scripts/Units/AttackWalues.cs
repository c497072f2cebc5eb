using UnityEngine;

/// <summary>
/// Параметры одной атаки большого юнита (копируются в поля атаки юнита).
/// </summary>
[System.Serializable]
public class AttackWalues {
	public AttackTypes attackType = AttackTypes.PointForBig;	// Тип атаки
	public DamageTypes damageType;	// тип атакующего урона
	public float damage = 2;		// Сила атакующего урона
	public int hitRange = 1;		// дистанция атаки
	public float hitTime = 0.3f;	// время необходимое на выполнение атаки
	public AudioClip soundAttack;	// Звук атаки
	public Transform effectAttackMain;	// Эффект в эпицентре выстрела
	public Transform effectAttack;	// Эффект атаки на цели
	public Transform bullet;		// Снаряд
}
