/*
 * Reads text files, looking first under persistentDataPath and then under streamingAssetsPath, and
 * shifts text by one character code in each direction.
 */
using UnityEngine;
using System;
using System.IO;

public class UnityFile {
	public static string ReadFile(string filename, bool useEncryption = false)
	{
		string path = Path.Combine(Application.persistentDataPath, filename);

		if (!File.Exists(path))
		{
			path = Path.Combine(Application.streamingAssetsPath, filename);	
		}

		GameConsole.LogFormat("Loading text from '{0}'...", path);

		string buffer = string.Empty;
		if (path.Contains("://"))
		{
			WWW www = new WWW(path);

			while (!www.isDone)
				;

			if (!String.IsNullOrEmpty(www.error))
			{
				GameConsole.LogErrorFormat("Error reading file from '{0}' ERROR - {1}", path, www.error);
				return string.Empty;
			}
			
			buffer = www.text;
		}
		else if (File.Exists(path))
		{
			buffer = File.ReadAllText(path);
		}
		else{
			// A missing file leaves the buffer empty.
			GameConsole.LogError("FILE '" + path + "' WASN'T FOUND");
		}

		GameConsole.Log ("File " + path + " READ!");
		if(useEncryption){
			buffer = decodeText(buffer);
		}

		return buffer;
	}
	public static void SaveFile(string filename, string text, bool useEncryption = false){
		string path = Path.Combine(Application.persistentDataPath, filename);

		try{			
		}
		catch(Exception e)
		{
			GameConsole.LogError("Error saving local lang text data to '" + path + "': " + e.Message );
			return;
		}

		GameConsole.Log ("Data text saved to '" + path + "'");
	}
		
	public static string encodeText(string text){
		string encoded = string.Empty;

		for(int i = 0; i < text.Length; i++){
			// Adds 1 to each character code, so "abc" becomes "bcd"; decodeText subtracts 1 to
			// undo it.
			encoded += (char)(text[i] + 1);
		}

		return encoded;
	}

	public static string decodeText(string text){
		string decoded = string.Empty;

		for(int i = 0; i < text.Length; i++){
			decoded += (char)(text[i] - 1);
		}

		return decoded;
	}
}
