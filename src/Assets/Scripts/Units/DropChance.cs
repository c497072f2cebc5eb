using UnityEngine;

/// <summary>
/// Класс, который хранит в себе вещи и вероятности их выпадения
/// </summary>
[System.Serializable]
public class DropChance {
	public float chance = 0;
	public DropEntry[] dropItems;
	
	/// <summary>
	/// Нормализация вероятностей. (Между вещами . сумма = 1)
	/// </summary>
	public void Normalize () {
		float sum = 0;
		foreach (DropEntry entry in dropItems) {
			if (entry.item == null) {
				Debug.LogWarning ("!!! Error !!! Не назначен предмет для выпадения(is null)!!!");
				entry.chance = 0;
			}
			sum += entry.chance;
		}
		
		// На случай отсутствия установленных значений. (Все 0)
		if (sum <= 0) {
			sum = float.MaxValue;
		}
		
		foreach (DropEntry entry in dropItems) {
			entry.chance /= sum;
		}
	}
	
	/// <summary>
	/// Берет случайный предмет из списка
	/// </summary>
	public Transform DiceItem () {
		float random = Random.Range (0f, 3f) % 1f;
		DropEntry entry = dropItems[0];
		for (int i = 0; i < dropItems.Length && random > 0; i++) {
			entry = dropItems[i];
			random -= entry.chance;
		}
		return entry.item;
	}
	
	[System.Serializable]
	public class DropEntry {
		public float chance;
		public Transform item;
	}
}
