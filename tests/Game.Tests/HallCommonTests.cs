using System.Linq;
using UnityEngine;
using Xunit;

public class HallCommonTests
{
    const string Tip = "UIRoot/TipsWidget/Panel/widget/text";
    const string Confirm = "UIRoot/ConfirmWidget/panel/widget/";

    /// <summary>Login to the hall with these more replies (",\"cid\":[...]"), user fields and http (ADDRESS: the server's).</summary>
    static Server Hall(string replies = "", string user = "", string http = "")
    {
        var server = new Server("{}");
        server.SetReplies(("{\"login\":11000,\"replies\":{\"11000\":[{\"code\":1,\"user\":"
            + "{\"uid\":1001,\"nickname\":\"Alice\",\"gold\":500,\"crystal\":3" + user + "}}]" + replies + "}" + http + "}")
            .Replace("ADDRESS", server.Address));
        Game.Start(server, "login");
        Game.Until(() => Application.loadedLevelName == "hall", "the hall");
        return server;
    }

    /// <summary>The one request of that cid the server got (its printed line can come after the reply is read).</summary>
    static string Sent(Server server, int cid)
    {
        Game.Until(() => server.Received(cid).Length > 0, "request " + cid);
        return Assert.Single(server.Received(cid));
    }

    static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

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
            Assert.Equal("{\"msg\":\"hello all\"}", Sent(server, 1002));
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
            string sent = Sent(server, 1004);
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
            Sent(server, 1004);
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
            string like = Sent(server, 10101);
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

    // ---- downloads

    [Fact]
    public void TheHallDownloadsTheUsersHeadImage()
    {
        using (var server = Hall(user: ",\"img\":\"http://ADDRESS/face/a17.png?v=2\"", http: ",\"http\":{\"/face/a17.png\":\"PNG17\"}"))
        {
            string file = YZSocket.Constant.getFaceDir() + "user_a17.png";
            Game.Until(() => System.IO.File.Exists(file) && System.IO.File.ReadAllText(file) == "PNG17", "the head image", 60);
            Assert.Contains(server.Lines, l => l.StartsWith("http GET /face/a17.png"));
        }
    }

    // ---- little helper

    [Fact]
    public void TheLittleHelperStartsAPrimaryRoomOrCloses()
    {
        using (var server = Hall())
        {
            WidgetMgr.getInstance().showLittleHelperWidget();
            Player.Wait(0.1f);
            Player.Click("UIRoot/littleHelperWidget/mash");
            Assert.False(Shown("UIRoot/littleHelperWidget"));

            WidgetMgr.getInstance().showLittleHelperWidget();
            Player.Wait(0.1f);
            Player.Click("UIRoot/littleHelperWidget/btnStartGame");
            Assert.Equal("{\"roomtype\":3}", Sent(server, 10000));
        }
    }

    // ---- customer service

    [Fact]
    public void CustomServiceOpensTheChatWithTheService()
    {
        using (var server = Hall())
        {
            Player.Open("CustomServiceItem");
            Player.Click("UIRoot/CustomServiceItem/btnContact");
            Assert.True(Shown("UIRoot/chatWidget/bottom/inputMsg"));
            Player.Type("UIRoot/chatWidget/bottom/inputMsg", "help");
            Player.Click("UIRoot/chatWidget/bottom/btnSend");
            string sent = Sent(server, 2004);
            Assert.Contains("\"fuid\":0", sent);
            Assert.Contains("\"content\":\"help\"", sent);
        }
    }

    // ---- shared dialogs

    [Fact]
    public void AToastShowsTheErrorTextThenGoes()
    {
        using (var server = Hall())
        {
            WidgetMgr.getInstance().showToastWidget(-3, true);
            Assert.Equal(InfoMgr.getInstance().getErrorInfo(-3), Game.Label("UIRoot/toastWidget/labContent").text);
            Assert.True(Shown("UIRoot/toastWidget/imgIcon"));
            Player.Wait(1.5f);
            WidgetMgr.getInstance().showToastWidget("again", false);
            Assert.False(Shown("UIRoot/toastWidget/imgIcon"));
            Player.Wait(1.5f);
            Assert.Equal("again", Game.Label("UIRoot/toastWidget/labContent").text);
            Game.Until(() => !Shown("UIRoot/toastWidget"), "the toast to go", 3);

            Player.Open("toastScript").GetComponent<toastScript>().toast("saved");
            Assert.Equal("saved", Game.Label("UIRoot/toastScript").text);
            Player.Wait(4.1f);
            Assert.False(Shown("UIRoot/toastScript"));
        }
    }

    [Fact]
    public void TheTipsDialogAnswersItsButtons()
    {
        using (var server = Hall())
        {
            var tips = Player.Open("TipsScript").GetComponent<TipsScript>();
            string at = PathOf(tips.transform);
            string answer = "";
            tips.confirm("Buy it?", 42, (yes, data) => answer += yes + "" + data);
            Assert.Equal("[582100]Buy it?[-]", Game.Label(at + "/confirm/Label").text);
            Assert.False(Shown(at + "/alert"));
            Player.Click(at + "/confirm/cancle");
            Assert.False(Shown(at));
            tips.confirm("Buy it?", 42, (yes, data) => answer += yes + "" + data);
            Player.Click(at + "/confirm/yes");
            Assert.Equal("True42", answer);
            Assert.False(Shown(at));

            tips.show("Done", "OK", () => answer = "closed");
            Assert.True(Shown(at + "/alert") && !Shown(at + "/confirm"));
            Assert.Equal("OK", Game.Label(at + "/alert/widget/ok/Label").text);
            Player.Click(at + "/alert/widget/ok");
            Assert.Equal("closed", answer);
            Assert.False(Shown(at));
        }
    }

