using UnityEngine;

//редактор диалогового меню
public class DialogEditor : MonoBehaviour
{
	private Dialog dialog; //редактируемый диалог
	
	void Start()
	{
		dialog = ClientSQL.DialogLoad(0);
		if (dialog != null)
		{
			print(dialog.text);
		}
	}
	
	void OnGUI()
	{
		if (dialog != null)
		{
			print(dialog.Show());
		}
	}
}
