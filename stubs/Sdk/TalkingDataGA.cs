// Plain stand-in for the TalkingData game analytics SDK: it records the calls and sends nothing.
using System.Collections.Generic;

public static class TalkingDataGA
{
    public const string APPID = "TALKINGDATA_APP_ID";

    public static readonly List<string> Events = new List<string>();
    public static bool Started { get; private set; }

    public static void OnStart(string appId, string channelId) { Started = true; }
    public static void OnEnd() { Started = false; }
    public static void OnEvent(string actionId, Dictionary<string, object> parameters) { Events.Add(actionId); }
}
