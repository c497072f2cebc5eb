/*
 * Base turn effect that registers itself with the engine on Start. Subclasses override the
 * per-turn effect, save and restore.
 */
using UnityEngine;
using System.IO;

public class TurnEffect : MonoBehaviour {

	protected virtual void Start (){
		Engine.TurnEffectAdd(this);
	} 	
	
	public virtual void CalcEffect (ref float startTime){
		
	}
	
	public virtual void Serialize (Stream stream){
		print("Ошибка, пошаговый эфект " + gameObject.name + " не переопределил функцию сохранения");
	}
	
	public virtual void RestoreFromData (ref int index,byte[] data){
		
	}
	
}
