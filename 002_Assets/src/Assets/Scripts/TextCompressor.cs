/*
 * Packs a string into JSON by listing its distinct characters in first-seen order as an alphabet.
 * Each character is written as a fixed-width index of bitUnit bits, and those bits are packed
 * least-significant first into bytes. The alphabet, the Base64 bytes and the length are stored
 * under "k", "v" and "l". UnPackString reverses this and derives bitUnit again from the alphabet
 * length, so the alphabet and length must come back exactly as stored.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public static class TextCompressor {

	static bool debug = true;

	public static readonly string key_keys = "k";
	public static readonly string key_value = "v";
	public static readonly string key_string_length = "l";

	public static JSONClass PackString(string str){

		long startTime = AE.Utils.Miliseconds;

		long time = startTime;

		char[] strChars = str.ToCharArray ();

		if (debug && Debug.isDebugBuild)
			Debug.LogFormat ("Create Initial Char Array. {0} ms.", AE.Utils.Miliseconds - time);

		List<char> charList = new List<char> ();
		
		time = AE.Utils.Miliseconds;

		for (int i=0; i<strChars.Length; i++) {
			char c = strChars [i];
			
			if (!charList.Contains (c))
				charList.Add (c);
		}

		if (debug && Debug.isDebugBuild)
			Debug.LogFormat ("Read Unique Chars. {0} ms.", AE.Utils.Miliseconds - time);

		time = AE.Utils.Miliseconds;
		
		// Width of each index: "abca" has alphabet "abc", and NextPowerOfTwo(3) is 4, so each
		// character takes 2 bits.
		int bitUnit = (int)Mathf.Log (Mathf.NextPowerOfTwo (charList.Count), 2);

		bool[] importantBits = new bool[strChars.Length * bitUnit];

		// Bit j of character i goes to position i*bitUnit+j; for "abca" the indices 0,1,2,0 give
		// bits 00 10 01 00, read low bit first.
		for (int i=0; i<strChars.Length; i++) {

			int index = charList.IndexOf(strChars[i]);

			for(int j=0; j<bitUnit; j++)
				importantBits[i * bitUnit + j]= BitRead(index, j);

		}

		AE.Utils.printFormat ("En2code bits[{0}] : {1}", importantBits.Length, BoolArrayToString(importantBits));

		// Bits fill bytes low bit first, so the "abca" bits become one byte, 4+32 = 36. The index
		// check leaves the unused high bits of a trailing partial byte at zero.
		byte[] words = new byte[Mathf.CeilToInt(importantBits.Length / 8f)];

		for (int i=0; i<words.Length; i++) {

			int word = 0;

			for(int j=0; j<8; j++){
				int index = (i * 8) + j;

				if(index < importantBits.Length && importantBits[index])
					word += (int)Mathf.Pow(2f, j);
			}

			words[i] = (byte)word;
		}

		if (debug && Debug.isDebugBuild)
			Debug.LogFormat ("Create Compressed Text. {0} ms.", AE.Utils.Miliseconds - time);
		
		time = AE.Utils.Miliseconds;

		JSONClass jSON = new JSONClass ();
		
		jSON [key_keys] = new string (charList.ToArray());
		jSON [key_value] = System.Convert.ToBase64String (words);
		jSON [key_string_length] = strChars.Length.ToString ();

		if (debug && Debug.isDebugBuild)
			Debug.LogFormat ("Create JSONObject. {0} ms.", AE.Utils.Miliseconds - time);

		startTime = AE.Utils.Miliseconds - startTime;

		if (debug && Debug.isDebugBuild)
			Debug.LogFormat ("Compression Rate : {0}%, charLen : {2} time : {1} ms.", (int)(100f * ((float)jSON.ToString ().Length / (float)strChars.Length)), startTime, bitUnit);
 
		return jSON;
	}

	public static string UnPackString(JSONClass jc){

		return UnPackString (jc [key_keys].Value, jc [key_value].Value, jc [key_string_length].AsInt);
	}

	public static string UnPackString(string keys, string value, int strLen){

		long startTime = AE.Utils.Miliseconds;

		// An alphabet of one character gives width 0, so no bits are read and every output
		// character is keys[0].
		int bitUnit = (int)Mathf.Log (Mathf.NextPowerOfTwo (keys.Length), 2);
		
		byte[] words = System.Convert.FromBase64String (value);
		
		bool[] importantBits = new bool[words.Length * 8];
		
		for (int i=0; i<words.Length; i++) {
			int word = words[i];
			
			for(int j=0; j<8; j++)
				importantBits[i * 8 + j]= BitRead(word, j);
		}
		
		AE.Utils.printFormat ("Decode bits[{0}] : {1}", importantBits.Length, BoolArrayToString(importantBits));

		// Padding bits in the last byte are ignored because only strLen characters are decoded.
		char[] chars = new char[strLen];
		
		for (int i=0; i<chars.Length; i++) {

			int index = 0;

			for(int j=0; j<bitUnit; j++){
				int bitFlag = i * bitUnit + j;

				if(bitFlag < importantBits.Length && importantBits[bitFlag])
					index += (int)Mathf.Pow(2f, j);
			}
			
			chars [i] = keys[index];
		}
		
		string decodedStr = new string (chars);

		if (debug && Debug.isDebugBuild)
			Debug.LogFormat ("Decmpression time : {0} ms.", AE.Utils.Miliseconds - startTime);

		return decodedStr;
	}
	
	static bool BitRead(int word, int bit) {
		return (word & (1 << bit)) != 0;
	}
	
	static string BoolArrayToString(bool[] arr){
		
		char[] chars = new char[arr.Length];
		
		for (int i=0; i<arr.Length; i++)
			chars [i] = arr [i] ? '1' : '0';
		
		return new string (chars);
	}
}
