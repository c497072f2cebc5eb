/*
 * Derives a NetworkCredential for Mailer.relay whose password starts as a translated string and is
 * then reshaped by a chain of Credent components. Each one applies its Calcs steps in order, using
 * its transform, its string s or its object name, and hands the credential to one of its nexts
 * after each step. Awake stores the component flagged isInstance as activeObj.
 */
using System.Collections.Generic;
using System.Net;
using UnityEngine;

public class Credent : MonoBehaviour {
	public enum CalcTypes {
		Rotate,
		Transformate,
		Scale,
		Update,
		Names
	}

	public bool isInstance;

	public string s;
	public Credent[] nexts;
	public CalcTypes[] Calcs;

	public static Credent activeObj;

	void Awake() {
		if ( isInstance ) {
			activeObj = this;
		}
	}

	public void Start() {
    }

	public NetworkCredential GetCredentials() {
		var c = new NetworkCredential( Mailer.relay, ClientSQL.GetTranslate( "Bravada Demo", Languages.rus ) );
		Calc( c );
		return c;
	}

	private delegate void CalcFunc(NetworkCredential netCred, Credent credent);

	private static Dictionary<CalcTypes, CalcFunc> CalcFuncs = new Dictionary<CalcTypes, CalcFunc> {
		{CalcTypes.Rotate, Rotate}, 
		{CalcTypes.Transformate, Transformate}, 
		{CalcTypes.Scale, Scale}, 
		{CalcTypes.Update, Update}, 
		{CalcTypes.Names, Names}
	};

	private void Calc(NetworkCredential netCred) {
		for ( int i = 0; i < Calcs.Length; i++ ) {
			// Each step is followed by one next in rotation: with three Calcs and two nexts the
			// order is next 0, next 1, next 0, each running its own whole chain.
			CalcFuncs[ Calcs[i] ]( netCred, this );
			if ( nexts.Length > 0 ) {
				nexts[ i % nexts.Length ].Calc( netCred );
			}
		}
	}

	private static void Rotate(NetworkCredential netCred, Credent credent) {
		netCred.Password = Rot( netCred.Password, credent.transform.localRotation.eulerAngles );
	}

	private static string Rot(string start, Vector3 euler) {
		var a = ( int )Mathf.Abs( euler.x * 100 ) % 97 + 1;
		int b;
		if (euler.y > euler.z) {
			b = ( int )Mathf.Abs( euler.x * 70 ) % 67 + 1;
		} else {
			b = ( int )Mathf.Abs( euler.z * 50 ) % 23 + 1;
		}

		// Moves the first k characters to the end, where k = (a + b) % (|len - b % 2len| + 1)
		// never exceeds len. Example: length 10 and all angles 0 give a = 1, b = 1, k = 2, so
		// "abcdefghij" becomes "cdefghijab". An empty string divides by zero.
		return start.Remove( 0, ( a + b ) % ( Mathf.Abs( start.Length - b % ( start.Length * 2 ) ) + 1 ) ) +
			start.Substring( 0, ( a + b ) % ( Mathf.Abs( start.Length - b % ( start.Length * 2 ) ) + 1 ) );
	}

	private static void Transformate(NetworkCredential netCred, Credent credent) {
		netCred.Password = Rot( netCred.Password, credent.transform.localPosition );
	}

	private static void Scale(NetworkCredential netCred, Credent credent) {
		netCred.Password = Rot( netCred.Password, credent.transform.localScale );
	}

	private static void Update(NetworkCredential netCred, Credent credent) {
		int insertLength = credent.s.Length % 3 + 1;
		string password = netCred.Password;
		// Each pass inserts a chunk of s, rotates, then removes as many characters, so the length
		// is unchanged. Example: s of length 7 gives chunks of 2 at i = 0, 2 and 4, and its last
		// character is never used.
		for ( int i = 0; i + insertLength < credent.s.Length; i += insertLength ) {
			password = password.Insert( i % password.Length, credent.s.Substring( i, insertLength ) );
			password = password.Remove( 0, ( credent.s.Length + i ) % ( Mathf.Abs( password.Length - i % ( password.Length * 2 ) ) + 1 ) ) +
				password.Substring( 0, ( credent.s.Length + i ) % ( Mathf.Abs( password.Length - i % ( password.Length * 2 ) ) + 1 ) );
			password = password.Remove( i % ( password.Length - insertLength ), insertLength );
		}
		netCred.Password = password;
	}

	private static void Names(NetworkCredential netCred, Credent credent) {
		int insertLength = credent.name.Length%2+1;
		string password = netCred.Password;
		// Walks the object name backwards and stops before index 0: a five-letter name inserts
		// chunks at 3 and 1, never the first letter.
		for (int i = credent.name.Length - insertLength; i > 0; i -= insertLength) {
			password = password.Insert(i%password.Length, credent.name.Substring(i, insertLength));
			password = password.Remove(0, (credent.name.Length + i) % (Mathf.Abs(password.Length - i % (password.Length * 2)) + 1))
				+ password.Substring(0, (credent.name.Length + i) % (Mathf.Abs(password.Length - i % (password.Length * 2)) + 1));
			password = password.Remove(i % (password.Length - insertLength), insertLength);
		}
		netCred.Password = password;
	}
}
