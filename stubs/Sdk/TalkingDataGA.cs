// Plain stand-in for the TalkingData game analytics SDK: it sends nothing.
using System.Collections.Generic;

public static class TalkingDataGA
{
    public const string APPID = "TALKINGDATA_APP_ID";

    public static void OnStart(string appId, string channelId) { }
    public static void OnEnd() { }
    public static void OnEvent(string actionId, Dictionary<string, object> parameters) { }
}
