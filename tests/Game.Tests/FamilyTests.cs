/*
 * Drives the family screens end to end through UI taps. Each test starts a hall with Game.Hall,
 * passing one of three player fixtures and canned replies keyed by message number, then taps paths
 * under UIRoot and checks both the labels shown and the requests sent. The server object lists
 * what it received per message number (Received) and can change later replies (SetReplies).
 * Game.Sent paired with Game.SameJson pins a request's body. Replies under '1100' carry pushes by
 * cid, which is how chat, applications, honour changes and removals reach screens already open.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The family screens, reached by taps from the hall's family button; replies in single quotes (see Game.J).</summary>
public class FamilyTests
{
    /// <summary>
    /// Leader fixture: family 2 with fid 77 is what brings up the leader's buttons in these tests.
    /// Its crystal 9000 is the only crystal figure, and the upgrade test relies on it to meet the
    /// crystal condition while honour and planes fall short.
    /// </summary>
    const string Leader = "{'uid':1001,'nickname':'Alice','gold':123456,'crystal':9000,'sex':1,'viplevel':3,'fid':77,'family':2}";
    /// <summary>
    /// Same player with family 0 but still fid 77, so a plain member: the home hides the editing
    /// buttons and shows the quit button.
    /// </summary>
    const string Member = "{'uid':1001,'nickname':'Alice','gold':123456,'sex':1,'viplevel':3,'fid':77,'family':0}";
    /// <summary>
    /// No fid or family field at all, so the family button leads to the no-family page and the
    /// recruit list offers the create flow.
    /// </summary>
    const string Loner = "{'uid':1001,'nickname':'Alice','gold':123456,'sex':1,'viplevel':3}";
    /// <summary>
    /// Canned 8008 reply for family 77. Honor 1500 is the value OpenHome waits for, and level 3
    /// shows as "L3" and is the upgrade page's starting level. Medal 1 at level 2 lights medal1,
    /// and only the second of the two managers fills a vice-leader slot.
    /// </summary>
    const string Info = "'8008':[{'code':1,'results':{'id':77,'fname':'Tigers','prefix':'TG','honor':1500,'level':3,'realsize':4,'size':20,"
        + "'descript':'We win','prestige':880},'medal':[{'medal':1,'level':2}],'managers':[{'nickname':'Alice','viplevel':3},{'nickname':'Bob','viplevel':6}]}]";
    /// <summary>
    /// Path prefixes end with a slash so a child name can be appended directly; where a test needs
    /// the widget itself it trims the slash with TrimEnd('/').
    /// </summary>
    const string Family = "UIRoot/family_widget/";
    const string Home = Family + "family_mine_widget/home_widget/";
    const string Tabs = Family + "family_mine_widget/tabs/";
    const string MemberList = Family + "family_mine_widget/member_widget/widgets/member_list/";
    const string Confirm = "UIRoot/ConfirmWidget/panel/widget/";

    /// <summary>The hall's family button: my family's page (the home; the no-family page without a family).</summary>
    static void OpenFamily() { Player.Click("UIRoot/_UIContainer/bottom/btnFamily"); }

    /// <summary>The family button, then my family's tab (btnMember, btnApply, btnChat).</summary>
    static void OpenPage(string tab)
    {
        // The tabs exist only inside the open family window, so the family button is tapped first.
        OpenFamily();
        Player.Click(Tabs + tab);
    }

    /// <summary>The family button, the arena's title, then the arena's tab (btnDayRank, btnAllRank, btnRecruit).</summary>
    static void OpenArena(string tab)
    {
        OpenFamily();
        // The arena's tabs sit under family_arena_widget, which is hidden until the title's arena
        // mask is tapped; the tab tap would miss without it.
        Player.Click(Family + "widget/title/btnFamilyArena/mask");
        Player.Click(Family + "family_arena_widget/tabs/" + tab);
    }

    /// <summary>The family button, until the home shows the family info's honour.</summary>
    static void OpenHome(string honour = "1500")
    {
        OpenFamily();
        // Waiting on the honour label makes sure the 8008 info has been drawn before the caller
        // reads the home. Callers whose info carries another honour pass it, as the upgrade test
        // does with "15000".
        Game.Until(() => Game.Text(Home + "honour/labName") == honour, "the family info");
    }

    [Fact]
    public void TheFamilyButtonOpensTheHomeWithTheLeadersButtons()
    {
        // Each test holds the server in a using block, so it is disposed when the test ends.
        using (var server = Game.Hall(Leader, Info))
        {
            OpenHome();
            // The family name is wrapped in NGUI colour markup, [008000]...[-], so the expected
            // text includes the tags.
            Assert.Equal("[008000]Tigers[-]", Game.Text(Home + "name/labName"));
            Assert.Equal("L3", Game.Text(Home + "level/labName"));
            Assert.Equal("880", Game.Text(Home + "prestige/labName"));
            Assert.Equal("TG", Game.Text(Home + "prefix/labName"));
            Assert.Equal("We win", Game.Text(Home + "manifesto/labName"));
            Assert.Contains("Bob", Game.Text(Home + "vice_shaikh1/labName"));
            // Two managers in the reply fill only vice_shaikh1; the second slot stays hidden.
            Assert.False(Game.Shown(Home + "vice_shaikh2"));
            // Medal 1 is in the reply's medal list and gets the lit sprite; medal 2 is absent from
            // it and gets the _disable sprite.
            Assert.Equal("medal_1", Player.Find(Home + "medal/medal1").GetComponent<UISprite>().spriteName);
            Assert.Equal("medal_2_disable", Player.Find(Home + "medal/medal2").GetComponent<UISprite>().spriteName);
            Assert.True(Game.Shown(Home + "buttons/btnModifyName"));
            // The leader's home shows rename but not quit; the member test checks the reverse.
            Assert.False(Game.Shown(Home + "buttons/btnExitFamily"));
            Assert.False(Game.Shown(Family + "family_arena_widget"));
            // Exactly one family info request, carrying fid 77 from the sign-in fixture.
            Assert.Contains("\"fid\":77", Assert.Single(server.Received(8008)));
            // Game.Sent with a count of 2 checks the second 3004 request; the upgrade test shows a
            // 3004 reply carrying the plane count.
            Game.Sent(server, 3004, 2);
            Player.Click(Family + "btnClose");
            // btnClose hides the whole family window, not only the home.
            Assert.False(Game.Shown(Family));
        }
    }

    [Fact]
    public void LeavingAGameForTheFamilyOpensItInTheHallOnce()
    {
        // The extra '10000' reply answers the game entry that the room taps below trigger.
        using (var server = Game.Hall(Leader, Info + ",'10000':[{'code':1}]"))
        {
            Player.Click("UIRoot/_UIContainer/rooms/room_adv");
            Player.Click("UIRoot/room_widget/bg/midLevel/btn_4");
            // Enter the advanced room's btn_4 level and wait for the game scene to load before
            // tapping its exit.
            Game.Until(() => Application.loadedLevelName == "game", "the game");
            Player.Click("UIRoot/playCtx/headTool/btnExit");
            // The quit confirmation offers a family button; choosing it returns to the hall with
            // the family window open.
            Player.Click("UIRoot/confirmQuitWidget/panel/widget/family");
            Game.Until(() => Game.Text(Home + "honour/labName") == "1500", "the family in the hall");
            // The way out of the game is expected to send 10001.
            Game.Sent(server, 10001);

            // Switching account signs in again (a second 11000) and loads a new hall, which must
            // not reopen the family window.
            Player.Click("UIRoot/_UIContainer/top/btnSwitchAccount");
            Game.Until(() => server.Received(11000).Length == 2, "the second sign-in");
            Game.Until(() => Application.loadedLevelName == "hall", "the next hall");
            // The one-second wait gives the new hall time to open the family window if it were
            // going to; asserting at once would pass too early.
            Player.Wait(1);
            Assert.False(Game.Shown(Family + "family_mine_widget"));
            // Still a single 8008: the family info was asked for by the first hall only.
            Assert.Single(server.Received(8008));
        }
    }

    [Fact]
    public void TheTitleSwitchesBetweenTheArenaAndMyFamily()
    {
        using (var server = Game.Hall(Leader, Info))
        {
            OpenHome();
            // The arena and my-family views exclude each other: each title mask hides the other
            // widget.
            Player.Click(Family + "widget/title/btnFamilyArena/mask");
            Assert.True(Game.Shown(Family + "family_arena_widget/family_rank_widget"));
            Assert.False(Game.Shown(Family + "family_mine_widget"));
            Player.Click(Family + "widget/title/btnMineFamily/mask");
            Assert.True(Game.Shown(Home + "name"));
            Assert.False(Game.Shown(Family + "family_arena_widget"));
        }
    }

    [Fact]
    public void APushedHonourChangeReachesTheFamilyHome()
    {
        // After its leading {'code':1}, each '1100' entry is a push with a cid and a data body.
        // This cid 111 push with option 8 and honor 2000 for fid 77 replaces the honour on the
        // home.
        using (var server = Game.Hall(Leader, Info + ",'1100':[{'code':1},{'cid':111,'data':{'code':1,'option':8,'fid':77,'honor':2000,"
            + "'msg':'honour','sendtime':'2026-12-10 10:00:00','state':0,'id':1}}]"))
        {
            OpenHome();
            // Trace: OpenHome waits for 1500 from the info, then the push raises the label to
            // 2000.
            Game.Until(() => Game.Text(Home + "honour/labName") == "2000", "the pushed honour");
        }
    }

    [Fact]
    public void APushThatRemovesThePlayerFromHisFamilyTurnsTheHomeIntoTheNoFamilyPage()
    {
        // A cid 111 push with option 1 naming uid 1001, the signed-in player, removes him from
        // family 77.
        using (var server = Game.Hall(Member, Info + ",'1100':[{'code':1},{'cid':111,'data':{'code':1,'option':1,'fid':77,'uid':1001,"
            + "'msg':'Alice removed','sendtime':'2026-12-10 10:00:00','state':0,'id':1}}]"))
        {
            OpenFamily();
            // The home is drawn first from the member fixture's fid; the push then swaps it for
            // the no-family page while the window stays open.
            Assert.True(Game.Shown(Home + "name"));
            Game.Until(() => Game.Shown(Family + "family_mine_widget/none_widget"), "the no-family page");
            Assert.False(Game.Shown(Home + "name"));
        }
    }

    [Fact]
    public void AMemberMayOnlyQuitAndTheQuitIsConfirmedFirst()
    {
        using (var server = Game.Hall(Member, Info + ",'8003':[{'code':1}]"))
        {
            OpenHome();
            // None of the four editing buttons show for family 0; the second argument names the
            // button in a failure.
            foreach (string button in new[] { "btnModifyName", "btnUpgrade", "btnSetPrefix", "btnModifyManifesto" })
                Assert.False(Game.Shown(Home + "buttons/" + button), button);
            Player.Click(Tabs + "btnChat");
            Assert.False(Game.Shown(Home + "name"));
            // With no notice set, a member sees this default text; the leader gets a different
            // prompt in TheLeaderWritesTheNotice.
            Assert.Equal("族长这家伙很懒,还没有设置家族公告哟!", Game.Text(Family + "family_mine_widget/chat_widget/notice_widget/bg/content/Label"));
            Player.Click(Family + "family_mine_widget/chat_widget/notice_widget/bg/content");
            // For a member, tapping the notice opens no editor.
            Assert.False(Game.Shown(Family + "modify_notice_widget/panel"));

            Player.Click(Tabs + "btnHome");
            Assert.False(Game.Shown(Family + "family_mine_widget/chat_widget"));
            Player.Click(Home + "buttons/btnExitFamily");
            Assert.Contains("Tigers", Game.Text(Confirm + "content"));
            // Nothing is sent before the confirmation's ok.
            Assert.Empty(server.Received(8003));
            Player.Click(Confirm + "ok");
            // The quit request carries the family id and the player's uid.
            Game.SameJson("{'fid':77,'uid':1001}", Game.Sent(server, 8003));
            // The same confirm widget shows the farewell once 8003 answers; the null-conditional
            // keeps the wait going while the label is absent.
            Game.Until(() => Game.Text(Confirm + "content")?.Contains("您己退出") == true, "the farewell");
        }
    }

    [Fact]
    public void TheLeaderRenamesTheFamilyAnEmptyOrTakenNameIsRefused()
    {
        const string Name = Family + "modify_name_widget/panel/name_widget/";
        using (var server = Game.Hall(Leader, Info + ",'8005':[{'code':-604}]"))
        {
            OpenHome();
            Player.Click(Home + "buttons/btnModifyName");
            // An empty name is refused on the client: the tip shows and no 8005 goes out.
            Player.Click(Name + "btnNameOK");
            Assert.Equal("家族名称不能为空!", Game.Text(Name + "tips"));
            Assert.Empty(server.Received(8005));

            Player.Type(Name + "nameV", "Lions");
            Player.Click(Name + "btnNameOK");
            Game.SameJson("{'fid':77,'fname':'Lions','uid':1001}", Game.Sent(server, 8005));
            // Reply code -604 produces the name-taken tip while the panel stays open.
            Game.Until(() => Game.Text(Name + "tips") == "该家族名字己被占用!", "the refusal");
            // From here 8005 answers success with the new name; the typed name is still in the
            // box, so the next tap resends it.
            server.SetReplies(Game.J("{'replies':{'8005':[{'code':1,'fname':'Lions'}]}}"));
            Player.Click(Name + "btnNameOK");
            Game.Until(() => Game.Text(Home + "name/labName") == "[008000]Lions[-]", "the new name");
            // A successful rename closes the panel and updates the home's coloured name.
            Assert.False(Game.Shown(Family + "modify_name_widget/panel"));
        }
    }

    [Fact]
    public void TheLeaderSetsThePrefixAndTheManifesto()
    {
        const string Prefix = Family + "modify_prefix_widget/panel/name_widget/";
        const string Manifesto = Family + "modify_manifesto_widget/panel/";
        // 8010 succeeds at once; 8011 first answers -611 so the manifesto's refusal is seen before
        // the retry.
        using (var server = Game.Hall(Leader, Info + ",'8010':[{'code':1,'prefix':'LN'}],'8011':[{'code':-611}]"))
        {
            OpenHome();
            Player.Click(Home + "buttons/btnSetPrefix");
            Player.Type(Prefix + "nameV", "LN");
            Player.Click(Prefix + "btnNameOK");
            Game.SameJson("{'fid':77,'prefix':'LN','uid':1001}", Game.Sent(server, 8010));
            Game.Until(() => Game.Text(Home + "prefix/labName") == "LN", "the new prefix");

            Player.Click(Home + "buttons/btnModifyManifesto");
            // The manifesto editor opens filled with the current descript from the info reply.
            Assert.Equal("We win", Game.Input(Manifesto + "manifesto"));
            Player.Type(Manifesto + "manifesto", "All in");
            Player.Click(Manifesto + "btnOk");
            Game.SameJson("{'fid':77,'descript':'All in','uid':1001}", Game.Sent(server, 8011));
            // The short text is still sent; the over-length tip follows the -611 code, not a
            // character count on the client.
            Game.Until(() => Game.Text(Manifesto + "tips") == "家族宣言己超出50个字符!", "the refusal");
            server.SetReplies(Game.J("{'replies':{'8011':[{'code':1,'descript':'All in'}]}}"));
            Player.Click(Manifesto + "btnOk");
            Game.Until(() => Game.Text(Home + "manifesto/labName") == "All in", "the new manifesto");
        }
    }

    [Fact]
    public void TheLeaderWritesTheNotice()
    {
        const string Notice = Family + "family_mine_widget/chat_widget/notice_widget/bg/content";
        // No Info here: the notice tab needs only the leader fixture's fid and the 8021 reply.
        using (var server = Game.Hall(Leader, "'8021':[{'code':1}]"))
        {
            OpenPage("btnChat");
            // An empty notice shows the leader a prompt to tap and set it; the tap target below is
            // this label's parent.
            Assert.Equal("您还未设置家族公告哦,点击此处可进行设置!", Game.Text(Notice + "/Label"));
            Player.Click(Notice);
            Player.Type(Family + "modify_notice_widget/panel/notice", "Meet at 8");
            Player.Click(Family + "modify_notice_widget/panel/btnOk");
            Game.SameJson("{'fid':77,'notice':'Meet at 8','uid':1001}", Game.Sent(server, 8021));
            // The label takes the new notice once 8021 answers code 1, and the editor then closes.
            Game.Until(() => Game.Text(Notice + "/Label") == "Meet at 8", "the notice");
            Assert.False(Game.Shown(Family + "modify_notice_widget/panel"));
        }
    }

    [Fact]
    public void DonatingIsLimitedToTheDailyHonourAndAddsToTheFamilysHonour()
    {
        const string Donate = Family + "donate_widget/panel/";
        using (var server = Game.Hall(Leader, Info + ",'8006':[{'code':1,'count':2}]"))
        {
            OpenHome();
            Player.Click(Home + "buttons/btnDonate");
            // Ok starts disabled because the count starts at zero.
            Assert.False(Game.Enabled(Donate + "ok"));
            Player.Click(Donate + "btnAdd");
            Player.Click(Donate + "btnAdd");
            // Three taps on add stop at 2: the third leaves the count unchanged and add becomes
            // disabled, the limit the test name calls the daily honour.
            Player.Click(Donate + "btnAdd");
            Assert.Equal("2", Game.Input(Donate + "num"));
            Assert.False(Game.Enabled(Donate + "btnAdd"));
            Assert.Contains("30万", Game.Text(Donate + "money/Label"));
            Player.Click(Donate + "ok");
            // num goes out as the number 2.
            Game.SameJson("{'fid':77,'num':2,'uid':1001}", Game.Sent(server, 8006));
            // Trace: honour 1500 from the info plus the 2 donated gives 1502 once 8006 answers.
            Game.Until(() => Game.Text(Home + "honour/labName") == "1502", "the honour");
            Assert.False(Game.Shown(Donate.TrimEnd('/')));
        }
    }

    [Fact]
    public void TheUpgradeStaysShutUntilEveryConditionIsMet()
    {
        const string Upgrade = Family + "upgrade_widget/panel/";
        using (var server = Game.Hall(Leader, Info))
        {
            OpenHome();
            Player.Click(Home + "buttons/btnUpgrade");
            // The page shows the current level and the next one, L3 and L4.
            Assert.Equal("L3", Game.Text(Upgrade + "curr_level"));
            Assert.Equal("L4", Game.Text(Upgrade + "next_level"));
            // A mask covers each unmet condition: honour 1500 and no planes fall short, while
            // crystal 9000 does not.
            Assert.True(Game.Shown(Upgrade + "honour/mask"));
            Assert.False(Game.Shown(Upgrade + "crystal/mask"));
            Assert.True(Game.Shown(Upgrade + "plane/mask"));
            Assert.False(Game.Enabled(Upgrade + "upgrade"));
            // Tapping the disabled button must send nothing; the half-second wait gives a stray
            // 8007 time to appear before the check.
            Player.Click(Upgrade + "upgrade");
            Player.Wait(0.5f);
            Assert.Empty(server.Received(8007));
        }
    }

    [Fact]
    public void AfterA3004ReplyCarriedThePlanesTheLeaderUpgradesTheFamily()
    {
        const string Upgrade = Family + "upgrade_widget/panel/";
        // Honour becomes 15000 by replacing text in the Info string, and a 3004 reply brings six
        // of gift id 8, so the honour and plane masks should clear.
        using (var server = Game.Hall(Leader, Info.Replace("'honor':1500", "'honor':15000") + ",'3004':[{'code':1,'gifts':[{'id':8,'num':6}]}],"
            + "'8007':[{'code':1,'honor':0,'plane':0,'user':{'crystal':4000}}]"))
        {
            // OpenHome waits for 15000 here, since 1500 never shows with this info.
            OpenHome("15000");
            Player.Click(Home + "buttons/btnUpgrade");
            // The 3004 reply's num 6 becomes the plane count on the page.
            Assert.Equal("大飞机:6架", Game.Text(Upgrade + "plane/Label"));
            Assert.False(Game.Shown(Upgrade + "plane/mask"));
            Player.Click(Upgrade + "upgrade");
            Game.SameJson("{'fid':77,'uid':1001}", Game.Sent(server, 8007));
            // After 8007 answers, the level steps from L3 to L4 and honour takes the reply's 0;
            // the still-open upgrade page also shows L4 as current.
            Game.Until(() => Game.Text(Home + "level/labName") == "L4", "the new level");
            Assert.Equal("0", Game.Text(Home + "honour/labName"));
            Assert.Equal("L4", Game.Text(Upgrade + "curr_level"));
        }
    }

    /// <summary>
    /// Members lists 1003 (family 0, offline with lasttime), 1001 (family 2) and 1002 (family 1),
    /// not in role order.
    /// </summary>
    const string Members = "'8004':[{'code':1,'level':3,'results':["
        + "{'uid':1003,'nickname':'Cat','family':0,'viplevel':1,'honor':5,'prestige':10,'online':0,'lasttime':'2026-12-01 10:00:00'},"
        + "{'uid':1001,'nickname':'Alice','family':2,'viplevel':3,'honor':20,'prestige':50,'online':1},"
        + "{'uid':1002,'nickname':'Bob','family':1,'viplevel':6,'honor':12,'prestige':30,'online':1}]}]";
    /// <summary>
    /// No trailing slash: rows are appended as "/" plus the uid.
    /// </summary>
    const string Manager = Family + "member_manager_widget/panel/Scroll View/Grid";

    /// <summary>The members' tab, until the leader's manager button shows, then the manager.</summary>
    static void OpenManager()
    {
        OpenPage("btnMember");
        // The manager button sits in the shaikh block, which appears once the list loads and is
        // hidden for a member.
        Game.Until(() => Game.Shown(MemberList + "shaikh/btnManager"), "the members");
        Player.Click(MemberList + "shaikh/btnManager");
    }

    [Fact]
    public void TheMemberListAndItsManagerForTheLeader()
    {
        using (var server = Game.Hall(Leader, Members + ",'8014':[{'code':1}],'8012':[{'code':-631}]"))
        {
            OpenPage("btnMember");
            // Opening the tab asks for the list with the fid alone.
            Game.SameJson("{'fid':77}", Game.Sent(server, 8004));
            // Rows are named by uid; this waits for row 1002's name label to exist before reading
            // rows.
            Game.Until(() => Game.Label(MemberList + "Scroll View/Grid/1002/name") != null, "the members");
            Assert.Equal("VIP 6", Game.Text(MemberList + "Scroll View/Grid/1002/level"));
            // The offline member's lasttime is shown as sent.
            Assert.Equal("2026-12-01 10:00:00", Game.Text(MemberList + "Scroll View/Grid/1003/last_time"));
            Assert.True(Game.Shown(MemberList + "shaikh/btnRedPacket"));

            Player.Click(MemberList + "shaikh/btnManager");
            var items = Player.Find(Manager).GetComponent<UIGrid>().GetChildList();
            // Trace: the reply order is 1003, 1001, 1002, but the manager grid lists 1001 (family
            // 2), 1002 (family 1), 1003 (family 0), from the highest family value down.
            Assert.Equal(new[] { "1001", "1002", "1003" }, Enumerable.Range(0, items.size).Select(i => items[i].name).ToArray());
            // Dissolution is offered on the leader's own row; vice leader 1002 can be removed but
            // not appointed, and plain member 1003 can be appointed.
            Assert.True(Game.Shown(Manager + "/1001/btnDissolution"));
            Assert.False(Game.Shown(Manager + "/1002/btnAppoint"));
            Assert.True(Game.Shown(Manager + "/1002/btnRemoval"));
            Assert.True(Game.Shown(Manager + "/1003/btnAppoint"));

            Player.Click(Manager + "/1003/btnExpulsion");
            // touid is expected as the string '1003' while fid and headuid are numbers, so the
            // value types are pinned as well.
            Game.SameJson("{'fid':77,'touid':'1003','headuid':1001}", Game.Sent(server, 8014));
            Player.Click(Manager + "/1003/btnAppoint");
            // 8012 answers -631; only the sent body is checked.
            Game.SameJson("{'fid':77,'touid':'1003','headuid':1001}", Game.Sent(server, 8012));
        }
    }

    [Fact]
    public void AMemberSeesTheListWithoutTheLeadersButtonsAfterTheApplications()
    {
        using (var server = Game.Hall(Member, Members))
        {
            OpenPage("btnApply");
            // The applications tab shows member_apply, and switching to members hides it.
            Assert.True(Game.Shown(Family + "family_mine_widget/member_widget/widgets/member_apply"));
            Player.Click(Tabs + "btnMember");
            Assert.False(Game.Shown(Family + "family_mine_widget/member_widget/widgets/member_apply"));
            Game.Until(() => Game.Label(MemberList + "Scroll View/Grid/1001/name") != null, "the members");
            // A member gets no shaikh block, so neither manager nor red packet buttons.
            Assert.False(Game.Shown(MemberList + "shaikh"));
            Player.Click(MemberList + "Scroll View/Grid/1002");
            Assert.True(Game.Shown("UIRoot/playerInfoWidget"));
            // Tapping another member's row opens the player info and asks 3014 for that uid.
            Game.SameJson("{'userid':1002}", Game.Sent(server, 3014));
        }
    }

    [Fact]
    public void ThePrestigeRankShowsTheFirstThreeAsIcons()
    {
        const string Grid = Family + "family_mine_widget/member_widget/widgets/member_prestige/Scroll View/Grid/";
        // Four ranked players, so both the icon style of the first three and the numbered fourth
        // are seen.
        using (var server = Game.Hall(Member, "'8017':[{'code':1,'results':[{'uid':11,'nickname':'A','prestige':90},{'uid':12,'nickname':'B','prestige':80},"
            + "{'uid':13,'nickname':'C','prestige':70},{'uid':14,'nickname':'D','prestige':60}]}]"))
        {
            OpenPage("btnMember");
            Player.Click(Family + "family_mine_widget/member_widget/btnPrestige");
            // The prestige rank asks with state 1.
            Game.SameJson("{'fid':77,'state':1}", Game.Sent(server, 8017));
            Game.Until(() => Game.Label(Grid + "14/prestige") != null, "the rank");
            // Rank 1 shows the rank1 icon and hides its number; rank 4 below shows "4" as text.
            Assert.Equal("rank1", Player.Find(Grid + "11/rank_icon/icon").GetComponent<UISprite>().spriteName);
            Assert.False(Game.Shown(Grid + "11/rank_id"));
            Assert.Equal("4", Game.Text(Grid + "14/rank_id"));
            // With results present, the no-data tip stays hidden.
            Assert.False(Game.Shown(Family + "family_mine_widget/member_widget/widgets/member_prestige/Scroll View/no_data_tips"));
        }
    }

    [Fact]
    public void AnApplicationPushedToTheLeaderIsAcceptedAndTheEmptyListLeadsToTheRecruitPage()
    {
        const string Apply = Family + "family_mine_widget/member_widget/widgets/member_apply/Scroll View/";
        // cid 113 pushes one application, id 5 with the uid as a string; 8009 accepts it and
        // echoes the same id.
        using (var server = Game.Hall(Leader, "'1100':[{'code':1},{'cid':113,'data':{'code':1,'results':[{'id':5,'uid':'2001','uname':'Dan','viplevel':2,"
            + "'sendtime':'2026-12-10 10:00:00'}]}}],'8009':[{'code':1,'id':5}]"))
        {
            OpenPage("btnApply");
            // Until the push lands, the empty list shows its no-data tip.
            Assert.True(Game.Shown(Apply + "no_data_tips"));
            Game.Until(() => Game.Shown(Apply + "Grid/5"), "the application");
            Assert.Contains("Dan", Game.Text(Apply + "Grid/5/name"));
            Assert.Equal("VIP 2", Game.Text(Apply + "Grid/5/level"));
            Player.Click(Apply + "Grid/5/btnAccpet");
            // Accepting sends the application id with state 1 and the leader's uid.
            Game.SameJson("{'fid':77,'id':5,'state':1,'uid':1001}", Game.Sent(server, 8009));
            // With application 5 gone the list is empty again, and its tip returns with a way to
            // recruiting.
            Game.Until(() => Game.Shown(Apply + "no_data_tips"), "the empty list");
            Player.Click(Apply + "no_data_tips/btnGoto");
            // The goto button switches to the arena's recruit page, hiding the rank and my-family
            // views.
            Assert.True(Game.Shown(Family + "family_arena_widget/family_recruit_widget"));
            Assert.False(Game.Shown(Family + "family_arena_widget/family_rank_widget"));
            Assert.False(Game.Shown(Family + "family_mine_widget"));
        }
    }

    [Fact]
    public void ChatAndBroadcastsArriveAsPushesAndAChatIsSent()
    {
        const string Chat = Family + "family_mine_widget/chat_widget/";
        // cid 112 carries a chat line and cid 111 with option 10 a broadcast, with a cid 5201 push
        // among them. The first 8018 send is refused with -626.
        using (var server = Game.Hall(Leader, "'1100':[{'code':1},"
            + "{'cid':112,'data':{'code':1,'results':[{'sendtime':'2026-12-10 10:00:05','uid':'1002','uname':'Bob','img':'','content':'hello','sex':1,'viplevel':6,'status':1}]}},"
            + "{'cid':111,'data':{'code':1,'option':10,'fid':77,'msg':'Cat joined','sendtime':'2026-12-10 09:00:00','state':0,'id':1}},"
            + "{'cid':5201,'data':{'code':1,'days':1,'flag':1,'vipflag':1,'time':'2026-12-10'}}],'8018':[{'code':-626}]"))
        {
            OpenPage("btnChat");
            Game.Until(() => Game.Texts(Chat + "Scroll View/Table", "content").Contains("Cat joined"), "the pushes");
            Assert.Contains("hello", Game.Texts(Chat + "Scroll View/Table", "content"));
            // The sender's name is drawn in red markup.
            Assert.Contains("[ff0000]Bob[-]", Game.Texts(Chat + "Scroll View/Table", "name"));

            Player.Click(Chat + "bottom/btnSend");
            // An empty message is caught on the client with a confirm box, and nothing is sent.
            Assert.Equal("[512605]发送的内容不能为空![-]", Game.Text(Confirm + "content"));
            Player.Type(Chat + "bottom/inputMsg", "hi all");
            Player.Click(Chat + "bottom/btnSend");
            Game.SameJson("{'uid':1001,'content':'hi all'}", Game.Sent(server, 8018));
            // Code -626 shows the muted tip, and the client does not resend: one 8018 only.
            Game.UntilTip("对不起,您被族长禁言了!");
            Assert.Single(server.Received(8018));
            server.SetReplies(Game.J("{'replies':{'8018':[{'code':1}]}}"));
            Player.Click(Chat + "bottom/btnSend");
            // On success the input box is cleared, which is what the wait detects.
            Game.Until(() => Game.Input(Chat + "bottom/inputMsg") == "", "the sent chat");

            // The broadcast switch shows only the cid 111 lines, with their date, and hides chat
            // lines; the switch then offers the way back to chat.
            Player.Click(Chat + "type_switch/btnBroadcast");
            Assert.Contains("2026-12-10", Game.Texts(Chat + "Scroll View/Table", "date"));
            Assert.Contains("Cat joined", Game.Texts(Chat + "Scroll View/Table", "content"));
            Assert.DoesNotContain("hello", Game.Texts(Chat + "Scroll View/Table", "content"));
            Assert.True(Game.Shown(Chat + "type_switch/btnChat"));
        }
    }

    [Fact]
    public void TheDayAndTheOverallRanksAndAFamilysIntroduction()
    {
        const string Arena = Family + "family_arena_widget/";
        const string Intro = Family + "family_intro_widget/family/Scroll View/drag_widget/";
        // Four families F1 to F4 with prestige 99 down to 96 (100 - i), so the reply order is also
        // the rank order.
        string families = string.Join(",", Enumerable.Range(1, 4)
            .Select(i => "{'id':" + i + ",'fname':'F" + i + "','level':1,'size':20,'realsize':3,'headname':'H" + i + "','prestige':" + (100 - i) + "}"));
        using (var server = Game.Hall(Member, "'8102':[{'code':1,'tp':2,'results':[" + families + "]}],"
            + "'8008':[{'code':1,'results':{'id':4,'fname':'F4','level':1,'prestige':96,'honor':7,'size':20,'realsize':1,'descript':''},"
            + "'users':[{'uid':2004,'nickname':'H4','color':'ff0000','family':2,'viplevel':5,'honor':3,'online':1}]}]"))
        {
            OpenArena("btnDayRank");
            // The day rank asks page 1 of 20 with state 1; the overall rank below uses state 2.
            Game.SameJson("{'pagesize':20,'state':1,'pi':1}", Game.Sent(server, 8102));
            // Texts gathers labFamilyName under the grid's rows; a count of four means every
            // family was drawn.
            Game.Until(() => Game.Texts(Arena + "family_rank_widget/Scroll View/Grid", "labFamilyName").Length == 4, "the day rank");
            Transform first = Player.Find(Arena + "family_rank_widget/Scroll View/Grid").transform.GetChild(0);
            Assert.Equal("[008000]F1[-]", Game.Text(first, "labFamilyName"));
            // The top row gets the rank1 sprite and hides its numeric label.
            Assert.Equal("rank1", Game.Child(first, "sprRank").GetComponent<UISprite>().spriteName);
            Assert.False(Game.Child(first, "labRank").gameObject.activeSelf);
            // For a player already in fid 77, none of the join-related buttons show on another
            // family's row.
            Assert.DoesNotContain(new[] { "btnApply", "btnOut", "btnWaitAgree" }, b => Game.Child(first, b).gameObject.activeSelf);
            // Game.On returns which of the named tabs are on: here only the day rank.
            Assert.Equal(new[] { "btnDayRank" }, Game.On(Arena + "tabs/", "btnDayRank", "btnAllRank", "btnRecruit"));

            Player.Click(Arena + "tabs/btnAllRank");
            Assert.False(Game.Shown(Arena + "family_rank_widget"));
            Assert.Equal(new[] { "btnAllRank" }, Game.On(Arena + "tabs/", "btnDayRank", "btnAllRank", "btnRecruit"));
            Game.SameJson("{'pagesize':20,'state':2,'pi':1}", Game.Sent(server, 8102, 2));
            Game.Until(() => Game.Texts(Arena + "family_all_rank_widget/Scroll View/Grid", "labRank").Contains("4"), "the overall rank");
            Player.Click(Arena + "family_all_rank_widget/Scroll View/Grid/family_rank_item(Clone)#4/btnShowFamilyInfo");
            // The first 8008 went out when the family button opened the member's own home, so this
            // is the second one; it asks for fid 4 with the player's uid.
            Game.SameJson("{'fid':4,'uid':1001}", Game.Sent(server, 8008, 2));
            Game.Until(() => Game.Text(Intro + "familynameConst/familyname") == "[008000]F4[-]", "the introduction");
            Assert.Equal("7", Game.Text(Intro + "honorConst/honor"));
            // The user's color 'ff0000' wraps his nickname in that markup; one user gives one
            // label.
            Assert.Equal(new[] { "[ff0000]H4[-]" }, Game.Texts(Intro + "MemberList/Grid", "labName"));

            // the day rank's award check shows the award, and its ok closes it
            Player.Click(Arena + "tabs/btnDayRank");
            Player.Click(Arena + "family_rank_widget/btnAward");
            // Tips is the class-level tips_script prefix declared further down; a const field can
            // be used before its declaration.
            Assert.True(Game.Shown(Tips + "alertPic"));
            Player.Click(Tips + "alertPic/ok");
            Assert.False(Game.Shown(Tips.TrimEnd('/')));
        }
    }

    [Fact]
    public void TheLeaderDissolvesTheFamilyAndFindsTheNoFamilyPage()
    {
        // Info draws the home, Members fills the manager, and 8016 accepts the dissolution.
        using (var server = Game.Hall(Leader, Info + "," + Members + ",'8016':[{'code':1}]"))
        {
            OpenManager();
            Player.Click(Manager + "/1001/btnDissolution");
            // Dissolving sends the leader's uid as headuid with the fid.
            Game.SameJson("{'headuid':1001,'fid':77}", Game.Sent(server, 8016));
            Game.Until(() => Game.Shown(Family + "family_mine_widget/none_widget"), "the no-family page");
            // After dissolution the member pages are gone, and the home tab also leads to the
            // no-family page.
            Assert.False(Game.Shown(Family + "family_mine_widget/member_widget"));
            Player.Click(Tabs + "btnHome");
            Assert.False(Game.Shown(Home + "name"));
            Assert.True(Game.Shown(Family + "family_mine_widget/none_widget"));
        }
    }

    const string Recruit = Family + "family_arena_widget/family_recruit_widget/";
    const string Tips = Family + "tips_script/";
    /// <summary>
    /// One recruiting family, id 12, whose time 3600 drives the countdown and whose applyfid 0
    /// leaves its apply button showing.
    /// </summary>
    const string Recruits = "'8019':[{'code':1,'time':3600,'tp':1,'results':[{'id':12,'fname':'Wolves','level':2,'size':20,'realsize':5,"
        + "'headname':'Eve','color':'ff0000','descript':'join us','applyfid':0}]}]";
    /// <summary>
    /// A single result gives a single cloned row, addressed by its clone name.
    /// </summary>
    const string RecruitItem = Recruit + "Scroll View/Grid/family_rank_item(Clone)/";

    /// <summary>Types into the tips' input box and taps its button.</summary>
    static void Answer(string text)
    {
        // The box is filled before the tap, so the button submits the typed text.
        Player.Type(Tips + "LIptRBut/Input", text);
        Player.Click(Tips + "LIptRBut/Button");
    }

    [Fact]
    public void WithoutAFamilyTheRecruitPageOffersToCreateOneAndTheNewFamilyOpens()
    {
        // 8002 creates family 88; Info answers the later 8008 for it.
        using (var server = Game.Hall(Loner, Recruits + ",'8002':[{'code':1,'fid':88,'fname':'Lions'}]," + Info))
        {
            OpenFamily();
            Assert.True(Game.Shown(Family + "family_mine_widget/none_widget"));
            Assert.False(Game.Shown(Home + "name"));
            Player.Click(Family + "widget/title/btnFamilyArena/mask");
            Player.Click(Family + "family_arena_widget/tabs/btnRecruit");
            // Loading recruits sends state 0 with the uid; the bid rank later asks state 1 without
            // one.
            Game.SameJson("{'pi':1,'state':0,'pagesize':20,'uid':1001}", Game.Sent(server, 8019));
            Game.Until(() => Game.Shown(RecruitItem + "btnApply"), "the recruits");
            // The label joins two NGUI colour spans: a black caption and the head name in the
            // family's colour.
            Assert.Equal("[000000]族长：[-][ff0000]Eve[-]", Game.Text(RecruitItem + "labPatriarchName"));
            // The C# escape "\\" puts one backslash in the text, so realsize 5 and size 20 show as
            // 5\20.
            Assert.Equal("成员：5\\20", Game.Text(RecruitItem + "labMemberNum"));
            // Without a family there is no bid button; it appears once the new family exists.
            Assert.False(Game.Shown(Recruit + "bottom_bg/btnBid"));
            // Trace: time 3600 seconds is 01:00:00, so after the first tick the countdown reads
            // 00:59:xx, the prefix the wait looks for.
            Game.Until(() => Game.Text(Recruit + "bottom_bg/countDownTime")?.StartsWith("00:59:") == true, "the countdown");

            Player.Click(Recruit + "content_bg/head_bg/btnCreate");
            Answer("Lions");
            // Creating sends the typed name with the player's uid as headuid.
            Game.SameJson("{'headuid':1001,'fname':'Lions'}", Game.Sent(server, 8002));
            Game.Until(() => Game.Text(Tips + "alert/widget/Label")?.Contains("Lions") == true, "the new family");
            Assert.True(Game.Shown(Recruit + "bottom_bg/btnBid"));
            Player.Click(Family + "widget/title/btnMineFamily/mask");
            // Opening my family now asks 8008 with the fid 88 from the 8002 reply, since the
            // sign-in fixture had none.
            Game.SameJson("{'fid':88}", Game.Sent(server, 8008));
            Game.Until(() => Game.Shown(Home + "name"), "the new family's home");
            // The creator gets the leader's view: the rename button shows.
            Assert.True(Game.Shown(Home + "buttons/btnModifyName"));
            Assert.False(Game.Shown(Family + "family_mine_widget/none_widget"));
        }
    }

    [Fact]
    public void ALeaderMustDissolveHisFamilyBeforeCreatingAnother()
    {
        using (var server = Game.Hall(Leader, Recruits + ",'8016':[{'code':1}]"))
        {
            OpenArena("btnRecruit");
            Player.Click(Recruit + "content_bg/head_bg/btnCreate");
            // A leader tapping create gets a confirm asking to dissolve first.
            Assert.Contains("请先解散家族", Game.Text(Tips + "confirm/Label"));
            Player.Click(Tips + "confirm/yes");
            // Yes sends the dissolution 8016; after it the home is the no-family page, and 8002 is
            // never sent.
            Game.SameJson("{'headuid':1001,'fid':77}", Game.Sent(server, 8016));
            Player.Click(Family + "widget/title/btnMineFamily/mask");
            Game.Until(() => Game.Shown(Family + "family_mine_widget/none_widget"), "the dissolution");
            Assert.Empty(server.Received(8002));
        }
    }

    [Fact]
    public void AFamilyIsFoundByItsNumberAndJoinedOnceTheVipLevelAllows()
    {
        const string Intro = Family + "family_intro_widget/noFamily/";
        // 8008 answers the lookup of family 12; 8001 first refuses the join with -603.
        using (var server = Game.Hall(Loner, Recruits + ",'8008':[{'code':1,'applyfid':0,'results':{'id':12,'fname':'Wolves','level':2,'prestige':5,'honor':9,"
            + "'size':20,'realsize':5,'descript':'join us'},'users':[{'uid':2001,'nickname':'Eve','color':'ff0000','family':2,'viplevel':7,'online':1}]}],"
            + "'8001':[{'code':-603}]"))
        {
            OpenArena("btnRecruit");
            Game.Until(() => Game.Shown(RecruitItem + "btnApply"), "the recruits");
            Player.Click(Recruit + "bottom_bg/btnResearch");
            Answer("12");
            // The typed number goes out as the string '12', while the row's apply button below
            // sends the number 12.
            Game.SameJson("{'fid':'12','uid':1001}", Game.Sent(server, 8008));
            Game.Until(() => Game.Text(Intro + "Scroll View/drag_widget/FamilyIDConst/FamilyID") == "12", "the family found");
            // A player without a family sees the intro's noFamily view, not its family view.
            Assert.False(Game.Shown(Family + "family_intro_widget/family"));
            Player.Click(RecruitItem + "btnApply");
            // Apply on the recruit row opens the same intro through a second 8008.
            Game.SameJson("{'fid':12,'uid':1001}", Game.Sent(server, 8008, 2));

            Player.Click(Intro + "bottom/btnJoin");
            Game.SameJson("{'fid':12,'uid':1001}", Game.Sent(server, 8001));
            // The -603 refusal shows an alert mentioning VIP1.
            Game.Until(() => Game.Text(Tips + "alert/widget/Label")?.Contains("VIP1") == true, "the refusal");
            server.SetReplies(Game.J("{'replies':{'8001':[{'code':1}]}}"));
            Player.Click(Intro + "bottom/btnJoin");
            // Once 8001 succeeds the join button becomes a disabled waiting label, and the recruit
            // row swaps btnApply for btnWaitAgree.
            Game.Until(() => Game.Text(Intro + "bottom/btnJoin/text") == "[b]等待审核[-]", "the application");
            Assert.False(Game.Enabled(Intro + "bottom/btnJoin"));
            Assert.True(Game.Shown(RecruitItem + "btnWaitAgree"));
            Assert.False(Game.Shown(RecruitItem + "btnApply"));

            // the number box closes without a search
            Player.Click(Recruit + "bottom_bg/btnResearch");
            Assert.True(Game.Shown(Tips + "LIptRBut"));
            // btnClose hides the number box, and nothing is sent.
            Player.Click(Tips + "LIptRBut/btnClose");
            Assert.False(Game.Shown(Tips + "LIptRBut"));
        }
    }

    [Fact]
    public void AMemberBidsForTheRecruitRankAndThenSeesTheBidRank()
    {
        const string Bid = Family + "family_bid_widget/";
        // 8020 first answers -99.
        using (var server = Game.Hall(Member, Recruits + ",'8020':[{'code':-99}]"))
        {
            OpenArena("btnRecruit");
            Game.Until(() => Game.Shown(RecruitItem + "labFamilyName"), "the recruits");
            Player.Click(Recruit + "bottom_bg/btnBid");
            Answer("5000");
            // The amount goes as the typed string, with the member's fid.
            Game.SameJson("{'fid':77,'gold':'5000','uid':1001}", Game.Sent(server, 8020));
            Game.Until(() => Game.Text(Tips + "alert/widget/Label")?.Contains("金币不足") == true, "the refusal");

            // The new replies repeat Recruits so the 8019 sent after the bid still gets an answer.
            server.SetReplies(Game.J("{'replies':{'8020':[{'code':1,'user':{'gold':5}}]," + Recruits + "}}"));
            Player.Click(Recruit + "bottom_bg/btnBid");
            Answer("5000");
            Game.Until(() => Game.Text(Confirm + "content")?.Contains("出价成功") == true, "the bid");
            // The reply's user gold 5 replaces the hall's coin label.
            Assert.Equal("5", Game.Text("UIRoot/_UIContainer/bottom/user_info/labGoldCoins"));
            Player.Click(Confirm + "ok");
            // Ok on the success box opens the bid rank, which asks 8019 with state 1.
            Game.SameJson("{'pi':1,'state':1,'pagesize':20}", Game.Sent(server, 8019, 2));
            Game.Until(() => Game.Texts(Bid + "Scroll View/Grid", "labFamilyName").Length == 1, "the bid rank");
            // The single recruiting family is ranked 1.
            Assert.Equal("1", Game.Texts(Bid + "Scroll View/Grid", "labRank")[0]);
        }
    }

    [Fact]
    public void AnEmptyBidRankFindsAFamilyByItsNumber()
    {
        const string Bid = Family + "family_bid_widget/";
        // Recruits with an empty results list, so the bid rank has nothing to show.
        using (var server = Game.Hall(Loner, "'8019':[{'code':1,'time':3600,'tp':1,'results':[]}],"
            + "'8008':[{'code':1,'applyfid':0,'results':{'id':12,'fname':'Wolves','level':2},'users':[]}]"))
        {
            OpenArena("btnRecruit");
            Player.Click(Recruit + "bottom_bg/btnCheckNext");
            Game.Until(() => Game.Shown(Bid + "no_family_bid_tips"), "the empty bid rank");
            Player.Click(Bid + "no_family_bid_tips/btnResearch");
            // The bid widget closes as soon as the number box opens, before any number is typed.
            Assert.False(Game.Shown(Bid.TrimEnd('/')));
            Answer("12");
            Game.SameJson("{'fid':'12','uid':1001}", Game.Sent(server, 8008));
            Game.Until(() => Game.Text(Family + "family_intro_widget/family/Scroll View/drag_widget/FamilyIDConst/FamilyID") == "12", "the family found");
        }
    }

    [Fact]
    public void TheLeadersRedPacketMustHoldAThousandAndNoMoreThanHisGold()
    {
        const string Packet = Family + "red_packet_widget/panel/";
        // 8022 answers with the gold left after the packet.
        using (var server = Game.Hall(Leader, Members + ",'8022':[{'code':1,'user':{'gold':118456}}]"))
        {
            OpenPage("btnMember");
            Game.Until(() => Game.Shown(MemberList + "shaikh/btnRedPacket"), "the members");
            Player.Click(MemberList + "shaikh/btnRedPacket");
            // The balance is the fixture's 123456 with a thousands separator.
            Assert.Equal("金币余额:123,456", Game.Text(Packet + "labGold"));
            Assert.False(Game.Enabled(Packet + "btnOk"));
            Player.Type(Packet + "inputNum", "999");
            // Any text enables ok; the amount is checked only when it is tapped.
            Assert.True(Game.Enabled(Packet + "btnOk"));
            Player.Click(Packet + "btnOk");
            // 999 is refused by a confirm box since it is below 1000.
            Assert.Contains("小于1000", Game.Text(Confirm + "content"));
            Player.Type(Packet + "inputNum", "200000");
            Player.Click(Packet + "btnOk");
            // 200000 is more than the 123456 held and is refused the same way; neither refusal
            // sent 8022.
            Assert.Contains("金币不够", Game.Text(Confirm + "content"));
            Assert.Empty(server.Received(8022));

            Player.Type(Packet + "inputNum", "5000");
            Player.Click(Packet + "btnOk");
            // gold goes out as a number.
            Game.SameJson("{'fid':77,'gold':5000,'uid':1001}", Game.Sent(server, 8022));
            Game.Until(() => !Game.Shown(Packet.TrimEnd('/')), "the sent red packet");
            // Trace: 123456 - 5000 = 118456, the reply's gold, shown as 118,456.
            Game.Until(() => Game.Text("UIRoot/_UIContainer/bottom/user_info/labGoldCoins") == "118,456", "the gold left");
        }
    }

    [Fact]
    public void TheMedalTipsShowWhilePressedAndTheAboutPageExplainsTheLevels()
    {
        // This local Tips shadows the class-level tips_script prefix; within this test it means
        // the medal tips panel.
        const string Tips = Family + "medal_tips/panel/widget/";
        using (var server = Game.Hall(Leader, Info))
        {
            // The medal and about texts come from config tables, so rows are inserted first: medal
            // 1's title and a sub-title format with {0}, plus two level descriptions.
            YZAccessDB.QueryConfig("insert into family_medal values(1,1,'World Cup','Champion {0} times','Won the cup');"
                + "insert into family_about_level values(1,'L1','five members');insert into family_about_level values(2,'L2','ten members');");
            OpenHome();
            Player.Press(Home + "medal/medal1");
            Assert.Contains("title [label \"World Cup\"]", Player.Dump(Tips));
            // Trace: the format "Champion {0} times" with medal 1's level 2 from the info gives
            // "Champion 2 times".
            Assert.Equal("Champion 2 times", Game.Text(Tips + "sub_title"));
            Assert.Equal("medal_1", Player.Find(Tips + "medal").GetComponent<UISprite>().spriteName);
            Player.Release(Home + "medal/medal1");
            // The tips show only while pressed; releasing hides them.
            Assert.False(Game.Shown(Family + "medal_tips/panel"));

            Player.Click(Family + "widget/btnAbout");
            // The about page lists each family_about_level row's description in order.
            Assert.Equal(new[] { "five members", "ten members" },
                Game.Texts(Family + "family_about_widget/Scroll View/drag_widget/desc6", "Label_content"));
            Player.Click(Family + "family_about_widget/btnClose");
            Assert.False(Game.Shown(Family + "family_about_widget"));
        }
    }

    [Fact]
    public void TheLeaderTransfersTheFamilyToTheViceLeaderChosenInTheList()
    {
        const string Transfer = Family + "transfer_widget/panel/";
        using (var server = Game.Hall(Leader, Members + ",'8015':[{'code':1}]"))
        {
            OpenManager();
            Player.Click(Manager + "/1001/btnTransfer");
            // OK stays disabled until a vice leader is chosen.
            Assert.False(Game.Enabled(Transfer + "btnOK"));
            Player.Click(Transfer + "vice_shaikh/button");
            // Only the family 1 member, 1002, is offered, with his name in red markup.
            Assert.Equal(new[] { "[ff0000]Bob[-]" }, Game.Texts(Transfer + "vice_shaikh/popup_list/Scroll View/Grid", "content"));
            Player.Click(Transfer + "vice_shaikh/popup_list/Scroll View/Grid/0");
            Player.Click(Transfer + "btnOK");
            // touid '1002' comes from the row chosen at index 0.
            Game.SameJson("{'fid':77,'touid':'1002','headuid':1001}", Game.Sent(server, 8015));
            Assert.False(Game.Shown(Transfer.TrimEnd('/')));
        }
    }

    [Fact]
    public void TheLeaderForbidsAViceLeaderToChatForHalfAnHour()
    {
        const string Chat = Family + "family_mine_widget/chat_widget/";
        const string Forbid = Family + "forbidden_time_widget/panel/";
        // The chat push comes from uid '1002'; the first 8018 reply, to the icon tap, has state 0
        // and isclose 0.
        using (var server = Game.Hall(Leader, "'1100':[{'code':1},{'cid':112,'data':{'code':1,'results':[{'sendtime':'2026-12-10 10:00:05','uid':'1002',"
            + "'uname':'Bob','img':'','content':'hello','sex':1,'viplevel':6,'status':1}]}}],'8018':[{'code':1,'state':0,'isclose':0}]"))
        {
            OpenPage("btnChat");
            Game.Until(() => Game.Texts(Chat + "Scroll View/Table", "content").Contains("hello"), "the chat");
            Player.Click(Chat + "Scroll View/Table/chat_item(Clone)/icon");
            // Tapping a chat line's icon asks 8018 about that sender with state 0 before the menu
            // shows.
            Game.SameJson("{'fid':77,'touid':'1002','state':0}", Game.Sent(server, 8018));
            Game.Until(() => Game.Shown(Family + "menu_widget/panel"), "the menu");
            // Three menu entries; menu2 below is the third.
            Assert.Equal(new[] { "个人介绍", "踢出家族", "禁言" }, Game.Texts(Family + "menu_widget/panel/Scroll View/Grid", "Label"));
            // The next 8018 request gets a reply with state 1.
            server.SetReplies(Game.J("{'replies':{'8018':[{'code':1,'state':1}]}}"));
            Player.Click(Family + "menu_widget/panel/Scroll View/Grid/menu2");
            Player.Click(Forbid + "vice_shaikh/button");
            // Choosing the popup's entry 1 is what puts minute '30' in the request below.
            Player.Click(Forbid + "vice_shaikh/popup_list/Scroll View/Grid/1");
            Player.Click(Forbid + "btnOK");
            // The mute request carries the minutes as a string, state 1 and the leader's uid as
            // headuid.
            Game.SameJson("{'minute':'30','fid':77,'touid':'1002','state':1,'headuid':1001}", Game.Sent(server, 8018, 2));
            // The tip names the muted player in red markup.
            Game.UntilTip("[ff0000]Bob[-] 己被禁言");
        }
    }
}
