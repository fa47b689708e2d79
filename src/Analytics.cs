/*
 * Sends game and level events to an analytics tracking endpoint as query-string POST requests and
 * ignores the responses. Each public tracker builds a URL and passes it to SendRequest. Event URLs
 * are the base action URL plus category, action, optional name and optional numeric value. The
 * visitor id is persisted in PlayerPrefs and reloaded each time a URL is built, so it stays the
 * same across runs. Level events name the level as "C{chapter}L{level}@{path}". For example,
 * chapter 2, level 3, path "a" gives "C2L3@a".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class Analytics
{
  static readonly string UA = Application.platform.ToString();
  private static readonly string MatomoBaseUrl = "https://data.analytics-host.example/piwik.php";
  private static readonly int SiteId = 5;
  /// <summary>
  /// Set by InitVisitorId, which GetRequest calls before every request, so it is always filled in
  /// when a URL is built.
  /// </summary>
  static string visitorId;

  /// <summary>
  /// Returns lowercase hex with two digits per byte, which is 40 characters for SHA-1.
  /// </summary>
  private static string Hash(string input)
  {
    SHA1Managed sha1Managed = new SHA1Managed();
    byte[] hash = sha1Managed.ComputeHash(Encoding.UTF8.GetBytes(input));
    return string.Join(string.Empty, hash.Select(b => b.ToString("x2")).ToArray());
  }

  public static void InitVisitorId()
  {
    // The default is evaluated on every call, but it is used only when nothing is stored yet: a
    // fresh random 16-character hex prefix. Writing the value back makes later runs reuse it.
    visitorId = PlayerPrefs.GetString("analytics_visitorId", Hash(Guid.NewGuid().ToString()).Substring(0, 16));
    PlayerPrefs.SetString("analytics_visitorId", visitorId);
    PlayerPrefs.Save();
  }
  public static void GameOver()
  {
    TrackAction("GameOver");
  }

  public static void BackToMenu()
  {
    TrackAction("BackToMenu");
  }

  public static void CapsuleLeft(LevelData l)
  {
    TrackEvent("CapsuleLeft", "Level", "CapsuleLeft", "C" + l.chapter + "L" + l.level + "@" + l.path);
  }

  public static void LevelStart(LevelData l)
  {
    TrackEvent("LevelStart", "Level", "Start", "C" + l.chapter + "L" + l.level + "@" + l.path);
  }

  public static void LevelCompleted(LevelData l, string data)
  {
    TrackEvent("LevelCompleted", "Level", "Completed", "C" + l.chapter + "L" + l.level + "@" + l.path, null, data);
  }

  public static void LevelFailed(LevelData l, int failureCount, string data)
  {
    TrackEvent("LevelFailed", "Level", "Failed", "C" + l.chapter + "L" + l.level + "@" + l.path, failureCount, data);
  }

  internal static void LevelNote(LevelData l, int note)
  {
    TrackEvent("LevelNote", "Level", "Note", "C" + l.chapter + "L" + l.level + "@" + l.path, note, null);
  }

  public static void TrackAction(string action)
  {
    SendRequest(GetRequest(action));
  }

  public static void TrackEvent(string requestAction, string category, string action, string name = "", int? value = null, string data = null)
  {
    SendRequest(GetTrackEventRequest(requestAction, category, action, name, value, data));
  }

  /// <summary>
  /// Fire-and-forget: the callback closes the response and ignores any error, and the caller never
  /// blocks.
  /// </summary>
  private static void SendRequest(string reqURL)
  {
    var req = (HttpWebRequest)WebRequest.Create(reqURL);
    req.Method = "POST";
    req.BeginGetResponse(ar => {
      // The response is closed at once, so its connection is freed for the next request.
      try { req.EndGetResponse(ar).Close(); } catch (Exception) { }
    }, req);
  }

  /// <summary>
  /// Assembles the base tracking URL. The optional data is appended escaped as cvar. TrackAction
  /// passes no data, so plain actions never carry cvar.
  /// </summary>
  private static string GetRequest(string actionName, string data = null)
  {
    InitVisitorId();

    int width = Screen.width;
    int height = Screen.height;

    // In portrait the two screen dimensions are reported swapped.
    if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
    {
      width = Screen.height;
      height = Screen.width;
    }

    // The rand value is zero-padded to six digits, for example 42 becomes "000042", and it varies
    // between otherwise identical URLs.
    string finalReq = MatomoBaseUrl
        + "?idsite=" + SiteId
        + "&rec=1"
        + "&action_name=" + actionName
        + "&apiv=1"
        + "&rand=" + UnityEngine.Random.Range(0, 1000000).ToString("000000")
        + "&_id=" + visitorId
        + "&ua=" + UA
        + "&res=" + width + "x" + height;

    if (!string.IsNullOrEmpty(data))
    {
      finalReq += "&cvar=" + WWW.EscapeURL(data);
    }

    return finalReq;
  }

  public static string GetTrackEventRequest(string requestAction, string category, string action, string name = "", int? value = null, string data = null)
  {
    string finalReq = GetRequest(requestAction, data);
    finalReq += "&e_c=" + WWW.EscapeURL(category);
    finalReq += "&e_a=" + WWW.EscapeURL(action);

    // An empty name is omitted entirely. A null value adds no e_v, while 0 is still sent.
    if (!string.IsNullOrEmpty(name))
    {
      finalReq += "&e_n=" + WWW.EscapeURL(name);
    }

    if (value != null)
    {
      finalReq += "&e_v=" + value.Value.ToString();
    }

    return finalReq;
  }

  /// <summary>
  /// Rounds each point's x and y to the nearest cell by adding 0.5 and flooring, then quotes each
  /// pair. For example, (2.6, -0.4) becomes (3.1, 0.1), which floors to (3, 0) and gives "['3,0']".
  /// </summary>
  public static string serializePath(List<Vector3> path) {
      return "[" + string.Join(",", path.Select(v => {
        Vector3 p = Vector3Int.FloorToInt(new Vector3(0.5f, 0.5f, 0) + v);
        return "'" + p.x + "," + p.y + "'";
        }).ToArray()) + "]";
  }
}
