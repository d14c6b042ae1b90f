/*
 * Sends cross-promotion ad reports. ReportAd builds a ReportRequestModel stamped with the device's
 * local time and zone, serializes it with JsonUtility and yields on Requests.RequestInfo. Resend
 * posts an already serialized body to the same endpoint.
 */
using com.force.json;
using TORVILOR;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace MoreGame
{
  public class Report
  {
    public static IEnumerator ReportAd(string appKey, string udid, string appId, string promoteAppId, string deviceType, string channel, string version,
      string actionType, string adSource, string adShowType, string pictureId, string adLocation)
    {
      // "yyyy-MM-dd HH:mm:ss" uses the 24-hour clock, and "zzz" gives the zone offset as sign,
      // hours and minutes, such as +08:00.
      var json = JsonUtility.ToJson(new ReportRequestModel
      {
        udid = udid,
        appId = appId,
        promoteAppId = promoteAppId,
        deviceType = deviceType,
        channel = channel,
        version = version,
        actionType = actionType,
        adSource = adSource,
        adShowType = adShowType,
        pictureId = pictureId,
        adLocation = adLocation,
        localTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
        localTimeZone = DateTime.Now.ToString("zzz"),
      });
      var url = "http://track.example/v2/promo";
      yield return Requests.RequestInfo<ReportResponseModel>(url, json, null, appKey);
    }

    /// <summary>
    /// Posts data unchanged, so a body built earlier can be sent again with the same appKey.
    /// </summary>
    public static IEnumerator Resend(string appKey, string data)
    {
      var url = "http://track.example/v2/promo";
      yield return Requests.RequestInfo<ReportResponseModel>(url, data, null, appKey);
    }
  }
}
