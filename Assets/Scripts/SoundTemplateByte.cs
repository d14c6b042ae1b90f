/*
 * Loads SoundTemplate rows from the Resources asset "Config/SoundTemplateByte" with
 * BinaryFormatter into a static instance created on first access to Instance. On first lookup the
 * rows are indexed by key into a table named "english", the only one built here. The language
 * check in Lis and Tem therefore always ends on that table. Tem finds one row by exact
 * colon-joined key, and Lis gathers the rows sharing a colon-joined prefix.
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
public class SoundTemplateByte
{
	public SoundTemplate[] data;

	[NonSerialized]
	private Dictionary<string,Dictionary<string,SoundTemplate>> _dataDic;
	private Dictionary<string, Dictionary<string, SoundTemplate>> msData
	{ 
		get
		{
			if(_dataDic == null)
			{
				_dataDic = new Dictionary<string, Dictionary<string, SoundTemplate>>();
				// ToDictionary throws on a null array or on two rows with one key; a null key is
				// turned into "".
				_dataDic["english"] = data.ToDictionary((SoundTemplate t)=>t.key+"");
			}
			return _dataDic;
		} 
	}
	public Dictionary<string, Dictionary<string, SoundTemplate>> Dic
	{ 
		get
		{
			return msData;
		} 
	}

	static SoundTemplateByte _instance;

	public static SoundTemplateByte Instance
	{
		get
		{
			if(_instance == null)
			{
				Reload("Config/SoundTemplateByte");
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
			// The whole asset is read into memory before deserialization. A stream that is not a
			// valid BinaryFormatter payload makes Deserialize throw rather than reach the null
			// check.
			MemoryStream buffer = new MemoryStream(text.bytes);
			_instance = bf.Deserialize(buffer) as SoundTemplateByte;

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
	
	public List<SoundTemplate> Lis(params object[] keys)
	{
		// Each key gets a trailing ':', e.g. keys ("step", 2) give "step:2:"; a null key
		// contributes only the ':'.
		string keystr = "";
		foreach(object o in keys)
		{
			keystr += o + ":";
		}

		List<SoundTemplate> list = new List<SoundTemplate>();
		string lanuageStr = TORVILOR.SettingReader.ScriptableObject.Language.ToString().ToLower();
		Dictionary<string, SoundTemplate> stringsData;
		if(msData.ContainsKey(lanuageStr))
		{
			stringsData = msData[lanuageStr];
		}
		else
		{
			stringsData = msData["english"];
		}
		foreach (SoundTemplate value in stringsData.Values)
		{
			if((value.key+":").StartsWith(keystr))
			{
				list.Add(value);
			}
		}
		return list;
	}

	public SoundTemplate Tem(params object[] keys)
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder(""+keys[0]);

		if (keys.Length > 1)
			for (int i = 1; i < keys.Length; i++)
				sb.Append(":").Append(""+keys[i]);

		string lanuageStr = TORVILOR.SettingReader.ScriptableObject.Language.ToString().ToLower();
		SoundTemplate template;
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
	public class SoundTemplate
	{
		public string key;
		public string remark;
		public string PlayMode;
		public string MutexSoundID;
		public string MutexAndStopSoundID;
		public string Name;
		public float Delay;
		public bool IsLoop;
		public float Volume;
	}
}
