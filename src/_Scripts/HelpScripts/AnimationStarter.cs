using UnityEngine;
using System.Collections.Generic;

//скрипт для проигрывания разных анимаций на определёных объектах с вызовом из другого скрипта
public class AnimationStarter : MonoBehaviour
{
	Transform player; //определённый объект

	public AudioClip[] musics; //массив звуковых семплов
	Dictionary<string, AudioClip> samples; //словарь звуковых семплов

	//инициализация
	void Awake()
	{
		player = transform;
		samples = new Dictionary<string,AudioClip>(musics.Length);
		foreach (AudioClip aClip in musics)
		{
			samples.Add(aClip.name, aClip);
		}
	}

	//выбрать на какой дочерний объект применить анимацию
	public void SelectObject(string objectName)
	{
		player = transform.FindChild(objectName);
		if (!player)
		{
			Debug.Log("can't find child " + objectName);
		}
	}

	//проиграть анимацию 
	public void PlayAnimation(string aniName)
	{
		player.animation.Play(aniName);
	}

	//проиграть звук
	public void PlayMusic(string clipName)
	{
		AudioClip aClip;
		if (samples.TryGetValue(clipName, out aClip))
		{
			SoundMaster.PlayEffectAfter(0f, aClip, transform.position);
		}
		else
		{
			Debug.Log("can't find audio clip: " + clipName);
		}
	}
}
