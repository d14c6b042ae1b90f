/*
 * Loads CommonTemplate rows from the Resources asset "Config/CommonTemplateByte" into a lazily
 * created static instance and serves them by key and language. The asset holds two row arrays,
 * which msData indexes by key on first use into tables named "english" and "chinese". Lis and Tem
 * choose a table by the current language setting's text, lower-cased, and use "english" when no
 * table has that name. Reload swaps in a new instance whose tables are rebuilt on its first
 * lookup.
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
public class CommonTemplateByte
{
	public CommonTemplate[] data;
	public CommonTemplate[] data_chinese;

	[NonSerialized]
	private Dictionary<string,Dictionary<string,CommonTemplate>> _dataDic;
	private Dictionary<string, Dictionary<string, CommonTemplate>> msData
	{ 
		get
		{
			if(_dataDic == null)
			{
				// Both arrays must be non-null and have unique keys, or ToDictionary throws. Since
				// the field is already set by then, later calls return the dictionary without the
				// table that failed.
				_dataDic = new Dictionary<string, Dictionary<string, CommonTemplate>>();
				_dataDic["english"] = data.ToDictionary((CommonTemplate t)=>t.key+"");
				_dataDic["chinese"] = data_chinese.ToDictionary((CommonTemplate t)=>t.key+"");
			}
			return _dataDic;
		} 
	}
	public Dictionary<string, Dictionary<string, CommonTemplate>> Dic
	{ 
		get
		{
			return msData;
		} 
	}

	static CommonTemplateByte _instance;

	public static CommonTemplateByte Instance
	{
		get
		{
			if(_instance == null)
			{
				Reload("Config/CommonTemplateByte");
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
			_instance = bf.Deserialize(buffer) as CommonTemplateByte;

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
	
	public List<CommonTemplate> Lis(params object[] keys)
	{
		string keystr = "";
		foreach(object o in keys)
		{
			keystr += o + ":";
		}

		List<CommonTemplate> list = new List<CommonTemplate>();
		string lanuageStr = TORVILOR.SettingReader.ScriptableObject.Language.ToString().ToLower();
		Dictionary<string, CommonTemplate> stringsData;
		// The language table replaces "english" as a whole: a row absent from the "chinese" table
		// is not looked up in "english" here, unlike in Tem.
		if(msData.ContainsKey(lanuageStr))
		{
			stringsData = msData[lanuageStr];
		}
		else
		{
			stringsData = msData["english"];
		}
		foreach (CommonTemplate value in stringsData.Values)
		{
			if((value.key+":").StartsWith(keystr))
			{
				list.Add(value);
			}
		}
		return list;
	}

	public CommonTemplate Tem(params object[] keys)
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder(""+keys[0]);

		if (keys.Length > 1)
			for (int i = 1; i < keys.Length; i++)
				sb.Append(":").Append(""+keys[i]);

		string lanuageStr = TORVILOR.SettingReader.ScriptableObject.Language.ToString().ToLower();
		CommonTemplate template;
        // The fallback is per key: when the language table lacks the joined key, the "english"
        // table is tried, and null is returned if neither has it.
        if (msData.ContainsKey(lanuageStr) &&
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
	public class CommonTemplate
	{
		public string key;

        #region MoreGameUI
        public string URL_LIKE_US;
		public string URL_FOR_PARENTS;
		public string URL_PRIVACY_POLICY;
		public string URL_TERMS_OF_USE;
        public string FACEBOOK_APPID;
		public string SAVETO_ALBUM_FOLDER;
		public string PACKAGE_NAME;
		public string DESCRIPTION_NAME;
		public string THIS_APP_ID;
		public string THIS_APP_STORE_URL;
		public string THIS_APP_STORE_URL_LONG;
		public string EMAIL_FEEDBACK;
		public string EMAIL_SHARE;
		public string RATE_TITLE;
		public string RATE_MESSAGE;
		public string RATE_URL;
		public bool RATE_NEW_VERSION_RATE_AGAIN;
		public string URL_MOREGAME_DEF;
        #endregion

        //contest
        public string contest_alter;
        public string contest_email;
    }
}
