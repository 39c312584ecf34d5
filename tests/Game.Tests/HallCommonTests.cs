using System.Linq;
using UnityEngine;
using Xunit;

public class HallCommonTests
{
    /// <summary>
    /// The login reply's user: uid 1001 comes back in the chat request, and gold 500 is what the
    /// hall shows until an assets push changes it.
    /// </summary>
    const string User = "{\"uid\":1001,\"nickname\":\"Alice\",\"gold\":500,\"crystal\":3}";
    /// <summary>
    /// Prefix of the confirm box; its buttons are named "ok" and "cancle" in the widget tree.
    /// </summary>
    const string Confirm = "UIRoot/ConfirmWidget/panel/widget/";

    /// <summary>A tap on the hall's top button, once the screen it shows has had its first frame.</summary>
    static void Tap(string button) { Player.Click("UIRoot/_UIContainer/top/" + button); Player.Wait(0.1f); }

    /// <summary>Switches the account from the hall's button and waits for the next hall.</summary>
    static void SwitchAccount(Server server)
    {
        // The sign-ins are counted before the tap so the wait below needs a new one. Without it,
        // the level check would hold at once, because the hall that is still loaded is already
        // named "hall".
        int logins = server.Received(11000).Length;
        Tap("btnSwitchAccount");
        Game.Until(() => server.Received(11000).Length > logins, "the next sign-in");
        Game.Until(() => Application.loadedLevelName == "hall", "the next hall");
    }

    // ---- broadcasts

    const string Broadcast = "UIRoot/SendBroadcastWidget/";

    /// <summary>The hall with one horn from the assets reply and this reply to a broadcast; the text sent from the hall's
    /// broadcast button once the gold push sent after the assets shows (so the assets are taken in).</summary>
    static Server SendWithAHorn(string reply, string text)
    {
        // Cid 3004 is answered with one prop of id 3 and num 1, followed by a cid 100 push that
        // sets gold to 450. Cid 1002 is answered with the given reply. Login turns every ' into ",
        // so the reply must not contain ' of its own.
        Server server = Game.Hall(User, "'3004':[{'code':1,'props':[{'id':3,'num':1}]},{'cid':100,'data':{'code':1,'user':{'gold':450}}}],"
            + "'1002':[" + reply + "]");
        // Gold goes from 500 to 450 only once the push that follows the assets is handled, so the
        // horn is counted before the send.
        Game.Until(() => Game.Text("UIRoot/_UIContainer/bottom/user_info/labGoldCoins") == "450", "the assets");
        Tap("btnSendBroadcast");
        Player.Type(Broadcast + "broadcast_text", text);
        Player.Click(Broadcast + "btnSend");
        return server;
    }

    [Fact]
    public void AHornOfTheAssetsReplyLetsABroadcastBeSentAndIsUsedUp()
    {
        // The reply lowers gold from 450 to 400, which gives a visible sign that it was handled.
        using (var server = SendWithAHorn("{\"code\":1,\"user\":{\"gold\":400}}", "hello all"))
        {
            Game.Until(() => Game.Text("UIRoot/_UIContainer/bottom/user_info/labGoldCoins") == "400", "the reply");
            // The request carries only the message text, and the input is cleared after a success.
            Assert.Equal("{\"msg\":\"hello all\"}", Game.Sent(server, 1002));
            Assert.Equal("", Game.Input(Broadcast + "broadcast_text"));

            // The only horn was spent, so this send is refused locally with the no-horn message
            // and no second request goes out.
            Player.Type(Broadcast + "broadcast_text", "again");
            Player.Click(Broadcast + "btnSend");
            Assert.Contains("您没有喇叭,无法发送消息哦!", Game.Text(Confirm + "content"));
        }
    }

