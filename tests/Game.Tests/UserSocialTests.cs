using System.Linq;
using UnityEngine;
using Xunit;

public class UserSocialTests
{
    const string User = "{'uid':1001,'nickname':'Alice','gold':500,'sex':1}";
    const string Confirm = "UIRoot/ConfirmWidget/panel/widget/";
    const string Toast = "UIRoot/toastWidget/labContent";
    const string Info = "UIRoot/playerInfoWidget/";
    const string Chat = "UIRoot/chatWidget/", ChatTable = Chat + "Scroll View/Table";

    /// <summary>Bob as the 3014 reply carries him; more fields (",'k':v") after the defaults.</summary>
    static string Bob(string more = "")
    {
        return "{'code':1,'result':{'uid':2002,'nickname':'Bob','nicknameColor':'ff0000','sex':0,'gold':5000,'bankgold':0,'win':3,'lose':1,"
            + "'viplevel':2,'comment':'hi there','addr':'Town','age':20,'birth':'2000-01-02','charm':7,'maxcards':'1,2,3'},"
            + "'gifts':[{'id':1,'num':2},{'id':3,'num':1}],'cansend':1,'rank':5,'winrank':9,'winnum':4" + more + "}";
    }

    /// <summary>The player starts again on the same data folders and reaches the hall.</summary>
    static void Restart()
    {
        YZSocket.SocketClient.GetInstance().close();
        Statics.Reset();
        Player.Start("login");
        Game.Until(() => Application.loadedLevelName == "hall", "the hall");
        Player.Wait(0.1f);
    }

    /// <summary>The tip shown by the action, after the last one went (a tip shows for two seconds, the next waits).</summary>
    static string TipOf(System.Action action)
    {
        Game.TipGone();
        action();
        Game.Until(() => Game.Tip != "", "the tip");
        return Game.Tip;
    }

    /// <summary>Waits for the player info screen to show that player.</summary>
    static void InfoOf(int uid) { Game.Until(() => Game.Text(Info + "labUID") == "uid:[ffff00]" + uid + "[-]", "the info of " + uid); }

    static void ShowBob()
    {
        WidgetMgr.getInstance().showPlayerInfo(2002);
        InfoOf(2002);
    }

    // ---- another player's info

    [Fact]
    public void PlayerInfoShowsThePlayerTheReplyCarries()
    {
        using (var server = Game.Hall(User, ",'3014':[" + Bob() + "]"))
        {
            ShowBob();
            Assert.Equal("{\"userid\":2002}", Assert.Single(server.Received(3014)));
            Assert.Equal("[ff0000]Bob[-]    [ffff00]20岁[-]", Game.Text(Info + "labName"));
            Assert.Equal("5,000", Game.Text(Info + "labGold"));
            Assert.Equal("75%(3胜/1负)", Game.Text(Info + "labRecord"));
            Assert.True(Game.Shown(Info + "btnAddFriend"));
            // another player's crystal and points are not shown
            Assert.False(Game.Shown(Info + "labCrystal") || Game.Shown(Info + "labPoints"));
        }
    }

    [Fact]
    public void DeletingAFriendFromHisInfoAsksFirstThenOffersToAddHimAgain()
    {
        using (var server = Game.Hall(User, ",'3014':[" + Bob(",'friends':true") + "],'2003':[{'code':1,'fuid':2002}]"))
        {
            ShowBob();
            Player.Click(Info + "btnDeleteFriend");
            Assert.Contains("您确定要删除好友\"[ff0000]Bob[-]\"吗？", Game.Text(Confirm + "content"));
            Player.Click(Confirm + "ok");
            Game.UntilTip("好友关系己解除!");
            Assert.Contains("\"fuid\":2002", Assert.Single(server.Received(2003)));
            Assert.True(Game.Shown(Info + "btnAddFriend"));
            Assert.False(Game.Shown(Info + "btnDeleteFriend"));
        }
    }

    // ---- chat

    const string BobSays = "{'cid':107,'data':{'code':1,'results':[{'uid':2002,'uname':'Bob','img':'','sex':0,"
        + "'content':'hi Alice','sendtime':'2026-12-10 12:00:00'}]}}";

