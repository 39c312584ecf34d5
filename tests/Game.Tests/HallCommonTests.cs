using System.Linq;
using UnityEngine;
using Xunit;

public class HallCommonTests
{
    const string User = "{\"uid\":1001,\"nickname\":\"Alice\",\"gold\":500,\"crystal\":3}";
    const string Confirm = "UIRoot/ConfirmWidget/panel/widget/";

    // ---- broadcasts

    [Fact]
    public void SendingABroadcastSendsTheTextAndUsesAHorn()
    {
        using (var server = Game.Hall(User, ",\"1002\":[{\"code\":1,\"user\":{\"gold\":400}}]"))
        {
            YZAccessDB.QueryConfig("insert into user_prop values(1001,3,2)");
            Player.Open("SendBroadcastWidget");
            Player.Type("UIRoot/SendBroadcastWidget/broadcast_text", "hello all");
            Player.Click("UIRoot/SendBroadcastWidget/btnSend");
            Game.Until(() => Game.Text("UIRoot/_UIContainer/bottom/user_info/labGoldCoins") == "400", "the reply");
            Assert.Equal("{\"msg\":\"hello all\"}", Game.Sent(server, 1002));
            Assert.Equal("", Game.Input("UIRoot/SendBroadcastWidget/broadcast_text"));
            Assert.Equal(1, SYNEVAN.AssetsInfo.getInstance().getpropNum(3));
        }
    }

    [Fact]
    public void AnEmptyBroadcastIsNotSentAndWithoutHornsTheShopIsOffered()
    {
        using (var server = Game.Hall(User, ",\"1002\":[{\"code\":-307}]"))
        {
            Player.Open("SendBroadcastWidget");
            Player.Click("UIRoot/SendBroadcastWidget/btnSend");
            Assert.False(Game.Shown(Confirm + "content"));

            Player.Type("UIRoot/SendBroadcastWidget/broadcast_text", "hi");
            Player.Click("UIRoot/SendBroadcastWidget/btnSend");
            Assert.Contains("您没有喇叭,无法发送消息哦!", Game.Text(Confirm + "content"));
            Player.Click(Confirm + "cancle");
            Assert.False(Game.Shown(Confirm + "content") || Game.Shown("UIRoot/shop_widget"));

            Player.Click("UIRoot/SendBroadcastWidget/btnSend");
            Player.Click(Confirm + "ok");
            Assert.True(Game.Shown("UIRoot/shop_widget"));
            Assert.Empty(server.Received(1002));
        }
    }

    [Fact]
    public void ARefusedBroadcastSaysWhy()
    {
        using (var server = Game.Hall(User, ",\"1002\":[{\"code\":-307}]"))
        {
            YZAccessDB.QueryConfig("insert into user_prop values(1001,3,2)");
            Player.Open("SendBroadcastWidget");
            Player.Type("UIRoot/SendBroadcastWidget/broadcast_text", "hi");
            Player.Click("UIRoot/SendBroadcastWidget/btnSend");
            Game.UntilTip("您已被禁发广播消息，请稍候再试");
            Assert.Equal("hi", Game.Input("UIRoot/SendBroadcastWidget/broadcast_text"));
            Assert.Equal(2, SYNEVAN.AssetsInfo.getInstance().getpropNum(3));
        }
    }

    [Fact]
    public void TheBroadcastSwitchShowsTheSystemOrTheWorldList()
    {
        using (var server = Game.Hall(User))
        {
            // nothing in the game fills the broadcast lists (README); the test holds three
            SYNEVAN.BroadcastInfo info = SYNEVAN.BroadcastInfo.getInstance();
            info.getTotalBroadcastItemList().Add(new SYNEVAN.BroadcastItem { m_strContent = "system" });
            info.getWorldBroadcastItemList().Add(new SYNEVAN.BroadcastItem { m_strContent = "older" });
            info.getWorldBroadcastItemList().Add(new SYNEVAN.BroadcastItem { m_strContent = "newer" });
            Player.Open("BroadcastSwitch");
            Player.Wait(0.1f);
            Assert.Equal(new[] { "system" }, Game.Texts("UIRoot/BroadcastSwitch/widget/systemlist/grid"));
            Assert.True(Game.Shown("UIRoot/BroadcastSwitch/widget/systemlist"));
            Assert.False(Game.Shown("UIRoot/BroadcastSwitch/widget/worldlist") || Game.Shown("UIRoot/BroadcastSwitch/widget/top"));
            Player.Click("UIRoot/BroadcastSwitch/widget/world_page");
            Assert.True(Game.Shown("UIRoot/BroadcastSwitch/widget/worldlist") && Game.Shown("UIRoot/BroadcastSwitch/widget/top"));
            Assert.False(Game.Shown("UIRoot/BroadcastSwitch/widget/systemlist"));
            Transform[] world = Game.Items("UIRoot/BroadcastSwitch/widget/worldlist/grid");
            Assert.Equal(new[] { "older", "newer" }, world.Select(t => t.GetComponent<UILabel>().text));
            Assert.True(world[1].localPosition.y > world[0].localPosition.y);   // the newest on top
            Player.Click("UIRoot/BroadcastSwitch/widget/system_page");
            Assert.True(Game.Shown("UIRoot/BroadcastSwitch/widget/systemlist"));
            Assert.False(Game.Shown("UIRoot/BroadcastSwitch/widget/worldlist") || Game.Shown("UIRoot/BroadcastSwitch/widget/top"));
        }
    }

