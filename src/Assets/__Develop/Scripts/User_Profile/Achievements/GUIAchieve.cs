/*
 * Caches an achievement's icon, progress text and tooltip for drawing in a list; the icon is
 * chosen by GetDifficult minus one.
 */
using UnityEngine;

public class GUIAchieve {
	private Achieve achieve;

	public GUIContent content;
	public GUIStyle style;

	public GUIAchieve(Achieve achi) {
		content = new GUIContent(achi.GetProgressToShow());
		content.tooltip = achi.lng_descr + "\n" + achi.lng_progress;
		if(achi.type != Achieve.AchieveTypes.Instant) {
			content.tooltip += " - " + content.text;
		}
		content.image = achi.pictures[achi.GetDifficult()-1];
		
		style = Defaults.instance.gameSkin.GetStyle("Achieve");

		achieve = achi;
	}

	/// <summary>
	/// Draw gui achieving. Background and progress
	/// </summary>
	/// <returns><c>true</c>, if object pressed this button, <c>false</c> otherwise.</returns>
	/// <param name="pos">Position.</param>
	/// <param name="forObject">For object.</param>
	public bool GUIDrawAchieve(Rect pos, GameObject forObject, int tooltipDepth) {
		// The icon is drawn first, then the styled button on top of it.
		GUI.DrawTexture(pos, content.image);
        GUI.SetNextControlName("achieve"+achieve.name);
		// A mouse click, or a joystick press on the control named after the achievement, opens
		// MenuAchieve, whose OK sends ButtonAchieveOk to forObject.
		if(GUI.Button(pos, content, style) || Joystick.IsButton(pos, "achieve"+achieve.name)) {
			MenuAchieve.Create(achieve, delegate() { forObject.SendMessage("ButtonAchieveOk"); }, tooltipDepth);
			return true;
		}
		return false;
	}
}