    [Fact]
    public void AChatLineIsSentShownAndStillThereAfterTheGameStartsAgain()
    {
        using (var server = Game.Hall(User, ",'3014':[" + Bob() + "],'2004':[{'code':1}," + BobSays + "]"))
        {
            ShowBob();
            Player.Click(Info + "btnSendMessage");
            Player.Type(Chat + "bottom/inputMsg", "hello Bob");
            Player.Click(Chat + "bottom/btnSend");
            Game.Until(() => Game.Texts(ChatTable).Length == 2, "both lines");
            Assert.Equal(new[] { "hello Bob", "hi Alice" }, Game.Texts(ChatTable));
            Game.SameJson("{'uid':1001,'content':'hello Bob','fuid':2002}", Assert.Single(server.Received(2004)));
            Player.Click(ChatTable + "/" + Player.Find(ChatTable).transform.GetChild(1).name + "/Texture");
            Game.Until(() => server.Received(3014).Length == 2 && Game.Shown(Info), "Bob's info from his line");

            // the lines come from the database
            Restart();
            WidgetMgr.getInstance().showChatWidget(2002, 1);
            Assert.Equal(new[] { "hello Bob", "hi Alice" }, Game.Texts(ChatTable));
            WidgetMgr.getInstance().showChatWidget(3003, 1);
            Assert.Empty(Game.Texts(ChatTable));
        }
    }

    [Fact]
    public void AnEmptyOrRefusedChatLineIsNotKeptAndAnEnemyCannotBeWritten()
    {
        using (var server = Game.Hall(User, ",'3014':[" + Bob(",'enemys':1") + "],'2004':[{'code':-2}]"))
        {
            WidgetMgr.getInstance().showChatWidget(2002, 1);
            Player.Click(Chat + "bottom/btnSend");
            Assert.Equal("发送的内容不能为空!", Game.Tip);
            Player.Type(Chat + "bottom/inputMsg", "hello");
            Player.Click(Chat + "bottom/btnSend");
            Game.Until(() => Game.Shown(Toast), "the toast");
            Assert.Equal(InfoMgr.getInstance().getErrorInfo(-2), Game.Text(Toast));
            Assert.Single(server.Received(2004));
            Assert.Empty(Game.Texts(ChatTable));

            ShowBob();
            Player.Click(Info + "btnSendMessage");
            Assert.True(Game.Shown(Chat));
            Assert.False(Game.Shown(Chat + "bottom/inputMsg") || Game.Shown(Chat + "bottom/btnSend"));
        }
    }

    // ---- friends

    const string Friends = "UIRoot/friendList/", FriendGrid = Friends + "Scroll View/Grid";
    const string FriendPage1 = ",'2001':[{'code':1,'tp':2,'results':[{'fuid':2002,'nickname':'Bob','color':'ff0000',"
        + "'online':2,'roomname':'Room A','roomuser':3},{'fuid':2003,'nickname':'Cat','online':0}]}]";

    [Fact]
    public void TheFriendListShowsAPageOfFriendsWithTheirPicturesAndTurnsToTheNext()
    {
        using (var server = new Server("{}"))
        {
            server.SetReplies(Game.Login(User, FriendPage1.Replace("'Room A',", "'Room A','img':'http://" + server.Address + "/face/bob.png',"))
                .TrimEnd('}') + "},\"http\":{\"/face/bob.png\":\"png\"}}");
            Game.Hall(server);
            Player.Open("SYNEVAN.FriendList");
            Game.Until(() => Game.Texts(FriendGrid, "labName").Length == 2, "the friends");
            Assert.Equal(new[] { "[ff0000]Bob[-]", "[ffffff]Cat[-]" }, Game.Texts(FriendGrid, "labName"));
            Assert.Equal(new[] { "Room A (3人)", "离线" }, Game.Texts(FriendGrid, "labState"));
            Assert.Contains("\"pi\":1", Assert.Single(server.Received(2001)));
            // Bob's picture is fetched, kept in the face folder and shown in place of the default one
            Game.Until(() => Game.Child(Player.Find(FriendGrid).transform.GetChild(1), "texIcon").GetComponent<UITexture>().mainTexture.name != "user_0", "Bob's picture");
            Assert.True(System.IO.File.Exists(YZSocket.Constant.getFaceDir() + "user_bob.png"));

            server.SetReplies(Game.Login(User, ",'2001':[{'code':1,'tp':2,'results':[{'fuid':2004,'nickname':'Dan','online':1}]}]"));
            Player.Click(Friends + "next_page");
            Game.Until(() => Game.Texts(FriendGrid, "labName").Length == 1, "the next page");
            Assert.Contains("\"pi\":2", server.Received(2001)[1]);
            Assert.False(Game.Enabled(Friends + "next_page"));

            // a friend tapped shows his info, as a friend
            server.SetReplies(Game.Login(User, ",'3014':[" + Bob(",'friends':true").Replace("2002", "2004") + "]"));
            Player.Wait(0.1f);
            Player.Click(FriendGrid + "/friend_item(Clone)");
            InfoOf(2004);
            Assert.True(Game.Shown(Info + "btnDeleteFriend"));
        }
    }

