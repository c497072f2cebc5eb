using UnityEngine;

/// <summary>
/// Большой юнит: занимает на поле блок клеток unitWidth x unitHeight, начиная с (x, z).
/// Атакует одной из атак bossAttacks.
/// </summary>
public class BigUnit : Unit
{
	public int unitWidth = 2;
	public int unitHeight = 2;
	public AttackWalues[] bossAttacks = new AttackWalues[0];

	public override Vector3 unitCenter {
		get { return transform.position + new Vector3((unitWidth - 1) * 0.5f, 0, (unitHeight - 1) * 0.5f); }
	}

	protected override void Start() {
		base.Start();
		SetBlock(this);
	}

	// Занимает (или освобождает) все клетки своего блока
	void SetBlock(Tile value) {
		for (int i = 0; i < unitWidth; i++) {
			for (int j = 0; j < unitHeight; j++) {
				if (IsOnField(x + i, z + j) && (value != null || Engine.tiles[x + i, z + j] == this)) {
					Engine.tiles[x + i, z + j] = value;
				}
			}
		}
	}

	static bool IsOnField(int tileX, int tileZ) {
		return tileX >= 0 && tileZ >= 0 && tileX < Engine.tiles.GetLength(0) && tileZ < Engine.tiles.GetLength(1);
	}

	/// <summary>
	/// Перемещает весь блок, если все новые клетки свободны (или заняты им самим)
	/// </summary>
	public override float Move(Vector3 direction) {
		int dX = (int)direction.x, dZ = (int)direction.z;
		if (paralizeTurns > 0 || (dX == 0 && dZ == 0)) {
			return 0;
		}
		for (int i = 0; i < unitWidth; i++) {
			for (int j = 0; j < unitHeight; j++) {
				if (!IsOnField(x + i + dX, z + j + dZ)) {
					return 0;
				}
				Tile t = Engine.tiles[x + i + dX, z + j + dZ];
				if (t != null && t != this) {
					return 0;
				}
			}
		}
		SetBlock(null);
		transform.Translate(direction, Space.World);
		SetBlock(this);
		return ShowMove(direction);
	}

	public override void RemoveFromArrays(bool isCreateSoul) {
		base.RemoveFromArrays(isCreateSoul);
		SetBlock(null);
	}

	/// <summary>
	/// Атака хода выбирается из bossAttacks
	/// </summary>
	public override void Attack(out int deadCount, ref float startTime) {
		if (bossAttacks.Length > 0) {
			BossAttackByNumber(out deadCount, ref startTime, Random.Range(0, bossAttacks.Length));
		} else {
			base.Attack(out deadCount, ref startTime);
		}
	}

	/// <summary>
	/// Применяет атаку номер number и атакует ей
	/// </summary>
	public void BossAttackByNumber(out int deadCount, ref float startTime, int number) {
		ApplyAttackWalues(bossAttacks[number]);
		base.Attack(out deadCount, ref startTime);
	}

	/// <summary>
	/// Копирует параметры атаки в поля атаки юнита
	/// </summary>
	public void ApplyAttackWalues(AttackWalues values) {
		attackType = values.attackType;
		damageType = values.damageType;
		damage = values.damage;
		hitRange = values.hitRange;
		hitTime = values.hitTime;
		if (values.soundAttack != null) {
			soundsAttack = new AudioClip[] { values.soundAttack };
		}
		effectAttackMain = values.effectAttackMain;
		effectAttack = values.effectAttack;
		bullet = values.bullet;
	}
}
