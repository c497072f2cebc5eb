/*
 * Dialog script hooks: ExecuteScript does nothing; ExecuteCondition accepts any text.
 */
using UnityEngine;

public class Scripter {

	public static void ExecuteScript(string text) {

	}

	public static bool ExecuteCondition(string text) {
		return true;
	}
}
