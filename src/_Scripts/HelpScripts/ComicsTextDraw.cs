using UnityEngine;
using System.Collections;

//компонент для отрисовки текста в GUIстиле с эффектом печатной машинки
public class ComicsTextDraw : MonoBehaviour
{
	//отрисовка текста
	private string text;
	private float textWidth;
	private GUIStyle style;
	private Rect pos;
	private int depth = 5;
	
	//компонетны
	private Transform objTrans;

	//методы для обработки GUI
    VoidFunction OnGui = Global.NoAction;
	VoidFunction OnUpdate = Global.NoAction;
	
	//обработка эффекта печатной машинки
	string displayString = string.Empty;
	public static float letterWaitTime = 0.04f;
	
	void Awake()
	{
		objTrans = transform;
	}
	void OnGUI()
	{
		GUI.depth = depth;
		OnGui();
	}
	void LateUpdate()
	{
		OnUpdate();
	}
	
	//обновить положение GUI на экране для динамических обьектов
	void UpdateGUIPos()
	{
		Vector3 objLeftPos = objTrans.position;
        Vector3 objRightOffset = Camera.main.transform.up - Camera.main.transform.right;
		
		Vector3 screenLPos = Camera.main.WorldToScreenPoint(objLeftPos - objRightOffset);
		Vector3 screenRPos = Camera.main.WorldToScreenPoint(objRightOffset + objLeftPos);
		
		depth = Mathf.FloorToInt(screenRPos.z * 1000);
		
		//ширина объекта
        float textMinWidth;
        style.CalcMinMaxWidth(new GUIContent(text), out textMinWidth, out textWidth);
				
		pos = new Rect((screenLPos.x + screenRPos.x - textWidth) * 0.5f, 
		               Screen.height - screenRPos.y, 
		               (screenLPos.x - screenRPos.x), 
		               screenRPos.y - screenLPos.y);
	}

    //задать стиль GUI и отрисовать текст
	public void Show(string key, bool isDynamic)
	{
		SetGUIStyle("CartoonText");
		ShowGUIText(key);
		if (isDynamic)
		{
			OnUpdate += UpdateGUIPos;
        }
	}

    //получить ссылку на текущий стиль
    void SetGUIStyle(string styleName)
    {
		style = Defaults.instance.gameSkin.GetStyle(styleName);
    }
    
	//оприсовать указанный текст на экране
    void ShowGUIText(string key)
    {
        text = ClientSQL.GetTranslate(key);
		UpdateGUIPos(); //обновить координаты объекта на экране
		StartCoroutine(UpdateDisplayText(0));
		OnGui += GUIDrawText;
    }
	
	//обработка гаффекта печатания текста
	IEnumerator UpdateDisplayText(float afterTime)
	{
		yield return new WaitForSeconds(afterTime);
		print(text);
		while (displayString.Length < text.Length)
		{
			displayString += text[displayString.Length];
			yield return new WaitForSeconds(letterWaitTime);
		}
	}

    //непосредственная отрисовка
    void GUIDrawText()
    {
		GUI.Label(pos, displayString, style);
   }
}