    [Fact]
    public void TheCountDownShowsTheTimeLeftThenRunsOut()
    {
        using (var server = Hall())
        {
            // a count-down of its own (the hall's is in the auction list's item template)
            Player.Find("UIRoot").transform.Find("TimeCountDown").GetComponent<TimeCountDown>().beginCountDown(1, 2, 3, 2);
            Player.Wait(0.1f);
            Assert.Equal("[512605]1天2小时3分1秒[-]", Game.Label("UIRoot/TimeCountDown").text);
            Player.Find("UIRoot/TimeCountDown").GetComponent<TimeCountDown>().beginCountDown(0, 0, 0, 2);
            Player.Wait(0.5f);
            Assert.Equal("[512605]0天0小时0分1秒[-]", Game.Label("UIRoot/TimeCountDown").text);
            Player.Wait(1f);
            Assert.Equal("[ff0000]0天0时0分0秒[-]", Game.Label("UIRoot/TimeCountDown").text);
        }
    }

    [Fact]
    public void TheGuideStepsThroughOnceAndTheQuickStartGuideUntilDismissed()
    {
        using (var server = Hall())
        {
            Player.Open("guideScript");
            Assert.True(Shown("UIRoot/guideScript/guide1") && Shown("UIRoot/guideScript/bg"));
            Player.Click("UIRoot/guideScript");
            Assert.True(Shown("UIRoot/guideScript/guide2") && !Shown("UIRoot/guideScript/guide1"));
            Player.Click("UIRoot/guideScript");
            Player.Click("UIRoot/guideScript");
            Assert.False(Shown("UIRoot/guideScript"));
            Assert.Equal(1, PlayerPrefs.GetInt("guide"));

            var popups = Player.Find("UIRoot/guideScript/popupMgr").GetComponent<SYNEVAN.popupWidgetManager>();
            popups.setCurrentPopupWidget(Player.Find("UIRoot/shop_widget"));
            Assert.True(Shown("UIRoot/guideScript/guide4") && Shown("UIRoot/shop_widget"));
            Player.Click("UIRoot/guideScript");
            Assert.False(Shown("UIRoot/guideScript"));
            popups.setCurrentPopupWidget(popups.returnHall);
            popups.setCurrentPopupWidget(Player.Find("UIRoot/ConfirmWidget"));
            Assert.False(Shown("UIRoot/guideScript"));
        }
    }

    // ---- helpers

    [Fact]
    public void TheAddFriendDialogAsksForAnIdAndSendsTheChosenGift()
    {
        using (var server = Hall())
        {
            Player.Open("RadioButtonMgr");
            Player.Click("UIRoot/RadioButtonMgr/btnConfirm");
            Game.Until(() => Shown(Tip), "the tip");
            Assert.Equal("请输入要添加的用户ID", Game.Label(Tip).text);

            Player.Type("UIRoot/RadioButtonMgr/friendId", "2046");
            Player.Click("UIRoot/RadioButtonMgr/ship");
            Player.Click("UIRoot/RadioButtonMgr/btnConfirm");
            Player.Click("UIRoot/RadioButtonMgr/car");
            Player.Click("UIRoot/RadioButtonMgr/btnConfirm");
            Game.Until(() => server.Received(2002).Length == 3, "the requests");
            Assert.Contains("\"fuid\":0", server.Received(2002)[0]);
            Assert.Contains("\"giftid\":5", server.Received(2002)[1]);
            Assert.Contains("\"giftid\":2", server.Received(2002)[2]);
            Assert.Contains("\"fuid\":2046", server.Received(2002)[1]);
        }
    }

    [Fact]
    public void TheClickHelpersSwitchShowAndHideTheirWidgets()
    {
        using (var server = Hall())
        {
            Player.Open("ButtonGoToSwitchWidget");
            Player.Find("UIRoot/ButtonGoToSwitchWidget/hideWidget").SetActive(true);
            Player.Click("UIRoot/ButtonGoToSwitchWidget");
            Assert.True(Shown("UIRoot/shop_widget"));
            Assert.False(Shown("UIRoot/ButtonGoToSwitchWidget/hideWidget"));

            Player.Open("StateButton");
            Assert.True(Shown("UIRoot/StateButton/left") && !Shown("UIRoot/StateButton/right"));
            Player.Click("UIRoot/StateButton");
            Assert.True(Shown("UIRoot/StateButton/right") && !Shown("UIRoot/StateButton/left"));

            Player.Open("ClickHideObject");
            Player.Find("UIRoot/ClickHideObject/hideObject").SetActive(true);
            Player.Click("UIRoot/ClickHideObject");
            Assert.False(Shown("UIRoot/ClickHideObject/hideObject"));
            Player.Open("widgetHide");
            Player.Click("UIRoot/widgetHide");
            Assert.False(Shown("UIRoot/widgetHide"));
        }
    }

    [Fact]
    public void InputVerifyTellsFocusOnceEachWayAndDropsQuotes()
    {
        using (var server = Hall())
        {
            var verify = Player.Open("InputVerify").GetComponent<SYNEVAN.InputVerify>();
            var log = new GameObject("listener").AddComponent<FocusLog>();
            verify.eventListener = log.gameObject;
            Player.Type("UIRoot/InputVerify", "say \"hi\"");
            Player.Wait(0.2f);
            Assert.Equal("get;lost;", log.text);
            verify.textVerify();
            Assert.Equal("say hi", Player.Find("UIRoot/InputVerify").GetComponent<UIInput>().value);
        }
    }
}

public class FocusLog : MonoBehaviour
{
    public string text = "";
    void inputGetFocus() { text += "get;"; }
    void inputLostFocus() { text += "lost;"; }
}