    [Fact]
    public void JoiningAFriendsGameThatHeLeftSaysSo()
    {
        using (var server = Game.Hall(User, FriendPage1 + ",'2010':[{'code':-108}]"))
        {
            Player.Open("SYNEVAN.FriendList");
            Game.Until(() => Game.Shown(FriendGrid + "/friend_item(Clone)/btnJoinGame"), "the friends");
            Player.Wait(0.1f);
            Player.Click(FriendGrid + "/friend_item(Clone)/btnJoinGame");
            Game.UntilTip("您的好友己退出游戏房间，加入游戏失败!");
            Assert.Contains("\"fuid\":2002", Assert.Single(server.Received(2010)));
            Assert.Equal("hall", Application.loadedLevelName);
        }
    }

    [Fact]
    public void TheCustomServiceIsEvaluatedOnlyWhenTheServerAllowsIt()
    {
        const string Service = FriendGrid + "/custom_service(Clone)/", Evaluate = Friends + "evaluateWidget/";
        using (var server = Game.Hall(User, FriendPage1 + ",'2016':[{'code':-421}]"))
        {
            Player.Open("SYNEVAN.FriendList");
            Game.Until(() => Game.Shown(Service), "the custom service");
            Player.Wait(0.1f);
            Assert.Equal("今日未接受客服服务，无需评价", TipOf(() => Player.Click(Service + "btnEvaluate")));
            Assert.False(Game.Shown(Evaluate));

            server.SetReplies(Game.Login(User, ",'2016':[{'code':1}],'2015':[{'code':-420}]"));
            Player.Click(Service + "btnEvaluate");
            Game.Until(() => Game.Shown(Evaluate), "the evaluation");
            Player.Wait(0.1f);
            Assert.Equal("您没有输入任何内容", TipOf(() => Player.Click(Evaluate + "butSubmit")));
            Player.Type(Evaluate + "input", "great");
            Assert.Equal("您今天已经评价过了", TipOf(() => Player.Click(Evaluate + "butSubmit")));
            Game.SameJson("{'starnum':0,'content':'great','uid':1001}", Assert.Single(server.Received(2015)));
        }
    }

    // ---- enemies

    [Fact]
    public void TheEnemyListShowsTheEnemiesAndAnEnemyForgivenFromHisInfoLeavesIt()
    {
        const string Enemies = "UIRoot/enemyList/";
        using (var server = Game.Hall(User, ",'2101':[{'code':1,'results':[{'fuid':2002,'nickname':'Bob','online':2,"
            + "'roomname':'Room A','roomuser':3,'egold':1500}]}],'3014':[" + Bob(",'enemys':1") + "],"
            + "'2102':[{'code':1,'fuid':2002}]"))
        {
            Player.Open("SYNEVAN.EnemyList");
            Game.Until(() => Game.Texts(Enemies + "Scroll View/Grid", "labName").Length == 1, "the enemies");
            Assert.Equal("1,500", Game.Texts(Enemies + "Scroll View/Grid", "laMoney")[0]);
            Assert.Contains("\"uid\":1001", Assert.Single(server.Received(2101)));
            Player.Wait(0.1f);

            Player.Click(Enemies + "Scroll View/Grid/enemy_item(Clone)");
            InfoOf(2002);
            Player.Click(Info + "btnDeleteEnemy");
            Assert.Equal("删除仇人成功", TipOf(() => Player.Click(Confirm + "ok")));
            Assert.Contains("\"fuid\":2002", Assert.Single(server.Received(2102)));
            Game.Until(() => Game.Shown(Enemies + "no_enemy_tips"), "no enemies left");
        }
    }

    // ---- friend applications and adding a friend

    const string Applies = "UIRoot/FriendApplyList/", ApplyGrid = Applies + "Scroll View/Grid";

