/*
 * Answers per-channel feature switches on Android by asking a static Java class for a string by
 * fixed action code. Boolean switches are true only for an exact "Y" reply, while the language and
 * notch width are parsed from the reply. One switch depends on another: forcing free items is
 * checked only when the store is not allowed.
 */
using UnityEngine;

namespace TORVILOR
{
/// <summary>
/// 备注，其他导出到原生层的方法放到对应的类中，避免当前类过于庞大
/// </summary>
public static class WJChannelUtils 
{
    /*
     * 获取字符串类型的方法
     */
    public const int ACTION_RETURN_STR_IS_ALLOW_STORE = 1000;
    /// <summary>
    /// Codes are grouped by hundreds by topic; each value is passed to Java unchanged, so it has to
    /// match the code the Java side answers.
    /// </summary>
    public const int ACTION_RETURN_STR_IS_OPEN_STORE_ON_NETWORK_ERROR = 1001;
    public const int ACTION_RETURN_STR_IS_ALLOW_IAP_REMOVE_ADS = 1002;

    public const int ACTION_RETURN_STR_IS_ALLOW_INFO = 1101;
    public const int ACTION_RETURN_STR_IS_ALLOW_LIKEUS = 1102;
    public const int ACTION_RETURN_STR_IS_ALLOW_CONTACTUS = 1103;
    public const int ACTION_RETURN_STR_IS_ALLOW_RATEUS = 1104;
    public const int ACTION_RETURN_STR_IS_ITEM_SWITCH_REDEEMCODE = 1105;
    public const int ACTION_RETURN_STR_IS_ALLOW_READ_BTN = 1106;
    public const int ACTION_RETURN_STR_IS_ALLOW_MOREGAME = 1107;
    public const int ACTION_RETURN_STR_IS_ALLOW_FORPARENT = 1108;
    public const int ACTION_RETURN_STR_IS_NEED_CHECK_SIGNATURE = 1201;

    public const int ACTION_RETURN_STR_IS_ALL_ITEM_CAN_GETFREE_UNLOCK = 1301;
    public const int ACTION_RETURN_STR_IS_ENABLE_GETFREE_UNLOCK_GAME = 1302;
    public const int ACTION_RETURN_STR_IS_FORCE_GETFREE_ITEM = 1303;

    public const int ACTION_RETURN_STR_GET_SYSTEM_LANGUAGE = 1402;

    public const int ACTION_RETURN_STR_IS_NOTCHSCREEN = 1501;
    public const int ACTION_RETURN_STR_GET_NOTCH_WIDTH = 1502;
		
	private static string CallAction_RetStr(int actiontype, string param = "")
	{
        // A new AndroidJavaClass proxy is built per call, and the Java static runs synchronously.
        using (AndroidJavaClass acl = new AndroidJavaClass("com.torvilor.jni.ChannelUtils"))
            return acl.CallStatic<string>("android_call_action_return_string", actiontype, param);
	}
		
	private static bool CallAction_RetBool(int actiontype, string param = "")
	{
		// Only the exact reply "Y" gives true; null, empty or "y" give false.
		string r = CallAction_RetStr(actiontype, "");
		if ("Y".Equals(r)) {
			return true;
		}
		return false;
	}

    /// <summary>
    /// Each switch is a fresh native query; nothing is cached, so repeated calls cross to Java each
    /// time.
    /// </summary>
    public static bool IsAllowStore() {
        return CallAction_RetBool(ACTION_RETURN_STR_IS_ALLOW_STORE, "");
    }
    public static bool IsOpenStoreOnNetWorkError() { 
        return CallAction_RetBool(ACTION_RETURN_STR_IS_OPEN_STORE_ON_NETWORK_ERROR, "");
    }
    public static bool IsAllowIapRemoveAds() {
        return CallAction_RetBool(ACTION_RETURN_STR_IS_ALLOW_IAP_REMOVE_ADS, "");
    }

    public static bool IsAllowInfo() {
		return CallAction_RetBool(ACTION_RETURN_STR_IS_ALLOW_INFO, "");
    }
    public static bool IsAllowLikeUs() {
        return CallAction_RetBool(ACTION_RETURN_STR_IS_ALLOW_LIKEUS, "");
    }
    public static bool IsAllowContactUs() {
        return CallAction_RetBool(ACTION_RETURN_STR_IS_ALLOW_CONTACTUS, "");
    }
    public static bool IsAllowRateUs() {
        return CallAction_RetBool(ACTION_RETURN_STR_IS_ALLOW_RATEUS, "");
    }
    public static bool IsItemSwitchRedeemCode() {
        return CallAction_RetBool(ACTION_RETURN_STR_IS_ITEM_SWITCH_REDEEMCODE, "");
    }
    public static bool IsAllowReadBtn() {
		return CallAction_RetBool(ACTION_RETURN_STR_IS_ALLOW_READ_BTN, "");
    }
    public static bool IsAllowMoreGame() {
        //moregame功能不再保留
        return false;
    }
    public static bool IsAllowForParent() {
        return CallAction_RetBool(ACTION_RETURN_STR_IS_ALLOW_FORPARENT, "");
    }
    
    public static bool IsNeedCheckSignature() {
        return CallAction_RetBool(ACTION_RETURN_STR_IS_NEED_CHECK_SIGNATURE, "");
    }
    
    public static bool IsAllItemCanGetFreeUnlock() { 
        return CallAction_RetBool(ACTION_RETURN_STR_IS_ALL_ITEM_CAN_GETFREE_UNLOCK, "");
    }
    public static bool IsEnableGetFreeUnlockGame() { 
        return CallAction_RetBool(ACTION_RETURN_STR_IS_ENABLE_GETFREE_UNLOCK_GAME, "");
    }
    public static bool IsForceGetFreeItem() { 
        // IsAllowStore is asked first; action 1303 is queried only when it returns false, so store
        // channels never reach the second call.
        if (IsAllowStore()) {
            return false;
        } else {
            //应用商店渠道强制免费获得功能停用
            return CallAction_RetBool(ACTION_RETURN_STR_IS_FORCE_GETFREE_ITEM, "");
        }
    }

    public static SystemLanguage GetLanguageByChannel() {
        // A channel reply of "chinese" or "english" wins; any other reply falls back to the device
        // language.
        string channel_lang = CallAction_RetStr(ACTION_RETURN_STR_GET_SYSTEM_LANGUAGE, "");
        if (channel_lang == "chinese") {
            return SystemLanguage.Chinese;
        } else if (channel_lang == "english") {
            return SystemLanguage.English;
        }
        SystemLanguage lang = Application.systemLanguage;
        // All Chinese variants collapse to Chinese and every other language to English, so the
        // result is always one of the two; e.g. Japanese gives English.
        if (lang == SystemLanguage.Chinese || lang == SystemLanguage.ChineseSimplified || lang == SystemLanguage.ChineseTraditional) {
            lang = SystemLanguage.Chinese;
        } else {
            lang = SystemLanguage.English;
        }
        return lang;
    }

    public static bool IsNotchScreen()
    {
        return CallAction_RetBool(ACTION_RETURN_STR_IS_NOTCHSCREEN, "");
    }

    //获取刘海屏yoke宽度,像素
    public static int GetNotchWidth()
    {
        // The reply is parsed as an integer pixel width; null, empty or non-numeric text gives 0,
        // while a negative number is returned unchanged.
        string strWidth = CallAction_RetStr(ACTION_RETURN_STR_GET_NOTCH_WIDTH, "");
        int width = 0;
        if (int.TryParse(strWidth, out width))
        {
            return width;
        }

        return 0;
    }
}
}
