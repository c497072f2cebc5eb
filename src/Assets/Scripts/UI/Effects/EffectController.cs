using UnityEngine;
using System.Collections;
using System.IO;
/// <summary>
/// Контроллер для эффектов. Он имеет набор функций, с помощью котрых можно управлять настройками эффекта
/// </summary>
public class EffectController : MonoBehaviour {
	private static float updateEvery = 0.2f;
	// Базовая частоты появления.
	private ParticleSystem ps;
	private float emmisionRate;
	
	protected virtual void UpdateLinks () {
		if (ps == null) {
			ps = particleSystem;
			emmisionRate = ps.emissionRate;
			}
	}
	
	private void Start () {
		UpdateLinks ();
		}
	
	public void InputMessage (string message, float varible, float applyTime) {
		Debug.Log (name + " " + message);
		System.Reflection.MethodInfo info = typeof(EffectController).GetMethod(message);
		if (info == null) {
			print ("Error! Effect " + name + " couldn't have method named " + message);
			return;
			}
		
		// Применение метода к объекту этого класса
		StartCoroutine (info.Invoke (this, new object[] {varible, applyTime}) as IEnumerator);
	}
	
#region Эффекты
	/// <summary> Удаление эффекта после окончания указанного времени </summary>
	public IEnumerator Delete (float after, float applyTime) {
		EffectManager.instance.effects.Remove (name);
		
		yield return new WaitForSeconds (after);
		
		Destroy (gameObject);
		}
	
	/// <summary> Изменение частоты появления партиклов. </summary>
	public IEnumerator Emmision (float rate, float applyTime) {
		
		UpdateLinks ();
		
		emmisionRate = rate;
		float lastUpdate = Time.time;
		float endTime = lastUpdate + applyTime;
		
		while (lastUpdate < endTime) {
			yield return new WaitForSeconds (updateEvery);
			ps.emissionRate += (emmisionRate - ps.emissionRate) * updateEvery / (endTime - lastUpdate);
			lastUpdate = Time.time;
			}
		
		ps.emissionRate = emmisionRate;
		}
#endregion
	
#region Сохранение и загрузка
	/// <summary>
	/// Сохранение текущих настроек эффекта
	/// </summary>
	public void Save (Stream stream) {
		// сохранение длины данных для чтения
		int size = 4;
		Serializer.SerializeInt (size, stream);

		Serializer.SerializeFloat (emmisionRate, stream);
		}
	
	/// <summary>
	/// Загрузка настроек эффекта из байтов
	/// </summary>
	public void Load (ref int index, byte[] data) {
		index += 4;
		UpdateLinks ();
		StartCoroutine (Emmision (Serializer.GetFloat (ref index, data), 0));
		}
#endregion
	
}