    [Fact]
    public void ApplicationsAreAcceptedOrRefusedAndLeaveTheList()
    {
        using (var server = Game.Hall(User, ",'2012':[{'code':1,'tp':1,'results':[{'fuid':2006,'nickname':'Fay','giftid':5,'id':77},"
            + "{'fuid':2007,'nickname':'Gus','giftid':1,'id':78}]}],'2009':[{'code':1,'flag':0,'fuid':2006,'applyid':77}],"
            + "'3014':[{'code':1,'result':{'uid':2006}}]"))
        {
            Player.Open("SYNEVAN.FriendApplyList");
            Game.Until(() => Game.Texts(ApplyGrid, "labName").Length == 2, "the applications");
            Player.Wait(0.1f);
            Assert.Equal(new[] { "[ffffff]Fay[-]", "[ffffff]Gus[-]" }, Game.Texts(ApplyGrid, "labName"));
            Assert.Contains("\"pagesize\":10", Assert.Single(server.Received(2012)));
            Player.Click(ApplyGrid + "/apply_item(Clone)/texIcon");
            InfoOf(2006);
            Player.Find("UIRoot/playerInfoWidget").SetActive(false);

            Player.Click(ApplyGrid + "/apply_item(Clone)/btnAgree");
            Game.Until(() => Game.Texts(ApplyGrid, "labName").Length == 1, "Fay accepted");
            Game.SameJson("{'applyid':77,'uid':1001,'flag':0,'fuid':2006}", Assert.Single(server.Received(2009)));

            server.SetReplies(Game.Login(User, ",'2009':[{'code':1,'flag':1,'applyid':78}]"));
            Player.Click(ApplyGrid + "/apply_item(Clone)/btnRefuse");
            Game.Until(() => Game.Shown(Applies + "no_apply_tips"), "none left");
            Game.SameJson("{'applyid':78,'uid':1001,'flag':1,'fuid':2007}", server.Received(2009)[1]);
        }
    }

    [Fact]
    public void AFullFriendListOffersRechargeInsteadOfAccepting()
    {
        using (var server = Game.Hall(User, ",'2012':[{'code':1,'results':[{'fuid':2006,'nickname':'Fay','id':77}]}],"
            + "'2009':[{'code':-1003,'fuid':2006}]"))
        {
            Player.Open("SYNEVAN.FriendApplyList");
            Game.Until(() => Game.Texts(ApplyGrid, "labName").Length == 1, "the application");
            Player.Wait(0.1f);
            Player.Click(ApplyGrid + "/apply_item(Clone)/btnAgree");
            Game.Until(() => Game.Shown(Confirm + "content"), "the question");
            Assert.Contains("你的好友人数己达上限", Game.Text(Confirm + "content"));
            Assert.Single(Game.Texts(ApplyGrid, "labName"));
        }
    }

    [Fact]
    public void AddingAFriendRefusesNoIdOrOnesOwnAndSaysWhyTheServerRefused()
    {
        const string Add = "UIRoot/AddFriendWidget";
        using (var server = Game.Hall(User, ",'2002':[{'code':-1200}]"))
        {
            Player.Open("SYNEVAN.AddFriendWidget");
            Assert.Equal("请输入要添加的用户ID", TipOf(() => Player.Click(Add + "/btnAdd")));
            Player.Type(Add + "/inputFriendID", "1001");
            Assert.Equal("不能添加自己为好友", TipOf(() => Player.Click(Add + "/btnAdd")));
            Assert.Empty(server.Received(2002));

            Player.Type(Add + "/inputFriendID", "2002");
            Player.Click(Add + "/car");
            Assert.Equal("该玩家是您的仇人，请先解除仇人关系。", TipOf(() => Player.Click(Add + "/btnAdd")));
            Game.SameJson("{'uid':1001,'fuid':'2002','giftid':5}", Assert.Single(server.Received(2002)));

            server.SetReplies(Game.Login(User, ",'2002':[{'code':1,'user':{'gold':400}}]"));
            Assert.Equal("添加成功", TipOf(() => Player.Click(Add + "/btnAdd")));
            Assert.Equal("400", Game.Text("UIRoot/_UIContainer/bottom/user_info/labGoldCoins"));
        }
    }

    // ---- the user's own info

    const string Me = "{'uid':1001,'nickname':'Alice','gold':500,'sex':1,'viplevel':5,'crystal':3,'score':40,'win':12,'lose':8,"
        + "'comment':'hello','contact':'qq 1','addr':'Town','birth':'1990-05-06','age':36,'maxcards':'4,5,6'}";

