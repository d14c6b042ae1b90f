/*
 * Keeps a list of strings as JSON in one file, dataRes.cfg, whose folder depends on whether the
 * setting asset says to load from asset bundles. Every public change reads the whole file, edits
 * the list and writes it all back, so the file itself holds the state. The listData field is only
 * created in Init, and none of these methods read or write it. ReadListData returns null when the
 * file does not exist.
 */
using AssetBundleBrowser;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using TORVILOR;
using LitJson;

public class SaveDataManager : MonoSingleton<SaveDataManager>
{
    public List<string> listData;
    protected override void Init()
    {
        base.Init();
        listData = new List<string>();
    }
    /// <summary>
    /// When not loading from asset bundles, the file sits under Application.dataPath in
    /// [UnpackedResources]; otherwise it sits in persistent data under AssetBundle and the
    /// lowercased game name.
    /// </summary>
    public string GetDataResourcePath()
    {
        if (!IScriptableObjectReader<SettingReader, SettingAsset>.ScriptableObject.isLoadFromAssetBundle)
            return Application.dataPath + "/[UnpackedResources]/" + "dataRes.cfg";
        return Platform.PERSISTENT_DATA_PATH + "/" + "AssetBundle/" + IScriptableObjectReader<SettingReader, SettingAsset>.ScriptableObject.GameName.ToLower() + "/" + "dataRes.cfg";
    }

    /// <summary>
    /// On a serialization error the error is logged, str stays null and false is returned.
    /// </summary>
    private bool JsonToString(object json, out string str)
    {
        str = null;
        try
        {
            str = JsonMapper.ToJson(json);
            return true;
        }
        catch (System.Exception e)
        {
            Debug.LogError("SaveDataManager:" + e.Message);
        }
        return false;
    }

    /// <summary>
    /// The raw text is printed to the log before parsing. On failure json is default(T), which is
    /// null for a list.
    /// </summary>
    private bool StringToJson<T>(string str, out T json)
    {
        try
        {
            print(str);
            json = JsonMapper.ToObject<T>(str);
            return true;
        }
        catch (System.Exception e)
        {
            json = default(T);
            Debug.LogError("SaveDataManager:" + e.Message);
        }
        return false;
    }

    /// <summary>
    /// FileMode.Create truncates an existing file, so afterward the file holds exactly the new
    /// JSON, encoded with Encoding.Default.
    /// </summary>
    private void SaveJson(object obj)
    {
        FileStream fileStream = new FileStream(GetDataResourcePath(), FileMode.Create);
        string jsonString = string.Empty;
        JsonToString(obj, out jsonString);
        byte[] bytes = Encoding.Default.GetBytes(jsonString);
        fileStream.Write(bytes, 0, bytes.Length);
        fileStream.Flush();
        fileStream.Close();
    }

    private T ReadJson<T>()
    {
        // The whole file is read on every call, and a parse error is logged and gives default(T).
        string jsonString = File.ReadAllText(GetDataResourcePath());
        T json;
        StringToJson<T>(jsonString, out json);
        return json;
    }

    /// <summary>
    /// The new string goes at the end; if the file does not exist yet, or cannot be read, it is
    /// written holding just this one entry.
    /// </summary>
    public void SaveListData(string param)
    {
        List<string> _listData = new List<string>();
        if (File.Exists(GetDataResourcePath()))
            _listData = ReadJson<List<string>>() ?? _listData;
        _listData.Add(param);
        SaveJson(_listData);
    }

    /// <summary>
    /// 删除所有数据
    /// </summary>
    public void DeleteAllListData()
    {
        List<string> _listData = new List<string>();
        if (File.Exists(GetDataResourcePath()))
            _listData = ReadJson<List<string>>() ?? _listData;
        // Nothing is written when the list is already empty, so a missing file stays missing.
        if (_listData.Count > 0)
        {
            _listData.Clear();
            SaveJson(_listData);
        }
    }

    /// <summary>
    /// 删除列表中的最后一个数据
    /// </summary>
    public void DeleteLastListData()
    {
        List<string> _listData = new List<string>();
        if (File.Exists(GetDataResourcePath()))
            _listData = ReadJson<List<string>>() ?? _listData;
        if (_listData.Count > 0)
        {
            _listData.RemoveAt(_listData.Count-1);
            SaveJson(_listData);
        }
    }
    /// <summary>
    /// 删除列表中的第一个数据
    /// </summary>
    public void DeleteFirstListData()
    {
        List<string> _listData = new List<string>();
        if (File.Exists(GetDataResourcePath()))
            _listData = ReadJson<List<string>>() ?? _listData;
        if (_listData.Count > 0)
        {
            _listData.RemoveAt(0);
            SaveJson(_listData);
        }
    }

    /// <summary>
    /// 删除列表中指定位置的数据
    /// </summary>
    public void DeleteIndexListData(int index)
    {
        List<string> _listData = new List<string>();
        if (File.Exists(GetDataResourcePath()))
            _listData = ReadJson<List<string>>() ?? _listData;
        if (_listData.Count > 0)
        {
            // index must be within the stored list; otherwise RemoveAt throws
            // ArgumentOutOfRangeException before anything is written.
            _listData.RemoveAt(index);
            SaveJson(_listData);
        }
    }

    /// <summary>
    /// 读取本地数据
    /// </summary>
    public List<string> ReadListData()
    {
        // A fresh list is read from disk on each call, so changing the returned list does not
        // change the file.
        if (File.Exists(GetDataResourcePath()))
            return ReadJson<List<string>>();
        return null;
    }
}
