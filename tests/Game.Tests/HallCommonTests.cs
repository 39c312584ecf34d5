using System.Linq;
using UnityEngine;
using Xunit;

public class HallCommonTests
{
    const string Tip = "UIRoot/TipsWidget/Panel/widget/text";
    const string Confirm = "UIRoot/ConfirmWidget/panel/widget/";

    /// <summary>Login to the hall with these more replies (",\"cid\":[...]"); the config database of this start.</summary>
    static Server Hall(string replies = "")
    {
        var server = new Server("{\"login\":11000,\"replies\":{\"11000\":[{\"code\":1,\"user\":"
            + "{\"uid\":1001,\"nickname\":\"Alice\",\"gold\":500,\"crystal\":3}}]" + replies + "}}");
        Game.Start(server, "login");
        YZAccessDB.initDBPath(Application.dataPath, Application.persistentDataPath);
        Game.Until(() => Application.loadedLevelName == "hall", "the hall");
        return server;
    }

    static bool Shown(string path) { return Player.Find(path)?.activeInHierarchy == true; }

    // ---- broadcasts

    [Fact]
    public void SendingABroadcastSendsTheTextAndUsesAHorn()
    {
        using (var server = Hall(",\"1002\":[{\"code\":1,\"user\":{\"gold\":400}}]"))
        {
            YZAccessDB.QueryConfig("insert into user_prop values(1001,3,2)");
            Player.Open("SendBroadcastWidget");
            Player.Type("UIRoot/SendBroadcastWidget/broadcast_text", "hello all");
            Player.Click("UIRoot/SendBroadcastWidget/btnSend");
            Game.Until(() => Game.Label("UIRoot/_UIContainer/bottom/user_info/labGoldCoins").text == "400", "the reply");
            Assert.Equal("{\"msg\":\"hello all\"}", Assert.Single(server.Received(1002)));
            Assert.Equal("", Player.Find("UIRoot/SendBroadcastWidget/broadcast_text").GetComponent<UIInput>().value);
            Assert.Equal(1, SYNEVAN.AssetsInfo.getInstance().getpropNum(3));
        }
    }

    [Fact]
    public void AnEmptyBroadcastIsNotSentAndWithoutHornsTheShopIsOffered()
    {
        using (var server = Hall(",\"1002\":[{\"code\":-307}]"))
        {
            Player.Open("SendBroadcastWidget");
            Player.Click("UIRoot/SendBroadcastWidget/btnSend");
            Assert.False(Shown(Confirm + "content"));

            Player.Type("UIRoot/SendBroadcastWidget/broadcast_text", "hi");
            Player.Click("UIRoot/SendBroadcastWidget/btnSend");
            Assert.Contains("您没有喇叭,无法发送消息哦!", Game.Label(Confirm + "content").text);
            Player.Click(Confirm + "cancle");
            Assert.False(Shown(Confirm + "content") || Shown("UIRoot/shop_widget"));

            Player.Click("UIRoot/SendBroadcastWidget/btnSend");
            Player.Click(Confirm + "ok");
            Assert.True(Shown("UIRoot/shop_widget"));
            Assert.Empty(server.Received(1002));
        }
    }

    [Fact]
    public void ARefusedBroadcastSaysWhy()
    {
        using (var server = Hall(",\"1002\":[{\"code\":-307}]"))
        {
            YZAccessDB.QueryConfig("insert into user_prop values(1001,3,2)");
            Player.Open("SendBroadcastWidget");
            Player.Type("UIRoot/SendBroadcastWidget/broadcast_text", "hi");
            Player.Click("UIRoot/SendBroadcastWidget/btnSend");
            Game.Until(() => Shown(Tip), "the tip");
            Assert.Equal("您已被禁发广播消息，请稍候再试", Game.Label(Tip).text);
            Assert.Equal("hi", Player.Find("UIRoot/SendBroadcastWidget/broadcast_text").GetComponent<UIInput>().value);
            Assert.Equal(2, SYNEVAN.AssetsInfo.getInstance().getpropNum(3));
        }
    }

    [Fact]
    public void TheBroadcastSwitchShowsTheSystemOrTheWorldList()
    {
        using (var server = Hall())
        {
            Player.Open("BroadcastSwitch");
            Player.Wait(0.1f);
            Assert.True(Shown("UIRoot/BroadcastSwitch/widget/systemlist"));
            Assert.False(Shown("UIRoot/BroadcastSwitch/widget/worldlist") || Shown("UIRoot/BroadcastSwitch/widget/top"));
            Player.Click("UIRoot/BroadcastSwitch/widget/world_page");
            Assert.True(Shown("UIRoot/BroadcastSwitch/widget/worldlist") && Shown("UIRoot/BroadcastSwitch/widget/top"));
            Assert.False(Shown("UIRoot/BroadcastSwitch/widget/systemlist"));
            Player.Click("UIRoot/BroadcastSwitch/widget/system_page");
            Assert.True(Shown("UIRoot/BroadcastSwitch/widget/systemlist"));
            Assert.False(Shown("UIRoot/BroadcastSwitch/widget/worldlist") || Shown("UIRoot/BroadcastSwitch/widget/top"));
        }
    }

    // ---- feedback