    [Fact]
    public void TheUserCentreShowsTheUsersOwnInfoAndHisRanks()
    {
        const string Centre = "UIRoot/UserCenterWidget/";
        using (var server = Game.Hall(Me, ",'5008':[{'code':1,'rank':7,'winrank':120000,'winnum':30}]"))
        {
            Player.Open("SYNEVAN.UserCenterWidget");
            Assert.Equal("[ff0000]Alice[-]    [ffff00]36岁[-]", Game.Text(Centre + "labName"));
            Assert.Equal("40", Game.Text(Centre + "labPoints"));
            Assert.Equal("L2", Game.Text(Centre + "labGameLevel"));
            Assert.Equal("60%(12胜/8负)", Game.Text(Centre + "labRecord"));
            Assert.Equal("VIP等级:5", Game.Text(Centre + "labVipLevel"));

            Game.Until(() => Game.Text(Centre + "labTreasureRank") == "[b]7[-]", "the ranks");
            Assert.Equal("????", Game.Text(Centre + "content/top/winTimes/treasure_rank_num"));
            Assert.Equal("{\"uid\":1001}", Assert.Single(server.Received(5008)));
        }
    }

    [Fact]
    public void TheUsersDetailsAreChangedAfterTheServerAgreesAndSensitiveWordsAreRefused()
    {
        const string Modify = "UIRoot/ModifyUserInfoWidget";
        using (var server = Game.Hall(Me, ",'3101':[{'code':-1005}]"))
        {
            Player.Open("SYNEVAN.ModifyUserInfoWidget");
            Player.Type(Modify + "/inputComment", "bad word");
            Assert.Equal("修改失败,不能包含敏感字符!", TipOf(() => Player.Click(Modify + "/btnSubmit")));
            Assert.Equal("hello", SYNEVAN.UserInfo.getInstance().getComment());

            server.SetReplies(Game.Login(Me, ",'3101':[{'code':1,'age':37}]"));
            Player.Type(Modify + "/inputComment", "good day");
            Player.Type(Modify + "/inputAddr", "City");
            Assert.Equal("修改成功", TipOf(() => Player.Click(Modify + "/btnSubmit")));
            Assert.False(Game.Shown(Modify));
            string sent = server.Received(3101)[1];
            Assert.Contains("\"comment\":\"good day\"", sent);
            Assert.Contains("\"addr\":\"City\"", sent);
            Assert.Equal("good day", SYNEVAN.UserInfo.getInstance().getComment());
            Assert.Equal(37, SYNEVAN.UserInfo.getInstance().getUserAge());
        }
    }

    [Fact]
    public void TheBirthdayAndTheSexArePickedFromTheirListsAndSent()
    {
        const string Modify = "UIRoot/ModifyUserInfoWidget/";
        using (var server = Game.Hall(Me, ",'3101':[{'code':1}]"))
        {
            Player.Open("SYNEVAN.ModifyUserInfoWidget");
            foreach (var (combo, item) in new[] { ("comboxYear", "1991"), ("comboxMonth", "7"), ("comboxDays", "8"), ("comboxSext", "0") })
            {
                Player.Click(Modify + combo + "/btnCombox");
                Player.Click(Modify + combo + "/popupList/grid/" + item);
                Assert.False(Game.Shown(Modify + combo + "/popupList"));
            }
            Assert.Equal("1991年", Game.Text(Modify + "comboxYear/labShow"));
            Player.Click(Modify + "btnSubmit");
            string sent = Game.Sent(server, 3101);
            Assert.Contains("\"birth\":\"1991-07-08\"", sent);
            Assert.Contains("\"sex\":0", sent);
        }
    }

    [Fact]
    public void AnEmptyNameIsRefusedAndANewNameIsShownAfterTheServerAgrees()
    {
        const string Name = "UIRoot/ModifyUserInfoWidget/nameWidget/";
        using (var server = Game.Hall(User, ",'3102':[{'code':-1101}]"))
        {
            Player.Open("SYNEVAN.ModifyUserInfoWidget");
            Player.Open("SYNEVAN.NameModifyWidget");
            Player.Click(Name + "btnModify");
            Player.Type(Name + "inputName", "");
            Assert.Equal("用户昵称不能为空!", TipOf(() => Player.Click(Name + "btnOK")));
            Assert.Empty(server.Received(3102));

            Player.Type(Name + "inputName", "Alicia");
            Assert.Equal("此昵称己经存在,请更换后再重试!", TipOf(() => Player.Click(Name + "btnOK")));
            server.SetReplies(Game.Login(User, ",'3102':[{'code':1}]"));
            Assert.Equal("你的昵称己修改!", TipOf(() => Player.Click(Name + "btnOK")));
            Game.SameJson("{'state':1,'uid':1001,'nickname':'Alicia'}", server.Received(3102)[1]);
            Assert.Equal("Alicia", Game.Text(Name + "labName"));
            Assert.Contains("Alicia", Game.Text("UIRoot/_UIContainer/bottom/user_info/labUserName"));
        }
    }

