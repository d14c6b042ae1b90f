/*
 * Wraps LitJson conversion with error logging, and reads and writes JSON text through LRUManager's
 * file store. The two conversion methods log and return false rather than throw. SaveJson,
 * ReadJson and ReadJsonByString ignore that flag, so failures surface only as log output and null
 * or default values.
 */
using UnityEngine;
using LitJson;
using LBLibraryLRUCache;

public static class JsonTool
{
    //Object 转 Json
    public static bool JsonToString(object json, out string str)
	{
        // Leaves str null when conversion fails, so callers never see a partial result.
        str = null;
        try
        {
            str = JsonMapper.ToJson(json);
            return true;
        }
        catch (System.Exception ex)
        {
			UnityEngine.Debug.LogError("JsonTool:" + ex.Message);
        }
        return false;
    }

    //Json转 Object
    public static bool StringToJson<T>(string str, out T json)
	{
        try
        {
            json = JsonMapper.ToObject<T>(str);
            return true;
        }
        catch (System.Exception ex)
        {
            json = default(T);
			UnityEngine.Debug.LogError("JsonTool:" + ex.Message);
        }
        return false;
    }

    public static void SaveJson(string _fileName, object _obj)
	{
		Debug.Log("SaveJson  " + _fileName);
        string str = string.Empty;
        // If conversion fails, str is null when it is handed to WriteFile.
        JsonToString(_obj, out str);

        LRUManager.Instance.WriteFile(_fileName, str);
    }

    public static T ReadJson<T>(string _fileName)
    {
        Debug.Log("ReadJson  " + _fileName);
        string str = LRUManager.Instance.ReadFileString(_fileName);

        Debug.Log(_fileName + "  " + str);
        return ReadJsonByString<T>(str);
    }

    public static T ReadJsonByString<T>(string str)
	{
		T obj;
		
		// On a parse failure this yields default(T): null for a class, 0 for an int.
		StringToJson<T>(str, out obj);
		return obj;
    }
}