    [Fact]
    public void FeedbackSendsTheTextAndContactThenThanks()
    {
        using (var server = Hall(",\"1004\":[{\"code\":1}]"))
        {
            Player.Open("FeedbackWidget");
            Player.Type("UIRoot/FeedbackWidget/inputSuggest", "more tables");
            Player.Type("UIRoot/FeedbackWidget/inputContact", "qq 123");
            Player.Click("UIRoot/FeedbackWidget/btnSubmit");
            Game.Until(() => Shown(Tip), "the thanks");
            Assert.Equal("反馈成功，谢谢您的参与，我们将更努力做得更好！", Game.Label(Tip).text);
            string sent = Assert.Single(server.Received(1004));
            Assert.Contains("\"contact\":\"qq 123\"", sent);
            Assert.Contains("\"content\":\"more tables\"", sent);
            Assert.Equal("", Player.Find("UIRoot/FeedbackWidget/inputSuggest").GetComponent<UIInput>().value);
        }
    }

    [Fact]
    public void EmptyFeedbackIsRefusedAndAFailedOneKeepsTheText()
    {
        using (var server = Hall(",\"1004\":[{\"code\":0}]"))
        {
            Player.Open("FeedbackWidget");
            Player.Type("UIRoot/FeedbackWidget/inputContact", "qq 123");
            Player.Click("UIRoot/FeedbackWidget/btnSubmit");
            Assert.Equal("请输入要反馈的的内容", Game.Label(Tip).text);
            Game.Until(() => !Shown(Tip), "the tip to close");

            Player.Type("UIRoot/FeedbackWidget/inputSuggest", "slow");
            Player.Click("UIRoot/FeedbackWidget/btnSubmit");
            Game.Until(() => Shown(Tip), "the failure");
            Assert.Equal("网络异常，请稍候再试！", Game.Label(Tip).text);
            Assert.Single(server.Received(1004));
            Assert.Equal("slow", Player.Find("UIRoot/FeedbackWidget/inputSuggest").GetComponent<UIInput>().value);
        }
    }

    // ---- settings

    [Fact]
    public void SettingsShowAndSwitchTheMusicAndEffects()
    {
        using (var server = Hall())
        {
            PlayerPrefs.SetInt("effSound", 1);
            Player.Open("SettingWidget");
            Assert.True(Shown("UIRoot/SettingWidget/game_musicV/on") && Shown("UIRoot/SettingWidget/game_effectV/off"));
            Assert.False(Shown("UIRoot/SettingWidget/game_musicV/off") || Shown("UIRoot/SettingWidget/game_effectV/on"));

            Player.Click("UIRoot/SettingWidget/game_musicV");
            Player.Click("UIRoot/SettingWidget/game_effectV");
            Assert.True(Shown("UIRoot/SettingWidget/game_musicV/off") && Shown("UIRoot/SettingWidget/game_effectV/on"));
            Assert.Equal(1, PlayerPrefs.GetInt("bgSound"));
            Assert.Equal(0, PlayerPrefs.GetInt("effSound"));
        }
    }

    // ---- notices

    const string Notices = "UIRoot/noticeWidget/noticeList/";
    const string Likes = "UIRoot/noticeWidget/noticeList/7/imgTitle/likeWidget/";
    const string LikeInfo = ",\"10100\":[{\"code\":1,\"info\":[{\"id\":7,\"assist\":5,\"tread\":2}]}]";

    static void AddNotices()
    {
        YZAccessDB.QueryConfig("insert into notice values(7,'Rules','Be nice',1,'2000-01-01','2999-01-01',1);"
            + "insert into notice values(8,'Update','New tables',0,'2000-01-01','2999-01-01',2);"
            + "insert into notice values(9,'Old','Gone',1,'2000-01-01','2001-01-01',3)");
    }

    [Fact]
    public void NoticesShowTheCurrentOnesWithTheirLikesAndALikeCounts()
    {
        using (var server = Hall(LikeInfo + ",\"10101\":[{\"code\":1,\"id\":7,\"flag\":1}]"))
        {
            AddNotices();
            Player.Open("NoticeWidget");
            Game.Until(() => Game.Label(Likes + "labLikeNum")?.text == "5", "the likes");
            Assert.Equal("2", Game.Label(Likes + "labDisLikeNum").text);
            Assert.Equal(new[] { "8", "7" }, Player.Find("UIRoot/noticeWidget/noticeList").transform.Cast<Transform>().Select(t => t.name));
            Assert.Equal("Be nice", Game.Label(Notices + "7/labContent").text);
            Assert.Equal("New tables", Game.Label(Notices + "8/labContent").text);
            Assert.False(Shown(Notices + "8/imgTitle/likeWidget"));

            Player.Click(Likes + "btnLike");
            Game.Until(() => Game.Label(Likes + "labLikeNum").text == "6", "the like");
            string like = Assert.Single(server.Received(10101));
            Assert.Contains("\"flag\":1", like);
            Assert.Contains("\"id\":7", like);
            Assert.False(Player.Find(Likes + "btnDisLike").GetComponent<UIButton>().isEnabled);
        }
    }

    [Fact]
    public void ANoticeAlreadyRatedKeepsItsButtonsOff()
    {
        using (var server = Hall(LikeInfo + ",\"10101\":[{\"code\":-650,\"id\":7}]"))
        {
            AddNotices();
            Player.Open("NoticeWidget");
            Game.Until(() => Game.Label(Likes + "labLikeNum")?.text == "5", "the likes");
            Player.Click(Likes + "btnDisLike");
            Game.Until(() => server.Received(10101).Length == 1 && !Shown("UIRoot/loadingWidget"), "the answer");

            Player.Find("UIRoot/noticeWidget").SetActive(false);
            Player.Open("NoticeWidget");
            Game.Until(() => server.Received(10100).Length == 2 && !Shown("UIRoot/loadingWidget"), "the likes again");
            Assert.Equal("2", Game.Label(Likes + "labDisLikeNum").text);
            Assert.False(Player.Find(Likes + "btnLike").GetComponent<UIButton>().isEnabled);
        }
    }
}
