/*
 * Loads a binary-serialized table of sub-theme rows from a Resources asset as a lazily created
 * singleton. It indexes the rows by key under an "english" bucket. Lis returns every row whose key
 * starts with the given colon-joined keys, and Tem returns one exact match. Both use the current
 * settings language and fall back to the english bucket.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using UnityEngine;
using TORVILOR;

[System.Serializable]
public class SubThemeTemplateByte
{
	public SubThemeTemplate[] data;

	/// <summary>
	/// Excluded from serialization, so after deserializing it is null and is rebuilt on first
	/// access.
	/// </summary>
	[System.NonSerialized]
	private Dictionary<string, Dictionary<string, SubThemeTemplate>> _dataDic;
	
	private System.Collections.Generic.Dictionary<string, Dictionary<string, SubThemeTemplate>> msData{
		get{
			if(_dataDic == null){
				_dataDic = new Dictionary<string, System.Collections.Generic.Dictionary<string, SubThemeTemplate>>();
				// Built on first access from data; ToDictionary throws on a repeated key or a null
				// key.
				_dataDic["english"] = data.ToDictionary(t=>t.key.ToString());
			}
			return _dataDic;
		}
	}

	public System.Collections.Generic.Dictionary<string, Dictionary<string, SubThemeTemplate>> Dic{
		get{
			return msData;
		}
	}
	
	private static SubThemeTemplateByte _instance;
	
	public static SubThemeTemplateByte Instance {
		get {
			// If Reload fails, _instance stays null, so each later access tries the load again and
			// logs again.
			if (_instance == null) {
				Reload( "Config/SubThemeTemplateByte" );
			}
			return _instance;
		}
	}
	
	public static void Reload( string path )
	{
		if( string.IsNullOrEmpty( path ) )
		{
			Debug.LogError( "Error Empty Path" );
			return;
		}
		var textAsset = Resources.Load<TextAsset>( path );
		if( textAsset )
		{
			// The as cast gives null when the stream holds some other type, which leads to the
			// format error below.
			_instance = new BinaryFormatter().Deserialize( new MemoryStream( textAsset.bytes ) ) as SubThemeTemplateByte;
			if( _instance == null )
			{
				Debug.LogError( path + " format not RIGHT!" );
			}
		}
		else
		{
			Debug.LogError( path + " not be FOUND!" );
		}
		
	}

	public System.Collections.Generic.List<SubThemeTemplate> Lis(params object[] keys)
	{
		// Builds a prefix that ends in a colon; for keys (3) it is "3:". With no keys it is "",
		// which matches every row.
		string keyString = "";
		foreach (var item in keys)
		{
			keyString += item.ToString() + ":";
		}
		
		List<SubThemeTemplate> reDatas = new List<SubThemeTemplate>();

		// The language enum name is lowercased, for example English to "english", to match the
		// bucket names.
		string lanuage = IScriptableObjectReader<SettingReader, SettingAsset>.ScriptableObject.Language.ToString().ToLower();
		Dictionary<string, SubThemeTemplate> languageData;
		if(Dic.ContainsKey(lanuage)){
			languageData = Dic[lanuage];
		}else{
			languageData = Dic["english"];
		}
		
		foreach (var item in languageData.Values)
		{
			// Adding ":" to the row key matches whole segments: for prefix "3:", rows "3" and
			// "3:1" match, but "31:2" does not.
			if ((item.key + ":").StartsWith(keyString))
			{
				reDatas.Add(item);
			}
		}
		return reDatas;
	}

	public SubThemeTemplate Tem(params object[] keys)
	{
		// Joins the keys with ":" for an exact match, so (3, 1) gives "3:1". An empty keys array
		// throws here.
		var keyBuilder = new StringBuilder(keys[0].ToString());
		
		if (keys.Length > 1)
		{
			for (int i = 1; i < keys.Length; ++i)
			{
				keyBuilder.Append(":").Append(keys[i].ToString());
			}
		}
		
		string lanuage = IScriptableObjectReader<SettingReader, SettingAsset>.ScriptableObject.Language.ToString().ToLower();
		SubThemeTemplate detail;	
		// Tries the current language first, then english, and returns null if neither has the key.
		if (Dic.ContainsKey(lanuage) && Dic[lanuage].TryGetValue(keyBuilder.ToString(), out detail)){
			return detail;
		}
		else if (Dic["english"].TryGetValue(keyBuilder.ToString(), out detail))
		{
			return detail;
		}
		return null;
		
	}

	[System.Serializable]
	public class SubThemeTemplate
	{
		public string key;
		public int sort;
		public string remark;
		public int pageType;
		public string sortIconPath;
		public string name;
		public string artistKey;
		public int popupType;
		public string iconPath;
		public int lockType;
		public int versionThemeShow;
		public string productID;
		public float discount;
	}
}