    [Fact]
    public void AnEmptyBroadcastIsNotSentAndWithoutHornsTheShopIsOffered()
    {
        // With no 3004 reply the user has no horns.
        using (var server = Game.Hall(User))
        {
            Tap("btnSendBroadcast");
            // With empty text no confirm box appears at all.
            Player.Click(Broadcast + "btnSend");
            Assert.False(Game.Shown(Confirm + "content"));

            Player.Type(Broadcast + "broadcast_text", "hi");
            Player.Click(Broadcast + "btnSend");
            Assert.Contains("您没有喇叭,无法发送消息哦!", Game.Text(Confirm + "content"));
            // Cancelling closes the confirm box without opening the shop.
            Player.Click(Confirm + "cancle");
            Assert.False(Game.Shown(Confirm + "content") || Game.Shown("UIRoot/shop_widget"));

            // The text "hi" is still there, so the same confirm box comes up again, and its ok
            // opens the shop.
            Player.Click(Broadcast + "btnSend");
            Player.Click(Confirm + "ok");
            Assert.True(Game.Shown("UIRoot/shop_widget"));
            // Across all three attempts no 1002 request reached the server.
            Assert.Empty(server.Received(1002));
        }
    }

    [Fact]
    public void ARefusedBroadcastSaysWhyAndKeepsTheTextAndTheHorn()
    {
        // The server refuses with code -307.
        using (var server = SendWithAHorn("{\"code\":-307}", "hi"))
        {
            Game.UntilTip("您已被禁发广播消息，请稍候再试");
            Assert.Equal("hi", Game.Input(Broadcast + "broadcast_text"));
            // Sending again after the refusal works and a second request goes out (Sent with n = 2
            // waits for it), which shows the horn was not used up.
            Player.Click(Broadcast + "btnSend");
            Assert.Equal("{\"msg\":\"hi\"}", Game.Sent(server, 1002, 2));
            Player.Click(Broadcast + "btnClose");
            Assert.False(Game.Shown("UIRoot/SendBroadcastWidget"));
        }
    }

    [Fact]
    public void TheBroadcastSwitchShowsTheSystemOrTheWorldPage()
    {
        using (var server = Game.Hall(User))
        {
            const string Page = "UIRoot/BroadcastSwitch/widget/";
            Tap("btnBroadcastSwitch");
            // The switch opens on the system list. A tab's check child shows only while that tab
            // is not selected, and the top part shows only with the world list.
            Assert.True(Game.Shown(Page + "systemlist") && Game.Shown(Page + "world_page/check"));
            Assert.False(Game.Shown(Page + "worldlist") || Game.Shown(Page + "top") || Game.Shown(Page + "system_page/check"));
            Player.Click(Page + "world_page");
            Assert.True(Game.Shown(Page + "worldlist") && Game.Shown(Page + "top") && Game.Shown(Page + "system_page/check"));
            Assert.False(Game.Shown(Page + "systemlist") || Game.Shown(Page + "world_page/check"));
            Player.Click(Page + "system_page");
            Assert.True(Game.Shown(Page + "systemlist"));
            Assert.False(Game.Shown(Page + "worldlist") || Game.Shown(Page + "top"));
            Player.Click("UIRoot/BroadcastSwitch/btnClose");
            Assert.False(Game.Shown("UIRoot/BroadcastSwitch"));
        }
    }

    // ---- feedback

    [Fact]
    public void FeedbackSendsTheTextAndContactThenThanks()
    {
        // Login drops the leading comma, so the replies may start with one or not.
        using (var server = Game.Hall(User, ",\"1004\":[{\"code\":1}]"))
        {
            Tap("btnFeedback");
            Player.Type("UIRoot/FeedbackWidget/inputSuggest", "more tables");
            Player.Type("UIRoot/FeedbackWidget/inputContact", "qq 123");
            Player.Click("UIRoot/FeedbackWidget/btnSubmit");
            Game.UntilTip("反馈成功，谢谢您的参与，我们将更努力做得更好！");
            // SameJson is used because the request's keys come in no fixed order.
            Game.SameJson("{'contact':'qq 123','content':'more tables'}", Game.Sent(server, 1004));
            Assert.Equal("", Game.Input("UIRoot/FeedbackWidget/inputSuggest"));
            Player.Click("UIRoot/FeedbackWidget/btnClose");
            Assert.False(Game.Shown("UIRoot/FeedbackWidget"));
        }
    }