    // ---- ranks

    [Fact]
    public void TheAbilityRankListsThePlayersInRankOrderAndAPlayersInfoOpensFromIt()
    {
        const string Ranks = "UIRoot/AbilityList/";
        using (var server = Game.Hall(User, ",'5004':[{'code':1,'ranktype':5,'results':[{'uid':2002,'nickname':'Bob','rank':2,"
            + "'val':'30','sex':0},{'uid':2003,'nickname':'Cat','rank':1,'val':'50'},{'uid':2004,'nickname':'Dan',"
            + "'rank':4,'val':'9'}]}],'3014':[" + Bob() + "]"))
        {
            // the scene's rank grid sorts by rank and the list shows the player that is tapped
            GameObject list = Player.Open("SYNEVAN.AbilityList");
            GameObject grid = Player.Find(Ranks + "grid");
            grid.SetActive(true);
            grid.AddComponent<SYNEVAN.RankSort>();
            list.AddComponent<SYNEVAN.RankUserInfo>();
            Game.Until(() => Game.Texts(Ranks + "grid", "labelName").Length == 3, "the ranks");
            Assert.Contains("\"ranktype\":5", Assert.Single(server.Received(5004)));
            Player.Wait(0.1f);
            BetterList<Transform> order = grid.GetComponent<UIGrid>().GetChildList();
            Assert.Equal(new[] { "[ffffff]Cat[-]", "[ffffff]Bob[-]", "[ffffff]Dan[-]" },
                Enumerable.Range(0, order.size).Select(i => Game.Child(order[i], "labelName").GetComponent<UILabel>().text));
            Assert.Equal("参赛场次 : 50", Game.Child(order[0], "labelDesc").GetComponent<UILabel>().text);

            order[1].SendMessage("OnClick", null, SendMessageOptions.RequireReceiver);
            InfoOf(2002);
        }
    }

    [Fact]
    public void EachRankListShowsOnlyItsOwnRankAndLastWeeksWhenAsked()
    {
        System.Func<int, string, string> rank = (type, val) => "{'code':1,'ranktype':" + type + ",'results':[{'uid':2002,"
            + "'nickname':'Bob','rank':1,'val':'" + val + "','familyName':'Wolves','familyLevel':2}]}";
        using (var server = Game.Hall(User))
        {
            foreach (var (type, desc, n, val) in new[] { ("SYNEVAN.WealthList", "金币 : 5000", 1, "5000"), ("SYNEVAN.charmList", "本周魅力 : 20", 2, "20"),
                ("SYNEVAN.EarningList", "本周赢取金币 : 300", 3, "300"), ("SYNEVAN.RecorderList", "总魅力值 : 40", 6, "40") })
            {
                // a refusal and another list's rank come first: the list keeps only its own
                server.SetReplies(Game.Login(User, ",'5004':[{'code':-208}," + rank(n == 1 ? 2 : 1, "1") + "," + rank(n, val) + "]"));
                string grid = "UIRoot/" + type.Substring(8) + "/grid";
                Player.Open(type);
                Game.Until(() => Game.Texts(grid, "labelDesc").Length == 1, type);
                Player.Wait(0.1f);
                Assert.Equal(new[] { desc }, Game.Texts(grid, "labelDesc"));
                Assert.Equal(new[] { "[ffff00]家族 : [-]" + SYNEVAN.FamilyWidget.getColorName("Wolves", 2) }, Game.Texts(grid, "labelDescEx"));
            }

            server.SetReplies(Game.Login(User, ",'5004':[" + rank(2, "20") + "]"));
            Player.Click("UIRoot/charmList/btnWeek");
            Game.Until(() => Game.Texts("UIRoot/charmList/grid", "labelDesc").SequenceEqual(new[] { "上周魅力 : 20" }), "last week's charm");
            Assert.Contains("\"week\":-1", server.Received(5004)[4]);
        }
    }