    // ---- feedback

    [Fact]
    public void FeedbackSendsTheTextAndContactThenThanks()
    {
        using (var server = Game.Hall(User, ",\"1004\":[{\"code\":1}]"))
        {
            Player.Open("FeedbackWidget");
            Player.Type("UIRoot/FeedbackWidget/inputSuggest", "more tables");
            Player.Type("UIRoot/FeedbackWidget/inputContact", "qq 123");
            Player.Click("UIRoot/FeedbackWidget/btnSubmit");
            Game.UntilTip("反馈成功，谢谢您的参与，我们将更努力做得更好！");
            string sent = Game.Sent(server, 1004);
            Assert.Contains("\"contact\":\"qq 123\"", sent);
            Assert.Contains("\"content\":\"more tables\"", sent);
            Assert.Equal("", Game.Input("UIRoot/FeedbackWidget/inputSuggest"));
        }
    }

    [Fact]
    public void EmptyFeedbackIsRefusedAndAFailedOneKeepsTheText()
    {
        using (var server = Game.Hall(User, ",\"1004\":[{\"code\":0}]"))
        {
            Player.Open("FeedbackWidget");
            Player.Type("UIRoot/FeedbackWidget/inputContact", "qq 123");
            Player.Click("UIRoot/FeedbackWidget/btnSubmit");
            Assert.Equal("请输入要反馈的的内容", Game.Tip);
            Game.TipGone();

            Player.Type("UIRoot/FeedbackWidget/inputSuggest", "slow");
            Player.Click("UIRoot/FeedbackWidget/btnSubmit");
            Game.UntilTip("网络异常，请稍候再试！");
            Game.Sent(server, 1004);
            Assert.Equal("slow", Game.Input("UIRoot/FeedbackWidget/inputSuggest"));
        }
    }

    // ---- settings

