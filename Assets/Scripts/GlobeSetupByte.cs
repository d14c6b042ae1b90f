/*
 * Loads GlobeSetup rows, each a key with a value and a remark, from the Resources asset
 * "Config/GlobeSetupByte" into a lazily created static instance. On first lookup msData indexes
 * the rows by key into a table named "english", the only table built here, so every language
 * setting reads it. Tem returns the row whose key equals the colon-joined arguments, or null. Lis
 * returns all rows under a colon-joined key prefix.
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
public class GlobeSetupByte
{
	public GlobeSetup[] data;

	[NonSerialized]
	private Dictionary<string,Dictionary<string,GlobeSetup>> _dataDic;
	private Dictionary<string, Dictionary<string, GlobeSetup>> msData
	{ 
		get
		{
			if(_dataDic == null)
			{
				_dataDic = new Dictionary<string, Dictionary<string, GlobeSetup>>();
				_dataDic["english"] = data.ToDictionary((GlobeSetup t)=>t.key+"");
			}
			return _dataDic;
		} 
	}
	/// <summary>
	/// Returns the cached tables themselves, so changes a caller makes to them are seen by Lis and
	/// Tem.
	/// </summary>
	public Dictionary<string, Dictionary<string, GlobeSetup>> Dic
	{ 
		get
		{
			return msData;
		} 
	}

	static GlobeSetupByte _instance;

	public static GlobeSetupByte Instance
	{
		get
		{
			// Only a null instance triggers loading; after a failed load each access retries and
			// returns null.
			if(_instance == null)
			{
				Reload("Config/GlobeSetupByte");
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
			_instance = bf.Deserialize(buffer) as GlobeSetupByte;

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
	
	public List<GlobeSetup> Lis(params object[] keys)
	{
		string keystr = "";
		foreach(object o in keys)
		{
			keystr += o + ":";
		}

		List<GlobeSetup> list = new List<GlobeSetup>();
		string lanuageStr = TORVILOR.SettingReader.ScriptableObject.Language.ToString().ToLower();
		Dictionary<string, GlobeSetup> stringsData;
		if(msData.ContainsKey(lanuageStr))
		{
			stringsData = msData[lanuageStr];
		}
		else
		{
			stringsData = msData["english"];
		}
		foreach (GlobeSetup value in stringsData.Values)
		{
			if((value.key+":").StartsWith(keystr))
			{
				list.Add(value);
			}
		}
		return list;
	}

	public GlobeSetup Tem(params object[] keys)
	{
		// Keys are joined with ':' through their string forms, so Tem(5) and Tem("5") find the
		// same row.
		System.Text.StringBuilder sb = new System.Text.StringBuilder(""+keys[0]);

		if (keys.Length > 1)
			for (int i = 1; i < keys.Length; i++)
				sb.Append(":").Append(""+keys[i]);

		string lanuageStr = TORVILOR.SettingReader.ScriptableObject.Language.ToString().ToLower();
		GlobeSetup template;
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
	public class GlobeSetup
	{
		public string key;
		public string value;
		public string remark;
	}
}
