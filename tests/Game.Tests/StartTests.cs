/*
 * Runs the game end to end against a local Server that answers from a JSON reply script and
 * records each request as a line. The first test runs the loading scene in-process and checks
 * which resources get fetched, and it needs Game.Prepare called before Player.Start. The other two
 * start Player.dll as a separate dotnet process, drive it through commands on standard input, and
 * check that it exits and what it printed.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

public class StartTests
{
    /// <summary>
    /// Lowercase hex MD5 of the UTF-8 text, two digits per byte, so always 32 characters; the
    /// version list's md5 fields match files holding exactly that text.
    /// </summary>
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
            // The version list names two resources, each served under /res/ with the very content
            // its md5 is taken from.
            server.SetReplies("{\"http\": {\"/version\": ["
                + "{\"resname\":\"hallres.unity3d\",\"md5\":\"" + Md5("hall") + "\",\"downurl\":\"" + url + "hallres.unity3d\",\"resrate\":\"1\"},"
                + "{\"resname\":\"gameres.unity3d\",\"md5\":\"" + Md5("game") + "\",\"downurl\":\"" + url + "gameres.unity3d\",\"resrate\":\"1\"}],"
                + "\"/res/hallres.unity3d\": \"hall\", \"/res/gameres.unity3d\": \"game\"}}");
            Game.Prepare(server);
            // Writing hallres.unity3d with content "hall" before loading makes its hash match the
            // list, so only gameres.unity3d should be fetched; the asserts below check both sides
            // in the server's request lines.
            File.WriteAllText(Application.persistentDataPath + "/hallres.unity3d", "hall");
            Player.Start("loading");

            string version = Application.persistentDataPath + "/version.txt";
            Game.Until(() => File.Exists(version), "the version file");
            // By the time the version file exists, the loading label has reached 100%.
            Assert.Contains("tips [label \"100%\"]", Player.Dump("LoadScript"));
            Assert.Contains("gameres.unity3d", File.ReadAllText(version));
            Assert.Equal("game", File.ReadAllText(Application.persistentDataPath + "/gameres.unity3d"));
            Assert.Contains(server.Lines, l => l.StartsWith("http GET /res/gameres.unity3d"));
            Assert.DoesNotContain(server.Lines, l => l.StartsWith("http GET /res/hallres.unity3d"));

            // Loading then gives way to the login scene, where the Global object remains and
            // LoadScript is gone.
            Game.Until(() => Application.loadedLevelName == "login", "the login scene");
            Assert.NotNull(Player.Find("Global"));
            Assert.Null(Player.Find("LoadScript"));
        }
    }

    [Fact]
    public void QuitEndsTheProgramWhileItsDownloadThreadsWait()
    {
        using (var server = new Server("{}"))
        {
            server.SetReplies(Game.J("{'http':{'/version':[{'resname':'hallres.unity3d','md5':'" + Md5("hall") + "','downurl':'http://"
                + server.Address + "/res/hallres.unity3d','resrate':'1'}],'/res/hallres.unity3d':'hall'},'login':11000,"
                + "'replies':{'11000':[{'code':1,'user':{'uid':1001,'nickname':'Alice','img':'http://" + server.Address + "/img/1.png'}}]}}"));
            // A unique folder under the temp path, so each run starts without downloaded files.
            string data = Path.Combine(Path.GetTempPath(), "game-quit-" + System.Guid.NewGuid().ToString("N"));
            var player = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(System.AppContext.BaseDirectory, "Player.dll")}\" "
                + $"--server {server.Address} --account 1001 --data \"{data}\"") { RedirectStandardInput = true, RedirectStandardOutput = true });
            // The player runs eight seconds and is then told to quit; the avatar URL from the
            // login reply must have been requested by then, as checked after exit.
            player.StandardInput.WriteLine("wait 8");
            player.StandardInput.WriteLine("quit");
            player.StandardInput.Flush();
            // One minute to exit; past that the whole process tree is killed so it isn't left
            // running, and the assert then fails.
            bool ended = player.WaitForExit(60000);
            if (!ended) player.Kill(true);
            Assert.True(ended, "the player still runs after quit");
            Assert.Contains(server.Lines, l => l.StartsWith("http GET /img/1.png"));
        }
    }

    [Fact]
    public void TheSettingsExitAsksFirstThenEndsTheProgram()
    {
        using (var server = new Server("{}"))
        {
            server.SetReplies(Game.J("{'http':{'/version':[{'resname':'hallres.unity3d','md5':'" + Md5("hall") + "','downurl':'http://"
                + server.Address + "/res/hallres.unity3d','resrate':'1'}],'/res/hallres.unity3d':'hall'},'login':11000,"
                + "'replies':{'11000':[{'code':1,'user':{'uid':1001,'nickname':'Alice'}}]}}"));
            string data = Path.Combine(Path.GetTempPath(), "game-exit-" + System.Guid.NewGuid().ToString("N"));
            var player = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(System.AppContext.BaseDirectory, "Player.dll")}\" "
                + $"--server {server.Address} --account 1001 --data \"{data}\"") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true });
            var shown = new StringBuilder();
            var hall = new System.Threading.ManualResetEventSlim();
            // Output events arrive on pool threads, so the appends are serialized with a lock on
            // the builder.
            player.OutputDataReceived += (sender, e) => { lock (shown) shown.Append(e.Data).Append('\n'); };
            player.ErrorDataReceived += (sender, e) => { if (e.Data == "load scene:hall") hall.Set(); }; // the game's log
            player.BeginOutputReadLine();
            player.BeginErrorReadLine();
            // Up to 60 rounds of one "wait 1" each plus at most a second of waiting for the hall
            // log line, stopping as soon as it appears.
            for (int i = 0; i < 60 && !hall.IsSet; i++) { player.StandardInput.WriteLine("wait 1"); player.StandardInput.Flush(); hall.Wait(1000); }
            Assert.True(hall.IsSet, "the hall");
            // Opens settings, asks to exit, cancels, dumps the UI tree, then asks again and
            // confirms; the dump falls between the cancel and the second exit.
            foreach (string command in new[] { "wait 1", "click UIRoot/_UIContainer/top/btnSetting", "click UIRoot/SettingWidget/btnExit",
                "click UIRoot/query_exit_widget/btnCancel", "dump UIRoot", "click UIRoot/SettingWidget/btnExit", "click UIRoot/query_exit_widget/btnOk" })
                player.StandardInput.WriteLine(command);
            player.StandardInput.Flush();
            bool ended = player.WaitForExit(60000);
            if (!ended) player.Kill(true);
            // The untimed wait also lets the redirected output handlers finish before shown is
            // read.
            player.WaitForExit();
            Assert.True(ended, "the player still runs after the exit");
            // The dump holds SettingWidget on a line indented two spaces but no exit dialog, so
            // the cancel closed only the dialog; no output may contain "error".
            Assert.Contains("\n  SettingWidget\n", shown.ToString());
            Assert.DoesNotContain("query_exit_widget", shown.ToString());
            Assert.DoesNotContain("error", shown.ToString());
        }
    }
}
