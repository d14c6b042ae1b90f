/*
 * Forwards interstitial locations and ad switch tags to a static Java class on Android, using
 * fixed action codes and one string parameter per call.
 */
using UnityEngine;

namespace TORVILOR
{
public static class WJAdUtils 
{
    //chartboost location
	public enum ChartboostLevel  {
		LEVEL_START_UP = 0, 		//游戏启动页面
		LEVEL_CLICK_PLAY_BUTTON = 1,
		LEVEL_RESUME = 2,		 	//android游戏从后台切换到前台 ， IOS游戏重启 都会显示
		LEVEL_PICTURE = 3, 		 	//进入拍照页面显示
		LEVEL_LOADING_IN_GAME = 4,  //进场景显示
		LEVEL_LOADING_OUT_GAME = 5, //出场景显示
	};
    
    //只弹出loading界面，不弹出其他界面
	public static bool IOSInGameEnabled = false;

	/**
    * 供相应的native层获取, 在native层固定ACTION.
    */
    public const int ACTION_VOID_SHOW_CHARTBOOST = 2000;
    public const int ACTION_VOID_SET_AD_SWITCH = 2100;

	//原生层调用
	public static void ShowChartboost(ChartboostLevel location)
	{
		// The location is sent as its enum number, e.g. LEVEL_RESUME becomes "2".
		CallAction_Void(ACTION_VOID_SHOW_CHARTBOOST, ((int)location).ToString());
	}

    public static void SetAdSwitch(string switchTag)
    {
        CallAction_Void(ACTION_VOID_SET_AD_SWITCH, switchTag);
    }

    static void CallAction_Void(int actiontype, string param = "")
    {
        // A new proxy is built for every call.
        using (AndroidJavaClass acl = new AndroidJavaClass("com.torvilor.jni.AdUtils"))
            acl.CallStatic("android_call_action_void", actiontype, param);
    }
}
}