    // ---- the older versions of the user's screens

    [Fact]
    public void TheUserInfoScreenShowsThePlayerAndAsksBeforeDeletingHim()
    {
        const string Screen = "UIRoot/UserInfoWidget/";
        using (var server = Game.Hall(User, ",'3014':[" + Bob() + "],'2003':[{'code':1,'fuid':0}]"))
        {
            Player.Open("SYNEVAN.UserInfoWidget");
            Game.Until(() => Game.Text(Screen + "info_bg/uidV") == "2002", "the player");
            Assert.Equal("[ff0000]Bob[-]", Game.Text(Screen + "info_bg/user_name"));
            Assert.Equal("75%(3胜/1负)", Game.Text(Screen + "info_bg/recordV"));

            Player.Click(Screen + "delete_friend");
            Game.Until(() => Game.Shown(Screen + "deleteConfirmWidget"), "the question");
            Assert.Equal("删除好友失败", TipOf(() => Player.Click(Screen + "deleteConfirmWidget/btnOk")));
            Assert.Contains("\"fuid\":0", Assert.Single(server.Received(2003)));
        }
    }

    [Fact]
    public void TheUserDetailsShowTheUsersOwnInfoAndFollowItsChanges()
    {
        const string Base = "UIRoot/UserDetailMgr/listRight/base_info/";
        using (var server = Game.Hall(Me))
        {
            Player.Open("SYNEVAN.UserDetailMgr");
            Assert.Equal("男生", Game.Text(Base + "sex_value"));
            Assert.Equal("60%(12胜/8负)", Game.Text(Base + "game_recordV"));
            Assert.Equal("level_vip5", Player.Find(Base + "vip_bg/vip_levelV").GetComponent<UISprite>().spriteName);

            SYNEVAN.UserInfo.getInstance().modifyUserInfo(0, "new words", "qq 2", "City", "1990-05-06", 36);
            Player.Wait(0.1f);
            Assert.Equal("女生", Game.Text(Base + "sex_value"));
            Assert.Equal("new words", Game.Text(Base + "commentV"));
        }
    }

    [Fact]
    public void TheOlderDetailsScreenSendsTheSwitchedSexAndSaysWhatTheServerAnswered()
    {
        const string Modify = "UIRoot/ModifyUserInfo/";
        using (var server = Game.Hall(Me, ",'3001':[{'code':-1005}]"))
        {
            GameObject widget = Player.Open("SYNEVAN.ModifyUserInfo");
            Assert.Equal("hello", Game.Text(Modify + "comment"));
            Game.Label(Modify + "comment").text = "bad word";
            Assert.Equal("修改失败,不能包含敏感字符!", TipOf(() => Player.Click(Modify + "btnSubmit")));

            server.SetReplies(Game.Login(Me, ",'3001':[{'code':1}]"));
            Player.Find(Modify + "sex").GetComponent<SYNEVAN.SexSwitch>().SwitchSex();
            Game.Label(Modify + "comment").text = "good day";
            Assert.Equal("修改成功", TipOf(() => Player.Click(Modify + "btnSubmit")));
            Game.SameJson("{'sex':0,'contact':'qq 1','comment':'good day','addr':'Town','nickname':'Alice'}", server.Received(3001)[1]);
            Assert.False(widget.activeSelf);
            Assert.False(SYNEVAN.UserInfo.getInstance().isBoy());
        }
    }

    // ---- mail

    const string Mails = ",'1100':[{'code':1},{'cid':100,'data':{'code':1,'results':["
        + "{'id':11,'content':'Welcome','items':'','state':0,'sendtime':'2026-12-01 10:00:00'},"
        + "{'id':12,'content':'A gift','items':'[{\\\"type\\\":1,\\\"resid\\\":0,\\\"val\\\":100}]','state':1,'sendtime':'2026-12-02 10:00:00'}]}}]";

    /// <summary>The hall, with two mails pushed (after the hall starts its pushes) and kept.</summary>
    static Server MailHall(string replies)
    {
        Server server = Game.Hall(User, Mails + replies);
        Game.Until(() => server.Received(2013).Length == 1, "the mails kept");
        Player.Wait(0.1f);
        return server;
    }

