using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameRoomTests
{
    const string Ctx = "UIRoot/playCtx/";
    const string Alice = """{"uid":1001,"idx":0,"nickname":"Alice","color":"ffffff","gold":123456,"sex":1}""";
    const string Bob = """{"uid":2002,"idx":1,"nickname":"Bob","color":"ffffff","gold":50000,"sex":0}""";
    const string AlicePlaying = """{"uid":1001,"idx":0,"nickname":"Alice","gold":123356,"sex":1,"playing":true,"bets":100}""";
    const string BobPlaying = """{"uid":2002,"idx":1,"nickname":"Bob","gold":49900,"sex":0,"playing":true,"bets":100}""";

    /// <summary>The server's replies: login, room entry and room info, with the test's own cids over them.</summary>
    static string Replies(params (int cid, string replies)[] own)
    {
        var all = new Dictionary<int, string>
        {
            [11000] = """[{"code":1,"user":{"uid":1001,"nickname":"Alice","gold":123456,"sex":1,"rooms":[{"id":3,"minlimit":"1千"},{"id":4,"minlimit":"2万"}]}}]""",
            [10000] = """[{"code":1}]""",
            [10012] = Room(4),
        };
        foreach (var (cid, replies) in own) all[cid] = replies;
        return "{\"login\":11000,\"replies\":{" + string.Join(",", all.Select(p => "\"" + p.Key + "\":" + p.Value)) + "}}";
    }

    static string Room(int roomId, string users = Alice + "," + Bob)
    {
        return "[{\"code\":1,\"roomid\":" + roomId + ",\"grid\":7,\"curBetsMoneyIdx\":0,\"bets\":[100,200,500,1000,2000],\"playing\":false,"
            + "\"nickname\":\"Alice\",\"color\":\"ffffff\",\"driver\":0,\"users\":[" + users + ",{},{},{}]}]";
    }

    /// <summary>A hand starts (10013): the two players, the pot, whose turn and which round.</summary>
    static string Start(int round = 1)
    {
        return "{\"cid\":10013,\"data\":{\"code\":1,\"totalBets\":200,\"lastWinIdx\":0,\"admission\":100,\"curBetsUserIdx\":0,\"round\":" + round
            + ",\"times\":15,\"curBetsMoneyIdx\":0,\"users\":[" + AlicePlaying + "," + BobPlaying + ",{},{},{}]}}";
    }

    const string Ready = """{"code":1,"uuid":1001}""";

    /// <summary>Login, the hall, the middle rooms, a tap on room 4: the game scene with its seats.</summary>
    static GameScript Enter(Server server, string room = "midLevel/btn_4")
    {
        Game.Start(server, "login");
        Game.Until(() => Application.loadedLevelName == "hall", "the hall");
        Player.Open("RoomWidgetScript");
        Player.Click("UIRoot/room_widget/bg/" + room);
        Game.Until(() => Game.Label(Ctx + "users/user1/lbl_name")?.text == "[ffffff]Bob[-]", "the seats");
        return Player.Find("UIRoot/playCtx").GetComponent<GameScript>();
    }

    /// <summary>Enters, taps ready and waits until the cards are dealt and the play tools show.</summary>
    static GameScript Deal(Server server)
    {
        GameScript game = Enter(server);
        Player.Click(Ctx + "playTool/holdBtn/ready");
        Game.Until(() => Active(Ctx + "playTool/playBtn/follow"), "the dealt hand");
        return game;
    }

    /// <summary>The data of the requests of that cid the server got, once it has got that many.</summary>
    static string[] Sent(Server server, int cid, int count = 1)
    {
        Game.Until(() => server.Received(cid).Length >= count, "request " + cid);
        return server.Received(cid);
    }

    static bool Active(string path) { return Player.Find(path)?.activeInHierarchy == true; }
    static bool Enabled(string path) { return Player.Find(path).GetComponent<UIButton>().isEnabled; }

    static void Tap(string path)
    {
        GameObject go = Player.Find(path);
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        Player.Wait(0.1f);
    }

    [Fact]
    public void ATapOnARoomEntersItAndTheGameSceneSeatsThePlayersOfTheReply()
    {
        using (var server = new Server(Replies()))
        {
            Enter(server);
            Assert.Equal("{\"roomtype\":4}", Assert.Single(Sent(server, 10000)));
            Assert.Single(Sent(server, 10012));
            Assert.Equal("123,456", Game.Label(Ctx + "users/user0/lbl_coin").text);
            Assert.Equal("50,000", Game.Label(Ctx + "users/user1/lbl_coin").text);
            Assert.False(Active(Ctx + "users/user2"));
            Assert.True(Active(Ctx + "playTool/holdBtn/ready"));
        }
    }

    [Fact]
    public void RefusedEntriesStayInTheHallAndSayWhy()
    {
        using (var server = new Server(Replies((10000, """[{"code":-99,"roomtype":4}]"""))))
        {
            Game.Start(server, "login");
            Game.Until(() => Application.loadedLevelName == "hall", "the hall");
            Player.Open("RoomWidgetScript");
            Player.Click("UIRoot/room_widget/bg/midLevel/btn_4");
            Game.Until(() => Game.Label("UIRoot/joinGame/rechargeConfirmWidget/widget/content")?.text.Length > 0, "the recharge offer");
            Assert.Equal("你的金币不足该场最低限制2万", Game.Label("UIRoot/joinGame/rechargeConfirmWidget/widget/content").text);
            Assert.Equal("[b]快速开始[-]", Game.Label("UIRoot/joinGame/rechargeConfirmWidget/widget/cancle/text").text);

            server.SetReplies(Replies((10000, """[{"code":-95,"param":"500000"}]""")));
            Player.Click("UIRoot/joinGame/rechargeConfirmWidget/widget/cancle");
            Game.Until(() => Game.Label("UIRoot/ConfirmWidget/panel/widget/content")?.text.Length > 0, "the too-rich query");
            Assert.Equal("{\"roomtype\":0}", Sent(server, 10000, 2)[1]);
            Assert.Contains("超出入场限制50万", Game.Label("UIRoot/ConfirmWidget/panel/widget/content").text);
            Player.Wait(1);
            Assert.Equal("hall", Application.loadedLevelName);
        }
    }

    [Fact]
    public void TheOnlineCountsReachTheHallsRoomButtons()
    {
        string rooms = """[{"code":1,"rooms":[{"id":2,"c":1},{"id":3,"c":12},{"id":4,"c":5},{"id":5,"c":7},{"id":6,"c":2000}],"ticket":3}]""";
        using (var server = new Server(Replies((5101, rooms))))
        {
            Game.Start(server, "login");
            Game.Until(() => Application.loadedLevelName == "hall", "the hall");
            string primary = "UIRoot/_UIContainer/rooms/room_primary/onlinePeople/";
            Game.Until(() => Game.Label(primary + "labNum4")?.text == "2", "the primary room's count");
            Assert.Equal("0012", string.Concat(Enumerable.Range(1, 4).Select(i => Game.Label(primary + "labNum" + i).text)));
            string adv = "UIRoot/_UIContainer/rooms/room_adv/onlinePeople/";
            Assert.Equal("0013", string.Concat(Enumerable.Range(1, 4).Select(i => Game.Label(adv + "labNum" + i).text)));
            Assert.Equal("{\"rids\":\"1,2,3,4,5,6,7,8\"}", Sent(server, 5101)[0]);

            Player.Open("RoomWidgetScript").GetComponent<RoomWidgetScript>().openHighLevel();
            Assert.Equal("2000人在玩", Game.Label("UIRoot/room_widget/bg/higLevel/btn_6/playUserlbl").text);
            Assert.Equal("[b]富豪场[-]", Game.Label("UIRoot/room_widget/winTitle").text);
        }
    }

    [Fact]
    public void AHandIsDealtThePlayerFollowsRaisesAndGivesUpAndTheWinWindowShowsTheWinner()
    {
        string bet = """[{"code":1,"uuid":1001,"gold":100,"g":123256,"curBetsMoneyIdx":0,"curBetsUserIdx":0,"round":1,"times":15}]""";
        string win = """{"cid":10008,"data":{"code":1,"win":2002,"wg":50300,"win_cid":10005,"uuid":1001,"expGold":0,"users":[""" +
            """{"uuid":2002,"nickname":"Bob","bets":200,"cards":[1,2,3]},{"uuid":1001,"nickname":"Alice","bets":-200,"cards":[10,20,30]}]}}""";
        using (var server = new Server(Replies((10002, "[" + Ready + "," + Start() + "]"), (10010, bet),
            (10005, """[{"code":1,"uuid":1001},""" + win + "]"))))
        {
            GameScript game = Deal(server);
            Assert.Single(Sent(server, 10002));
            Assert.Equal("200", Game.Label(Ctx + "scoreMgr/lbl_total").text);
            Assert.Equal(3, game.users[0].cards.Length);

            Player.Click(Ctx + "playTool/playBtn/follow");
            Game.Until(() => Game.Label(Ctx + "users/user0/lbl_use_coin").text == "200", "the bet");
            Assert.Equal("{\"idx\":0}", Sent(server, 10010)[0]);
            Assert.Equal("300", Game.Label(Ctx + "scoreMgr/lbl_total").text);
            Assert.Equal("123,256", Game.Label(Ctx + "users/user0/lbl_coin").text);

            Player.Click(Ctx + "playTool/playBtn/add");
            Assert.True(Active(Ctx + "playTool/betBox"));
            Player.Click(Ctx + "playTool/betsBtn/btn_2");
            Assert.Equal("{\"idx\":2}", Sent(server, 10010, 2)[1]);

            Player.Click(Ctx + "playTool/playBtn/giveup");
            Game.Until(() => Active(Ctx + "winWindowMgr"), "the win window");
            Assert.Single(Sent(server, 10005));
            Assert.Equal("Bob", Game.Label(Ctx + "winWindowMgr/users/user0/lbl_name").text);
            Assert.Equal("+200", Game.Label(Ctx + "winWindowMgr/users/user0/lbl_gold").text);
            Assert.Equal("50,300", Game.Label(Ctx + "users/user1/lbl_coin").text);
            Assert.True(Active(Ctx + "winWindowMgr/lose_title"));
            Assert.Equal("poker_bg", Player.Find(Ctx + "winWindowMgr/users/user0/card_0").GetComponent<UISprite>().spriteName);
            Assert.Equal("poker_10", Player.Find(Ctx + "winWindowMgr/users/user1/card_0").GetComponent<UISprite>().spriteName);
            Assert.Contains("lose", game.musicMgr.effects);
            Assert.True(Active(Ctx + "playTool/holdBtn/ready"));
        }
    }

    [Fact]
    public void LeavingTheRoomTellsTheServerAndReturnsToTheHall()
    {
        using (var server = new Server(Replies()))
        {
            GameScript game = Enter(server);
            game.Click_exit_game();
            Assert.True(Active("UIRoot/confirmQuitWidget/panel"));
            Player.Click("UIRoot/confirmQuitWidget/panel/widget/cancel");
            Assert.Empty(server.Received(10001));
            Assert.Equal("game", Application.loadedLevelName);

            game.Click_exit_game();
            Player.Click("UIRoot/confirmQuitWidget/panel/widget/quit");
            Game.Until(() => Application.loadedLevelName == "hall", "the hall");
            Assert.Single(Sent(server, 10001));
        }
    }
}