    [Fact]
    public void SettingsShowAndSwitchTheMusicAndEffects()
    {
        using (var server = Game.Hall(User))
        {
            PlayerPrefs.SetInt("effSound", 1);
            Player.Open("SettingWidget");
            Assert.True(Game.Shown("UIRoot/SettingWidget/game_musicV/on") && Game.Shown("UIRoot/SettingWidget/game_effectV/off"));
            Assert.False(Game.Shown("UIRoot/SettingWidget/game_musicV/off") || Game.Shown("UIRoot/SettingWidget/game_effectV/on"));

            Player.Click("UIRoot/SettingWidget/game_musicV");
            Player.Click("UIRoot/SettingWidget/game_effectV");
            Assert.True(Game.Shown("UIRoot/SettingWidget/game_musicV/off") && Game.Shown("UIRoot/SettingWidget/game_effectV/on"));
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
        using (var server = Game.Hall(User, LikeInfo + ",\"10101\":[{\"code\":1,\"id\":7,\"flag\":1}]"))
        {
            AddNotices();
            Player.Open("NoticeWidget");
            Game.Until(() => Game.Text(Likes + "labLikeNum") == "5", "the likes");
            Assert.Equal("2", Game.Text(Likes + "labDisLikeNum"));
            Assert.Equal(new[] { "8", "7" }, Player.Find("UIRoot/noticeWidget/noticeList").transform.Cast<Transform>().Select(t => t.name));
            Assert.Equal("Be nice", Game.Text(Notices + "7/labContent"));
            Assert.Equal("New tables", Game.Text(Notices + "8/labContent"));
            Assert.False(Game.Shown(Notices + "8/imgTitle/likeWidget"));

            Player.Click(Likes + "btnLike");
            Game.Until(() => Game.Text(Likes + "labLikeNum") == "6", "the like");
            string like = Game.Sent(server, 10101);
            Assert.Contains("\"flag\":1", like);
            Assert.Contains("\"id\":7", like);
            Assert.False(Game.Enabled(Likes + "btnDisLike"));
        }
    }

    [Fact]
    public void ANoticeAlreadyRatedKeepsItsButtonsOff()
    {
        using (var server = Game.Hall(User, LikeInfo + ",\"10101\":[{\"code\":-650,\"id\":7}]"))
        {
            AddNotices();
            Player.Open("NoticeWidget");
            Game.Until(() => Game.Text(Likes + "labLikeNum") == "5", "the likes");
            Player.Click(Likes + "btnDisLike");
            Game.Until(() => server.Received(10101).Length == 1 && !Game.Shown("UIRoot/loadingWidget"), "the answer");

            Player.Find("UIRoot/noticeWidget").SetActive(false);
            Player.Open("NoticeWidget");
            Game.Until(() => server.Received(10100).Length == 2 && !Game.Shown("UIRoot/loadingWidget"), "the likes again");
            Assert.Equal("2", Game.Text(Likes + "labDisLikeNum"));
            Assert.False(Game.Enabled(Likes + "btnLike"));
        }
    }

    // ---- downloads

    [Fact]
    public void TheHallDownloadsTheUsersHeadImage()
    {
        using (var server = new Server("{}"))
        {
            server.SetReplies(Game.Login(User.TrimEnd('}') + ",\"img\":\"http://" + server.Address + "/face/a17.png?v=2\"}").TrimEnd('}')
                + "},\"http\":{\"/face/a17.png\":\"PNG17\"}}");
            Game.Hall(server);
            string file = YZSocket.Constant.getFaceDir() + "user_a17.png";
            Game.Until(() => System.IO.File.Exists(file) && System.IO.File.ReadAllText(file) == "PNG17", "the head image", 60);
            Assert.Contains(server.Lines, l => l.StartsWith("http GET /face/a17.png"));
        }
    }

    // ---- little helper

    [Fact]
    public void TheLittleHelperStartsAPrimaryRoomOrCloses()
    {
        using (var server = Game.Hall(User))
        {
            WidgetMgr.getInstance().showLittleHelperWidget();
            Player.Wait(0.1f);
            Player.Click("UIRoot/littleHelperWidget/mash");
            Assert.False(Game.Shown("UIRoot/littleHelperWidget"));

            WidgetMgr.getInstance().showLittleHelperWidget();
            Player.Wait(0.1f);
            Player.Click("UIRoot/littleHelperWidget/btnStartGame");
            Assert.Equal("{\"roomtype\":3}", Game.Sent(server, 10000));
        }
    }

    // ---- customer service

    [Fact]
    public void CustomServiceOpensTheChatWithTheService()
    {
        using (var server = Game.Hall(User, "'2001':[{'code':1,'tp':1,'results':[]}]"))
        {
            Player.Open("SYNEVAN.FriendList");
            Game.Until(() => Game.Shown("UIRoot/friendList/Scroll View/Grid/custom_service(Clone)"), "the custom service");
            Player.Wait(0.1f);
            Player.Click("UIRoot/friendList/Scroll View/Grid/custom_service(Clone)/btnContact");
            Player.Type("UIRoot/chatWidget/bottom/inputMsg", "help");
            Player.Click("UIRoot/chatWidget/bottom/btnSend");
            Game.SameJson("{'uid':1001,'content':'help','fuid':0}", Game.Sent(server, 2004));
        }
    }

    // ---- shared dialogs

    [Fact]
    public void AToastShowsTheErrorTextThenGoes()
    {
        using (var server = Game.Hall(User))
        {
            WidgetMgr.getInstance().showToastWidget(-3, true);
            Assert.Equal(InfoMgr.getInstance().getErrorInfo(-3), Game.Text("UIRoot/toastWidget/labContent"));
            Assert.True(Game.Shown("UIRoot/toastWidget/imgIcon"));
            Player.Wait(1.5f);
            WidgetMgr.getInstance().showToastWidget("again", false);
            Assert.False(Game.Shown("UIRoot/toastWidget/imgIcon"));
            Player.Wait(1.5f);
            Assert.Equal("again", Game.Text("UIRoot/toastWidget/labContent"));
            Game.Until(() => !Game.Shown("UIRoot/toastWidget"), "the toast to go", 3);

            Player.Open("toastScript").GetComponent<toastScript>().toast("saved");
            Assert.Equal("saved", Game.Text("UIRoot/toastScript"));
            Player.Wait(4.1f);
            Assert.False(Game.Shown("UIRoot/toastScript"));
        }
    }

    [Fact]
    public void TheTipsDialogAnswersItsButtons()
    {
        using (var server = Game.Hall(User))
        {
            var tips = Player.Open("TipsScript").GetComponent<TipsScript>();
            string at = Game.PathOf(tips.transform);
            string answer = "";
            tips.confirm("Buy it?", 42, (yes, data) => answer += yes + "" + data);
            Assert.Equal("[582100]Buy it?[-]", Game.Text(at + "/confirm/Label"));
            Assert.False(Game.Shown(at + "/alert"));
            Player.Click(at + "/confirm/cancle");
            Assert.False(Game.Shown(at));
            tips.confirm("Buy it?", 42, (yes, data) => answer += yes + "" + data);
            Player.Click(at + "/confirm/yes");
            Assert.Equal("True42", answer);
            Assert.False(Game.Shown(at));

            tips.show("Done", "OK", () => answer = "closed");
            Assert.True(Game.Shown(at + "/alert") && !Game.Shown(at + "/confirm"));
            Assert.Equal("OK", Game.Text(at + "/alert/widget/ok/Label"));
            Player.Click(at + "/alert/widget/ok");
            Assert.Equal("closed", answer);
            Assert.False(Game.Shown(at));
        }
    }

    [Fact]
    public void TheCountDownShowsTheTimeLeftThenRunsOut()
    {
        using (var server = Game.Hall(User))
        {
            // a count-down of its own (the hall's is in the auction list's item template)
            Player.Find("UIRoot").transform.Find("TimeCountDown").GetComponent<TimeCountDown>().beginCountDown(1, 2, 3, 2);
            Player.Wait(0.1f);
            Assert.Equal("[512605]1天2小时3分1秒[-]", Game.Text("UIRoot/TimeCountDown"));
            Player.Find("UIRoot/TimeCountDown").GetComponent<TimeCountDown>().beginCountDown(0, 0, 0, 2);
            Player.Wait(0.5f);
            Assert.Equal("[512605]0天0小时0分1秒[-]", Game.Text("UIRoot/TimeCountDown"));
            Player.Wait(1f);
            Assert.Equal("[ff0000]0天0时0分0秒[-]", Game.Text("UIRoot/TimeCountDown"));
        }
    }

    [Fact]
    public void TheGuideStepsThroughOnceAndTheQuickStartGuideUntilDismissed()
    {
        using (var server = Game.Hall(User))
        {
            Player.Open("guideScript");
            Assert.True(Game.Shown("UIRoot/guideScript/guide1") && Game.Shown("UIRoot/guideScript/bg"));
            Player.Click("UIRoot/guideScript");
            Assert.True(Game.Shown("UIRoot/guideScript/guide2") && !Game.Shown("UIRoot/guideScript/guide1"));
            Player.Click("UIRoot/guideScript");
            Player.Click("UIRoot/guideScript");
            Assert.False(Game.Shown("UIRoot/guideScript"));
            Assert.Equal(1, PlayerPrefs.GetInt("guide"));

            var popups = Player.Find("UIRoot/guideScript/popupMgr").GetComponent<SYNEVAN.popupWidgetManager>();
            popups.setCurrentPopupWidget(Player.Find("UIRoot/shop_widget"));
            Assert.True(Game.Shown("UIRoot/guideScript/guide4") && Game.Shown("UIRoot/shop_widget"));
            Player.Click("UIRoot/guideScript");
            Assert.False(Game.Shown("UIRoot/guideScript"));
            popups.setCurrentPopupWidget(popups.returnHall);
            popups.setCurrentPopupWidget(Player.Find("UIRoot/ConfirmWidget"));
            Assert.False(Game.Shown("UIRoot/guideScript"));
        }
    }

    // ---- helpers

    [Fact]
    public void TheAddFriendDialogAsksForAnIdAndSendsTheChosenGift()
    {
        using (var server = Game.Hall(User))
        {
            Player.Open("RadioButtonMgr");
            Player.Click("UIRoot/RadioButtonMgr/btnConfirm");
            Game.UntilTip("请输入要添加的用户ID");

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
    public void InputVerifyTellsFocusOnceEachWayAndDropsQuotes()
    {
        using (var server = Game.Hall(User))
        {
            var verify = Player.Open("InputVerify").GetComponent<SYNEVAN.InputVerify>();
            var log = new GameObject("listener").AddComponent<FocusLog>();
            verify.eventListener = log.gameObject;
            Player.Type("UIRoot/InputVerify", "say \"hi\"");
            Player.Wait(0.2f);
            Assert.Equal("get;lost;", log.text);
            verify.textVerify();
            Assert.Equal("say hi", Game.Input("UIRoot/InputVerify"));
        }
    }
}

public class FocusLog : MonoBehaviour
{
    public string text = "";
    void inputGetFocus() { text += "get;"; }
    void inputLostFocus() { text += "lost;"; }
}