    [Fact]
    public void EmptyFeedbackIsRefusedAndAFailedOneKeepsTheText()
    {
        // Code 0 counts as a failed feedback.
        using (var server = Game.Hall(User, ",\"1004\":[{\"code\":0}]"))
        {
            Tap("btnFeedback");
            Player.Type("UIRoot/FeedbackWidget/inputContact", "qq 123");
            Player.Click("UIRoot/FeedbackWidget/btnSubmit");
            // The tip is read right after the tap, so the empty-text refusal is local. TipGone
            // waits it out because the tip box shows one tip at a time.
            Assert.Equal("请输入要反馈的的内容", Game.Tip);
            Game.TipGone();

            Player.Type("UIRoot/FeedbackWidget/inputSuggest", "slow");
            Player.Click("UIRoot/FeedbackWidget/btnSubmit");
            Game.UntilTip("网络异常，请稍候再试！");
            // The result is discarded; the call only waits until the request reached the server
            // and fails the test otherwise.
            Game.Sent(server, 1004);
            Assert.Equal("slow", Game.Input("UIRoot/FeedbackWidget/inputSuggest"));
        }
    }

    // ---- settings

    const string Setting = "UIRoot/SettingWidget/";

    [Fact]
    public void SettingsSwitchTheMusicAndEffectsAndTheNextHallKeepsThem()
    {
        using (var server = Game.Hall(User))
        {
            Tap("btnSetting");
            // On fresh data folders, music and effects both start on.
            Assert.True(Game.Shown(Setting + "game_musicV/on") && Game.Shown(Setting + "game_effectV/on"));
            Player.Click(Setting + "game_musicV");
            Assert.True(Game.Shown(Setting + "game_musicV/off") && !Game.Shown(Setting + "game_musicV/on"));
            Assert.True(Game.Shown(Setting + "game_effectV/on"));
            Player.Click(Setting + "game_effectV");

            // After the effects are also turned off, the next hall must show both off.
            SwitchAccount(server);
            Tap("btnSetting");
            Assert.True(Game.Shown(Setting + "game_musicV/off") && Game.Shown(Setting + "game_effectV/off"));
            Assert.False(Game.Shown(Setting + "game_musicV/on") || Game.Shown(Setting + "game_effectV/on"));

            // the exit asks first; cancelled, the settings stay, then close
            Player.Click(Setting + "btnExit");
            // The exit button first asks through the query widget.
            Assert.True(Game.Shown("UIRoot/query_exit_widget"));
            Player.Click("UIRoot/query_exit_widget/btnCancel");
            Assert.False(Game.Shown("UIRoot/query_exit_widget"));
            Assert.True(Game.Shown("UIRoot/SettingWidget"));
            Player.Click(Setting + "btnClose");
            Assert.False(Game.Shown("UIRoot/SettingWidget"));
        }
    }

    // ---- notices

    const string Notices = "UIRoot/notice_widget/noticeList/";
    /// <summary>
    /// The like widget of notice 7, which is the only notice that carries one.
    /// </summary>
    const string Likes = "UIRoot/notice_widget/noticeList/7/imgTitle/likeWidget/";
    /// <summary>
    /// The cid 10100 reply gives notice 7 five likes and two dislikes. The leading comma lets it be
    /// appended after other replies.
    /// </summary>
    const string LikeInfo = ",\"10100\":[{\"code\":1,\"info\":[{\"id\":7,\"assist\":5,\"tread\":2}]}]";

    static void AddNotices()
    {
        // The tests expect row 9, whose second date has passed, to be left out, row 8 to be listed
        // before row 7, and only row 7 to have the like widget.
        YZAccessDB.QueryConfig("insert into notice values(7,'Rules','Be nice',1,'2000-01-01','2999-01-01',1);"
            + "insert into notice values(8,'Update','New tables',0,'2000-01-01','2999-01-01',2);"
            + "insert into notice values(9,'Old','Gone',1,'2000-01-01','2001-01-01',3)");
    }

