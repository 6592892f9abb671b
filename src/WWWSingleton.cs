using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// WWWSingleton. Loads images by url. Only local files (a path or a file:// url) can be had here;
/// any other url calls back with null.
/// </summary>
public class WWWSingleton : MonoBehaviour
{
	private static WWWSingleton _instance;
	public static WWWSingleton Instance
	{
		get{
			if(WWWSingleton._instance == null)
			{
				GameObject go = new GameObject("WWWSingleton");
				GameObject.DontDestroyOnLoad(go);
				WWWSingleton._instance = go.AddComponent<WWWSingleton>();
			}
			return WWWSingleton._instance;
		}
	}

	public void RunRequestGetTexture(string url, Action<Texture2D> callback)
	{
		StartCoroutine(GetTexture(url, callback));
	}

	IEnumerator GetTexture(string url, Action<Texture2D> callback)
	{
		yield return null;

		string path = url;
		if(!string.IsNullOrEmpty(url) && url.StartsWith("file://"))
		{
			path = new Uri(url).LocalPath;
		}
		else if(!string.IsNullOrEmpty(url) && url.Contains("://"))
		{
			path = null;
		}

		Texture2D texture = null;
		if(!string.IsNullOrEmpty(path) && File.Exists(path))
		{
			texture = new Texture2D(2, 2);
			texture.name = Path.GetFileNameWithoutExtension(path);
			if(!texture.LoadImage(File.ReadAllBytes(path)))
			{
				texture = null;
			}
		}
		else
		{
			Debug.LogWarning("[WWWSingleton] [RunRequestGetTexture] Cannot load ["+url+"]");
		}

		callback(texture);
	}
}
