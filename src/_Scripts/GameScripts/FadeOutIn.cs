using UnityEngine;
using System.Collections;

public class FadeOutIn : MonoBehaviour
{
    GUI3D.GUI3DPanel panel;
	
	/// <summary>
	/// Материал с текстурой покрытия
	/// </summary>
	public Material matFade;
	
	/// <summary>
	/// Анимация затемнения
	/// </summary>
	public AnimationClip aniFadeOut;
	
	/// <summary>
	/// Анимация закрытия затемнения
	/// </summary>
	public AnimationClip aniFadeIn;
	
	/// <summary>
	/// Проиграть анимацию затемнения
	/// </summary>
	public bool isPlayOut;
	
	/// <summary>
	/// Длительност анимации
	/// </summary>
	public float playTime = 0.5f;
	
    void Start()
    {
		//проиграть анимацию затемнения
        panel = new GUI3D.GUI3DPanel(new Rect(-1, -1, Screen.width + 2, Screen.height + 2), 
		                             Camera.main.nearClipPlane + 0.01f,
		                             matFade);
		panel.transform.parent = Camera.main.transform;
		Animation ani = panel.transform.gameObject.AddComponent<Animation>();
		if (isPlayOut)
		{
			ani.AddClip(aniFadeOut, "aniFade");
		}
		else
		{
			ani.AddClip(aniFadeIn, "aniFade");
		}
		ani["aniFade"].speed = ani["aniFade"].length / playTime;
		ani.Play("aniFade");
		Engine.isShowGUI = false;
		StartCoroutine(RemoveEffect());
    }
	IEnumerator RemoveEffect()
	{
		yield return new WaitForSeconds(playTime);
		
		if (isPlayOut)
		{
			Engine.isShowGUI = true;
			Destroy(gameObject);
		}
	}
}
