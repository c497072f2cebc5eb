/*
 * Keeps the scene's live effects keyed by name and routes messages to them. A known name gets the
 * message forwarded to its controller, and an unknown name with Add or Create instantiates the
 * prefab from Resources/Effects. Save writes the count, then each name followed by that
 * controller's own length-prefixed record. Load reads the same layout and deletes current effects
 * first. Awake must run before any other call, since it creates the dictionary and sets instance.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Менеджер эффектов, который размещен на сцене
/// </summary>
public class EffectManager : MonoBehaviour {
	public static EffectManager instance;
	public Dictionary<string, EffectController> effects;
	
	private void Awake () {
		effects = new Dictionary<string, EffectController> ();
		instance = this;
		}
	
	public void EffectMassage (string effectName, string message, float varible, float applyTime) {
		if (effects.ContainsKey (effectName)) {
			effects [effectName].InputMessage (message, varible, applyTime);
			}
		else if (message == "Add" || message == "Create") {
			CreateEffect (effectName);
			}
		else Debug.LogWarning ("No one effect whith name " + effectName);
			
	}
#region Save and Load
	public void Save (Stream stream) {
		Serializer.SerializeInt (effects.Count, stream);
		foreach (EffectController e in effects.Values) {
			Serializer.SerializeString (e.name, stream);
			e.Save (stream);
			}
		}
	
	public void Load (ref int index, byte[] data) {
		int count = Serializer.GetInt (ref index, data);
		// Удаление всех текущих эффектов
		if (effects.Count > 0) {
			RemoveCurrentEffects ();
			}
		print ("Load effects cont " + count);
		for (int i = 0; i < count; i++ ) {
			// загрузка имени резурса
			string name = Serializer.GetString (ref index, data);
			EffectController e = CreateEffect (name);
			if (e == null) {
				// The record begins with its length, which is added to index to step over data
				// whose prefab is missing.
				index += Serializer.GetInt (ref index, data);
				}
			else
				e.Load (ref index, data);
			}
		}
#endregion
	
	// Создает на сцене эффект. (Если этот эффект имеется в ресурсах)
	private EffectController CreateEffect (string effectName) {
		
		EffectController ePrefab = Resources.Load ("Effects/" + effectName, typeof(EffectController)) as EffectController;
		EffectController newEffect = null;
		
		if (ePrefab == null) {
			print ("Can't find effect " + effectName + " in resourses!");
			}
		else {
			newEffect = Instantiate (ePrefab) as EffectController;
			newEffect.name = effectName;
			newEffect.transform.parent = transform;
			newEffect.transform.localPosition = ePrefab.transform.localPosition;
			newEffect.transform.localRotation = ePrefab.transform.localRotation;
			effects.Add (effectName, newEffect);
			}
		
		return newEffect;
	}
	
	private void RemoveCurrentEffects () {
		// The values are copied first because Delete removes its entry from effects before its
		// first yield, which would break enumeration of the live dictionary.
		foreach (EffectController e in new List<EffectController> (effects.Values)) {
			e.StartCoroutine (e.Delete (0, 0));
			}
		effects.Clear ();
	}
}
