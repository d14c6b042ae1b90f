/*
 * Loads ArtistTemplate rows from the Resources asset "Config/ArtistTemplateByte" into a lazily
 * created static instance, then serves them by key. Reload deserializes the asset with
 * BinaryFormatter and replaces the instance. On first use, msData turns the row array into a
 * key-indexed table named "english". Lis and Tem both pick the table named by the current language
 * setting, lower-cased, and use "english" when none has that name; "english" is the only table
 * built here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;
using UnityEngine.Assertions;
using TORVILOR;

[Serializable]
public class ArtistTemplateByte
{
	public ArtistTemplate[] data;

	[NonSerialized]
	private Dictionary<string,Dictionary<string,ArtistTemplate>> _dataDic;
	private Dictionary<string, Dictionary<string, ArtistTemplate>> msData
	{ 
		get
		{
			if(_dataDic == null)
			{
				_dataDic = new Dictionary<string, Dictionary<string, ArtistTemplate>>();
				_dataDic["english"] = data.ToDictionary((ArtistTemplate t)=>t.key+"");
			}
			return _dataDic;
		} 
	}
	public Dictionary<string, Dictionary<string, ArtistTemplate>> Dic
	{ 
		get
		{
			return msData;
		} 
	}

	static ArtistTemplateByte _instance;

	public static ArtistTemplateByte Instance
	{
		get
		{
			if(_instance == null)
			{
				Reload("Config/ArtistTemplateByte");
			}

			return _instance;
		}
	}

	public static void Reload(string path)
	{
		if (string.IsNullOrEmpty(path))
		{
			Debug.LogError("Error Empty Path");
			return;
		}

		TextAsset text = Resources.Load<TextAsset>(path);

		if (text)
		{
			BinaryFormatter bf = new BinaryFormatter();
			MemoryStream buffer = new MemoryStream(text.bytes);
			_instance = bf.Deserialize(buffer) as ArtistTemplateByte;

			if (_instance == null)
			{
				Debug.LogError(path + " format not RIGHT!");
				return;
			}
		}
		else
		{
			Debug.LogError(path + " not be FOUND!");
		}
	}
	
	public List<ArtistTemplate> Lis(params object[] keys)
	{
		string keystr = "";
		foreach(object o in keys)
		{
			keystr += o + ":";
		}

		List<ArtistTemplate> list = new List<ArtistTemplate>();
		string lanuageStr = TORVILOR.SettingReader.ScriptableObject.Language.ToString().ToLower();
		Dictionary<string, ArtistTemplate> stringsData;
		if(msData.ContainsKey(lanuageStr))
		{
			stringsData = msData[lanuageStr];
		}
		else
		{
			stringsData = msData["english"];
		}
		foreach (ArtistTemplate value in stringsData.Values)
		{
			// Appending ':' to the key makes the match stop at segment borders. Keys ("a", 3) form
			// "a:3:", which matches rows keyed "a:3" and "a:3:1" but not "a:30". With no keys the
			// prefix is "" and every row is returned.
			if((value.key+":").StartsWith(keystr))
			{
				list.Add(value);
			}
		}
		return list;
	}

	public ArtistTemplate Tem(params object[] keys)
	{
		// keys[0] is read unconditionally, so a call with no keys throws IndexOutOfRangeException;
		// ("a", 3) forms exactly "a:3" with no trailing colon.
		System.Text.StringBuilder sb = new System.Text.StringBuilder(""+keys[0]);

		if (keys.Length > 1)
			for (int i = 1; i < keys.Length; i++)
				sb.Append(":").Append(""+keys[i]);

		string lanuageStr = TORVILOR.SettingReader.ScriptableObject.Language.ToString().ToLower();
		ArtistTemplate template;
		if(msData.ContainsKey(lanuageStr) &&
			msData[lanuageStr].TryGetValue(sb.ToString(), out template))
		{
			return template;
		}
		else if(msData["english"].TryGetValue(sb.ToString(), out template))
		{
			return template;
		}
		return null;
	}

		
	[Serializable]
	public class ArtistTemplate
	{
		public string key;
		public int sort;
		public string iconName;
		public string iconPath;
		public int iconType;
		public int lockType;
		public int versionPicShow;
		public string productID;
		public string subThemeID;
	}
}
