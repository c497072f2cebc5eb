using UnityEngine;

public class DialogAnswer {
	public int dialogId;
	public int nextDialogId;
	
	public string name = "Answer text";

	/// <summary>
	/// The action text. Script to execute if select this answer.
	/// </summary>
	public string actionText = string.Empty;
	public string conditionText = string.Empty;

	public float guiHeight = 0;

	public bool isVisible = true;

	public bool CheckCondition() {
		isVisible = Scripter.ExecuteCondition(conditionText);
		return isVisible;
	}
}
