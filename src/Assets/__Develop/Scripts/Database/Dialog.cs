/*
 * Dialog window drawn with immediate-mode GUI. Show must be called on every OnGUI pass; it returns
 * the dialog's own id while open, or an answer's nextDialogId once that answer is clicked and its
 * script run.
 */
using UnityEngine;
using System.Collections.Generic;

public class Dialog {
	public int id = 0;
	public bool isStart = false;
	public string name = "Dialog name";
	public string text = "Dialog text";
	
	public List<DialogAnswer> answers = new List<DialogAnswer>();

	public Tile owner;

	private Vector2 scroll = Vector2.zero;

	private Rect pos;

	private static float minWidth 			= 800;
	private static float minHeight 			= 600;
	private static float textHeight 		= 400;
	private static float anwersViewHeight 	= 200;
	private float answersHeight = 0f;
	private float answersWidth;
	Rect veiwRect;
	public int Show() {
		//set style
		GUI.skin 	= Global.activeObj.gameSkin;
		
		pos = new Rect((Screen.width-minWidth)*0.5f, 		//Left
		               (Screen.height-minHeight)*0.5f,		//Top
		               minWidth, textHeight);				//Width & Height
		
		GUI.Box(pos, new GUIContent(name));
		pos.y += 30;
		GUI.Label(pos, new GUIContent(text));

		pos.y += textHeight - 30;
		// The answer area ends up 200 pixels high, matching anwersViewHeight.
		pos.height = pos.height - anwersViewHeight;
		
		//Need to calc answers height
		if(answersHeight == 0) {
			answersWidth = pos.width;
			foreach (var answ in answers) {
				if(answ.isVisible) {
					answ.guiHeight = GUI.skin.button.CalcHeight(new GUIContent(answ.name), answersWidth);
					answersHeight += answ.guiHeight;
				}
			}
			
			//Resize width if we nee scroller
			if(answersHeight > anwersViewHeight) {
				answersHeight = 0;
				answersWidth = pos.width-30;
				foreach (var answ in answers) {
					if(answ.isVisible) {
						answ.guiHeight = GUI.skin.button.CalcHeight(new GUIContent(answ.name), answersWidth);
						answersHeight += answ.guiHeight;
					}
				}
			}
			
			veiwRect = new Rect(0, 0, answersWidth, answersHeight);
		}
		
		
		scroll = GUI.BeginScrollView(pos, scroll, veiwRect);
		
		//Draw buttons with answers
		Rect bp = veiwRect;
		foreach (var ans in answers) {
			if(ans.isVisible) {
				bp.height = ans.guiHeight;
				if(GUI.Button(bp, new GUIContent(ans.name))) {
					Scripter.ExecuteScript(ans.actionText);
					// Closing the scroll view before the early return keeps the GUI begin and end
					// calls paired.
					GUI.EndScrollView();
					return ans.nextDialogId;
				}
				bp.y += bp.height;
			}
		}
		
		GUI.EndScrollView();
		return id;
	}
}
