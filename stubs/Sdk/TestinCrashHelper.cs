// Plain stand-in for the Testin crash report SDK: it reports nothing.
public static class TestinCrashHelper
{
    public static void Init(string appId, string channelId) { }
}
