using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// TextUtil. Serves the game's texts from Resources/texts (a JSON object key → text).
/// </summary>
public class TextUtil : MonoBehaviour
{
	private Dictionary<string, string> _texts;

	private static TextUtil _instance;
	public static TextUtil Instance
	{
		get{
			if(TextUtil._instance == null)
			{
				GameObject go = new GameObject("TextUtil");
				GameObject.DontDestroyOnLoad(go);
				TextUtil._instance = go.AddComponent<TextUtil>();
			}
			return TextUtil._instance;
		}
	}

	/// <summary>
	/// A missing key returns the key itself.
	/// </summary>
	public string GetText(string key)
	{
		if(_texts == null)
		{
			TextAsset texts_data = Resources.Load("texts") as TextAsset;
			_texts = JsonSerializer.Deserialize<Dictionary<string, string>>(texts_data.text);
		}

		if(_texts.ContainsKey(key))
		{
			return _texts[key];
		}
		return key;
	}
}
