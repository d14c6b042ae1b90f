/*
 * Stores a designer-filled list of remark, key and value entries for a scene and looks up values
 * by key, either as stored text or parsed as a float.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

[System.Serializable]
public class SceneVariable
{
    [Tooltip("备注，方便理解该配置的意思，可以使用中文")]
    public string Remark = ""; //配置参数备注

    [Tooltip("程序用Key值，定义时请跟程序商量")]
    public string Key = ""; //配置的Key值

    [Tooltip("具体数值，可以使用小数")]
    public string Value = ""; //配置的Value值
}

public class SceneVariables : MonoBehaviour
{
    [Tooltip("配置列表，需要添加时，请在下放的Size中添加数值，就会产生新的可配置项目")]
    public List<SceneVariable> SceneVariablesList = new List<SceneVariable>();

    /// <summary>
    /// 通过Key值获取场景配置的字符串类型
    /// </summary>
    /// <param name="key">Key值</param>
    /// <returns></returns>
    public string GetValueStringByKey(string key)
    {
        // Keys are compared exactly, and the first matching entry wins when keys repeat.
        foreach (SceneVariable sceneVariable in SceneVariablesList)
        {
            if(key == sceneVariable.Key)
            {
                return sceneVariable.Value;
            }            
        }
        // A missing key yields the text -1, which the float getter reads as -1.
        return "-1";
    }

    /// <summary>
    /// 通过Key值获取场景配置的Float类型
    /// </summary>
    /// <param name="key">Key值</param>
    /// <returns></returns>
    public float GetValueFloatByKey(string key)
    {
        // Invariant culture makes a dot the decimal separator. A value that is not a number makes
        // float.Parse throw.
        return float.Parse(GetValueStringByKey(key), CultureInfo.InvariantCulture);
    }
}