    [Fact]
    public void MailIsShownFromTheDatabaseItsGiftTakenAndWhatIsLeftIsThereAfterTheGameStartsAgain()
    {
        const string Box = "UIRoot/MyMessageWidgetScript/";
        const string List = Box + "widget/ctx/Scroll View/Container";
        string news = "{'cid':100,'data':{'code':1,'results':[{'id':13,'content':'News','state':0}]}}";
        using (var server = MailHall(",'2014':[{'code':1,'id':12,'items':'[{\\\"type\\\":1,\\\"resid\\\":0,\\\"val\\\":100}]',"
            + "'user':{'gold':600}}," + news + "]"))
        {
            Player.Open("MyMessageWidgetScript");
            Player.Open("MyMessageReciver");
            Player.Find(Box).SendMessage("showMessageView", null, SendMessageOptions.RequireReceiver);
            Assert.Equal(new[] { "A gift", "Welcome" }, Game.Texts(List));
            Transform gift = Player.Find(List).transform.GetChild(0);

            Game.Click(gift.Find("getbutton"));
            Game.Until(() => Game.Texts(List).Length == 2 && Game.Texts(List).Contains("News"), "the news pushed");
            Player.Wait(0.1f);
            // the list places the pushed mail at the top
            Assert.Equal(new[] { "News", "Welcome" }, Player.Find(List).transform.Cast<Transform>()
                .OrderByDescending(t => t.localPosition.y).Select(t => t.GetComponent<UILabel>().text));
            Assert.Equal("{\"msgid\":12}", Assert.Single(server.Received(2014)));
            Assert.Equal("600", Game.Text("UIRoot/_UIContainer/bottom/user_info/labGoldCoins"));
            Assert.True(Game.Shown("UIRoot/reward_get_widget"));

            Restart();
            Player.Open("MyMessageWidgetScript").SendMessage("showMessageView", null, SendMessageOptions.RequireReceiver);
            Assert.Equal(new[] { "Welcome", "News" }, Game.Texts(List));
        }
    }

    [Fact]
    public void TheOldMessageListShowsTheKeptMessagesNewestFirstAndDeletesOne()
    {
        using (var server = MailHall(""))
        {
            Player.Open("SYNEVAN.MessageList");
            BetterList<Transform> order = Player.Find("UIRoot/MessageList/grid").GetComponent<UIGrid>().GetChildList();
            Assert.Equal(new[] { "A gift", "Welcome" }, Enumerable.Range(0, order.size).Select(i => Game.Child(order[i], "info").GetComponent<UILabel>().text));

            Game.Click(order[0].Find("btnDelete"));
            Player.Wait(0.1f);
            Assert.Equal(new[] { "Welcome" }, Game.Texts("UIRoot/MessageList/grid", "info"));
            Assert.Equal(1, SYNEVAN.MyMessageDB.getInstance().MailMessageCount());
        }
    }

    [Fact]
    public void TheMailWidgetShowsKeptAndPushedMailTakesTheGoodsAndDeletes()
    {
        const string Table = "UIRoot/MessageWidget/list/Scroll View/Table";
        string news = "{'cid':100,'data':{'code':1,'results':[{'id':13,'content':'News','state':0,'sendtime':'2026-12-03 10:00:00'}]}}";
        using (var server = MailHall(",'2014':[{'code':1,'id':12,'items':'[{\\\"type\\\":1,\\\"resid\\\":0,\\\"val\\\":100}]'}," + news + "]"))
        {
            Player.Open("SYNEVAN.MessageWidget");
            Assert.Equal(new[] { "[6f2700]A gift[-]", "[6f2700]Welcome[-]" }, Game.Texts(Table, "content"));

            Player.Click(Table + "/12/btnGet");
            Game.Until(() => Game.Texts(Table, "content").Contains("[6f2700]News[-]"), "the news pushed");
            Player.Wait(0.1f);
            Assert.Equal(new[] { "[6f2700]Welcome[-]", "[6f2700]News[-]" }, Game.Texts(Table, "content"));
            Assert.Equal("{\"msgid\":\"12\"}", Assert.Single(server.Received(2014)));
            Assert.Equal("100金币", Game.Text("UIRoot/reward_get_widget/ctx/Scroll View/Grid/item(Clone)/name"));

            Player.Click(Table + "/11/btnDelete");
            Player.Wait(0.1f);
            Assert.Equal(new[] { "[6f2700]News[-]" }, Game.Texts(Table, "content"));
        }
    }
}
