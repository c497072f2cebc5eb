/*
 * Checks a code entered with an email against a fixed table of backers and, on a match, greets the
 * backer and raises the Backer achievement by tier. InputCode hashes the email with MD5, appends
 * the code and looks up the result; a Backer it returns can be passed to AwardTo, which opens a
 * MenuInfo with a translated greeting and gives it GivePrize as the callback. The greeting pieces
 * and the table are static and built once, when the class first initializes. OnGUI draws a button
 * that calls PrintHashes.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;

public class Awards : MonoBehaviour {
	public enum BackerTypes {
		None, Brisk, Engaged, Сlubber, Silver, Fan, Gold
	}
	/// <summary>
	/// Read-only pair of tier and display name, both fixed by the constructor and exposed only
	/// through getters.
	/// </summary>
	public class Backer {
		private BackerTypes _type;
		private string _name;

		public Backer(BackerTypes type, string backerName) {
			_type = type;
			_name = backerName;
		}
		public BackerTypes type {
			get { return _type; }
		}
		public string name {
			get { return _name; }
		}
	}

	/// <summary>
	/// Static initializers run once when the class initializes, so these strings keep whatever
	/// ClientSQL.GetTranslate returned at that moment.
	/// </summary>
	private static string lng_dear = ClientSQL.GetTranslate("Уважаемый") + " ";
	private static string lng_thanks = "! " + ClientSQL.GetTranslate("Спасибо за ваше участие в проекте, приятной игры!");
	/// <summary>
	/// Each key is the 32-character lowercase hex MD5 of an email followed directly by a code, and
	/// the match is exact and case-sensitive. The same hash prefix can appear with several codes,
	/// and the same code with several prefixes, as long as the full keys differ; a repeated full
	/// key would make this initializer throw and the class fail to initialize.
	/// </summary>
	private static Dictionary<string, Backer> backersList = new Dictionary<string, Backer> {
		{"e29b2969ba5fb768a7f870179ec01630Player01", new Backer(BackerTypes.Gold, "Player01")},
		{"559c18b02ee2521d31ada336f64e7a3bPlayer02", new Backer(BackerTypes.Gold, "Player02")},
		{"cebc6e856dc9205d8ab2e4d86cf6833fPlayer03", new Backer(BackerTypes.Gold, "Player03")},
		{"b571345a6d83bb1e2129a47ce3129d11Player04", new Backer(BackerTypes.Gold, "Player04")},
		{"a25eb7e8dde0144c2980f29a1a41af4ePlayer05", new Backer(BackerTypes.Gold, "Player05")},
		{"98750ad73de45127d673f07aef08d28bPlayer06", new Backer(BackerTypes.Gold, "Player06")},
		{"e4c6600a57b401b7b57c073d0db31f84Player07", new Backer(BackerTypes.Gold, "Player07")},
		{"b1d2904193eb8e40e010d68ecaf43806Player08", new Backer(BackerTypes.Gold, "Player08")},
		{"7544d1ac38387e07e426f2b6d7b1ce68Player09", new Backer(BackerTypes.Gold, "Player09")},
		{"3001c63db4eee20df947597448ca6dc5Player10", new Backer(BackerTypes.Gold, "Player10")},
		{"3f9a3f595b32c564574ac90617ca6f3fPlayer11", new Backer(BackerTypes.Gold, "Player11")},
		{"c5cf1eee2ce5c60b02c1815b90d679e6Player12", new Backer(BackerTypes.Brisk, "Player12")},
		{"cd44f07d6aea293b430ebf9fefda2f9bPlayer13", new Backer(BackerTypes.Brisk, "Player13")},
		{"cd44f07d6aea293b430ebf9fefda2f9bPlayer14", new Backer(BackerTypes.None, "Player14")},
		{"0a5b348e4e02e8fda6232a244c1f168aPlayer15", new Backer(BackerTypes.Brisk, "Player15")},
		{"683624681f85fced5f482bb551da9a0aPlayer14", new Backer(BackerTypes.Brisk, "Player14")},
		{"d8c9b4f120a60abd7672d7fad1b7b944Player16", new Backer(BackerTypes.Engaged, "Player16")},

		{"ffab6aa75c7c2f9f81d7a5fa691566a7Player17", new Backer(BackerTypes.Сlubber, "Player17")},
		{"2dbb028bde9881199e16db864aa4d5afPlayer18", new Backer(BackerTypes.Сlubber, "Player18")},
		{"1b9f79c9c48aa674bcc0906a9be36540Player19", new Backer(BackerTypes.Сlubber, "Player19")},
		{"e8882c3fea08a42a9ca64066378d0a04Player20", new Backer(BackerTypes.Brisk, "Player20")},
		{"7a84a709bec63c5370518d03d9f8c3f6Player21", new Backer(BackerTypes.Brisk, "Player21")},
		{"1ec2d2c995d0dd40da3a26a951b6b56cPlayer22", new Backer(BackerTypes.Brisk, "Player22")},
		{"78fb13e7ed00f0733b716d9dc2160691Player23", new Backer(BackerTypes.Brisk, "Player23")},
		{"7fee208a52f66bd8cae4d1118f542201Player24", new Backer(BackerTypes.Brisk, "Player24")},
		{"2f5e54afb4b1b15388b0c00f5450bd3fPlayer25", new Backer(BackerTypes.Brisk, "Player25")},
		{"d495dba98f828f4907389effa340809dPlayer26", new Backer(BackerTypes.Brisk, "Player26")},
		{"108fbd9ae3f3b3f8a4c94d199de8dfaaPlayer27", new Backer(BackerTypes.Brisk, "Player27")},
		{"dae56e9b8b8859e92b2f7ffd6bb95f64Player28", new Backer(BackerTypes.Brisk, "Player28")},
		{"fe8124533fc888e9a598e7aaf47d8ed5Player29", new Backer(BackerTypes.Brisk, "Player29")},
		{"a41796053ed18820084cefef0f401b07Player30", new Backer(BackerTypes.Gold, "Player30")},
		{"4aaddbb60b3f403118d302d30a0b8a0dPlayer31", new Backer(BackerTypes.Brisk, "Player31")},
		{"3a755ea12d7324573e91f6c72146339fPlayer32", new Backer(BackerTypes.Brisk, "Player32")},
		{"2383b9831d51a2990a81bd2f922ed639Player33", new Backer(BackerTypes.Brisk, "Player33")},
		{"9173dbbf47492a3136b95170db3d5582Player34", new Backer(BackerTypes.Brisk, "Player34")},
		{"fd324503918a4466f9ba5c6738578b40Player35", new Backer(BackerTypes.Brisk, "Player35")},
		{"72f84832d79d7556272c13731fde589aPlayer21", new Backer(BackerTypes.Brisk, "Player21")},
		{"e9a54ee7553a52687a514be41c469917Player36", new Backer(BackerTypes.Brisk, "Player36")},
		{"7a67a6e54f6dfb7b6f9610a6bfb8cf8dPlayer37", new Backer(BackerTypes.Brisk, "Player37")},
		{"b8adff18472c0e0ca35a5472cb36216bPlayer38", new Backer(BackerTypes.Engaged, "Player38")},
		{"e007ee5a7d51435acd13ce8ee6190a61Player39", new Backer(BackerTypes.Brisk, "Player39")},
		{"0725d0eb527b36efe5958a966c89bca4Player40", new Backer(BackerTypes.Brisk, "Player40")},
		{"2be628399ec6cb6cecc7b30335913544Player41", new Backer(BackerTypes.Brisk, "Player41")},
		{"eafc622d581c370df18e3e812d504a49Player42", new Backer(BackerTypes.Brisk, "Player42")},
		{"ba276ceda62cbe3858fdaf6336426cc0Player43", new Backer(BackerTypes.Сlubber, "Player43")},
		{"e7c5861d068a924eb2c0ba381b654218Player44", new Backer(BackerTypes.Brisk, "Player44")},
		{"51267d6126288a5000d78bba933f45b6Player45", new Backer(BackerTypes.Brisk, "Player45")},
		{"34189ed3e4cb08a1aa13c48ccbf9a73dPlayer46", new Backer(BackerTypes.Сlubber, "Player46")},
		{"49219190af96ce8799d74582431508fePlayer47", new Backer(BackerTypes.Brisk, "Player47")},
		{"844c40fb5c3fdce4bec2febaa5bb2428Player48", new Backer(BackerTypes.Brisk, "Player48")},
		{"68a1ce82e32bdd347a36caba6238ca68Player49", new Backer(BackerTypes.Brisk, "Player49")},
		{"b603214100b3dcab04ffe40de281b909Player50", new Backer(BackerTypes.Brisk, "Player50")},
		{"d552970d56918a5a48cd8f9b9336cc72Player51", new Backer(BackerTypes.Brisk, "Player51")},
		{"d381c804fa8c58fc09a697821186061cPlayer52", new Backer(BackerTypes.Brisk, "Player52")},
		{"79c63648185eb713776e2bf7efb3bf07Player53", new Backer(BackerTypes.Brisk, "Player53")},
		{"eaa2ff6d7996247b19f73c324c1a6710Player54", new Backer(BackerTypes.Brisk, "Player54")},
		{"085d3e09c2b1e3139a01e8df7c6ba644Player55", new Backer(BackerTypes.Brisk, "Player55")},
		{"2b78f205f14ff87a7d4d39a08969d43bPlayer56", new Backer(BackerTypes.Brisk, "Player56")},
		{"3038bf7400cad6d9970ccee19b047cc7Player57", new Backer(BackerTypes.Brisk, "Player57")},
		{"13624f1a317479e228f488512cb6534bPlayer58", new Backer(BackerTypes.Brisk, "Player58")},
		{"087f33d40d372ed4d80a21816f9dffe1Player59", new Backer(BackerTypes.Brisk, "Player59")},
		{"56e6078380a74ca1577f5ba4833094f6Player60", new Backer(BackerTypes.Brisk, "Player60")},
		{"683624681f85fced5f482bb551da9a0aPlayer61", new Backer(BackerTypes.Сlubber, "Player61")},
		{"a452521f622075e5d25ba046d73c7265Player62", new Backer(BackerTypes.Brisk, "Player62")},
		{"f1043ce9c52b4760af833a039d58ebe4Player63", new Backer(BackerTypes.Сlubber, "Player63")},
		{"b00c477fda31f21a18f4a43248832d1aPlayer64", new Backer(BackerTypes.Brisk, "Player64")},
		{"64b14bc20647bede582a173479b47682Player65", new Backer(BackerTypes.Brisk, "Player65")},
		{"27c122027e45b81030236c26d3ad6a4dPlayer66", new Backer(BackerTypes.Сlubber, "Player66")},
		{"2b78f205f14ff87a7d4d39a08969d43bPlayer67", new Backer(BackerTypes.Сlubber, "Player67")},
		{"6dd270a5bb8e724b69387ec7e4ee6faaPlayer68", new Backer(BackerTypes.Сlubber, "Player68")},
		{"6f25f712dff559acaa3849f23f683da2Player69", new Backer(BackerTypes.Brisk, "Player69")},
		{"44417528c3c43abf667c9e8523868b6aPlayer70", new Backer(BackerTypes.Brisk, "Player70")},
		{"64bba35183e8eedf05b32d8761aa78a8Player71", new Backer(BackerTypes.Brisk, "Player71")},
		{"e8c4b4bedb4f0f32ceb21061c81a7b4dPlayer72", new Backer(BackerTypes.Engaged, "Player72")},
		{"9da473f3d19814b793e2ef50d716b7a9Player73", new Backer(BackerTypes.Gold, "Player73")},
	};

	/// <summary>
	/// Hashes the UTF-8 bytes of input and writes each of the 16 digest bytes as two lowercase hex
	/// digits, giving the 32 characters that table keys begin with. Any change in case or spacing
	/// of the email yields a different hash and so no match.
	/// </summary>
	private static string GetMD5String(string input) {
		MD5 md5Hasher = MD5.Create();
		// Convert the input string to a byte array and compute the hash.
		byte[] data = md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(input));

		// Create a new Stringbuilder to collect the bytes
		// and create a string.
		StringBuilder sBuilder = new StringBuilder();

		// Loop through each byte of the hashed data 
		// and format each one as a hexadecimal string.
		for (int i = 0; i < data.Length; i++) {
			sBuilder.Append(data[i].ToString("x2"));
		}

		// Return the hexadecimal string.
		return sBuilder.ToString();
	}

	private static void PrintHashes() {
	}

	void OnGUI() {
		if (GUILayout.Button("Создать")) {
			PrintHashes();
		}
	}

	/// <summary>
	/// Builds the key as hash plus text with no separator: an email hashing to h with the code
	/// "Player05" is looked up as h followed by "Player05". A miss returns null, so callers must
	/// check before AwardTo.
	/// </summary>
	public static Backer InputCode(string text, string email) {
		string result = GetMD5String(email);
		Backer key;
		if ( backersList.TryGetValue( result + text, out key ) ) {
			return key;
		}
		// The logged value is exactly the key a table entry would need for this email and code.
		print(result + text);
		return null;
	}

	public static void AwardTo(Backer backer) {
		// Reads backer.name here, so a null backer throws, and Engine.activeObject must be set.
		// The achievement is not changed here but in GivePrize, and only if MenuInfo invokes the
		// lambda.
		MenuInfo.Create( lng_dear + backer.name + lng_thanks, Engine.activeObject.gameObject, 0, () => GivePrize( backer ) );
	}

	/// <summary>
	/// Maps tiers to achievement levels: Gold gives 3; Silver, Fan and Сlubber give 2; any other
	/// tier except None, that is Brisk and Engaged, gives 1; None gives nothing. Example: a Brisk
	/// backer logs the message and calls UpdateAchieve("Backer", 1).
	/// </summary>
	private static void GivePrize(Backer backer) {
		print("Give prize to " + backer.name + "! Your prize is " + backer.type);
		if (backer.type == BackerTypes.Gold) {
			Achievements.UpdateAchieve("Backer", 3);
		} else if (backer.type == BackerTypes.Silver
			|| backer.type == BackerTypes.Fan
			|| backer.type == BackerTypes.Сlubber ) {
			Achievements.UpdateAchieve("Backer", 2);
		} else if (backer.type != BackerTypes.None) {
			Achievements.UpdateAchieve("Backer", 1);
		}
	}
}
