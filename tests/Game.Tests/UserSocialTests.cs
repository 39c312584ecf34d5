using System.Linq;
using UnityEngine;
using Xunit;

public class UserSocialTests
{
    const string Tip = "UIRoot/TipsWidget/Panel/widget/text";
    const string Confirm = "UIRoot/ConfirmWidget/panel/widget/";
    const string Toast = "UIRoot/toastWidget/labContent";
    const string Info = "UIRoot/playerInfoWidget/";
    const string Chat = "UIRoot/chatWidget/";

    /// <summary>Bob as the 3014 reply carries him; more fields (",\"k\":v") after the defaults.</summary>
    static string Bob(string more = "")
    {
        return "{\"code\":1,\"result\":{\"uid\":2002,\"nickname\":\"Bob\",\"nicknameColor\":\"ff0000\",\"sex\":0,\"gold\":5000,"
            + "\"bankgold\":0,\"win\":3,\"lose\":1,\"viplevel\":2,\"comment\":\"hi there\",\"addr\":\"Town\",\"age\":20,"
            + "\"birth\":\"2000-01-02\",\"charm\":7,\"maxcards\":\"1,2,3\"},\"gifts\":[{\"id\":1,\"num\":2},{\"id\":3,\"num\":1}],"
            + "\"cansend\":1,\"rank\":5,\"winrank\":9,\"winnum\":4" + more + "}";
    }

    /// <summary>Login to the hall with these more replies (",\"cid\":[...]").</summary>
    static Server Hall(string replies = "")
    {
        var server = new Server("{\"login\":11000,\"replies\":{\"11000\":[{\"code\":1,\"user\":"
            + "{\"uid\":1001,\"nickname\":\"Alice\",\"gold\":500,\"sex\":1}}]" + replies + "}}");
        Game.Start(server, "login");
        ToHall();
        return server;
    }

    static void ToHall()
    {
        Game.Until(() => Application.loadedLevelName == "hall", "the hall");
        Player.Wait(0.1f);
    }

    static bool Shown(string path) { return Player.Find(path)?.activeInHierarchy == true; }

    static string Text(string path) { return Game.Label(path)?.text; }

    /// <summary>The texts of the labels on the children of the object (a list's items), in their order.</summary>
    static string[] Items(string path, string label = "")
    {
        return Player.Find(path).transform.Cast<Transform>().Where(t => t.gameObject.activeInHierarchy)
            .Select(t => (label == "" ? t : t.Find(label)).GetComponent<UILabel>().text).ToArray();
    }

    static void ShowBob()
    {
        WidgetMgr.getInstance().showPlayerInfo(2002);
        Game.Until(() => Text(Info + "labUID") == "uid:[ffff00]2002[-]", "Bob's info");
    }

    // ---- another player's info

    [Fact]
    public void PlayerInfoShowsThePlayerTheReplyCarries()
    {
        using (var server = Hall(",\"3014\":[" + Bob() + "]"))
        {
            ShowBob();
            Assert.Equal("{\"userid\":2002}", Assert.Single(server.Received(3014)));
            Assert.Equal("[ff0000]Bob[-]    [ffff00]20岁[-]", Text(Info + "labName"));
            Assert.Equal("5,000", Text(Info + "labGold"));
            Assert.Equal("75%(3胜/1负)", Text(Info + "labRecord"));
            Assert.Equal("VIP等级：2", Text(Info + "labVipLevel"));
            Assert.Equal("2000年01月02日", Text(Info + "labBirthday"));
            Assert.Equal("礼物数量:3", Text(Info + "labGiftNum"));
            Assert.Equal(new[] { "2", "", "1", "", "", "", "", "" }, Items(Info + "giftsNum"));
            Assert.Equal("poker_3", Player.Find(Info + "spritePoker/spritePoker2").GetComponent<UISprite>().spriteName);
            Assert.Equal("[ffff00]4[-][681e0d] 次[-]", Text(Info + "content/info/labWinTimesV"));
            Assert.True(Shown(Info + "btnAddFriend"));
            Assert.False(Shown(Info + "btnDeleteFriend") || Shown(Info + "btnDeleteEnemy"));
            // another player's crystal and points are not shown
            Assert.False(Shown(Info + "labCrystal") || Shown(Info + "labPoints"));
        }
    }

