/*
 * Drives the game's social screens end to end: each fact starts a local server with a login plus
 * extra replies keyed by message id, reaches the hall, taps through the screens, and checks both
 * the labels shown and the JSON the client sent under each id. The shared helpers open the friend
 * list, a rank list, a player's info or the chat, and wait for the rows or labels they need before
 * the next tap. Replies can be swapped mid-fact with server.SetReplies, and each new set is built
 * whole with Game.Login, so any id still needed later is listed again. Restart reopens the game on
 * the same data to show what the client kept.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Friends, enemies, applications, players' info, chat, the user's own screens, ranks and mail: each reached by taps
/// from the hall.</summary>
public class UserSocialTests
{
    /// <summary>
    /// The login user every fact except the user-centre ones starts as; uid 1001 is what the client
    /// sends as 'uid' in most requests and what the add-friend screen refuses as one's own id.
    /// </summary>
    const string User = "{'uid':1001,'nickname':'Alice','gold':500,'sex':1}";
    const string Bottom = "UIRoot/_UIContainer/bottom/";
    const string Confirm = "UIRoot/ConfirmWidget/panel/widget/";
    const string Toast = "UIRoot/toastWidget/labContent";
    const string Info = "UIRoot/playerInfoWidget/";
    /// <summary>
    /// The chat table's children are the chat lines; Game.Texts on it reads them in child order.
    /// </summary>
    const string Chat = "UIRoot/chatWidget/", ChatTable = Chat + "Scroll View/Table";

    /// <summary>Bob as the 3014 reply carries him; more fields (",'k':v") after the defaults.</summary>
    static string Bob(string more = "")
    {
        // The string `more` is spliced in before the final brace, so extra fields such as
        // 'friends' or 'enemys' land in the outer object next to 'gifts' and 'rank', not inside
        // 'result'. From these defaults the info screen shows 5000 gold as "5,000", 3 wins and 1
        // loss as 75%, and age 20 after the name.
        return "{'code':1,'result':{'uid':2002,'nickname':'Bob','nicknameColor':'ff0000','sex':0,'gold':5000,'bankgold':0,'win':3,'lose':1,"
            + "'viplevel':2,'comment':'hi there','addr':'Town','age':20,'birth':'2000-01-02','charm':7,'maxcards':'1,2,3','drivid':3},"
            + "'gifts':[{'id':1,'num':2},{'id':3,'num':1}],'cansend':1,'rank':5,'winrank':9,'winnum':4" + more + "}";
    }

    /// <summary>The player starts again on the same data folders and reaches the hall.</summary>
    static void Restart()
    {
        // The socket goes first and the statics are reset, so the login scene starts from nothing
        // in memory and anything shown afterwards must come from the kept files or the database.
        YZSocket.SocketClient.GetInstance().close();
        Statics.Reset();
        Player.Start("login");
        Game.Until(() => Application.loadedLevelName == "hall", "the hall");
        // A short pause after the hall loads, before the caller's next taps.
        Player.Wait(0.1f);
    }

    /// <summary>The tip shown by the action, after the last one went (a tip shows for two seconds, the next waits).</summary>
    static string TipOf(System.Action action)
    {
        // Waiting for the previous tip to go first means the non-empty tip seen next belongs to
        // this action and not to a leftover one. Without it, two actions in a row could both read
        // the first tip.
        Game.TipGone();
        action();
        Game.Until(() => Game.Tip != "", "the tip");
        return Game.Tip;
    }

    /// <summary>Waits for the player info screen to show that player.</summary>
    static void InfoOf(int uid) { Game.Until(() => Game.Text(Info + "labUID") == "uid:[ffff00]" + uid + "[-]", "the info of " + uid); }

    // ---- friends

    const string Friends = "UIRoot/friendWidget/friendList/", FriendGrid = Friends + "Scroll View/Grid";
    /// <summary>
    /// Bob has a colour and is online in a room, so his name is tinted [ff0000] and his state reads
    /// "Room A (3人)". Cat has no colour and online 0, so she gets the [ffffff] tint and the offline
    /// label.
    /// </summary>
    const string FriendPage1 = ",'2001':[{'code':1,'tp':2,'results':[{'fuid':2002,'nickname':'Bob','color':'ff0000',"
        + "'online':2,'roomname':'Room A','roomuser':3},{'fuid':2003,'nickname':'Cat','online':0}]}]";

    /// <summary>The hall's friend button (then that tab of the friend screen), once the list shows that many rows.</summary>
    static void OpenFriends(string tab = null, string list = FriendGrid, int rows = 2)
    {
        // With no tab given, the friend screen stays on the tab it opens on. The wait counts
        // labName children under `list`, so `rows` must match how many rows the replies hold.
        Player.Click(Bottom + "btnFriend");
        if (tab != null) Player.Click("UIRoot/friendWidget/tabs/" + tab);
        Game.Until(() => Game.Texts(list, "labName").Length == rows, "the list " + list);
        Player.Wait(0.1f);
    }

    /// <summary>Bob's row in the friend list tapped: his info.</summary>
    static void BobsInfo()
    {
        // Tapping "friend_item(Clone)" reaches the first row of that name, which is Bob in
        // FriendPage1; ChatWith's "#2" suffix reaches the second.
        Player.Click(FriendGrid + "/friend_item(Clone)");
        InfoOf(2002);
    }

    [Fact]
    public void TheFriendButtonShowsAPageOfFriendsWithTheirPicturesAndTurnsToTheNext()
    {
        // The server is made before its replies because Bob's picture address needs
        // server.Address, then the replies are set and the hall is reached on that same server.
        using (var server = new Server("{}"))
        {
            // The 'img' field is inserted after Bob's room name. The login string's closing braces
            // are stripped, one is put back, and an "http" section is added so the server also
            // answers the picture path.
            server.SetReplies(Game.Login(User, FriendPage1.Replace("'Room A',", "'Room A','img':'http://" + server.Address + "/face/bob.png',"))
                .TrimEnd('}') + "},\"http\":{\"/face/bob.png\":\"png\"}}");
            Game.Hall(server);
            OpenFriends();
            Assert.Equal(new[] { "[ff0000]Bob[-]", "[ffffff]Cat[-]" }, Game.Texts(FriendGrid, "labName"));
            Assert.Equal(new[] { "Room A (3人)", "离线" }, Game.Texts(FriendGrid, "labState"));
            // The first page asked for carries pi 1; after next_page, the second request carries
            // pi 2.
            Assert.Contains("\"pi\":1", Assert.Single(server.Received(2001)));
            // Bob's picture is fetched, kept in the face folder and shown in place of the default one
            Game.Until(() => Game.Child(Player.Find(FriendGrid).transform.GetChild(1), "texIcon").GetComponent<UITexture>().mainTexture.name != "user_0", "Bob's picture");
            Assert.True(System.IO.File.Exists(Application.persistentDataPath + "/face/user_bob.png"));

            server.SetReplies(Game.Login(User, ",'2001':[{'code':1,'tp':2,'results':[{'fuid':2004,'nickname':'Dan','online':1}]}]"));
            Player.Click(Friends + "next_page");
            Game.Until(() => Game.Texts(FriendGrid, "labName").Length == 1, "the next page");
            Assert.Contains("\"pi\":2", server.Received(2001)[1]);
            // After the second page, the next button is off.
            Assert.False(Game.Enabled(Friends + "next_page"));

            // a friend tapped shows his info, as a friend
            server.SetReplies(Game.Login(User, ",'3014':[" + Bob(",'friends':true").Replace("2002", "2004") + "]"));
            Player.Wait(0.1f);
            Player.Click(FriendGrid + "/friend_item(Clone)");
            InfoOf(2004);
            Assert.True(Game.Shown(Info + "btnDeleteFriend"));

            // the refresh asks for the page on show again
            Player.Click(Info + "btnClose");
            server.SetReplies(Game.Login(User, ",'2001':[{'code':1,'tp':2,'results':[{'fuid':2005,'nickname':'Eve','online':0}]}]"));
            Player.Click(Friends + "reflush");
            Game.Until(() => Game.Texts(FriendGrid, "labName").SequenceEqual(new[] { "[ffffff]Eve[-]" }), "the page again");
            Assert.Contains("\"pi\":2", server.Received(2001)[2]);
            Player.Click("UIRoot/friendWidget/btnClose");
            Assert.False(Game.Shown("UIRoot/friendWidget"));
        }
    }

    [Fact]
    public void JoiningAFriendsGameThatHeLeftSaysSo()
    {
        // Game.Hall with a user and extra replies starts the server and reaches the hall in one
        // step. Code -108 is the refusal of the join request.
        using (var server = Game.Hall(User, FriendPage1 + ",'2010':[{'code':-108}]"))
        {
            OpenFriends();
            Player.Click(FriendGrid + "/friend_item(Clone)/btnJoinGame");
            // The join is refused with a tip and the scene stays the hall; the join request
            // carried Bob's fuid.
            Game.UntilTip("您的好友己退出游戏房间，加入游戏失败!");
            Assert.Contains("\"fuid\":2002", Assert.Single(server.Received(2010)));
            Assert.Equal("hall", Application.loadedLevelName);
        }
    }

    [Fact]
    public void TheCustomServiceIsEvaluatedWithTheTappedStarsOnlyWhenTheServerAllowsIt()
    {
        // The custom-service row sits in the same grid as the friends, and its evaluation panel is
        // a child of the friend list.
        const string Service = FriendGrid + "/custom_service(Clone)/", Evaluate = Friends + "evaluateWidget/";
        using (var server = Game.Hall(User, FriendPage1 + ",'2016':[{'code':-421}]"))
        {
            OpenFriends();
            // A -421 answer to the 2016 check gives a tip and never opens the panel.
            Assert.Equal("今日未接受客服服务，无需评价", TipOf(() => Player.Click(Service + "btnEvaluate")));
            Assert.False(Game.Shown(Evaluate));

            // The replies are swapped so the check passes (2016 code 1) and the submit itself is
            // refused with -420.
            server.SetReplies(Game.Login(User, ",'2016':[{'code':1}],'2015':[{'code':-420}]"));
            Player.Click(Service + "btnEvaluate");
            Game.Until(() => Game.Shown(Evaluate), "the evaluation");
            Player.Wait(0.1f);
            Assert.Equal("您没有输入任何内容", TipOf(() => Player.Click(Evaluate + "butSubmit")));
            Player.Type(Evaluate + "input", "great");
            Player.Click(Evaluate + "clickStarsScript/star3");
            // Tapping star3 lights the first three of the five stars and darkens the last two, and
            // that count is sent as starnum 3.
            Assert.Equal(new[] { "level_skill_light", "level_skill_light", "level_skill_light", "level_skill_dark", "level_skill_dark" },
                Game.Items(Evaluate + "clickStarsScript").Select(t => t.GetComponent<UISprite>().spriteName));
            Assert.Equal("您今天已经评价过了", TipOf(() => Player.Click(Evaluate + "butSubmit")));
            Game.SameJson("{'starnum':3,'content':'great','uid':1001}", Assert.Single(server.Received(2015)));
        }
    }

    [Fact]
    public void DeletingAFriendFromHisInfoAsksFirstAndTakesHimOffTheList()
    {
        // 'friends':true puts the delete button on Bob's info, and the 2003 reply echoes his fuid.
        using (var server = Game.Hall(User, FriendPage1 + ",'3014':[" + Bob(",'friends':true") + "],'2003':[{'code':1,'fuid':2002}]"))
        {
            OpenFriends();
            BobsInfo();
            Player.Click(Info + "btnDeleteFriend");
            // The confirmation names the friend with his colour tags, as the list shows him.
            Assert.Contains("您确定要删除好友\"[ff0000]Bob[-]\"吗？", Game.Text(Confirm + "content"));
            Player.Click(Confirm + "ok");
            Game.UntilTip("删除好友成功");
            Game.SameJson("{'uid':1001,'fuid':2002}", Assert.Single(server.Received(2003)));
            // A successful delete closes the info and removes only Bob's row, leaving Cat.
            Assert.False(Game.Shown(Info));
            Game.Until(() => Game.Texts(FriendGrid, "labName").SequenceEqual(new[] { "[ffffff]Cat[-]" }), "Bob off the list");
        }
    }

    /// <summary>The give-driver screen's driver rows.</summary>
    const string Give = "UIRoot/GiveWidgetScript/", GiveGrid = Give + "Scroll View/grid";

    [Fact]
    public void AFriendIsGivenTheDriversPickedFromHisRow()
    {
        // The first 7001 reply lists the on-sale drivers: id 11 with 2 left and id 13 with 0 left;
        // only two rows show in the end, and id 13 is not one of them. The Config setup gives
        // drivid 3 its name, Jeep. Every reply set here keeps the -501 refusal for 7006.
        using (var server = Game.Hall(User, FriendPage1 + ",'7001':[{'code':1,'results':[{'id':11,'drivid':3,'price':100,'num':2,'state':0},"
            + "{'id':13,'drivid':3,'price':90,'num':0,'state':0}]}],'7006':[{'code':-501}]", Config))
        {
            OpenFriends();
            Player.Click(FriendGrid + "/friend_item(Clone)/btnGiveDriver");
            // the shop's drivers on sale, then (asked next) its drivers for seven days
            Game.Until(() => server.Received(7001).Length == 1, "the drivers on sale");
            server.SetReplies(Game.Login(User, ",'7001':[{'code':1,'results':[{'id':12,'drivid':3,'price':300,'state':1}]}],'7006':[{'code':-501}]"));
            Game.Until(() => Game.Texts(GiveGrid, "goDriverName").Length == 2, "the drivers");
            Assert.Equal(new[] { "[ff0000]Jeep[-]", "[ff0000]Jeep[-] *7天" }, Game.Texts(GiveGrid, "goDriverName"));
            Assert.Equal(new[] { "100黄钻", "300黄钻" }, Game.Texts(GiveGrid, "goDriverCost"));
            // The two requests differ only in state: 0 for drivers on sale, then 1 for the
            // seven-day ones.
            Assert.Equal(new[] { "{\"state\":0}", "{\"state\":1}" }, server.Received(7001));

            // Giving with nothing picked gives a tip and sends no 7006 request.
            Assert.Equal("请选择要赠送的座驾", TipOf(() => Player.Click(Give + "btnGive")));
            Player.Click(Give + "togSelectAll");
            Assert.Equal("座驾数量不足！", TipOf(() => Player.Click(Give + "btnGive")));
            // Select-all sends both market ids joined with a comma (11 and 12), and the friend's
            // uid as a string.
            Game.SameJson("{'uid':1001,'fuid':'2002','marketid':'11,12'}", Assert.Single(server.Received(7006)));

            server.SetReplies(Game.Login(User, ",'7006':[{'code':1,'user':{'gold':200}}]"));
            // Unticking the first row leaves only id 12, so the second 7006 request carries
            // marketid "12".
            Game.Click(Game.Items(GiveGrid)[0].Find("goToggle"));
            Assert.Equal("赠送成功！", TipOf(() => Player.Click(Give + "btnGive")));
            Assert.Contains("\"marketid\":\"12\"", server.Received(7006)[1]);
            // A successful gift closes the screen, and the hall's gold label takes the 200 from
            // the reply's user object.
            Assert.False(Game.Shown(Give));
            Assert.Equal("200", Game.Text(Bottom + "user_info/labGoldCoins"));
        }
    }

    // ---- another player's info, from a rank

    /// <summary>The config database's driver type 3 (no code of the game writes the table).</summary>
    static void Config() { YZAccessDB.QueryConfig("insert into driver values (3,'Jeep',2,3,1,-5,10,20)"); }

    const string Ranks = "UIRoot/rankWidget/";
    /// <summary>
    /// The ranks arrive out of order (Bob 2, Cat 1, Dan 4), and the list shows them by rank: Cat,
    /// Bob, Dan. Each row's description takes its 'val', for example 50 for Cat.
    /// </summary>
    const string Ability = ",'5004':[{'code':1,'ranktype':5,'results':[{'uid':2002,'nickname':'Bob','rank':2,'val':'30','sex':0},"
        + "{'uid':2003,'nickname':'Cat','rank':1,'val':'50'},{'uid':2004,'nickname':'Dan','rank':4,'val':'9'}]}]";

    /// <summary>The rows of a rank list, top to bottom as the grid places them.</summary>
    static Transform[] Rows(string list) { return Game.Items(Ranks + list + "/Scroll View/grid").OrderByDescending(t => t.localPosition.y).ToArray(); }

    /// <summary>The hall's rank button, the ability tab, then Bob's row (the second) tapped: his info.</summary>
    static void BobFromTheRanks()
    {
        Player.Click(Bottom + "btnRank");
        Player.Click(Ranks + "tabs/ability");
        Game.Until(() => Rows("AbilityList").Length == 3, "the ranks");
        Player.Wait(0.1f);
        // Rows[1] is the second place on screen, Bob, since Cat's rank 1 puts her first.
        Game.Click(Rows("AbilityList")[1]);
        InfoOf(2002);
    }

    [Fact]
    public void ARankListsThePlayersInRankOrderAndAPlayerTappedShowsHisInfoAndDriver()
    {
        // No 'friends' or 'enemys' field in Bob's reply, so his info offers the add-friend button.
        using (var server = Game.Hall(User, Ability + ",'3014':[" + Bob() + "]", Config))
        {
            BobFromTheRanks();
            Assert.Contains("\"ranktype\":5", server.Received(5004).Last());
            Assert.Equal(new[] { "[ffffff]Cat[-]", "[ffffff]Bob[-]", "[ffffff]Dan[-]" }, Rows("AbilityList").Select(t => Game.Text(t, "labelName")));
            Assert.Equal("参赛场次 : 50", Game.Text(Rows("AbilityList")[0], "labelDesc"));

            // The info request carries only 'userid', the tapped row's uid.
            Assert.Equal("{\"userid\":2002}", Assert.Single(server.Received(3014)));
            Assert.Equal("[ff0000]Bob[-]    [ffff00]20岁[-]", Game.Text(Info + "labName"));
            Assert.Equal("5,000", Game.Text(Info + "labGold"));
            Assert.Equal("75%(3胜/1负)", Game.Text(Info + "labRecord"));
            Assert.True(Game.Shown(Info + "btnAddFriend"));
            // another player's crystal and points are not shown
            Assert.False(Game.Shown(Info + "labCrystal") || Game.Shown(Info + "labPoints"));
            // his driver
            Assert.Equal("[ff0000]Jeep[-]", Game.Text(Info + "playerDriver/driverState/driverName"));
            Assert.Equal("driver3", Player.Find(Info + "playerDriver/driverState/driverIcon").GetComponent<UISprite>().spriteName);
            Assert.False(Game.Shown(Info + "playerDriver/emptyState"));
        }
    }

    [Fact]
    public void EachRankListShowsOnlyItsOwnRankAndLastWeeksWhenAsked()
    {
        // Builds one rank reply for a rank type and value, always for Bob, with a family name and
        // level that each list shows in labelDescEx.
        System.Func<int, string, string> rank = (type, val) => "{'code':1,'ranktype':" + type + ",'results':[{'uid':2002,"
            + "'nickname':'Bob','rank':1,'val':'" + val + "','familyName':'Wolves','familyLevel':2}]}";
        using (var server = Game.Hall(User))
        {
            Player.Click(Bottom + "btnRank");
            // Each tuple holds the list's object name, its tab, the description expected from
            // `val`, and the ranktype the list asks for (1, 2, 3 and 6 here).
            foreach (var (list, tab, desc, n, val) in new[] { ("WealthList", "wealth", "金币 : 5000", 1, "5000"), ("charmList", "charm", "本周魅力 : 20", 2, "20"),
                ("EarningList", "earning", "本周赢取金币 : 300", 3, "300"), ("RecorderList", "recorder", "总魅力值 : 40", 6, "40") })
            {
                // a refusal and another list's rank come first: the list keeps only its own
                server.SetReplies(Game.Login(User, ",'5004':[{'code':-208}," + rank(n == 1 ? 2 : 1, "1") + "," + rank(n, val) + "]"));
                Player.Click(Ranks + "tabs/" + tab);
                // Game.On reports which tabs are on: only the one just tapped.
                Assert.Equal(new[] { tab }, Game.On(Ranks + "tabs/", "wealth", "charm", "earning", "recorder", "ability"));
                Game.Until(() => Rows(list).Length == 1, list);
                Player.Wait(0.1f);
                Assert.Equal(desc, Game.Text(Rows(list)[0], "labelDesc"));
                Assert.Equal("[ffff00]家族 : [-][008000]Wolves[-]", Game.Text(Rows(list)[0], "labelDescEx"));
                // Only the tapped list shows; the check looks at the charm list when wealth is on,
                // and at the wealth list otherwise.
                Assert.False(Game.Shown(Ranks + (list == "WealthList" ? "charmList" : "WealthList")));
            }

            server.SetReplies(Game.Login(User, ",'5004':[" + rank(2, "20") + "]"));
            Player.Click(Ranks + "tabs/charm");
            // The week button asks again with week -1, and the row's description switches to last
            // week's wording with the same value 20.
            Player.Click(Ranks + "charmList/btnWeek");
            Game.Until(() => Rows("charmList").Length == 1 && Game.Text(Rows("charmList")[0], "labelDesc") == "上周魅力 : 20", "last week's charm");
            Assert.Contains("\"week\":-1", server.Received(5004).Last());
            Player.Click(Ranks + "btnClose");
            Assert.False(Game.Shown(Ranks));
        }
    }

    [Fact]
    public void AFriendIsAddedWithTheGiftChosenInAPlayersInfo()
    {
        const string Choose = "UIRoot/addFriendGiftChooseWidget/";
        // Code -1000 is the refusal for the first add, and the tip says why; the gift chooser
        // closes even on a refusal.
        using (var server = Game.Hall(User, Ability + ",'3014':[" + Bob() + "],'2002':[{'code':-1000}]"))
        {
            BobFromTheRanks();
            Player.Click(Info + "btnAddFriend");
            Assert.True(Game.Shown(Choose));
            // The "car" gift is sent as giftid 5, and "ship" later as giftid 6.
            Player.Click(Choose + "car");
            Assert.Equal("此ID已在您的好友列表中。", TipOf(() => Player.Click(Choose + "btnAdd")));
            Game.SameJson("{'uid':1001,'fuid':2002,'giftid':5}", Assert.Single(server.Received(2002)));
            Assert.False(Game.Shown(Choose));

            // A successful add returns the user's new gold (400), which the hall shows, and the
            // add button on the info turns off.
            server.SetReplies(Game.Login(User, ",'2002':[{'code':1,'cansend':1,'user':{'gold':400}}]"));
            Player.Click(Info + "btnAddFriend");
            Player.Click(Choose + "ship");
            Assert.Equal("添加成功", TipOf(() => Player.Click(Choose + "btnAdd")));
            Assert.Contains("\"giftid\":6", server.Received(2002)[1]);
            Assert.Equal("400", Game.Text(Bottom + "user_info/labGoldCoins"));
            Assert.False(Game.Enabled(Info + "btnAddFriend"));
        }
    }

    // ---- chat

    const string BobSays = "{'cid':107,'data':{'code':1,'results':[{'uid':2002,'uname':'Bob','img':'','sex':0,"
        + "'content':'hi Alice','sendtime':'2026-12-10 12:00:00'}]}}";

    /// <summary>The chat with the friend in that row of the friend list, from his info.</summary>
    static void ChatWith(string row)
    {
        // The info is waited on until its name label is filled, so the send-message tap hits a
        // screen loaded with the friend.
        OpenFriends();
        Player.Click(FriendGrid + "/" + row);
        Game.Until(() => Game.Shown(Info) && Game.Text(Info + "labName") != "", "his info");
        Player.Click(Info + "btnSendMessage");
    }

    [Fact]
    public void AChatLineIsSentShownAndStillThereAfterTheGameStartsAgain()
    {
        // The 2004 reply array holds the send's own answer, then Bob's pushed line, so the table
        // ends with two lines.
        using (var server = Game.Hall(User, FriendPage1 + ",'3014':[" + Bob() + "],'2004':[{'code':1}," + BobSays + "]"))
        {
            ChatWith("friend_item(Clone)");
            Player.Type(Chat + "bottom/inputMsg", "hello Bob");
            Player.Click(Chat + "bottom/btnSend");
            Game.Until(() => Game.Texts(ChatTable).Length == 2, "both lines");
            // The sent line comes before the received one, in the order they arrived.
            Assert.Equal(new[] { "hello Bob", "hi Alice" }, Game.Texts(ChatTable));
            Game.SameJson("{'uid':1001,'content':'hello Bob','fuid':2002}", Assert.Single(server.Received(2004)));
            // The second line is Bob's; tapping its picture asks for his info a second time (a
            // second 3014 request).
            Player.Click(ChatTable + "/" + Player.Find(ChatTable).transform.GetChild(1).name + "/Texture");
            Game.Until(() => server.Received(3014).Length == 2 && Game.Shown(Info), "Bob's info from his line");

            // the lines come from the database, each with its player
            Restart();
            ChatWith("friend_item(Clone)");
            Assert.Equal(new[] { "hello Bob", "hi Alice" }, Game.Texts(ChatTable));
            ChatWith("friend_item(Clone)#2");
            Assert.Empty(Game.Texts(ChatTable));
            Player.Click(Chat + "btnClose");
            Assert.False(Game.Shown(Chat));
        }
    }

    [Fact]
    public void AnEmptyOrRefusedChatLineIsNotKeptAndAnEnemyCannotBeWritten()
    {
        // Code -2 refuses the send. The 2101 reply gives the enemy list a row for Bob.
        using (var server = Game.Hall(User, FriendPage1 + ",'3014':[" + Bob() + "],'2004':[{'code':-2}],"
            + "'2101':[{'code':1,'results':[{'fuid':2002,'nickname':'Bob','online':0}]}]"))
        {
            ChatWith("friend_item(Clone)");
            Player.Click(Chat + "bottom/btnSend");
            // The empty send gives its tip right away, read without waiting.
            Assert.Equal("发送的内容不能为空!", Game.Tip);
            Player.Type(Chat + "bottom/inputMsg", "hello");
            Player.Click(Chat + "bottom/btnSend");
            Game.Until(() => Game.Shown(Toast), "the toast");
            // A refused send shows the toast with the server's code in brackets. The single 2004
            // request shows the empty send never went out, and the table stays empty, so the
            // refused line is not kept.
            Assert.Equal("操作失败，请稍后再试!(-2)", Game.Text(Toast));
            Assert.Single(server.Received(2004));
            Assert.Empty(Game.Texts(ChatTable));

            // 'enemys':1 makes Bob's info show the delete-enemy button; the 2101 reply is repeated
            // because the new set replaces the old.
            server.SetReplies(Game.Login(User, ",'3014':[" + Bob(",'enemys':1") + "],'2101':[{'code':1,'results':[{'fuid':2002,'nickname':'Bob','online':0}]}]"));
            Player.Click("UIRoot/friendWidget/tabs/enemy");
            Game.Until(() => Game.Items(Enemies + "Scroll View/Grid").Length == 1, "the enemy");
            Player.Wait(0.1f);
            // The hidden "enemy_item" is the template the grid's rows are cloned from.
            Assert.False(Game.Shown(Enemies + "Scroll View/enemy_item"));
            Player.Click(Enemies + "Scroll View/Grid/enemy_item(Clone)");
            Game.Until(() => server.Received(3014).Length == 2 && Game.Shown(Info + "btnDeleteEnemy"), "Bob as an enemy");
            Player.Click(Info + "btnSendMessage");
            Assert.True(Game.Shown(Chat));
            // With an enemy the chat opens, but its input and send button are hidden, so nothing
            // can be written.
            Assert.False(Game.Shown(Chat + "bottom/inputMsg") || Game.Shown(Chat + "bottom/btnSend"));
        }
    }

    // ---- enemies

    const string Enemies = "UIRoot/friendWidget/enemyList/";

    [Fact]
    public void TheEnemyTabShowsTheEnemiesAndAnEnemyForgivenFromHisInfoLeavesIt()
    {
        // An 'egold' of 1500 shows as "1,500". The empty 2001 reply answers the friend page that
        // the friend button asks for before the enemy tab is tapped.
        using (var server = Game.Hall(User, ",'2101':[{'code':1,'results':[{'fuid':2002,'nickname':'Bob','online':2,"
            + "'roomname':'Room A','roomuser':3,'egold':1500}]}],'3014':[" + Bob(",'enemys':1") + "],"
            + "'2102':[{'code':1,'fuid':2002}],'2001':[{'code':1,'results':[]}]"))
        {
            OpenFriends("enemy", Enemies + "Scroll View/Grid", 1);
            Assert.Equal("1,500", Game.Texts(Enemies + "Scroll View/Grid", "laMoney")[0]);
            // The enemy list request carries the user's uid.
            Assert.Contains("\"uid\":1001", Assert.Single(server.Received(2101)));
            // The enemy tab hides the friend list.
            Assert.False(Game.Shown(Friends));

            Player.Click(Enemies + "Scroll View/Grid/enemy_item(Clone)");
            InfoOf(2002);
            Player.Click(Info + "btnDeleteEnemy");
            Assert.Equal("删除仇人成功", TipOf(() => Player.Click(Confirm + "ok")));
            Assert.Contains("\"fuid\":2002", Assert.Single(server.Received(2102)));
            // With its only row deleted, the list shows its no-enemy tip.
            Game.Until(() => Game.Shown(Enemies + "no_enemy_tips"), "no enemies left");

            // the refresh asks again and shows what the server has
            Player.Click(Enemies + "reflush");
            // The reply set is unchanged, so the second 2101 request brings Bob back and the tip
            // hides again.
            Game.Until(() => Game.Items(Enemies + "Scroll View/Grid").Length == 1, "the enemies again");
            Assert.Equal(2, server.Received(2101).Length);
            Assert.False(Game.Shown(Enemies + "no_enemy_tips"));
        }
    }

    // ---- friend applications and adding a friend

    const string Applies = "UIRoot/friendWidget/FriendApplyList/", ApplyGrid = Applies + "Scroll View/Grid";

    [Fact]
    public void ApplicationsAreAcceptedOrRefusedAndLeaveTheList()
    {
        // The 2009 reply echoes flag 0 and Fay's application id 77. The 3014 reply carries only a
        // uid, which is enough for InfoOf to match.
        using (var server = Game.Hall(User, ",'2012':[{'code':1,'tp':1,'results':[{'fuid':2006,'nickname':'Fay','giftid':5,'id':77},"
            + "{'fuid':2007,'nickname':'Gus','giftid':1,'id':78}]}],'2009':[{'code':1,'flag':0,'fuid':2006,'applyid':77}],"
            + "'3014':[{'code':1,'result':{'uid':2006}}]"))
        {
            OpenFriends("apply", ApplyGrid);
            Assert.Equal(new[] { "[ffffff]Fay[-]", "[ffffff]Gus[-]" }, Game.Texts(ApplyGrid, "labName"));
            Assert.False(Game.Shown(Applies + "Scroll View/apply_item"));
            // The application list is asked for ten per page.
            Assert.Contains("\"pagesize\":10", Assert.Single(server.Received(2012)));
            // Tapping the applicant's picture opens that player's info.
            Player.Click(ApplyGrid + "/apply_item(Clone)/texIcon");
            InfoOf(2006);
            Player.Click(Info + "btnClose");

            Player.Click(ApplyGrid + "/apply_item(Clone)/btnAgree");
            Game.Until(() => Game.Texts(ApplyGrid, "labName").Length == 1, "Fay accepted");
            // Agreeing sends flag 0 with the application's id and the applicant's fuid, and
            // removes that row.
            Game.SameJson("{'applyid':77,'uid':1001,'flag':0,'fuid':2006}", Assert.Single(server.Received(2009)));

            server.SetReplies(Game.Login(User, ",'2009':[{'code':1,'flag':1,'applyid':78}]"));
            Player.Click(ApplyGrid + "/apply_item(Clone)/btnRefuse");
            Game.Until(() => Game.Shown(Applies + "no_apply_tips"), "none left");
            // Refusing sends flag 1 with Gus's id 78 and uid 2007; with no rows left, the
            // no-application tip shows.
            Game.SameJson("{'applyid':78,'uid':1001,'flag':1,'fuid':2007}", server.Received(2009)[1]);

            // the refresh asks again and shows the new application
            server.SetReplies(Game.Login(User, ",'2012':[{'code':1,'tp':1,'results':[{'fuid':2008,'nickname':'Hal','id':79}]}]"));
            Player.Click(Applies + "reflush");
            Game.Until(() => Game.Texts(ApplyGrid, "labName").SequenceEqual(new[] { "[ffffff]Hal[-]" }), "the new application");
            Assert.Equal(2, server.Received(2012).Length);
        }
    }

    [Fact]
    public void AFullFriendListOffersRechargeInsteadOfAccepting()
    {
        // Code -1003 refuses the accept, and the client asks a question instead of removing the
        // row.
        using (var server = Game.Hall(User, ",'2012':[{'code':1,'results':[{'fuid':2006,'nickname':'Fay','id':77}]}],"
            + "'2009':[{'code':-1003,'fuid':2006}]"))
        {
            OpenFriends("apply", ApplyGrid, 1);
            Player.Click(ApplyGrid + "/apply_item(Clone)/btnAgree");
            Game.Until(() => Game.Shown(Confirm + "content"), "the question");
            Assert.Contains("你的好友人数己达上限", Game.Text(Confirm + "content"));
            // The application row is still there while the question is open.
            Assert.Single(Game.Texts(ApplyGrid, "labName"));
        }
    }

    [Fact]
    public void AddingAFriendRefusesNoIdOrOnesOwnAndSaysWhyTheServerRefused()
    {
        // The add widget's paths are built here with a leading slash because Add has no trailing
        // one.
        const string Add = "UIRoot/friendWidget/AddFriendWidget";
        using (var server = Game.Hall(User, ",'2002':[{'code':-1200}],'2001':[{'code':1,'results':[]}]"))
        {
            Player.Click(Bottom + "btnFriend");
            Player.Click("UIRoot/friendWidget/tabs/add");
            Assert.Equal(new[] { "add" }, Game.On("UIRoot/friendWidget/tabs/", "friends", "apply", "enemy", "add"));
            // An empty id and the user's own id are both refused with tips before any 2002 request
            // is sent.
            Assert.Equal("请输入要添加的用户ID", TipOf(() => Player.Click(Add + "/btnAdd")));
            Player.Type(Add + "/inputFriendID", "1001");
            Assert.Equal("不能添加自己为好友", TipOf(() => Player.Click(Add + "/btnAdd")));
            Assert.Empty(server.Received(2002));

            Player.Type(Add + "/inputFriendID", "2002");
            Player.Click(Add + "/car");
            Assert.Equal("该玩家是您的仇人，请先解除仇人关系。", TipOf(() => Player.Click(Add + "/btnAdd")));
            // The typed id goes out as a string, with the car gift's giftid 5; code -1200 comes
            // back as the tip about enemies.
            Game.SameJson("{'uid':1001,'fuid':'2002','giftid':5}", Assert.Single(server.Received(2002)));

            server.SetReplies(Game.Login(User, ",'2002':[{'code':1,'user':{'gold':400}}]"));
            // The second tap reuses the id and gift already chosen; the success reply's gold
            // updates the hall.
            Assert.Equal("添加成功", TipOf(() => Player.Click(Add + "/btnAdd")));
            Assert.Equal("400", Game.Text(Bottom + "user_info/labGoldCoins"));
        }
    }

    // ---- the user's own info

    const string Me = "{'uid':1001,'nickname':'Alice','gold':500,'sex':1,'viplevel':5,'crystal':3,'score':40,'win':12,'lose':8,"
        + "'comment':'hello','contact':'qq 1','addr':'Town','birth':'1990-05-06','age':36,'maxcards':'4,5,6'}";
    const string Centre = "UIRoot/UserCenterWidget/";

    /// <summary>The hall's picture of the user tapped: the user centre.</summary>
    static void OpenCentre() { Player.Click(Bottom + "user_info/texUserIcon"); }

    [Fact]
    public void TheUserCentreShowsTheUsersOwnInfoAndHisRanks()
    {
        // The 5008 reply gives the user's ranks after the centre opens: rank 7 in bold tags, and a
        // win rank of 120000 shown as question marks.
        using (var server = Game.Hall(Me, ",'5008':[{'code':1,'rank':7,'winrank':120000,'winnum':30}]"))
        {
            OpenCentre();
            Assert.Equal("[ff0000]Alice[-]    [ffff00]36岁[-]", Game.Text(Centre + "labName"));
            Assert.Equal("40", Game.Text(Centre + "labPoints"));
            Assert.Equal("L2", Game.Text(Centre + "labGameLevel"));
            Assert.Equal("60%(12胜/8负)", Game.Text(Centre + "labRecord"));
            Assert.Equal("VIP等级:5", Game.Text(Centre + "labVipLevel"));

            Game.Until(() => Game.Text(Centre + "labTreasureRank") == "[b]7[-]", "the ranks");
            Assert.Equal("????", Game.Text(Centre + "content/top/winTimes/treasure_rank_num"));
            // The rank request carries only the user's uid.
            Assert.Equal("{\"uid\":1001}", Assert.Single(server.Received(5008)));

            // the picture upload opens the platform's picture editor
            Player.Click(Centre + "btnUploadIcon");
            // The upload button calls out to the platform's picture editor, recorded in
            // PayCallback.CallbackCenter.Calls.
            Assert.Contains("startEditHead Camera", PayCallback.CallbackCenter.Calls);
            Player.Click(Centre + "btnClose");
            Assert.False(Game.Shown(Centre));
        }
    }

    const string Modify = "UIRoot/ModifyUserInfoWidget/";

    [Fact]
    public void TheUsersDetailsAreChangedAfterTheServerAgreesAndSensitiveWordsAreRefused()
    {
        // Code -1005 refuses the change with a tip, and the centre keeps the old comment.
        using (var server = Game.Hall(Me, ",'3101':[{'code':-1005}]"))
        {
            OpenCentre();
            Player.Click(Centre + "btnModify");
            Assert.Equal("hello", Game.Input(Modify + "inputComment"));
            Player.Type(Modify + "inputComment", "bad word");
            Assert.Equal("修改失败,不能包含敏感字符!", TipOf(() => Player.Click(Modify + "btnSubmit")));
            Assert.Equal("hello", Game.Text(Centre + "labComment"));

            // The success reply carries age 37, which the centre's name label then shows in place
            // of 36; the comment and address labels take the typed values.
            server.SetReplies(Game.Login(Me, ",'3101':[{'code':1,'age':37}]"));
            Player.Type(Modify + "inputComment", "good day");
            Player.Type(Modify + "inputAddr", "City");
            Assert.Equal("修改成功", TipOf(() => Player.Click(Modify + "btnSubmit")));
            Assert.False(Game.Shown(Modify));
            // Index 1 is the second 3101 request, the accepted one.
            string sent = server.Received(3101)[1];
            Assert.Contains("\"comment\":\"good day\"", sent);
            Assert.Contains("\"addr\":\"City\"", sent);
            Assert.Equal("good day", Game.Text(Centre + "labComment"));
            Assert.Equal("City", Game.Text(Centre + "labAddr"));
            Assert.Equal("[ff0000]Alice[-]    [ffff00]37岁[-]", Game.Text(Centre + "labName"));
        }
    }

    [Fact]
    public void TheBirthdayAndTheSexArePickedFromTheirListsAndSent()
    {
        using (var server = Game.Hall(Me, ",'3101':[{'code':1}]"))
        {
            OpenCentre();
            Player.Click(Centre + "btnModify");
            // Each tuple names a combo box and the popup item to pick; each popup must close after
            // its pick.
            foreach (var (combo, item) in new[] { ("comboxYear", "1991"), ("comboxMonth", "7"), ("comboxDays", "8"), ("comboxSext", "0") })
            {
                Player.Click(Modify + combo + "/btnCombox");
                Player.Click(Modify + combo + "/popupList/grid/" + item);
                Assert.False(Game.Shown(Modify + combo + "/popupList"));
            }
            Assert.Equal("1991年", Game.Text(Modify + "comboxYear/labShow"));
            Player.Click(Modify + "btnSubmit");
            string sent = Game.Sent(server, 3101);
            // The year, month and day picked are sent as one birth string, with month and day
            // padded to two digits (7 and 8 become 07 and 08).
            Assert.Contains("\"birth\":\"1991-07-08\"", sent);
            Assert.Contains("\"sex\":0", sent);
        }
    }

    [Fact]
    public void AnEmptyNameIsRefusedAndANewNameIsShownAfterTheServerAgrees()
    {
        const string Name = Modify + "nameWidget/";
        // Code -1101 refuses the new name as already taken.
        using (var server = Game.Hall(User, ",'3102':[{'code':-1101}]"))
        {
            OpenCentre();
            Player.Click(Centre + "btnModify");
            Assert.Equal("Alice", Game.Text(Name + "labName"));
            Player.Click(Name + "btnModify");
            Player.Type(Name + "inputName", "");
            // An emptied name is refused with a tip, and no 3102 request is sent.
            Assert.Equal("用户昵称不能为空!", TipOf(() => Player.Click(Name + "btnOK")));
            Assert.Empty(server.Received(3102));

            Player.Type(Name + "inputName", "Alicia");
            Assert.Equal("此昵称己经存在,请更换后再重试!", TipOf(() => Player.Click(Name + "btnOK")));
            server.SetReplies(Game.Login(User, ",'3102':[{'code':1}]"));
            Assert.Equal("你的昵称己修改!", TipOf(() => Player.Click(Name + "btnOK")));
            // The accepted rename is sent with state 1, and the new name shows both in the name
            // widget and in the hall's user name.
            Game.SameJson("{'state':1,'uid':1001,'nickname':'Alicia'}", server.Received(3102)[1]);
            Assert.Equal("Alicia", Game.Text(Name + "labName"));
            Assert.Contains("Alicia", Game.Text(Bottom + "user_info/labUserName"));
            Player.Click(Modify + "btnClose");
            Assert.False(Game.Shown(Modify));
        }
    }

    // ---- the older versions of the user's screens

    [Fact]
    public void TheOlderDetailsScreenSendsWhatWasTypedAndTheUsersDetailsFollow()
    {
        // The details screen under UserDetailMgr and its edit screen ModifyUserInfo are used here
        // in place of the centre's own editor.
        const string Details = "UIRoot/UserDetailMgr/", Base = Details + "listRight/base_info/", Old = "UIRoot/ModifyUserInfo/";
        using (var server = Game.Hall(Me, ",'3001':[{'code':-1005}]"))
        {
            OpenCentre();
            Player.Click(Centre + "btnDetail");
            // Sex 1 shows the first sex label, and viplevel 5 gives the level_vip5 sprite.
            Assert.Equal("男生", Game.Text(Base + "sex_value"));
            Assert.Equal("60%(12胜/8负)", Game.Text(Base + "game_recordV"));
            Assert.Equal("level_vip5", Player.Find(Base + "vip_bg/vip_levelV").GetComponent<UISprite>().spriteName);

            Player.Click(Details + "btnModify");
            Assert.Equal("hello", Game.Input(Old + "inputComment"));
            Player.Type(Old + "inputComment", "bad word");
            Assert.Equal("修改失败,不能包含敏感字符!", TipOf(() => Player.Click(Old + "btnSubmit")));
            // After a refusal the editor is closed and opened again before the next try.
            Player.Click(Old + "btnClose");
            Assert.False(Game.Shown(Old));
            Player.Click(Details + "btnModify");

            server.SetReplies(Game.Login(Me, ",'3001':[{'code':1}]"));
            // Tapping the sex switch flips it to the other label, so sex 0 is sent.
            Player.Click(Old + "sex");
            Assert.Equal("女生", Game.Text(Old + "sex/sexName"));
            Player.Type(Old + "inputComment", "good day");
            Player.Type(Old + "inputContact", "qq 2");
            Assert.Equal("修改成功", TipOf(() => Player.Click(Old + "btnSubmit")));
            // Every field is sent, including the untouched address and nickname, so the server
            // gets the whole set on each change.
            Game.SameJson("{'sex':0,'contact':'qq 2','comment':'good day','addr':'Town','nickname':'Alice'}", server.Received(3001)[1]);
            Assert.False(Game.Shown(Old));
            // The details screen updates from what was sent once the change is accepted.
            Game.Until(() => Game.Text(Base + "commentV") == "good day", "the details to follow");
            Assert.Equal("女生", Game.Text(Base + "sex_value"));

            // a field emptied is sent empty
            Player.Click(Details + "btnModify");
            Player.Type(Old + "inputAddr", "");
            // The emptied input's label shows nothing, and the address goes out as an empty string
            // instead of being left out.
            Assert.Equal("", Game.Text(Old + "inputAddr/Label"));
            Assert.Equal("修改成功", TipOf(() => Player.Click(Old + "btnSubmit")));
            Assert.Contains("\"addr\":\"\"", server.Received(3001)[2]);
            Player.Click(Details + "btnClose");
            Assert.False(Game.Shown(Details));
        }
    }

    // ---- mail

    const string Mails = ",'1100':[{'code':1},{'cid':100,'data':{'code':1,'results':["
        + "{'id':11,'content':'Welcome','items':'','state':0,'sendtime':'2026-12-01 10:00:00'},"
        + "{'id':12,'content':'A gift','items':'[{\\\"type\\\":1,\\\"resid\\\":0,\\\"val\\\":100}]','state':1,'sendtime':'2026-12-02 10:00:00'}]}}]";

    [Fact]
    public void TheMailButtonShowsTheKeptMailItsGiftIsTakenAndWhatIsLeftIsThereAfterTheGameStartsAgain()
    {
        const string List = "UIRoot/MyMessageWidgetScript/widget/ctx/Scroll View/Container";
        string news = "{'cid':100,'data':{'code':1,'results':[{'id':13,'content':'News','state':0}]}}";
        // The 2014 reply returns the taken items and the new gold (600), followed by a cid 100
        // message pushing mail 13.
        using (var server = Game.Hall(User, Mails + ",'2014':[{'code':1,'id':12,'items':'[{\\\"type\\\":1,\\\"resid\\\":0,\\\"val\\\":100}]',"
            + "'user':{'gold':600}}," + news + "]"))
        {
            // The mail button is tapped only after the client's 2013 request has gone out after
            // the hall loads.
            Game.Until(() => server.Received(2013).Length == 1, "the mails kept");
            Player.Wait(0.1f);
            Player.Click(Bottom + "btnMail");
            // Game.Texts gives the labels in child order, so child 0 is the gift mail.
            Assert.Equal(new[] { "A gift", "Welcome" }, Game.Texts(List));
            Transform gift = Player.Find(List).transform.GetChild(0);

            Game.Click(gift.Find("getbutton"));
            // Taking the gift removes mail 12; the wait ends when the pushed "News" is in and the
            // count is back to two.
            Game.Until(() => Game.Texts(List).Length == 2 && Game.Texts(List).Contains("News"), "the news pushed");
            Player.Wait(0.1f);
            // the list places the pushed mail at the top
            Assert.Equal(new[] { "News", "Welcome" }, Player.Find(List).transform.Cast<Transform>()
                .OrderByDescending(t => t.localPosition.y).Select(t => t.GetComponent<UILabel>().text));
            // The take request carries only the mail's id, as msgid.
            Assert.Equal("{\"msgid\":12}", Assert.Single(server.Received(2014)));
            Assert.Equal("600", Game.Text(Bottom + "user_info/labGoldCoins"));
            // The reward widget shows after the gift is taken.
            Assert.True(Game.Shown("UIRoot/reward_get_widget"));

            Restart();
            Player.Click(Bottom + "btnMail");
            // After a restart the kept list is the welcome mail and the news, and the taken gift
            // mail is gone.
            Assert.Equal(new[] { "Welcome", "News" }, Game.Texts(List));
            Player.Click("UIRoot/MyMessageWidgetScript/btnClose");
            Assert.False(Game.Shown("UIRoot/MyMessageWidgetScript"));
        }
    }
}