    [Fact]
    public void TheNoticeButtonShowsTheCurrentNoticesWithTheirLikesAndALikeCounts()
    {
        // Cid 10101 is answered with code 1 and flag 1 for notice 7.
        using (var server = Game.Hall(User, LikeInfo + ",\"10101\":[{\"code\":1,\"id\":7,\"flag\":1}]"))
        {
            AddNotices();
            Player.Click("UIRoot/_UIContainer/bottom/btnNotice");
            // The count reaching 5 shows that the 10100 reply has been applied to the list.
            Game.Until(() => Game.Text(Likes + "labLikeNum") == "5", "the likes");
            Assert.Equal("2", Game.Text(Likes + "labDisLikeNum"));
            Assert.Equal(new[] { "8", "7" }, Game.Items("UIRoot/notice_widget/noticeList").Select(t => t.name));
            Assert.Equal("Be nice", Game.Text(Notices + "7/labContent"));
            Assert.Equal("New tables", Game.Text(Notices + "8/labContent"));
            Assert.False(Game.Shown(Notices + "8/imgTitle/likeWidget"));

            Player.Click(Likes + "btnLike");
            // A successful like raises the count from 5 to 6, and afterwards the dislike button is
            // disabled.
            Game.Until(() => Game.Text(Likes + "labLikeNum") == "6", "the like");
            Game.SameJson("{'id':7,'flag':1}", Game.Sent(server, 10101));
            Assert.False(Game.Enabled(Likes + "btnDisLike"));
            Player.Click("UIRoot/notice_widget/btnClose");
            Assert.False(Game.Shown("UIRoot/notice_widget"));
        }
    }

    [Fact]
    public void ANoticeAlreadyRatedKeepsItsButtonsOffInTheNextHall()
    {
        // Cid 10101 is refused with -650, the answer for a notice that was already rated.
        using (var server = Game.Hall(User, LikeInfo + ",\"10101\":[{\"code\":-650,\"id\":7}]"))
        {
            AddNotices();
            Player.Click("UIRoot/_UIContainer/bottom/btnNotice");
            Game.Until(() => Game.Text(Likes + "labLikeNum") == "5", "the likes");
            Player.Click(Likes + "btnDisLike");
            // The test waits for both the request and the loading widget to go, so the answer is
            // handled before the account switch.
            Game.Until(() => server.Received(10101).Length == 1 && !Game.Shown("UIRoot/loadingWidget"), "the answer");

            SwitchAccount(server);
            Player.Click("UIRoot/_UIContainer/bottom/btnNotice");
            Game.Until(() => Game.Text(Likes + "labLikeNum") == "5", "the likes again");
            Assert.Equal("2", Game.Text(Likes + "labDisLikeNum"));
            // The counts come from 10100 again (5 and 2), yet both buttons stay disabled in the
            // next hall.
            Assert.False(Game.Enabled(Likes + "btnLike") || Game.Enabled(Likes + "btnDisLike"));
        }
    }

    [Fact]
    public void ClosingTheDaysSignInShowsTheNotices()
    {
        // Cid 5202 carries the day's sign-in prize; LikeInfo follows it.
        using (var server = Game.Hall(User, ",\"5202\":[{\"code\":1,\"results\":{\"gold\":3000,\"days\":3}}]" + LikeInfo))
        {
            AddNotices();
            // The notices wait until the sign-in widget is closed.
            Assert.False(Game.Shown("UIRoot/notice_widget"));
            Game.Until(() => Game.Shown("UIRoot/sign_in_widget/widget/close"), "the day's prize");
            Player.Click("UIRoot/sign_in_widget/widget/close");
            Game.Until(() => Game.Text(Likes + "labLikeNum") == "5", "the notices");
            Assert.Equal("Be nice", Game.Text(Notices + "7/labContent"));
        }
    }

    // ---- downloads