    [Fact]
    public void DeletingAFriendFromHisInfoAsksFirstThenOffersToAddHimAgain()
    {
        using (var server = Hall(",\"3014\":[" + Bob(",\"friends\":true") + "],\"2003\":[{\"code\":1,\"fuid\":2002}]"))
        {
            ShowBob();
            Assert.True(Shown(Info + "btnDeleteFriend"));
            Assert.False(Shown(Info + "btnAddFriend"));
            Player.Click(Info + "btnDeleteFriend");
            Assert.Contains("您确定要删除好友\"[ff0000]Bob[-]\"吗？", Text(Confirm + "content"));
            Player.Click(Confirm + "ok");
            Game.Until(() => Shown(Tip), "the tip");
            Assert.Equal("好友关系己解除!", Text(Tip));
            Assert.Contains("\"fuid\":2002", Assert.Single(server.Received(2003)));
            Assert.True(Shown(Info + "btnAddFriend"));
            Assert.False(Shown(Info + "btnDeleteFriend"));
        }
    }

    // ---- chat

    const string BobSays = "{\"cid\":107,\"data\":{\"code\":1,\"results\":[{\"uid\":2002,\"uname\":\"Bob\",\"img\":\"\",\"sex\":0,"
        + "\"content\":\"hi Alice\",\"sendtime\":\"2026-12-10 12:00:00\"}]}}";

    [Fact]
    public void AChatLineIsSentShownAndStillThereAfterTheGameStartsAgain()
    {
        using (var server = Hall(",\"3014\":[" + Bob() + "],\"2004\":[{\"code\":1}," + BobSays + "]"))
        {
            ShowBob();
            Player.Click(Info + "btnSendMessage");
            Assert.False(Shown(Info));
            Player.Type(Chat + "bottom/inputMsg", "hello Bob");
            Player.Click(Chat + "bottom/btnSend");
            Game.Until(() => Items(Chat + "Scroll View/Table").Length == 2, "both lines");
            Assert.Equal(new[] { "hello Bob", "hi Alice" }, Items(Chat + "Scroll View/Table"));
            Assert.Equal(new[] { "Alice", "Bob" }, Items(Chat + "Scroll View/Table", "Texture/name"));
            string sent = Assert.Single(server.Received(2004));
            Assert.Contains("\"fuid\":2002", sent);
            Assert.Contains("\"content\":\"hello Bob\"", sent);
            Assert.Equal("", Player.Find(Chat + "bottom/inputMsg").GetComponent<UIInput>().value);

            // the player starts again on the same data folder: the lines come from the database
            YZSocket.SocketClient.GetInstance().close();
            Statics.Reset();
            Player.Start("login");
            ToHall();
            WidgetMgr.getInstance().showChatWidget(2002, 1);
            Assert.Equal(new[] { "hello Bob", "hi Alice" }, Items(Chat + "Scroll View/Table"));
            WidgetMgr.getInstance().showChatWidget(3003, 1);
            Assert.Empty(Items(Chat + "Scroll View/Table"));
        }
    }

    [Fact]
    public void AnEmptyOrRefusedChatLineIsNotKeptAndAnEnemyCannotBeWritten()
    {
        using (var server = Hall(",\"3014\":[" + Bob(",\"enemys\":1") + "],\"2004\":[{\"code\":-2}]"))
        {
            WidgetMgr.getInstance().showChatWidget(2002, 1);
            Player.Click(Chat + "bottom/btnSend");
            Assert.Equal("发送的内容不能为空!", Text(Tip));
            Player.Type(Chat + "bottom/inputMsg", "hello");
            Player.Click(Chat + "bottom/btnSend");
            Game.Until(() => Shown(Toast), "the toast");
            Assert.Equal(InfoMgr.getInstance().getErrorInfo(-2), Text(Toast));
            Assert.Single(server.Received(2004));
            Assert.Empty(Items(Chat + "Scroll View/Table"));

            ShowBob();
            Player.Click(Info + "btnSendMessage");
            Assert.True(Shown(Chat));
            Assert.False(Shown(Chat + "bottom/inputMsg") || Shown(Chat + "bottom/btnSend"));
        }
    }
}
