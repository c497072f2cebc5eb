/*
 * Sends a message by opening a mailto link in the system's mail handler, with subject and body
 * percent-escaped so spaces, ampersands and question marks cannot break the query string.
 */
using UnityEngine;
using System.Net;

public static class Mailer
{
	private static string mail = "studio.team@mail.example";
	public static string relay = "demo.relay@mail.example";
	private static string smtp = "smtp.mail.ru";
	private static NetworkCredential credentials {get {return Credent.activeObj.GetCredentials();}}
	
	private static string lng_message = ClientSQL.GetTranslate("Message has bin sended successfully");
	
	public static bool SendMessage (string subject, string body)
	{
		bool isSended = false;

		Application.OpenURL ("mailto:"+mail+"?Subject="+System.Uri.EscapeDataString(subject)+"&Body="+System.Uri.EscapeDataString(body));

		isSended = true;

		return isSended;
	}
}
