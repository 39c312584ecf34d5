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

    const string Friends = "UIRoot/playerInfoWidget/friendList/";
    const string FriendPage1 = ",\"2001\":[{\"code\":1,\"tp\":2,\"results\":[{\"fuid\":2002,\"nickname\":\"Bob\",\"color\":\"ff0000\","
        + "\"online\":2,\"roomname\":\"Room A\",\"roomuser\":3},{\"fuid\":2003,\"nickname\":\"Cat\",\"online\":0}]}]";

    [Fact]
    public void TheFriendListShowsAPageOfFriendsAndTurnsToTheNext()
    {
        using (var server = Hall(FriendPage1))
        {
            Player.Open("SYNEVAN.FriendList");
            Game.Until(() => Items(Friends + "Scroll View/Grid", "labName").Length == 2, "the friends");
            Assert.Equal(new[] { "[ff0000]Bob[-]", "[ffffff]Cat[-]" }, Items(Friends + "Scroll View/Grid", "labName"));
            Assert.Equal(new[] { "Room A (3人)", "离线" }, Items(Friends + "Scroll View/Grid", "labState"));
            Assert.Equal(1, Count(Friends + "Scroll View/Grid", "btnJoinGame"));
            Assert.Contains("\"pi\":1", Assert.Single(server.Received(2001)));
            Assert.False(Player.Find(Friends + "prev_page").GetComponent<UIButton>().isEnabled);

            server.SetReplies(Replies(",\"2001\":[{\"code\":1,\"tp\":2,\"results\":[{\"fuid\":2004,\"nickname\":\"Dan\",\"online\":1}]}]"));
            Player.Click(Friends + "next_page");
            Game.Until(() => server.Received(2001).Length == 2, "the next page's request");
            Game.Until(() => Items(Friends + "Scroll View/Grid", "labName").Length == 1, "the next page");
            Assert.Equal("在线", Items(Friends + "Scroll View/Grid", "labState")[0]);
            Assert.Contains("\"pi\":2", server.Received(2001)[1]);
            Assert.True(Player.Find(Friends + "prev_page").GetComponent<UIButton>().isEnabled);
            Assert.False(Player.Find(Friends + "next_page").GetComponent<UIButton>().isEnabled);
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
    public void TheEnemyListShowsTheEnemiesAndAnEnemyIsForgivenFromHisInfo()
    {
        const string Enemies = "UIRoot/playerInfoWidget/enemyList/";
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
            Player.Find(Enemies).SetActive(false);

            server.SetReplies(Replies(",\"2101\":[{\"code\":1,\"results\":[]}],\"3014\":[" + Bob(",\"enemys\":1") + "],"
                + "\"2102\":[{\"code\":1,\"fuid\":2002}]"));
            Player.Open("SYNEVAN.EnemyList");
            Game.Until(() => Shown(Enemies + "no_enemy_tips"), "no enemies");
            Player.Find(Enemies).SetActive(false);
            Player.Find("UIRoot/playerInfoWidget").SetActive(false);

            ShowBob();
            Assert.True(Shown(Info + "btnDeleteEnemy"));
            Assert.False(Shown(Info + "btnAddFriend") || Shown(Info + "btnDeleteFriend"));
            Player.Click(Info + "btnDeleteEnemy");
            Assert.Equal("仇人关系己解除!", TipOf(() => Player.Click(Confirm + "ok")));
            Assert.Contains("\"fuid\":2002", Assert.Single(server.Received(2102)));
            Assert.False(Shown(Info + "btnDeleteEnemy"));
            Assert.True(Shown(Info + "btnAddFriend"));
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
            Assert.Equal("请输入要添加的用户ID", TipOf(() => widget.SendMessage("addFriend")));
            Player.Type(Add + "/inputFriendID", "1001");
            Assert.Equal("不能添加自己为好友", TipOf(() => widget.SendMessage("addFriend")));
            Assert.Empty(server.Received(2002));

            Player.Type(Add + "/inputFriendID", "2002");
            widget.SendMessage("selectCar");
            Assert.Equal("该玩家是您的仇人，请先解除仇人关系。", TipOf(() => widget.SendMessage("addFriend")));
            string sent = Assert.Single(server.Received(2002));
            Assert.Contains("\"fuid\":\"2002\"", sent);
            Assert.Contains("\"giftid\":5", sent);

            server.SetReplies(Replies(",\"2002\":[{\"code\":1,\"user\":{\"gold\":400}}]"));
            Assert.Equal("添加成功", TipOf(() => widget.SendMessage("addFriend")));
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
            Assert.Equal(1, Player.Find(Centre).GetComponent<SYNEVAN.UserCenterWidget>().gameLevel.arrLevel.Count(s => s.activeSelf));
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
            Assert.Equal("修改失败,不能包含敏感字符!", TipOf(() => Player.Find(Modify).SendMessage("submitUseInfo")));
            Assert.True(Shown(Modify));
            Assert.Equal("hello", SYNEVAN.UserInfo.getInstance().getComment());

            server.SetReplies(Replies(",\"3101\":[{\"code\":1,\"age\":37}]", Me));
            Player.Type(Modify + "/inputComment", "good day");
            Player.Type(Modify + "/inputAddr", "City");
            Assert.Equal("修改成功", TipOf(() => Player.Find(Modify).SendMessage("submitUseInfo")));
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

            order[1].SendMessage("OnClick");
            Game.Until(() => Text(Info + "labUID") == "uid:[ffff00]2002[-]", "Bob's info");
        }
    }
}
