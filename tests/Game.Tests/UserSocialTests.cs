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

    /// <summary>The replies file: the login and these more replies (",\"cid\":[...]").</summary>
    static string Replies(string replies, string user = "")
    {
        return "{\"login\":11000,\"replies\":{\"11000\":[{\"code\":1,\"user\":"
            + "{\"uid\":1001,\"nickname\":\"Alice\",\"gold\":500,\"sex\":1" + user + "}}]" + replies + "}}";
    }

    /// <summary>Login to the hall with these more replies.</summary>
    static Server Hall(string replies = "", string user = "")
    {
        var server = new Server(Replies(replies, user));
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

    /// <summary>The child at the path of names, without making it (null when there is none).</summary>
    static Transform Get(Transform t, string path)
    {
        foreach (string part in path.Split('/', System.StringSplitOptions.RemoveEmptyEntries))
            if ((t = t?.Cast<Transform>().FirstOrDefault(c => c.name == part)) == null) return null;
        return t;
    }

    /// <summary>The texts of the label (at that path in each) on the active children of a list, in their order.</summary>
    static string[] Items(string path, string label = "")
    {
        return Player.Find(path).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf)
            .Select(t => Get(t, label)?.GetComponent<UILabel>()).Where(l => l != null).Select(l => l.text).ToArray();
    }

    /// <summary>How many active children of a list show the object at that path.</summary>
    static int Count(string path, string child)
    {
        return Player.Find(path).transform.Cast<Transform>().Count(t => Get(t, child)?.gameObject.activeInHierarchy == true);
    }

    /// <summary>The tip shown by the action, after the last one went (a tip shows for two seconds, the next waits).</summary>
    static string TipOf(System.Action action)
    {
        Game.Until(() => !Shown(Tip), "the last tip to go");
        action();
        Game.Until(() => Shown(Tip), "the tip");
        return Text(Tip);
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
            Player.Click(Chat + "Scroll View/Table/" + Player.Find(Chat + "Scroll View/Table").transform.GetChild(1).name + "/Texture");
            Game.Until(() => server.Received(3014).Length == 2 && Shown(Info), "Bob's info from his line");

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

    // ---- friends

    const string Friends = "UIRoot/friendList/";
    const string FriendPage1 = ",\"2001\":[{\"code\":1,\"tp\":2,\"results\":[{\"fuid\":2002,\"nickname\":\"Bob\",\"color\":\"ff0000\","
        + "\"online\":2,\"roomname\":\"Room A\",\"roomuser\":3},{\"fuid\":2003,\"nickname\":\"Cat\",\"online\":0}]}]";

    [Fact]
    public void TheFriendListShowsAPageOfFriendsWithTheirPicturesAndTurnsToTheNext()
    {
        using (var server = Hall())
        {
            server.SetReplies(Replies(FriendPage1.Replace("\"Room A\",", "\"Room A\",\"img\":\"http://" + server.Address + "/face/bob.png\",")).TrimEnd('}')
                + "},\"http\":{\"/face/bob.png\":\"png\"}}");
            Player.Open("SYNEVAN.FriendList");
            Game.Until(() => Items(Friends + "Scroll View/Grid", "labName").Length == 2, "the friends");
            Assert.Equal(new[] { "[ff0000]Bob[-]", "[ffffff]Cat[-]" }, Items(Friends + "Scroll View/Grid", "labName"));
            Assert.Equal(new[] { "Room A (3人)", "离线" }, Items(Friends + "Scroll View/Grid", "labState"));
            Assert.Equal(1, Count(Friends + "Scroll View/Grid", "btnJoinGame"));
            Assert.Contains("\"pi\":1", Assert.Single(server.Received(2001)));
            Assert.False(Player.Find(Friends + "prev_page").GetComponent<UIButton>().isEnabled);
            // Bob's picture is fetched, kept in the face folder and shown in place of the default one
            Texture bob = null;
            Game.Until(() => (bob = Get(Player.Find(Friends + "Scroll View/Grid").transform.GetChild(1), "texIcon").GetComponent<UITexture>().mainTexture).name != "user_0", "Bob's picture");
            Assert.True(System.IO.File.Exists(YZSocket.Constant.getFaceDir() + "user_bob.png"));

            server.SetReplies(Replies(",\"2001\":[{\"code\":1,\"tp\":2,\"results\":[{\"fuid\":2004,\"nickname\":\"Dan\",\"online\":1}]}]"));
            Player.Click(Friends + "next_page");
            Game.Until(() => server.Received(2001).Length == 2, "the next page's request");
            Game.Until(() => Items(Friends + "Scroll View/Grid", "labName").Length == 1, "the next page");
            Assert.Equal("在线", Items(Friends + "Scroll View/Grid", "labState")[0]);
            Assert.Contains("\"pi\":2", server.Received(2001)[1]);
            Assert.True(Player.Find(Friends + "prev_page").GetComponent<UIButton>().isEnabled);
            Assert.False(Player.Find(Friends + "next_page").GetComponent<UIButton>().isEnabled);

            // a friend tapped shows his info, as a friend
            server.SetReplies(Replies(",\"3014\":[" + Bob(",\"friends\":true").Replace("2002", "2004") + "]"));
            Player.Wait(0.1f);
            Player.Click(Friends + "Scroll View/Grid/friend_item(Clone)");
            Game.Until(() => Text(Info + "labUID") == "uid:[ffff00]2004[-]", "Dan's info");
            Assert.True(Shown(Info + "btnDeleteFriend"));

            // the friend panel's manager shows its widget, and a tap hides it where the scene says so
            var mgr = Player.Open("SYNEVAN.friendMgr").GetComponent<SYNEVAN.friendMgr>();
            mgr.show();
            Assert.True(mgr.oWidget.activeSelf);
            mgr.bHideByClick = true;
            Player.Click("UIRoot/friendMgr");
            Assert.False(mgr.oWidget.activeSelf);
        }
    }

    [Fact]
    public void JoiningAFriendsGameThatHeLeftSaysSo()
    {
        using (var server = Hall(FriendPage1 + ",\"2010\":[{\"code\":-108}]"))
        {
            Player.Open("SYNEVAN.FriendList");
            Game.Until(() => Count(Friends + "Scroll View/Grid", "btnJoinGame") == 1, "the friends");
            Player.Wait(0.1f);
            Player.Click(Friends + "Scroll View/Grid/friend_item(Clone)/btnJoinGame");
            Game.Until(() => Shown(Tip), "the tip");
            Assert.Equal("您的好友己退出游戏房间，加入游戏失败!", Text(Tip));
            Assert.Contains("\"fuid\":2002", Assert.Single(server.Received(2010)));
            Assert.Equal("hall", Application.loadedLevelName);
        }
    }

    [Fact]
    public void TheCustomServiceIsEvaluatedOnlyWhenTheServerAllowsIt()
    {
        using (var server = Hall(FriendPage1 + ",\"2016\":[{\"code\":-421}]"))
        {
            const string Evaluate = Friends + "evaluateWidget/";
            Player.Open("SYNEVAN.FriendList");
            Game.Until(() => Shown(Friends + "Scroll View/Grid/custom_service(Clone)"), "the custom service");
            Player.Wait(0.1f);
            Assert.Equal("今日未接受客服服务，无需评价", TipOf(() => Player.Click(Friends + "Scroll View/Grid/custom_service(Clone)/btnEvaluate")));
            Assert.False(Shown(Evaluate));

            server.SetReplies(Replies(",\"2016\":[{\"code\":1}],\"2015\":[{\"code\":-420}]"));
            Player.Click(Friends + "Scroll View/Grid/custom_service(Clone)/btnEvaluate");
            Game.Until(() => Shown(Evaluate), "the evaluation");
            Player.Wait(0.1f);
            Assert.Equal("您没有输入任何内容", TipOf(() => Player.Click(Evaluate + "butSubmit")));
            Player.Type(Evaluate + "input", "great");
            Assert.Equal("您今天已经评价过了", TipOf(() => Player.Click(Evaluate + "butSubmit")));
            Assert.Contains("\"content\":\"great\"", Assert.Single(server.Received(2015)));
            Assert.Equal(2, server.Received(2016).Length);

            Player.Click(Friends + "Scroll View/Grid/custom_service(Clone)/btnContact");
            Assert.True(Shown(Chat));
        }
    }

    // ---- enemies

    [Fact]
    public void TheEnemyListShowsTheEnemiesAndAnEnemyForgivenFromHisInfoLeavesIt()
    {
        const string Enemies = "UIRoot/enemyList/";
        using (var server = Hall(",\"2101\":[{\"code\":1,\"results\":[{\"fuid\":2002,\"nickname\":\"Bob\",\"online\":2,"
            + "\"roomname\":\"Room A\",\"roomuser\":3,\"egold\":1500}]}],\"3014\":[" + Bob(",\"enemys\":1") + "],"
            + "\"2102\":[{\"code\":1,\"fuid\":2002}]"))
        {
            Player.Open("SYNEVAN.EnemyList");
            Game.Until(() => Items(Enemies + "Scroll View/Grid", "labName").Length == 1, "the enemies");
            Assert.Equal("Room A (3人)", Items(Enemies + "Scroll View/Grid", "labState")[0]);
            Assert.Equal("1,500", Items(Enemies + "Scroll View/Grid", "laMoney")[0]);
            Assert.False(Shown(Enemies + "no_enemy_tips"));
            Assert.Contains("\"uid\":1001", Assert.Single(server.Received(2101)));
            Player.Wait(0.1f);

            Player.Click(Enemies + "Scroll View/Grid/enemy_item(Clone)");
            Game.Until(() => Text(Info + "labUID") == "uid:[ffff00]2002[-]", "Bob's info");
            Assert.True(Shown(Info + "btnDeleteEnemy"));
            Assert.False(Shown(Info + "btnAddFriend") || Shown(Info + "btnDeleteFriend"));
            Player.Click(Info + "btnDeleteEnemy");
            Assert.Equal("删除仇人成功", TipOf(() => Player.Click(Confirm + "ok")));
            Assert.Contains("\"fuid\":2002", Assert.Single(server.Received(2102)));
            Assert.False(Shown(Info));
            Game.Until(() => Shown(Enemies + "no_enemy_tips"), "no enemies left");
        }
    }

    // ---- friend applications and adding a friend

    [Fact]
    public void ApplicationsAreAcceptedOrRefusedAndLeaveTheList()
    {
        const string Applies = "UIRoot/FriendApplyList/";
        using (var server = Hall(",\"2012\":[{\"code\":1,\"tp\":1,\"results\":[{\"fuid\":2006,\"nickname\":\"Fay\",\"giftid\":5,\"id\":77},"
            + "{\"fuid\":2007,\"nickname\":\"Gus\",\"giftid\":1,\"id\":78}]}],\"2009\":[{\"code\":1,\"flag\":0,\"fuid\":2006,\"applyid\":77}],"
            + "\"3014\":[{\"code\":1,\"result\":{\"uid\":2006}}]"))
        {
            Player.Open("SYNEVAN.FriendApplyList");
            Game.Until(() => Items(Applies + "Scroll View/Grid", "labName").Length == 2, "the applications");
            Player.Wait(0.1f);
            Assert.Equal(new[] { "[ffffff]Fay[-]", "[ffffff]Gus[-]" }, Items(Applies + "Scroll View/Grid", "labName"));
            Assert.Equal("gift5", Player.Find(Applies + "Scroll View/Grid/apply_item(Clone)/spriteGift").GetComponent<UISprite>().spriteName);
            Assert.Contains("\"pagesize\":10", Assert.Single(server.Received(2012)));

            Player.Click(Applies + "Scroll View/Grid/apply_item(Clone)/texIcon");
            Game.Until(() => Text(Info + "labUID") == "uid:[ffff00]2006[-]", "the applicant's info");
            Player.Find("UIRoot/playerInfoWidget").SetActive(false);

            Player.Click(Applies + "Scroll View/Grid/apply_item(Clone)/btnAgree");
            Game.Until(() => Items(Applies + "Scroll View/Grid", "labName").Length == 1, "Fay accepted");
            string agree = Assert.Single(server.Received(2009));
            Assert.Contains("\"flag\":0", agree);
            Assert.Contains("\"applyid\":77", agree);

            server.SetReplies(Replies(",\"2009\":[{\"code\":1,\"flag\":1,\"applyid\":78}]"));
            Player.Click(Applies + "Scroll View/Grid/apply_item(Clone)/btnRefuse");
            Game.Until(() => Shown(Applies + "no_apply_tips"), "none left");
            Assert.Contains("\"flag\":1", server.Received(2009)[1]);
        }
    }

    [Fact]
    public void AFullFriendListOffersRechargeInsteadOfAccepting()
    {
        const string Applies = "UIRoot/FriendApplyList/";
        using (var server = Hall(",\"2012\":[{\"code\":1,\"results\":[{\"fuid\":2006,\"nickname\":\"Fay\",\"id\":77}]}],"
            + "\"2009\":[{\"code\":-1003,\"fuid\":2006}]"))
        {
            Player.Open("SYNEVAN.FriendApplyList");
            Game.Until(() => Items(Applies + "Scroll View/Grid", "labName").Length == 1, "the application");
            Player.Wait(0.1f);
            Player.Click(Applies + "Scroll View/Grid/apply_item(Clone)/btnAgree");
            Game.Until(() => Shown(Confirm + "content"), "the question");
            Assert.Contains("你的好友人数己达上限", Text(Confirm + "content"));
            Assert.Single(Items(Applies + "Scroll View/Grid", "labName"));
        }
    }

    [Fact]
    public void AddingAFriendRefusesNoIdOrOnesOwnAndSaysWhyTheServerRefused()
    {
        const string Add = "UIRoot/AddFriendWidget";
        using (var server = Hall(",\"2002\":[{\"code\":-1200}]"))
        {
            Player.Open("SYNEVAN.AddFriendWidget");
            GameObject widget = Player.Find(Add);
            Assert.Equal("请输入要添加的用户ID", TipOf(() => widget.SendMessage("addFriend", SendMessageOptions.RequireReceiver)));
            Player.Type(Add + "/inputFriendID", "1001");
            Assert.Equal("不能添加自己为好友", TipOf(() => widget.SendMessage("addFriend", SendMessageOptions.RequireReceiver)));
            Assert.Empty(server.Received(2002));

            Player.Type(Add + "/inputFriendID", "2002");
            widget.SendMessage("selectCar", SendMessageOptions.RequireReceiver);
            Assert.Equal("该玩家是您的仇人，请先解除仇人关系。", TipOf(() => widget.SendMessage("addFriend", SendMessageOptions.RequireReceiver)));
            string sent = Assert.Single(server.Received(2002));
            Assert.Contains("\"fuid\":\"2002\"", sent);
            Assert.Contains("\"giftid\":5", sent);

            server.SetReplies(Replies(",\"2002\":[{\"code\":1,\"user\":{\"gold\":400}}]"));
            Assert.Equal("添加成功", TipOf(() => widget.SendMessage("addFriend", SendMessageOptions.RequireReceiver)));
            Assert.Equal("", Player.Find(Add + "/inputFriendID").GetComponent<UIInput>().value);
            Assert.Equal("400", Text("UIRoot/_UIContainer/bottom/user_info/labGoldCoins"));
        }
    }

    // ---- the user's own info

    const string Me = ",\"viplevel\":5,\"crystal\":3,\"score\":40,\"win\":12,\"lose\":8,\"comment\":\"hello\",\"contact\":\"qq 1\",\"addr\":\"Town\","
        + "\"birth\":\"1990-05-06\",\"age\":36,\"maxcards\":\"4,5,6\"";

    [Fact]
    public void TheUserCentreShowsTheUsersOwnInfoAndHisRanks()
    {
        const string Centre = "UIRoot/UserCenterWidget/";
        using (var server = Hall(",\"5008\":[{\"code\":1,\"rank\":7,\"winrank\":120000,\"winnum\":30}]", Me))
        {
            Player.Open("SYNEVAN.UserCenterWidget");
            Assert.Equal("1001", Text(Centre + "labUUID"));
            Assert.Equal("[ff0000]Alice[-]    [ffff00]36岁[-]", Text(Centre + "labName"));
            Assert.Equal("hello", Text(Centre + "labComment"));
            Assert.Equal("Town", Text(Centre + "labAddr"));
            Assert.Equal("40", Text(Centre + "labPoints"));
            Assert.Equal("L2", Text(Centre + "labGameLevel"));
            var centre = Player.Find(Centre).GetComponent<SYNEVAN.UserCenterWidget>();
            Assert.Equal(1, centre.gameLevel.arrLevel.Count(s => s.activeSelf));
            Assert.Equal("L2", Text(Centre + "labSkillLevel"));
            Assert.Equal(1, centre.skillLevel.all.Count(s => s.activeSelf) + centre.skillLevel.half.Count(s => s.activeSelf));
            Assert.Equal("60%(12胜/8负)", Text(Centre + "labRecord"));
            Assert.Equal("VIP等级:5", Text(Centre + "labVipLevel"));
            Assert.True(Shown(Centre + "btnVipPriviage"));
            Assert.False(Shown(Centre + "btnBecomeVip"));
            Assert.Equal("poker_6", Player.Find(Centre + "spriteCards/spriteCards2").GetComponent<UISprite>().spriteName);

            Game.Until(() => Text(Centre + "labTreasureRank") == "[b]7[-]", "the ranks");
            Assert.Equal("????", Text(Centre + "content/top/winTimes/treasure_rank_num"));
            Assert.Equal("[ffff00]30[-][681e0d] 次[-]", Text(Centre + "content/bottom/winTimesV"));
            Assert.Equal("{\"uid\":1001}", Assert.Single(server.Received(5008)));
            Assert.Equal(SYNEVAN.UserInfo.getInstance().getApplicationVersion(),
                Player.Open("SYNEVAN.UserVersionMgr").GetComponent<UILabel>().text);
            Player.Open("TopGradeWidget").SendMessage("yes", SendMessageOptions.RequireReceiver);
            Assert.False(Shown("UIRoot/TopGradeWidget"));
        }
    }

    [Fact]
    public void TheUsersDetailsAreChangedAfterTheServerAgreesAndSensitiveWordsAreRefused()
    {
        const string Modify = "UIRoot/ModifyUserInfoWidget";
        using (var server = Hall(",\"3101\":[{\"code\":-1005}]", Me))
        {
            Player.Open("SYNEVAN.ModifyUserInfoWidget");
            Assert.Equal("hello", Player.Find(Modify + "/inputComment").GetComponent<UIInput>().value);
            Assert.Equal("qq 1", Player.Find(Modify + "/inputContact").GetComponent<UIInput>().value);
            Player.Type(Modify + "/inputComment", "bad word");
            Assert.Equal("修改失败,不能包含敏感字符!", TipOf(() => Player.Find(Modify).SendMessage("submitUseInfo", SendMessageOptions.RequireReceiver)));
            Assert.True(Shown(Modify));
            Assert.Equal("hello", SYNEVAN.UserInfo.getInstance().getComment());

            server.SetReplies(Replies(",\"3101\":[{\"code\":1,\"age\":37}]", Me));
            Player.Type(Modify + "/inputComment", "good day");
            Player.Type(Modify + "/inputAddr", "City");
            Assert.Equal("修改成功", TipOf(() => Player.Find(Modify).SendMessage("submitUseInfo", SendMessageOptions.RequireReceiver)));
            Assert.False(Shown(Modify));
            string sent = server.Received(3101)[1];
            Assert.Contains("\"comment\":\"good day\"", sent);
            Assert.Contains("\"addr\":\"City\"", sent);
            Assert.Contains("\"uid\":1001", sent);
            Assert.Equal("good day", SYNEVAN.UserInfo.getInstance().getComment());
            Assert.Equal(37, SYNEVAN.UserInfo.getInstance().getUserAge());
        }
    }

    [Fact]
    public void AnEmptyNameIsRefusedAndANewNameIsShownAfterTheServerAgrees()
    {
        const string Name = "UIRoot/ModifyUserInfoWidget/nameWidget/";
        using (var server = Hall(",\"3102\":[{\"code\":-1101}]"))
        {
            Player.Open("SYNEVAN.ModifyUserInfoWidget");
            Player.Open("SYNEVAN.NameModifyWidget");
            Assert.Equal("Alice", Text(Name + "labName"));
            Player.Click(Name + "btnModify");
            Assert.True(Shown(Name + "inputName"));
            Player.Type(Name + "inputName", "");
            Assert.Equal("用户昵称不能为空!", TipOf(() => Player.Click(Name + "btnOK")));
            Assert.Empty(server.Received(3102));

            Player.Type(Name + "inputName", "Alicia");
            Assert.Equal("此昵称己经存在,请更换后再重试!", TipOf(() => Player.Click(Name + "btnOK")));
            server.SetReplies(Replies(",\"3102\":[{\"code\":1}]"));
            Assert.Equal("你的昵称己修改!", TipOf(() => Player.Click(Name + "btnOK")));
            string sent = server.Received(3102)[1];
            Assert.Contains("\"nickname\":\"Alicia\"", sent);
            Assert.Contains("\"state\":1", sent);
            Assert.Equal("Alicia", Text(Name + "labName"));
            Assert.False(Shown(Name + "inputName"));
            Assert.Contains("Alicia", Text("UIRoot/_UIContainer/bottom/user_info/labUserName"));
        }
    }

    // ---- ranks

    [Fact]
    public void TheAbilityRankListsThePlayersInRankOrderAndAPlayersInfoOpensFromIt()
    {
        const string Ranks = "UIRoot/AbilityList/";
        using (var server = Hall(",\"5004\":[{\"code\":1,\"ranktype\":5,\"results\":[{\"uid\":2002,\"nickname\":\"Bob\",\"rank\":2,"
            + "\"val\":\"30\",\"sex\":0},{\"uid\":2003,\"nickname\":\"Cat\",\"rank\":1,\"val\":\"50\"},{\"uid\":2004,\"nickname\":\"Dan\","
            + "\"rank\":4,\"val\":\"9\"}]}],\"3014\":[" + Bob() + "]"))
        {
            // the scene's rank grid sorts by rank and the list shows the player that is tapped
            GameObject list = Player.Open("SYNEVAN.AbilityList");
            GameObject grid = Player.Find(Ranks + "grid");
            grid.SetActive(true);
            grid.AddComponent<SYNEVAN.RankSort>();
            list.AddComponent<SYNEVAN.RankUserInfo>();
            Game.Until(() => Items(Ranks + "grid", "labelName").Length == 3, "the ranks");
            Assert.Contains("\"ranktype\":5", Assert.Single(server.Received(5004)));
            Player.Wait(0.1f);
            BetterList<Transform> order = grid.GetComponent<UIGrid>().GetChildList();
            Assert.Equal(new[] { "[ffffff]Cat[-]", "[ffffff]Bob[-]", "[ffffff]Dan[-]" },
                Enumerable.Range(0, order.size).Select(i => Get(order[i], "labelName").GetComponent<UILabel>().text));
            Assert.Equal("参赛场次 : 50", Get(order[0], "labelDesc").GetComponent<UILabel>().text);
            Assert.Equal("rank1", Get(order[0], "spriteRank").GetComponent<UISprite>().spriteName);
            Assert.False(Get(order[2], "spriteRank").gameObject.activeSelf);
            Assert.Equal("4", Get(order[2], "labelRank").GetComponent<UILabel>().text);

            order[1].SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
            Game.Until(() => Text(Info + "labUID") == "uid:[ffff00]2002[-]", "Bob's info");
        }
    }

    // ---- the older versions of the user's screens

    [Fact]
    public void TheUserInfoScreenShowsThePlayerAndAsksBeforeDeletingHim()
    {
        const string User = "UIRoot/UserInfoWidget/";
        using (var server = Hall(",\"3014\":[" + Bob() + "],\"2003\":[{\"code\":1,\"fuid\":0}]"))
        {
            GameObject widget = Player.Open("SYNEVAN.UserInfoWidget");
            Game.Until(() => Text(User + "info_bg/uidV") == "2002", "the player");
            Assert.Equal("[ff0000]Bob[-]", Text(User + "info_bg/user_name"));
            Assert.Equal("75%(3胜/1负)", Text(User + "info_bg/recordV"));
            Assert.Equal("level_vip2", Player.Find(User + "info_bg/user_level").GetComponent<UISprite>().spriteName);
            Assert.Equal("poker_2", Player.Find(User + "info_bg/poker2").GetComponent<UISprite>().spriteName);
            Assert.Equal("礼物数量:3", Text(User + "gift_list/num_bg/numV"));
            Assert.Equal("1", Text(User + "gift_list/Scroll View/gifts/gift3/num"));

            widget.SendMessage("deleteFriend", SendMessageOptions.RequireReceiver);
            Game.Until(() => Shown(User + "deleteConfirmWidget"), "the question");
            Assert.Contains("您确定要删除好友", Text(User + "deleteConfirmWidget/content"));
            Assert.Equal("删除好友失败", TipOf(() => Player.Find(User + "deleteConfirmWidget").SendMessage("ok", SendMessageOptions.RequireReceiver)));
            Assert.Contains("\"fuid\":0", Assert.Single(server.Received(2003)));
            Assert.False(Shown(User + "deleteConfirmWidget"));
        }
    }

    [Fact]
    public void TheUserDetailsShowTheUsersOwnInfoAndFollowItsChanges()
    {
        const string Base = "UIRoot/UserDetailMgr/listRight/base_info/";
        using (var server = Hall("", Me))
        {
            Player.Open("SYNEVAN.UserDetailMgr");
            Assert.Equal("[fff100]500[-]", Text(Base + "gold_coins"));
            Assert.Equal("男生", Text(Base + "sex_value"));
            Assert.Equal("qq 1", Text(Base + "contactV"));
            Assert.Equal("L2", Text(Base + "game_leveV"));
            Assert.Equal("60%(12胜/8负)", Text(Base + "game_recordV"));
            Assert.Equal("level_vip5", Player.Find(Base + "vip_bg/vip_levelV").GetComponent<UISprite>().spriteName);
            Assert.False(Player.Find(Base + "vip_bg/become_vip").activeSelf);
            Assert.Equal("poker_5", Player.Find(Base + "max_cardV/card2").GetComponent<UISprite>().spriteName);
            Assert.Equal("1001", Text(Base + "uidV"));

            SYNEVAN.UserInfo.getInstance().modifyUserInfo(0, "new words", "qq 2", "City", "1990-05-06", 36);
            Player.Wait(0.1f);
            Assert.Equal("女生", Text(Base + "sex_value"));
            Assert.Equal("new words", Text(Base + "commentV"));
        }
    }

    [Fact]
    public void TheOlderDetailsScreenSendsTheSwitchedSexAndSaysWhatTheServerAnswered()
    {
        const string Modify = "UIRoot/ModifyUserInfo/";
        using (var server = Hall(",\"3001\":[{\"code\":-1005}]", Me))
        {
            GameObject widget = Player.Open("SYNEVAN.ModifyUserInfo");
            Assert.Equal("hello", Text(Modify + "comment"));
            Assert.Equal("男生", Text(Modify + "sex/sexName"));
            Game.Label(Modify + "comment").text = "bad word";
            Assert.Equal("修改失败,不能包含敏感字符!", TipOf(() => widget.SendMessage("submitUseInfo", SendMessageOptions.RequireReceiver)));
            Assert.True(widget.activeSelf);

            server.SetReplies(Replies(",\"3001\":[{\"code\":1}]", Me));
            Player.Find(Modify + "sex").GetComponent<SYNEVAN.SexSwitch>().SwitchSex();
            Assert.Equal("sex_girl", Player.Find(Modify + "sex/sexIcon").GetComponent<UISprite>().spriteName);
            Game.Label(Modify + "comment").text = "good day";
            Assert.Equal("修改成功", TipOf(() => widget.SendMessage("submitUseInfo", SendMessageOptions.RequireReceiver)));
            string sent = server.Received(3001)[1];
            Assert.Contains("\"sex\":0", sent);
            Assert.Contains("\"comment\":\"good day\"", sent);
            Assert.Contains("\"nickname\":\"Alice\"", sent);
            Assert.False(widget.activeSelf);
            Assert.False(SYNEVAN.UserInfo.getInstance().isBoy());
            Assert.Equal("good day", SYNEVAN.UserInfo.getInstance().getComment());
        }
    }

    // ---- mail

    const string Mails = ",\"1100\":[{\"code\":1},{\"cid\":100,\"data\":{\"code\":1,\"results\":["
        + "{\"id\":11,\"content\":\"Welcome\",\"items\":\"\",\"state\":0,\"sendtime\":\"2026-12-01 10:00:00\"},"
        + "{\"id\":12,\"content\":\"A gift\",\"items\":\"[{\\\"type\\\":1,\\\"resid\\\":0,\\\"val\\\":100}]\",\"state\":1,\"sendtime\":\"2026-12-02 10:00:00\"}]}}]";

    /// <summary>The hall, with two mails pushed (after the hall starts its pushes) and kept.</summary>
    static Server MailHall(string replies)
    {
        Server server = Hall(Mails + replies);
        Game.Until(() => server.Received(2013).Length == 1, "the mails kept");
        Player.Wait(0.1f);
        return server;
    }

    [Fact]
    public void MailIsShownFromTheDatabaseItsGiftTakenAndWhatIsLeftIsThereAfterTheGameStartsAgain()
    {
        const string Box = "UIRoot/MyMessageWidgetScript/";
        const string List = Box + "widget/ctx/Scroll View/Container";
        string news = "{\"cid\":100,\"data\":{\"code\":1,\"results\":[{\"id\":13,\"content\":\"News\",\"state\":0}]}}";
        using (var server = MailHall(",\"2014\":[{\"code\":1,\"id\":12,\"items\":\"[{\\\"type\\\":1,\\\"resid\\\":0,\\\"val\\\":100}]\","
            + "\"user\":{\"gold\":600}}," + news + "]"))
        {
            Player.Open("MyMessageWidgetScript");
            Player.Open("MyMessageReciver");
            Player.Find(Box).SendMessage("showMessageView", SendMessageOptions.RequireReceiver);
            Assert.Equal(new[] { "A gift", "Welcome" }, Items(List));
            Transform gift = Player.Find(List).transform.GetChild(0);
            Assert.True(Get(gift, "getBtn").gameObject.activeSelf);
            Assert.False(Get(gift, "delBtn").gameObject.activeSelf);

            gift.SendMessage("Click_Get_Reward", null, SendMessageOptions.RequireReceiver);
            Game.Until(() => Items(List).Length == 2 && Items(List).Contains("News"), "the news pushed");
            Player.Wait(0.1f);
            // the list places the pushed mail at the top
            Assert.Equal(new[] { "News", "Welcome" }, Player.Find(List).transform.Cast<Transform>()
                .OrderByDescending(t => t.localPosition.y).Select(t => t.GetComponent<UILabel>().text));
            Assert.Equal("{\"msgid\":12}", Assert.Single(server.Received(2014)));
            Assert.Equal("600", Text("UIRoot/_UIContainer/bottom/user_info/labGoldCoins"));
            Assert.True(Shown("UIRoot/reward_get_widget"));
            Assert.Equal(2, SYNEVAN.MyMessageDB.getInstance().MailMessageCount());

            YZSocket.SocketClient.GetInstance().close();
            Statics.Reset();
            Player.Start("login");
            ToHall();
            Player.Open("MyMessageWidgetScript").SendMessage("showMessageView", SendMessageOptions.RequireReceiver);
            Assert.Equal(new[] { "Welcome", "News" }, Items(List));
        }
    }

    [Fact]
    public void TheOldMessageListShowsTheKeptMessagesNewestFirstAndDeletesOne()
    {
        const string Grid = "UIRoot/MessageList/grid";
        using (var server = MailHall(""))
        {
            // the scene's list holds its grid, which sorts the messages
            GameObject grid = Player.Find("UIRoot").transform.Find("MessageList/grid").gameObject;
            grid.AddComponent<SYNEVAN.MessageSort>();
            Player.Open("SYNEVAN.MessageList");
            BetterList<Transform> order = grid.GetComponent<UIGrid>().GetChildList();
            Assert.Equal(new[] { "A gift", "Welcome" }, Enumerable.Range(0, order.size).Select(i => Get(order[i], "info").GetComponent<UILabel>().text));

            order[0].SendMessage("deleteMessage", null, SendMessageOptions.RequireReceiver);
            Player.Wait(0.1f);
            Assert.Equal(new[] { "Welcome" }, Items(Grid, "info"));
            Assert.Equal(1, SYNEVAN.MyMessageDB.getInstance().MailMessageCount());
        }
    }

    [Fact]
    public void EachRankListShowsOnlyItsOwnRankAndLastWeeksWhenAsked()
    {
        System.Func<int, string, string> rank = (type, val) => "{\"code\":1,\"ranktype\":" + type + ",\"results\":[{\"uid\":2002,"
            + "\"nickname\":\"Bob\",\"rank\":1,\"val\":\"" + val + "\",\"familyName\":\"Wolves\",\"familyLevel\":2}]}";
        using (var server = Hall())
        {
            string family = "[ffff00]家族 : [-]" + SYNEVAN.FamilyWidget.getColorName("Wolves", 2);
            foreach (var (type, desc, n, val) in new[] { ("SYNEVAN.WealthList", "金币 : 5000", 1, "5000"), ("SYNEVAN.charmList", "本周魅力 : 20", 2, "20"),
                ("SYNEVAN.EarningList", "本周赢取金币 : 300", 3, "300"), ("SYNEVAN.RecorderList", "总魅力值 : 40", 6, "40") })
            {
                // a refusal and another list's rank come first: the list keeps only its own
                server.SetReplies(Replies(",\"5004\":[{\"code\":-208}," + rank(n == 1 ? 2 : 1, "1") + "," + rank(n, val) + "]"));
                string grid = "UIRoot/" + type.Substring(8) + "/grid";
                Player.Open(type);
                Game.Until(() => Items(grid, "labelDesc").Length == 1, type);
                Player.Wait(0.1f);
                Assert.Equal(new[] { desc }, Items(grid, "labelDesc"));
                Assert.Equal(new[] { family }, Items(grid, "labelDescEx"));
            }
            Assert.Equal(4, server.Received(5004).Length);

            server.SetReplies(Replies(",\"5004\":[" + rank(2, "20") + "]"));
            Player.Find("UIRoot/charmList").SendMessage("OnValueChange", false, SendMessageOptions.RequireReceiver);
            Game.Until(() => Items("UIRoot/charmList/grid", "labelDesc").SequenceEqual(new[] { "上周魅力 : 20" }), "last week's charm");
            Assert.Contains("\"week\":-1", server.Received(5004)[4]);
        }
    }

    [Fact]
    public void TheMailWidgetShowsKeptAndPushedMailTakesTheGoodsAndDeletes()
    {
        const string Table = "UIRoot/MessageWidget/list/Scroll View/Table";
        string news = "{\"cid\":100,\"data\":{\"code\":1,\"results\":[{\"id\":13,\"content\":\"News\",\"state\":0,\"sendtime\":\"2026-12-03 10:00:00\"}]}}";
        using (var server = MailHall(",\"2014\":[{\"code\":1,\"id\":12,\"items\":\"[{\\\"type\\\":1,\\\"resid\\\":0,\\\"val\\\":100}]\"}," + news + "]"))
        {
            Player.Open("SYNEVAN.MessageWidget");
            Assert.Equal(new[] { "[6f2700]A gift[-]", "[6f2700]Welcome[-]" }, Items(Table, "content"));
            Assert.Equal(1, Player.Find(Table + "/12/Grid").transform.childCount);
            Assert.False(Shown("UIRoot/MessageWidget/list/no_message_tips"));

            Player.Click(Table + "/12/btnGet");
            Game.Until(() => Items(Table, "content").Contains("[6f2700]News[-]"), "the news pushed");
            Player.Wait(0.1f);
            Assert.Equal(new[] { "[6f2700]Welcome[-]", "[6f2700]News[-]" }, Items(Table, "content"));
            Assert.Equal("{\"msgid\":\"12\"}", Assert.Single(server.Received(2014)));
            Assert.Equal("100金币", Text("UIRoot/reward_get_widget/ctx/Scroll View/Grid/item(Clone)/name"));

            Player.Click(Table + "/11/btnDelete");
            Player.Wait(0.1f);
            Assert.Equal(new[] { "[6f2700]News[-]" }, Items(Table, "content"));
            Assert.Equal(1, SYNEVAN.MyMessageDB.getInstance().MailMessageCount());
        }
    }
}
