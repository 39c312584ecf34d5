using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

public class StartTests
{
    static string Md5(string text)
    {
        return string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
    }

    [Fact]
    public void LoadingDownloadsOnlyChangedResourcesThenReachesLogin()
    {
        using (var server = new Server("{}"))
        {
            string url = "http://" + server.Address + "/res/";
            server.SetReplies("{\"http\": {\"/version\": ["
                + "{\"resname\":\"hallres.unity3d\",\"md5\":\"" + Md5("hall") + "\",\"downurl\":\"" + url + "hallres.unity3d\",\"resrate\":\"1\"},"
                + "{\"resname\":\"gameres.unity3d\",\"md5\":\"" + Md5("game") + "\",\"downurl\":\"" + url + "gameres.unity3d\",\"resrate\":\"1\"}],"
                + "\"/res/hallres.unity3d\": \"hall\", \"/res/gameres.unity3d\": \"game\"}}");
            Game.Prepare(server);
            File.WriteAllText(Application.persistentDataPath + "/hallres.unity3d", "hall");
            Player.Start("loading");

            string version = Application.persistentDataPath + "/version.txt";
            Game.Until(() => File.Exists(version), "the version file");
            Assert.Contains("tips [label \"100%\"]", Player.Dump("LoadScript"));
            Assert.Contains("gameres.unity3d", File.ReadAllText(version));
            Assert.Equal("game", File.ReadAllText(Application.persistentDataPath + "/gameres.unity3d"));
            Assert.Contains(server.Lines, l => l.StartsWith("http GET /res/gameres.unity3d"));
            Assert.DoesNotContain(server.Lines, l => l.StartsWith("http GET /res/hallres.unity3d"));

            Game.Until(() => Application.loadedLevelName == "login", "the login scene");
            Assert.NotNull(Player.Find("Global"));
            Assert.Null(Player.Find("LoadScript"));
        }
    }
}
