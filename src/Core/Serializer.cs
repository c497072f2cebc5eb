/*
 * Converts game values to and from a flat byte format and caches loaded resources. Each Serialize
 * method appends bytes to a Stream, and each matching Get method reads them back from a byte array
 * at a caller-owned index. That index is passed by ref and advanced by the bytes consumed, so a
 * record must be read in exactly the order it was written. Units and trigers are stored as a
 * resource name plus a position relative to Engine.activeObject, and on load they are
 * re-instantiated from their Resources prefab.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Collections;

public class Serializer
{
	/// <summary>
	/// Cache keyed by Resources path; failed loads are stored as null too, so a missing path is
	/// loaded and reported once and afterwards returns null straight from the cache.
	/// </summary>
	private static Dictionary<string, Object> resources = new Dictionary<string, Object>();
	/// <summary>
	/// The default UnicodeEncoding is UTF-16 little-endian and GetBytes adds no byte-order mark, so
	/// string payloads take two bytes per UTF-16 code unit.
	/// </summary>
	public static UnicodeEncoding encoder = new UnicodeEncoding();
	
	public static Object LoadFromResources (string path, System.Type type)
	{
		Object result;
		if (!resources.TryGetValue(path, out result))
		{
			result = Resources.Load(path, type);
			resources.Add(path, result);
			if (resources[path] == null)
				Debug.LogError("Can't load object from Resources/"+path);
		}
		return result;
	}
	
	public static T LoadFromResources <T>(string path) where T : Object
	{
		return LoadFromResources(path, typeof(T)) as T;
	}

	public static void SerializeUShort (ushort toSerialize, Stream stream)
	{
		// Numbers use BitConverter's byte order for the running machine, so the writer and the
		// reader must share it.
		stream.Write(System.BitConverter.GetBytes(toSerialize), 0, 2);
	}

	public static ushort GetUShort (ref int index, byte[] data)
	{
		ushort v = System.BitConverter.ToUInt16(data, index);
		index+=2;
		return v;
	}

	public static void SerializeInt (int toSerialize, Stream stream)
	{
		stream.Write(System.BitConverter.GetBytes(toSerialize), 0, 4);
	}
	
	public static int GetInt (ref int index, byte[] data)
	{
		int v = System.BitConverter.ToInt32(data, index);
		index+=4;
		return v;
	}
	
	public static void SerializeLong (long toSerialize, Stream stream)
	{
		stream.Write(System.BitConverter.GetBytes(toSerialize), 0, 8);
	}
	
	public static long GetLong (ref int index, byte[] data)
	{
		long v = System.BitConverter.ToInt64(data, index);
		index+=8;
		return v;
	}
	
	public static void SerializeFloat (float toSerialize, Stream stream)
	{
		stream.Write(System.BitConverter.GetBytes(toSerialize), 0, 4);
	}
	
	public static float GetFloat (ref int index, byte[] data)
	{
		float v = System.BitConverter.ToSingle(data, index);
		index+=4;
		return v;
	}
	
	/// <summary>
	/// BitConverter gives one byte for a bool; GetBool reads it back and treats any nonzero byte as
	/// true.
	/// </summary>
	public static void SerializeBool (bool toSerialize, Stream stream)
	{
		stream.Write(System.BitConverter.GetBytes(toSerialize), 0, 1);
	}
	
	public static bool GetBool (ref int index, byte[] data)
	{
		bool v = System.BitConverter.ToBoolean(data, index);
		index++;
		return v;
	}
	
	public static void SerializeVector3 (Vector3 toSerialize, Stream stream)
	{
		SerializeFloat(toSerialize.x, stream);SerializeFloat(toSerialize.y, stream);SerializeFloat(toSerialize.z, stream);
	}

	public static Vector3 GetVector3 (ref int index, byte[] data)
	{
		// C# evaluates arguments left to right, so the three GetFloat calls read x, y, z in
		// written order, 12 bytes in all.
		return new Vector3(GetFloat(ref index, data),GetFloat(ref index, data),GetFloat(ref index, data));
	}
	
	public static void SerializeQuaternion (Quaternion toSerialize, Stream stream)
	{
		SerializeFloat(toSerialize.x, stream);SerializeFloat(toSerialize.y, stream);SerializeFloat(toSerialize.z, stream);SerializeFloat(toSerialize.w, stream);
	}

	public static Quaternion GetQuaternion (ref int index, byte[] data)
	{
		return new Quaternion(GetFloat(ref index, data),GetFloat(ref index, data),GetFloat(ref index, data),GetFloat(ref index, data));
	}
	
	public static void SerializeRect (Rect toSerialize, Stream stream)
	{
		SerializeFloat(toSerialize.x, stream);SerializeFloat(toSerialize.y, stream);SerializeFloat(toSerialize.width, stream);SerializeFloat(toSerialize.height, stream);
	}
	
	public static Rect GetRect (ref int index, byte[] data)
	{
		return new Rect(GetFloat(ref index, data),GetFloat(ref index, data),GetFloat(ref index, data),GetFloat(ref index, data));
	}

	public static void SerializeColor (Color toSerialize, Stream stream)
	{
		SerializeFloat(toSerialize.r, stream);SerializeFloat(toSerialize.g, stream);SerializeFloat(toSerialize.b, stream);SerializeFloat(toSerialize.a, stream);
	}

	public static Color GetColor (ref int index, byte[] data)
	{
		return new Color(GetFloat(ref index, data),GetFloat(ref index, data),GetFloat(ref index, data),GetFloat(ref index, data));
	}

	public static void SerializeString (string toSerialize, Stream stream)
	{
		byte[] byteArr = encoder.GetBytes(toSerialize);
		// The prefix is the byte count, not the character count: "ab" writes 4 as a ushort, then 4
		// bytes, 6 bytes in total.
		SerializeUShort((ushort)byteArr.Length, stream);
		stream.Write(byteArr, 0, byteArr.Length);
	}
	
	public static string GetString (ref int index, byte[] data)
	{
		ushort length = GetUShort(ref index, data);
		string result;
		try
		{
			result = encoder.GetString(data, index, length);
		}
		catch (System.OutOfMemoryException exc) 
		{
			Debug.LogWarning("Error! "+exc.Message);
			result = string.Empty;
		}
		// The index moves past the payload even when decoding fails, which keeps later reads
		// aligned.
		index += length;
		return result;
	}
	
	public static void SerializeBoolArr (bool[] toSerialize, Stream stream)
	{
		// Layout is an int count followed by ceil(count/8) packed bytes, so 10 bools take 4 + 2 =
		// 6 bytes; an empty array writes only the count.
		SerializeInt(toSerialize.Length, stream);
		if (toSerialize.Length>0)
		{
			// BitArray puts the first bool in the lowest bit of the first byte, and the unused
			// high bits of the last byte stay zero.
			BitArray bitArr = new BitArray(toSerialize);
			byte[] dataByteArr = new byte[Mathf.CeilToInt((float)toSerialize.Length/8)];
			bitArr.CopyTo(dataByteArr, 0);
			stream.Write(dataByteArr, 0, dataByteArr.Length);
		}
	}
	
	public static bool[] GetBoolArr (ref int index, byte[] data)
	{
		int length = GetInt(ref index, data);
		bool[] result = new bool[length];
		if (length>0)
		{
			byte[] dataByteArr = new byte[Mathf.CeilToInt((float)length/8)];
			System.Array.Copy(data, index, dataByteArr, 0, dataByteArr.Length);
			index+=dataByteArr.Length;
			BitArray bitArr = new BitArray(dataByteArr);
			// Trimming to the stored count drops the padding bits, so CopyTo fills result exactly.
			bitArr.Length = length;
			bitArr.CopyTo(result, 0);
		}
		return result;
	}

	public static void SerializeUnit (Unit toSerialize, Stream stream)
	{
		SerializeUnit (toSerialize, stream, toSerialize.transform.position);
	}

	public static void SerializeUnit (Unit toSerialize, Stream stream, Vector3 position)
	{
		SerializeString(toSerialize.name, stream);
		// The position is stored relative to the active object, so the unit reloads at the same
		// offset wherever that object stands then.
		SerializeVector3 (position-Engine.activeObject.transform.position, stream);
		// GetUnit hands the remaining bytes to LoadParams, so its reads have to mirror what
		// SerializeParams writes here.
		toSerialize.SerializeParams(stream);
	}
	
	public static Unit GetUnitEtalon (string unitName)
	{
		return LoadFromResources<Unit>("Units/"+unitName);
	}
	
	public static Unit GetUnit (ref int index, byte[] data)
	{
		string unitName = GetString(ref index, data);
		Unit etalon = GetUnitEtalon(unitName);
		Unit cloneD = (Object.Instantiate(etalon, GetVector3(ref index, data)+Engine.activeObject.transform.position, etalon.transform.rotation) as Unit);
		cloneD.name = unitName;
		cloneD.LoadParams(ref index, data);
		return cloneD;
	}
	
	public static void SerializeTriger (Triger triger, Stream stream)
	{
		SerializeString(triger.name, stream);
		SerializeVector3 (triger.transform.position-Engine.activeObject.transform.position, stream);
	}
	
	public static Triger GetTriger (ref int index, byte[] data)
	{
		string trigerName = GetString(ref index, data);
		Triger triger = LoadFromResources<Triger>("Trigers/"+trigerName);

		if (triger == null)
		{
			MonoBehaviour.print("Can't load triger from resources. Triger name is "+trigerName);
			// With no prefab, the code steps over the 12-byte offset, then treats the next byte as
			// a length and skips that byte plus that many more.
			index+=12;
			index+=data[index]+1;
			return null;
		}
		Triger trigerD = (Object.Instantiate(triger, GetVector3(ref index, data)+Engine.activeObject.transform.position, triger.transform.rotation) as Triger);
		trigerD.name = trigerName;
		trigerD.RestoreFromData(ref index, data);
		return trigerD;
	}
	
	public static Triger GetTrigerEtalon (string trigerName)
	{
		return LoadFromResources<Triger>("Trigers/"+trigerName);
	}
	
	public static void UpdateEffect (ref int index, byte[] data)
	{
		string effectName = GetString(ref index, data);
		TurnEffect effect = null;
		if (Engine.TryGetEffect(effectName, out effect))
			effect.RestoreFromData(ref index, data);
		else
		{
			MonoBehaviour.print("Can't find turnEffect in effect list. Effect name is "+effectName);
			// When the effect is unknown, a 4-byte length is read and that many bytes are skipped,
			// so later reads stay aligned.
			int length = GetInt(ref index, data);
			index+=length;
		}
	}

	public static AudioClip GetMusicByName (ref int index, byte[] data)
	{
		string trackName = GetString(ref index, data);
		// Unlike the cached loaders, this calls Resources.Load every time.
		AudioClip track = Resources.Load("Music/"+trackName, typeof(AudioClip)) as AudioClip;
		if (!track)
			Debug.LogWarning("Can't load music from resouses by name:"+trackName);
		return track;
	}
}