    [Fact]
    public void TheHallDownloadsTheUsersHeadImage()
    {
        using (var server = new Server("{}"))
        {
            // The replies are set after the server starts, because the image URL needs its port.
            // User.TrimEnd('}') reopens the user so img can be added. Login's output ends "}]}}",
            // and TrimEnd strips "}}". The "}" then closes replies, and an "http" section serving
            // "PNG17" at that path closes the root.
            server.SetReplies(Game.Login(User.TrimEnd('}') + ",\"img\":\"http://" + server.Address + "/face/a17.png?v=2\"}").TrimEnd('}')
                + "},\"http\":{\"/face/a17.png\":\"PNG17\"}}");
            // This overload reuses the server built above instead of making a new one.
            Game.Hall(server);
            string file = YZSocket.Constant.getFaceDir() + "user_a17.png";
            // The test allows 60 seconds instead of the default 10.
            Game.Until(() => System.IO.File.Exists(file) && System.IO.File.ReadAllText(file) == "PNG17", "the head image", 60);
            // StartsWith matches the request line whether or not the query string follows the
            // path.
            Assert.Contains(server.Lines, l => l.StartsWith("http GET /face/a17.png"));
        }
    }

    // ---- little helper

    [Fact]
    public void ANewUsersSignInLeadsToTheLittleHelperWhichStartsAPrimaryRoom()
    {
        // A regtime of today makes the account count as new.
        string today = System.DateTime.Today.ToString("yyyy-MM-dd HH:mm:ss");
        using (var server = Game.Hall(User.TrimEnd('}') + ",\"regtime\":\"" + today + "\"}", ",\"5202\":[{\"code\":1}]"))
        {
            Game.Until(() => Game.Shown("UIRoot/sign_in_widget/widget/close"), "the day's prize");
            Player.Click("UIRoot/sign_in_widget/widget/close");
            // For a new user, closing the sign-in shows the little helper instead of the notices.
            Assert.True(Game.Shown("UIRoot/littleHelperWidget"));
            Assert.False(Game.Shown("UIRoot/notice_widget"));
            Player.Click("UIRoot/littleHelperWidget/btnStartGame");
            // Starting the game asks for room type 3 through cid 10000.
            Game.SameJson("{'roomtype':3}", Game.Sent(server, 10000));
        }
    }

    // ---- customer service

    [Fact]
    public void CustomServiceOpensTheChatWithTheService()
    {
        // Cid 2001 is answered with tp 1 and no results, and this replies string has no leading
        // comma.
        using (var server = Game.Hall(User, "'2001':[{'code':1,'tp':1,'results':[]}]"))
        {
            Player.Click("UIRoot/_UIContainer/bottom/btnFriend");
            // Unity names an instantiated copy with a "(Clone)" suffix.
            string service = "UIRoot/friendWidget/friendList/Scroll View/Grid/custom_service(Clone)";
            Game.Until(() => Game.Shown(service), "the custom service");
            // The test waits a tenth of a second more, as Tap does, before tapping inside the new
            // item.
            Player.Wait(0.1f);
            Player.Click(service + "/btnContact");
            Player.Type("UIRoot/chatWidget/bottom/inputMsg", "help");
            Player.Click("UIRoot/chatWidget/bottom/btnSend");
            // The chat request carries the user's uid, the text, and fuid 0.
            Game.SameJson("{'uid':1001,'content':'help','fuid':0}", Game.Sent(server, 2004));
        }
    }

    // ---- guide

    [Fact]
    public void TheGuideStepsThroughOnceAndIsNotShownAgain()
    {
        using (var server = Game.Hall(User))
        {
            // The guide has three pages, and each tap on it moves one page on until it closes.
            Tap("btnGuide");
            Assert.True(Game.Shown("UIRoot/guideScript/guide1") && Game.Shown("UIRoot/guideScript/bg"));
            Player.Click("UIRoot/guideScript");
            Assert.True(Game.Shown("UIRoot/guideScript/guide2") && !Game.Shown("UIRoot/guideScript/guide1"));
            Player.Click("UIRoot/guideScript");
            Assert.True(Game.Shown("UIRoot/guideScript/guide3"));
            Player.Click("UIRoot/guideScript");
            Assert.False(Game.Shown("UIRoot/guideScript"));

            // After a sign-in on the same player, the guide button shows nothing.
            SwitchAccount(server);
            Tap("btnGuide");
            Assert.False(Game.Shown("UIRoot/guideScript"));
        }
    }
}
