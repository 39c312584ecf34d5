/*
 * Drives the hall's reward screens (tasks, VIP rewards, the points lottery, invites, red packets,
 * login prizes, sign-in, notices and the advance screen) through Game.Hall, which logs a user into
 * a scripted Server after filling the config database with SQL rows. Each test taps UI paths
 * through Player, waits with Game.Until for a state, and then checks the JSON the client sent
 * (Game.Sent), the labels and flags shown, and the tips. Reply scripts are JSON fragments keyed by
 * message number, each holding a list of replies. SetReplies with Game.Login swaps in a new script
 * partway through a test for a second round.
 */
using System;
using System.Linq;
using SYNEVAN;
using UnityEngine;
using Xunit;

public class TasksRewardsTests
{
    /// <summary>
    /// Gold 500000 is the base for the gold label checks, so a reply carrying user gold 505000
    /// shows as "505,000"; viplevel 0 makes this user a non-VIP.
    /// </summary>
    const string User = "{\"uid\":1001,\"nickname\":\"Alice\",\"gold\":500000,\"score\":800,\"viplevel\":0}";
    const string GoldLabel = "UIRoot/_UIContainer/bottom/user_info/labGoldCoins";

    /// <summary>Login into the hall with these replies (after the login's), on a fresh config database with these rows.</summary>
    static Server Hall(string replies, params string[] rows) { return HallAs(User, replies, rows); }
    /// <summary>
    /// Same as Hall but with the login user's JSON given, so a test can set VIP, switches, gold or
    /// points.
    /// </summary>
    static Server HallAs(string user, string replies, params string[] rows)
    {
        // Each row is passed to YZAccessDB.QueryConfig in the given order, inside the callback
        // handed to Game.Hall.
        return Game.Hall(user, replies, () => { foreach (string row in rows) YZAccessDB.QueryConfig(row); });
    }

    /// <summary>A tap once the screen has had a frame to start.</summary>
    static void Tap(string path) { Player.Wait(0.1f); Player.Click(path); }

    /// <summary>A tap on the hall's button of that name (its bottom bar or its left side).</summary>
    static void HallButton(string name) { Tap("UIRoot/_UIContainer/" + name); }

    // ---- tasks ----

    const string Driver = "insert into driver(id,name) values(1,'Bolt')";
    const string Tasks = "UIRoot/taskWidget/";
    /// <summary>
    /// Path to the daily list's instantiated item, which names that item when the grid holds just
    /// one.
    /// </summary>
    const string Daily = Tasks + "lists/DailyTaskList/grid/itemPrefabs(Clone)/";

    /// <summary>The hall's task button opens the tasks on the daily tab; a tap on another tab shows its list.</summary>
    static void OpenTasks(string tab = null)
    {
        HallButton("bottom/btnTask");
        if (tab != null) Tap(Tasks + "tabs/" + tab);
    }

    /// <summary>
    /// A 5003 list with one code-1 reply whose results hold the given task JSON; the leading comma
    /// lets it join other fragments, and "" yields an empty list.
    /// </summary>
    static string TaskList(string items) { return ",\"5003\":[{\"code\":1,\"results\":[" + items + "]}]"; }

    [Fact]
    public void TheTaskButtonShowsTheDailyTasksWithTheirPrizeAndTakingOneSendsItAndMarksItTaken()
    {
        // Task 2 is type 2, so only task 1 reaches the daily grid; its grade 0 of maxgrade 1 makes
        // the take send grade 1.
        using (var server = Hall(TaskList("{\"taskid\":1,\"tasktype\":1,\"recqual\":1,\"grade\":0,\"maxgrade\":1},{\"taskid\":2,\"tasktype\":2,\"recqual\":1}")
            + ",\"5002\":[{\"code\":1,\"taskid\":1,\"user\":{\"gold\":505000}}]",
            Driver, "insert into task values(1,'Play ten hands',5000,'Play 10 hands today',1,1)",
            "insert into task values(2,'Bind a phone',8000,'Bind your phone',2,1)"))
        {
            OpenTasks();
            Game.Until(() => Game.Shown(Daily + "btnGetPrize"), "the daily task");
            Assert.Equal("Play ten hands", Game.Text(Daily + "labName"));
            Assert.Equal("奖：5000金币", Game.Text(Daily + "labPrize"));
            Assert.Single(Player.Find(Tasks + "lists/DailyTaskList/grid").transform.Cast<Transform>());

            Tap(Daily + "btnGetPrize");
            Game.Until(() => Game.Shown(Daily + "flagHadGet"), "the prize taken");
            // The 5002 body names the task, its type and the grade being taken; the reply's user
            // gold then moves the label to 505,000.
            Game.SameJson("{'taskid':1,'tasktype':1,'grade':1}", Game.Sent(server, 5002));
            Assert.False(Game.Shown(Daily + "btnGetPrize"));
            Assert.Equal("奖励领取成功，您向富豪又迈近了一步！", Game.Tip);
            Assert.Equal("505,000", Game.Text(GoldLabel));
            Tap(Tasks + "btnClose");
            Assert.False(Game.Shown(Tasks));
        }
    }

    [Fact]
    public void ADailyTaskNotReadyShowsTakenWhenTakenTodayElseInProgress()
    {
        // Today's date in the yyyy-MM-dd form the rectime fields use; the second task's rectime is
        // an earlier day.
        string today = DateTime.Today.ToString("yyyy-MM-dd");
        using (var server = Hall(TaskList("{\"taskid\":1,\"tasktype\":1,\"recqual\":0,\"rectime\":\"" + today + "\"},{\"taskid\":2,\"tasktype\":1,\"recqual\":0,\"rectime\":\"2015-01-02\"}"),
            Driver, "insert into task values(1,'Play ten hands',5000,'',1,1)", "insert into task values(2,'Win a hand',3000,'',1,1)"))
        {
            OpenTasks();
            Game.Until(() => Player.Find(Tasks + "lists/DailyTaskList/grid").transform.childCount == 2, "the daily tasks");
            Transform[] items = Player.Find(Tasks + "lists/DailyTaskList/grid").transform.Cast<Transform>().ToArray();
            // Items are picked by label text, not by their position in the grid.
            Transform taken = items.Single(t => t.Find("labName").GetComponent<UILabel>().text == "Play ten hands");
            Transform waiting = items.Single(t => t.Find("labName").GetComponent<UILabel>().text == "Win a hand");
            Assert.True(taken.Find("flagHadGet").gameObject.activeSelf);
            Assert.False(taken.Find("btnGetPrize").gameObject.activeSelf);
            Assert.True(waiting.Find("flagProcessing").gameObject.activeSelf);
            Assert.False(waiting.Find("flagHadGet").gameObject.activeSelf);
        }
    }

    [Fact]
    public void ARefusedDailyPrizeSaysWhyAndAnExpiredTaskLeavesTheList()
    {
        // A -400 reply refuses the take: a tip explains why and the task leaves the grid.
        using (var server = Hall(TaskList("{\"taskid\":1,\"tasktype\":1,\"recqual\":1}") + ",\"5002\":[{\"code\":-400,\"taskid\":1}]",
            Driver, "insert into task values(1,'Play ten hands',5000,'',1,1)"))
        {
            OpenTasks();
            Game.Until(() => Game.Shown(Daily + "btnGetPrize"), "the daily task");
            Tap(Daily + "btnGetPrize");
            Game.Until(() => Player.Find(Tasks + "lists/DailyTaskList/grid").transform.childCount == 0, "the expired task removed");
            Assert.Equal("您还没有达到领取此奖励的条件，再去努力吧！", Game.Tip);
        }
    }

    [Fact]
    public void TheSystemTasksShowOnlyTheTakeableOnesAndATakenOneLeaves()
    {
        const string List = Tasks + "lists/SystemTaskList/";
        // Task 2 has recqual 1 and task 3 recqual 0; only task 2 is listed, showing the driver
        // row's name.
        using (var server = Hall(TaskList("{\"taskid\":2,\"tasktype\":2,\"recqual\":1},{\"taskid\":3,\"tasktype\":2,\"recqual\":0}")
            + ",\"5002\":[{\"code\":1,\"taskid\":2}]",
            Driver, "insert into task values(2,'Bind a phone',8000,'Bind your phone',2,1)", "insert into task values(3,'Set a name',1000,'',2,1)"))
        {
            OpenTasks("system");
            Game.Until(() => Game.Shown(List + "grid/itemPrefabs(Clone)"), "the system task");
            Assert.Equal("Bind a phone", Game.Text(List + "grid/itemPrefabs(Clone)/labName"));
            Assert.Equal("Bolt", Game.Text(List + "grid/itemPrefabs(Clone)/labDriver"));
            Assert.Single(Player.Find(List + "grid").transform.Cast<Transform>());
            Assert.False(Game.Shown(List + "noTaskTips"));

            // After the code-1 reply the taken system task leaves the grid, and the sent body
            // carries grade 1 with type 2.
            Tap(List + "grid/itemPrefabs(Clone)/btnGet");
            Game.Until(() => Player.Find(List + "grid").transform.childCount == 0, "the taken task gone");
            Game.SameJson("{'taskid':2,'tasktype':2,'grade':1}", Game.Sent(server, 5002));
        }
    }

    [Fact]
    public void WithoutATakeableSystemTaskTheListSaysSo()
    {
        using (var server = Hall(TaskList("{\"taskid\":3,\"tasktype\":2,\"recqual\":0}")))
        {
            OpenTasks("system");
            Game.Until(() => Game.Shown(Tasks + "lists/SystemTaskList/noTaskTips"), "the no-task tip");
            // With no takeable task the grid itself is hidden, not merely empty.
            Assert.False(Game.Shown(Tasks + "lists/SystemTaskList/grid"));
            // the tapped tab is the one checked
            Assert.Equal(new[] { "system" }, Game.On(Tasks + "tabs/", "daily", "system", "achieve"));
        }
    }

    [Fact]
    public void AnAchievementShowsItsNextGradeAndTakingItMovesToTheGradeAfterUntilTheLimit()
    {
        const string Item = Tasks + "lists/AchieveTaskList/grid/itemPrefabs(Clone)/";
        // Task 8 is at grade 0 of a limit of 2, so its grade-1 row (target 10000, prize 2000)
        // shows; task 9's grade 3 equals its limit of 3, so it is left out and the grid holds one
        // item.
        using (var server = Hall(TaskList("{\"taskid\":8,\"tasktype\":3,\"recqual\":1,\"grade\":0,\"maxgrade\":2},{\"taskid\":9,\"tasktype\":3,\"grade\":3}")
            + ",\"5002\":[{\"code\":1,\"taskid\":8}]",
            Driver, "insert into task(task_id,task_name) values(8,'Rich man')", "insert into task(task_id,task_name) values(9,'Winner')",
            "insert into achieve_task values(8,1,'10000',2000,1,1)", "insert into achieve_task values(8,2,'100000',9000,1,1)",
            "insert into [desc] values(1,'Own {0} gold')", "insert into grade_limit values(8,2)", "insert into grade_limit values(9,3)"))
        {
            OpenTasks("achieve");
            Game.Until(() => Game.Shown(Item + "btnGetPrize"), "the achievement");
            Assert.Single(Player.Find(Tasks + "lists/AchieveTaskList/grid").transform.Cast<Transform>());
            // The desc template's {0} gets the grade's target in 万: 10000 becomes 1万, and after
            // the take 100000 becomes 10万.
            Assert.Equal("Own 1万 gold,玩牌3局", Game.Text(Item + "labDesc"));
            Assert.Equal("奖：2000金币", Game.Text(Item + "labPrize"));

            Tap(Item + "btnGetPrize");
            Game.Until(() => Game.Text(Item + "labPrize") == "奖：9000金币", "the next grade");
            Game.SameJson("{'taskid':8,'tasktype':3,'grade':1}", Game.Sent(server, 5002));
            Assert.Equal("Own 10万 gold,玩牌10局", Game.Text(Item + "labDesc"));

            // The second take, sent with grade 2, is answered -402, and the item then leaves the
            // grid.
            server.SetReplies(Game.Login(User, ",\"5002\":[{\"code\":-402,\"taskid\":8}]"));

            Tap(Item + "btnGetPrize");
            Game.Until(() => Player.Find(Tasks + "lists/AchieveTaskList/grid").transform.childCount == 0, "the achievement done");
            Game.SameJson("{'taskid':8,'tasktype':3,'grade':2}", Game.Sent(server, 5002, 2));
        }
    }

    [Fact]
    public void ATaskDonePushLightsTheTaskButtonAndItsTabUntilThatTabIsOpened()
    {
        // After a code-1 reply, the 1100 list carries a cid 102 entry with tasktype 3; only the
        // achieve tab's flag lights, and the task button stays lit until that tab is tapped.
        using (var server = Hall(",\"1100\":[{\"code\":1},{\"cid\":102,\"data\":{\"code\":1,\"tasktype\":3}}]" + TaskList("")))
        {
            Game.Until(() => Game.Lit("btnTask"), "the task tip");
            OpenTasks();
            Assert.True(Game.Lit("btnTask"));
            Assert.True(Game.Shown(Tasks + "tabs/achieve/newFlag"));
            Assert.False(Game.Shown(Tasks + "tabs/daily/newFlag"));

            Tap(Tasks + "tabs/achieve");
            Assert.False(Game.Lit("btnTask"));
            Assert.False(Game.Shown(Tasks + "tabs/achieve/newFlag"));
        }
    }

    // ---- VIP ----

    const string Vip = "UIRoot/vip_reward_widget/";
    /// <summary>
    /// A level-2 VIP with vipmoney 300: the VIP screen names VIP3 next and asks for 300 more.
    /// </summary>
    const string VipUser = "{\"uid\":1001,\"nickname\":\"Alice\",\"gold\":500000,\"viplevel\":2,\"vipmoney\":300}";

    /// <summary>The sign-in data push after the hall opens: VIP prize taken today or not.</summary>
    static string SignInData(int flag, int vipflag, int days = 0)
    {
        // A 1100 list of a code-1 reply followed by a cid 5201 entry holding days, flag and
        // vipflag.
        return ",\"1100\":[{\"code\":1},{\"cid\":5201,\"data\":{\"code\":1,\"days\":" + days + ",\"flag\":" + flag + ",\"vipflag\":" + vipflag + "}}]";
    }

    [Fact]
    public void TheVipButtonClearsItsTipAndShowsTodaysRewardWhichTakingSends()
    {
        // SignInData(1, 0) lights the VIP button; the level-3 vip row (50000, 600, 500, 80) feeds
        // the next-level text, where 50000 shows as 5万, 500 as 500万 and 80 as 80人.
        using (var server = HallAs(VipUser, SignInData(1, 0) + ",\"5203\":[{\"code\":1,\"result\":{\"gold\":30000,\"score\":500},\"finish\":true}],"
            + "\"5001\":[{\"code\":1,\"result\":{\"gold\":30000,\"score\":500},\"user\":{\"gold\":530000}}]",
            "insert into vip values(3,50000,600,500,80)"))
        {
            Game.Until(() => Game.Lit("btnVip"), "the VIP tip");
            HallButton("bottom/btnVip");
            Assert.False(Game.Lit("btnVip"));
            // The button turns on once the 5203 reply arrives, and that reply's gold 30000 shows
            // as 3万.
            Game.Until(() => Game.Enabled(Vip + "btnGetReward"), "the reward info");
            Assert.True(Game.Shown(Vip + "vipUser"));
            Assert.False(Game.Shown(Vip + "noneVipUser"));
            Assert.Equal("日领[ffff00]3万[-]金币", Game.Text(Vip + "labRewardGoldNum"));
            Assert.Equal("再充值300元即可享受以下特权", Game.Text(Vip + "labNextVip"));
            Assert.Equal("VIP3", Game.Text(Vip + "labVipNext"));
            Assert.Equal("1.每天赠送金币5万\n2.每天赠送积分600分\n3.钱包上限增加至500万\n4.好友上限增加至80人", Game.Text(Vip + "labNextVipContent"));
            Game.SameJson("{'uid':1001}", Game.Sent(server, 5203));

            // The 5001 reply's result gold and score make up the tip, and its user gold sets the
            // label to 530,000.
            Player.Click(Vip + "btnGetReward");
            Game.Until(() => !Game.Enabled(Vip + "btnGetReward"), "the reward taken");
            Game.SameJson("{'uid':1001}", Game.Sent(server, 5001));
            Assert.Equal("领取奖励成功\r\n您获得[fff100][金币+30000][积分+500][-]", Game.Tip);
            Assert.Equal("530,000", Game.Text(GoldLabel));
            Player.Click(Vip + "btnClose");
            Assert.False(Game.Shown(Vip));
        }
    }

    [Fact]
    public void AVipRewardTakenTodayIsRefusedAndANonVipSeesTheOfferAndTheVipHelp()
    {
        // This user has viplevel 0; the 5001 reply of -200 brings the taken-today tip.
        using (var server = Hall(SignInData(1, 0) + ",\"5203\":[{\"code\":1,\"result\":{\"gold\":0}}],\"5001\":[{\"code\":-200}]"))
        {
            Game.Until(() => server.Received(1100).Length == 1, "the push start");
            HallButton("bottom/btnVip");
            Game.Until(() => server.Received(5203).Length == 1, "the reward info");
            Assert.True(Game.Shown(Vip + "noneVipUser"));
            Assert.False(Game.Shown(Vip + "vipUser"));
            Assert.Equal("VIP1", Game.Text(Vip + "labVipNext"));

            Player.Click(Vip + "btnGetReward");
            Game.UntilTip("您今天已经领取过奖励了哦，明天再来看看吧！");

            Tap(Vip + "butVipHelp");
            Assert.True(Game.Shown("UIRoot/help_widget"));
        }
    }

    // ---- points lottery ----

    const string Lottery = "UIRoot/PointsLotteryScrollView/";
    /// <summary>
    /// m_bOpenPointsLottery turns the lottery entry on, and score 800 is above the 500 a draw
    /// needs.
    /// </summary>
    const string LotteryUser = "{\"uid\":1001,\"nickname\":\"Alice\",\"gold\":500000,\"score\":800,\"m_bOpenPointsLottery\":true}";

    /// <summary>The lottery's ten prizes, 1 to 10.</summary>
    static string[] Prizes()
    {
        // Every text field is numbered by id (row 3 has 'Prize 3', 'icon3', 'Title 3'), so the
        // prize shown reveals which id was used.
        return Enumerable.Range(1, 10).Select(i => string.Format(
            "insert into points_lottery values({0},'Prize {0}','{0}0 gold','bg{0}','icon{0}','','Title {0}')", i)).ToArray();
    }

    [Fact]
    public void DrawingTheLotterySendsTheRequestSpinsAndShowsThePrizeTheServerChose()
    {
        using (var server = HallAs(LotteryUser, ",\"5020\":[{\"code\":1,\"id\":3,\"user\":{\"score\":300}}]", Prizes()))
        {
            HallButton("left/btnPointsLottery");
            Player.Click(Lottery + "btnStart");
            // The start button turns off at once, before any reply, and comes back only after the
            // spin shows the prize.
            Assert.False(Game.Enabled(Lottery + "btnStart"));
            Game.SameJson("{'uid':1001}", Game.Sent(server, 5020));
            // The reply's id 3 picks row 3, and its user score 300 replaces the 800.
            Game.Until(() => Game.Shown(Lottery + "pointsLotteryWidget"), "the prize", 120f);
            Assert.Equal("[b]Title 3[-]", Game.Text(Lottery + "pointsLotteryWidget/labShowTitle"));
            Assert.Equal("[b]Prize 3 : [-]", Game.Text(Lottery + "pointsLotteryWidget/labSubjectDesc"));
            Assert.Equal("icon3", Player.Find(Lottery + "pointsLotteryWidget/spriteIcon").GetComponent<UISprite>().spriteName);
            Assert.True(Game.Enabled(Lottery + "btnStart"));
            Assert.Equal(300, UserInfo.getInstance().getPoints());
            Player.Click(Lottery + "btnClose");
            Assert.False(Game.Shown(Lottery));
        }
    }

    [Fact]
    public void TheLotteryIsRefusedBelow500PointsHereAndWhenTheServerSaysSo()
    {
        // Replace touches only the score here, giving 300 points, below 500.
        string poor = LotteryUser.Replace("800", "300");
        using (var server = HallAs(poor, ",\"1100\":[{\"code\":1},{\"cid\":100,\"data\":{\"user\":{\"score\":600}}}],\"5020\":[{\"code\":-97}]", Prizes()))
        {
            HallButton("left/btnPointsLottery");
            // Below 500 the client refuses by itself: the not-enough widget shows and no 5020 is
            // sent.
            Player.Click(Lottery + "btnStart");
            Assert.True(Game.Shown(Lottery + "noEnoughPointWidget"));
            // The cid 100 push raises the score to 600, so the next click does send; the server's
            // -97 brings the tip, and the spin still runs until the button returns, with no prize
            // widget.
            Game.Until(() => UserInfo.getInstance().getPoints() == 600, "the points pushed");
            Assert.Empty(server.Received(5020));

            Player.Click(Lottery + "btnStart");
            Game.UntilTip("您的积分不足,攒够500积分就可以抽一次奖哟!");
            Game.Until(() => Game.Enabled(Lottery + "btnStart"), "the spin stopped", 120f);
            Assert.False(Game.Shown(Lottery + "pointsLotteryWidget"));
        }
    }

    [Fact]
    public void TheLotterysWinnersListShowsTheLatestFirstWithTheUidMaskedAndAddsNewWinnersTheOwnPrizeAfterTheSpin()
    {
        const string Grid = Lottery + "PointsLotteryList/grid";
        // The 5030 reply lists two winners; the cid 110 entries add a third winner and then one
        // carrying the user's own uid 1001.
        using (var server = HallAs(LotteryUser, ",\"5030\":[{\"code\":1,\"results\":[{\"uid\":123456,\"uname\":\"Bob\",\"name\":\"Prize 2\"},"
            + "{\"uid\":223344,\"uname\":\"Carol\",\"name\":\"Prize 5\"}]},{\"cid\":110,\"data\":{\"code\":1,\"results\":{\"uid\":556677,\"uname\":\"Dan\",\"name\":\"Prize 1\"}}},"
            + "{\"cid\":110,\"data\":{\"code\":1,\"results\":{\"uid\":1001,\"uname\":\"Alice\",\"name\":\"Prize 9\"}}}]", Prizes()))
        {
            HallButton("left/btnPointsLottery");
            Game.Until(() => Player.Find(Grid).transform.childCount == 3, "the winners");
            Player.Wait(0.1f);
            // Sorting by x minus y puts cells further up and further left first, since y falls
            // downwards; this gives the shown order whatever the child order.
            Transform[] rows = Player.Find(Grid).transform.Cast<Transform>().OrderBy(t => t.localPosition.x - t.localPosition.y).ToArray();
            Assert.Equal(new[] { "Dan", "Bob", "Carol" }, rows.Select(t => t.Find("labUserName").GetComponent<UILabel>().text));
            // uid 123456 keeps its first three digits and its last digit, with two asterisks
            // between.
            Assert.Equal("123**6", rows[1].Find("labUID").GetComponent<UILabel>().text);
            Assert.Equal("Prize 2", rows[1].Find("labPrizeName").GetComponent<UILabel>().text);

            // the player's own prize shows once the spin has stopped (14 s after the result)
            Player.Wait(10);
            // Ten seconds in, the three rows are unchanged; the fourth, the user's own, comes
            // later.
            Assert.Equal(3, Player.Find(Grid).transform.childCount);
            Game.Until(() => Player.Find(Grid).transform.childCount == 4, "the player's own prize");
        }
    }

    // ---- invites ----

    const string Invite = "UIRoot/InviteMissionScript/";

    [Fact]
    public void TheInviteScreenShowsWhatIsEarnedAndTakingARewardSendsItAndMarksItTaken()
    {
        // info has taked 3, rebate 2, rebates 0 and num 6, and reward [1] marks box 1 as taken;
        // 5011 grants gold 2000 for a box and 5012 refuses with -512.
        using (var server = Hall(",\"5014\":[{\"code\":1,\"info\":{\"taked\":\"3\",\"rebate\":2,\"rebates\":0,\"num\":6},\"reward\":[1]}],"
            + "\"5011\":[{\"code\":1,\"num\":\"5\",\"gold\":2000,\"user\":{\"gold\":502000}}],\"5012\":[{\"code\":-512}]"))
        {
            HallButton("left/btnInvite");
            Game.Until(() => Game.Text(Invite + "takedLbl") == "3", "the invite info");
            Assert.Equal("http://game.example/share/1001.html", Game.Text(Invite + "shareLbl"));
            Assert.Equal("x2", Game.Text(Invite + "rebateLbl"));
            Assert.True(Game.Enabled(Invite + "rebateBtn"));
            Assert.False(Game.Enabled(Invite + "rebatesBtn"));
            // num 6 reaches box 5 but not box 10, so box 5's reward is clickable while box 10's is
            // off with its no-label; rebate 2 shows as x2 with its button on, and rebates 0 turns
            // the other button off.
            Assert.True(Game.Shown(Invite + "Container1/rewarded"));
            Assert.True(Game.Enabled(Invite + "Container5/reward"));
            Assert.False(Game.Enabled(Invite + "Container10/reward"));
            Assert.True(Game.Shown(Invite + "Container10/reward/noLabel"));

            Player.Click(Invite + "Container5/reward");
            Game.Until(() => Game.Shown(Invite + "Container5/rewarded"), "the reward taken");
            // The box number goes out as the string '5', matching the reply's num.
            Game.SameJson("{'num':'5'}", Game.Sent(server, 5011));
            Assert.Equal("恭喜您领取了2000金币奖励", Game.Tip);
            Assert.Equal("502,000", Game.Text(GoldLabel));

            // Clears the previous tip so the next tip check sees only the new one.
            Game.TipGone();
            Player.Click(Invite + "rebateBtn");
            Game.UntilTip("您还没有奖励可以领取");
            // A refused rebate leaves its button enabled.
            Assert.True(Game.Enabled(Invite + "rebateBtn"));

            // the share link is copied and shared through the platform
            Game.TipGone();
            Player.Click(Invite + "copyBtn");
            Assert.Equal("亲，复制好了哟！", Game.Tip);
            // The platform bridge records calls as "method argument" strings; copy and share both
            // pass the share link.
            Assert.Contains("copyString http://game.example/share/1001.html", PayCallback.CallbackCenter.Calls);
            Player.Click(Invite + "shareBtn");
            Assert.Contains("startShare http://game.example/share/1001.html", PayCallback.CallbackCenter.Calls);
            Player.Click(Invite + "btnClose");
            Assert.False(Game.Shown(Invite));
        }
    }

    [Fact]
    public void TheInvitedUsersListPagesByTen()
    {
        const string List = "UIRoot/InviteUserListScript/";
        // num 12 is the total invited count and results are the first page's rows; state 1 reads
        // as online, while state 0 shows lasttime.
        using (var server = Hall(",\"5010\":[{\"code\":1,\"num\":12,\"results\":[{\"name\":\"Bob\",\"gold\":900,\"state\":1},"
            + "{\"name\":\"Carol\",\"gold\":50,\"state\":0,\"lasttime\":\"2015-06-01\"}]}]"))
        {
            HallButton("left/btnInviteUserList");
            Game.Until(() => Player.Find(List + "ctx/Scroll View/Grid").transform.childCount == 2, "the first page");
            Game.SameJson("{'pi':1}", Game.Sent(server, 5010));
            // The count against a cap of 100, with the count highlighted.
            Assert.Equal("[ffff01]12[-]/100", Game.Text(List + "numLabel"));
            Assert.False(Game.Shown(List + "ctx/Scroll View/invite_user_item"));
            Transform[] rows = Player.Find(List + "ctx/Scroll View/Grid").transform.Cast<Transform>().ToArray();
            Assert.Equal("金币：900", rows[0].Find("gold").GetComponent<UILabel>().text);
            Assert.Equal(new[] { "在线", "2015-06-01" }, rows.Select(r => r.Find("state").GetComponent<UILabel>().text));
            // 12 rows at ten per page make two pages: page 1 enables only next, page 2 only prev.
            Assert.True(Game.Enabled(List + "next_page"));
            Assert.False(Game.Enabled(List + "prev_page"));

            // The second page's reply holds a single row.
            server.SetReplies(Game.Login(User, ",\"5010\":[{\"code\":1,\"num\":12,\"results\":[{\"name\":\"Dan\",\"gold\":7,\"state\":1}]}]"));
            Player.Click(List + "next_page");
            Game.Until(() => Player.Find(List + "ctx/Scroll View/Grid").transform.childCount == 1, "the second page");
            Game.SameJson("{'pi':2}", Game.Sent(server, 5010, 2));
            Assert.False(Game.Enabled(List + "next_page"));
            Assert.True(Game.Enabled(List + "prev_page"));
            Player.Click(List + "btnClose");
            Assert.False(Game.Shown(List));
        }
    }

    const string Bind = "UIRoot/InviteBindUserScript/";

    static void BindCode() { Player.Click(Bind + "btnBind"); }

    [Fact]
    public void BindingAnInviteCodeSendsItShowsTheRewardAndTheCodeBound()
    {
        // 5016 with state 1 opens on the code input; 5015 accepts with a 5000 gold reward and new
        // gold of 505000.
        using (var server = Hall(",\"5016\":[{\"code\":1,\"state\":1}],\"5015\":[{\"code\":1,\"reward\":[{\"type\":1,\"val\":5000}],\"user\":{\"gold\":505000}}]"))
        {
            HallButton("left/btnInviteBind");
            Game.Until(() => Game.Shown(Bind + "inputView"), "the code input");
            Assert.True(Game.Shown(Bind + "bindView"));
            Player.Type(Bind + "codeIpt", "A1B2");
            BindCode();
            // Once the code is bound, the bound label shows it, the input view hides and the
            // reward window lists 5000金币.
            Game.Until(() => Game.Text(Bind + "bindedLbl") == "A1B2", "the code bound");
            Game.SameJson("{'code':'A1B2'}", Game.Sent(server, 5015));
            Assert.False(Game.Shown(Bind + "inputView"));
            Assert.Equal("5000金币", Game.Text("UIRoot/reward_get_widget/ctx/Scroll View/Grid/item(Clone)/name"));
            Assert.Equal("505,000", Game.Text(GoldLabel));
            Player.Click(Bind + "btnClose");
            Assert.False(Game.Shown(Bind));
        }
    }

    [Fact]
    public void AnEmptyCodeIsRefusedHereAndAWrongOneByTheServer()
    {
        using (var server = Hall(",\"5016\":[{\"code\":1,\"state\":1}],\"5015\":[{\"code\":-511}]"))
        {
            HallButton("left/btnInviteBind");
            Game.Until(() => Game.Shown(Bind + "inputView"), "the code input");
            // The client refuses an empty code with a tip, and no 5015 is sent.
            BindCode();
            Assert.Equal("亲，邀请码还没写呢！", Game.Tip);
            Assert.Empty(server.Received(5015));

            Game.TipGone();
            Player.Type(Bind + "codeIpt", "ZZZ");
            BindCode();
            // The server's -511 brings its own tip and leaves the input view open for another try.
            Game.UntilTip("啊呀！邀请码错了，重新输入吧！");
            Assert.True(Game.Shown(Bind + "inputView"));
        }
    }

    // ---- red packets ----

    const string Packet = "UIRoot/redPacketWidget/";
    /// <summary>
    /// The two stepper panels: number of packets and total amount.
    /// </summary>
    const string Count = Packet + "BottomPanel/RedPacketPanel/", Total = Packet + "BottomPanel/TotalPanel/";
    const string PacketUser = "{\"uid\":1001,\"nickname\":\"Alice\",\"gold\":500000,\"score\":800,\"m_nSwitch\":1}";
    /// <summary>
    /// Limits of 100000 to 10000000 gold per send and 1 to 50 packets.
    /// </summary>
    const string Params = ",\"1504\":[{\"code\":1,\"minSendGold\":100000,\"maxSendGold\":10000000,\"minSendNum\":1,\"maxSendNum\":50}]";

    /// <summary>
    /// The red-packet screen reports through this toast label rather than through Game.Tip.
    /// </summary>
    static string Toast { get { return Game.Text("UIRoot/toastWidget/labContent"); } }

    /// <summary>The hall's red-packet button, shown as the login reply's switch is on, opens the send screen.</summary>
    static void OpenRedPacket()
    {
        Tap("UIRoot/right/btnRedPacket");
        // The total is entered in 万, so 10 is the 100000 minimum; seeing it means the 1504 limits
        // have arrived.
        Game.Until(() => Game.Input(Total + "inputNum") == "10", "the send screen with its limits");
    }

    [Fact]
    public void TheLoginRepliesSwitchesShowTheRedPacketButtonAndTheLotteryEntryOnlyWhenOn()
    {
        // Each switch value gets its own hall login; TrimEnd drops User's closing brace so both
        // flags can be appended.
        foreach (string on in new[] { "0", "1" })
            using (var server = HallAs(User.TrimEnd('}') + ",\"m_nSwitch\":" + on + ",\"m_bOpenPointsLottery\":" + on + "}", ""))
            {
                Player.Wait(0.1f);
                Assert.Equal(on == "1", Game.Shown("UIRoot/right/btnRedPacket"));
                Assert.Equal(on == "1", Game.Shown("UIRoot/_UIContainer/left/btnPointsLottery"));
            }
    }

    [Fact]
    public void TheHallsRedPacketButtonOpensTheSendScreenWhichSendsTheTypedCountAndAmount()
    {
        using (var server = HallAs(PacketUser, Params + ",\"1501\":[{\"code\":1,\"user\":{\"uid\":1001,\"gold\":200000,\"crystal\":0,\"score\":800}}]"))
        {
            OpenRedPacket();
            Game.Sent(server, 1504);
            Assert.Equal("1", Game.Input(Count + "inputNum"));

            Player.Type(Count + "inputNum", "5");
            Player.Type(Total + "inputNum", "30");
            Tap(Packet + "BottomPanel/btnSendRedPacket");
            Game.Until(() => Toast == "红包发送成功", "the packet sent");
            // The typed total of 30 goes out as 300000 gold (30 × 10000) with a count of 5; the
            // reply's gold 200000 sets the label, and the total resets to the minimum of 10.
            Game.SameJson("{'uid':1001,'totalgold':300000,'num':5}", Game.Sent(server, 1501));
            Assert.Equal("200,000", Game.Text(GoldLabel));
            Assert.Equal("10", Game.Input(Total + "inputNum"));
            Assert.False(Game.Shown("UIRoot/loadingWidget"));
        }
    }

    [Fact]
    public void TheCountAndAmountKeepToTheLimitsWhetherSteppedOrTyped()
    {
        using (var server = HallAs(PacketUser, Params))
        {
            OpenRedPacket();
            // At the minimums both minus buttons start off; one plus step moves the count from 1
            // to 2 and the total from 10 to 20.
            Assert.False(Game.Enabled(Count + "btnMinus"));
            Assert.False(Game.Enabled(Total + "btnMinus"));
            Tap(Count + "btnAdd");
            Tap(Total + "btnAdd");
            Assert.Equal("2", Game.Input(Count + "inputNum"));
            Assert.Equal("20", Game.Input(Total + "inputNum"));
            Assert.True(Game.Enabled(Count + "btnMinus") && Game.Enabled(Total + "btnMinus"));

            // above the most packets, above the user's 50万, below the least packets
            Player.Type(Count + "inputNum", "99");
            Player.Type(Total + "inputNum", "80");
            // 99 packets clamp to maxSendNum 50; a total of 80 would be 800000 but the user holds
            // 500000, so it clamps to 50; both plus buttons then turn off while sending stays
            // possible.
            Assert.Equal("50", Game.Input(Count + "inputNum"));
            Assert.Equal("50", Game.Input(Total + "inputNum"));
            Assert.False(Game.Enabled(Count + "btnAdd") || Game.Enabled(Total + "btnAdd"));
            Assert.True(Game.Enabled(Packet + "BottomPanel/btnSendRedPacket"));
            Player.Type(Count + "inputNum", "0");
            // 0 clamps up to the least count, 1.
            Assert.Equal("1", Game.Input(Count + "inputNum"));
        }
    }

    [Fact]
    public void AUserWithLessGoldThanThePacketsMinimumCannotSendOne()
    {
        // 50000 gold is below the 100000 minimum, so the toast says so and both sending and
        // raising the total are off.
        using (var server = HallAs(PacketUser.Replace("500000", "50000"), Params))
        {
            OpenRedPacket();
            Assert.Equal("您的金币小于10万，不能发红包", Toast);
            Assert.False(Game.Enabled(Packet + "BottomPanel/btnSendRedPacket"));
            Assert.False(Game.Enabled(Total + "btnAdd"));
        }
    }

    [Fact]
    public void AQueuedPacketIsAnsweredWithOneOfTheGamesQuipsAndOtherRefusalsWithTheirError()
    {
        using (var server = HallAs(PacketUser, Params + ",\"1501\":[{\"code\":-1506}]"))
        {
            OpenRedPacket();
            Tap(Packet + "BottomPanel/btnSendRedPacket");
            Game.Until(() => !string.IsNullOrEmpty(Toast), "the quip");
            // Any of the five quips maps to their shared prefix so StartsWith passes; any other
            // toast goes through as is and fails with it in the message.
            Assert.StartsWith("您的红包", "您的红包未发送出去，换个姿势再来一次！|大家都在踊跃发红包中，您已进入排队行列。|红包都发不出去了，只因你长得太帅~|菊花突然一紧，红包又被你收回来了~|您的红包被退回，是个男人就发个更大点的！"
                .Split('|').Contains(Toast) ? "您的红包" : Toast);
            server.SetReplies(Game.Login(PacketUser, ",\"1501\":[{\"code\":-3}]"));
            Tap(Packet + "BottomPanel/btnSendRedPacket");
            // Other codes show InfoMgr's error text for that code, here -3.
            Game.Until(() => Toast == InfoMgr.getInstance().getErrorInfo(-3), "the error");
        }
    }

    [Fact]
    public void TheGainersListShowsWhoTookTheUsersPacketsAndHowMuchAndLeadsToThemOrAChat()
    {
        const string Gainers = "UIRoot/redPacketGainerWidget/list/";
        // Two gainers: another uid with gold 5000 and the user's own uid with 100; the first row
        // gets the top-taker text, and only that row can be messaged.
        using (var server = HallAs(PacketUser, Params + ",\"1503\":[{\"code\":1,\"list\":[{\"uid\":2002,\"nickname\":\"Bob\",\"gold\":5000,\"sex\":1},"
            + "{\"uid\":1001,\"nickname\":\"Alice\",\"gold\":100}]}]"))
        {
            OpenRedPacket();
            Tap(Packet + "TopPanel/btnShowGainer");
            Game.Until(() => Player.Find(Gainers + "Scroll View/Table").transform.childCount == 2, "the gainers");
            Game.SameJson("{'uid':1001}", Game.Sent(server, 1503));
            Transform[] rows = Player.Find(Gainers + "Scroll View/Table").transform.Cast<Transform>().ToArray();
            Assert.Equal("[531205]抢到您的红包[ffff00]5000[-]金币，成为人气王。[-]", rows[0].Find("labContent").GetComponent<UILabel>().text);
            Assert.Contains("Bob", rows[0].Find("labName").GetComponent<UILabel>().text);
            Assert.True(rows[0].Find("btnSendMsg").GetComponent<UIButton>().isEnabled);
            Assert.False(rows[1].Find("btnSendMsg").GetComponent<UIButton>().isEnabled);
            Assert.False(Game.Shown(Gainers + "NoDataTip"));
            // The path finds the first item(Clone), the other gainer's row; its icon sends 3014
            // with that uid and opens the player info.
            Tap(Gainers + "Scroll View/Table/item(Clone)/icon"); // Bob's, the first
            Assert.True(Game.Shown("UIRoot/playerInfoWidget"));
            Game.SameJson("{'userid':2002}", Game.Sent(server, 3014));
            Tap(Gainers + "Scroll View/Table/item(Clone)/btnSendMsg");
            Assert.True(Game.Shown("UIRoot/chatWidget"));

            // Reopening with an empty list shows the no-data tip and an empty table.
            server.SetReplies(Game.Login(PacketUser, Params + ",\"1503\":[{\"code\":1,\"list\":[]}]"));
            Tap("UIRoot/redPacketGainerWidget/widget/close");
            Tap(Packet + "TopPanel/btnShowGainer");
            Game.Until(() => Game.Shown(Gainers + "NoDataTip"), "no gainers");
            Assert.Equal(0, Player.Find(Gainers + "Scroll View/Table").transform.childCount);
        }
    }

    // ---- login prizes (the day-by-day login prize screen) ----

    const string Days = "UIRoot/login_prizes/";

    static void OpenLoginPrizes() { HallButton("left/btnLoginPrize"); }

    /// <summary>The day card's state: 0 closed, 1 today's to take, 2 taken.</summary>
    static int Day(int i)
    {
        string day = Days + "day" + i + "/";
        // has_get_prize is checked before enable, so a taken day reads 2 even if enable is also
        // shown.
        return Game.Shown(day + "has_get_prize") ? 2 : Game.Shown(day + "enable") ? 1 : 0;
    }

    [Fact]
    public void TheLoginPrizeOfTheDayIsTakenFromTheServerAndRememberedForTheDayAndANonVipIsOfferedTheRecharge()
    {
        // A non-VIP user; 5000 grants 4000 gold and 400 score for day 1, ending at 504000.
        using (var server = Hall(",\"5000\":[{\"code\":1,\"result\":{\"gold\":4000,\"score\":400,\"days\":1},\"user\":{\"gold\":504000}}]"))
        {
            OpenLoginPrizes();
            Assert.Equal(new[] { 1, 0, 0, 0, 0, 0 }, Enumerable.Range(0, 6).Select(Day));
            Assert.Equal("[6c0d00]+金币[-][fff100]4000[-]", Game.Text(Days + "day0/gold_coins"));
            Assert.True(Game.Shown(Days + "get_prize"));
            Assert.True(Game.Shown(Days + "become_vip"));
            Assert.False(Game.Shown(Days + "get_vip_prize"));

            Player.Click(Days + "get_prize");
            Game.Until(() => Game.Shown(Days + "come_tomorrow"), "the prize taken");
            Game.SameJson("{'uid':1001}", Game.Sent(server, 5000));
            Assert.False(Game.Shown(Days + "get_prize"));
            Assert.Equal(2, Day(0));
            Assert.Equal("领取奖励成功\r\n您获得[fff100][金币+4000][积分+400][-]", Game.Tip);
            Assert.Equal("504,000", Game.Text(GoldLabel));

            Player.Click(Days + "btnClose");
            OpenLoginPrizes();
            // The taken state outlasts closing the screen, which reopens on come_tomorrow.
            Assert.True(Game.Shown(Days + "come_tomorrow"));
            Player.Click(Days + "become_vip");
            Assert.True(Game.Shown("UIRoot/recharge/recharge_widget"));
            Assert.False(Game.Shown("UIRoot/login_prizes"));
        }
    }

    [Fact]
    public void AVipsPrizeStaysToTakeAfterTheDaysPrizeIsTakenAndTheScreenReopened()
    {
        // The VIP takes the day's prize first; after reopening, the VIP prize is still enabled and
        // taking it sends 5001.
        using (var server = HallAs(VipUser, ",\"5000\":[{\"code\":1,\"result\":{\"gold\":4000,\"score\":400,\"days\":1}}],\"5001\":[{\"code\":1}]"))
        {
            OpenLoginPrizes();
            Player.Click(Days + "get_prize");
            Game.Until(() => Game.Shown(Days + "come_tomorrow"), "the prize taken");
            Player.Click(Days + "btnClose");
            OpenLoginPrizes();
            Assert.True(Game.Shown(Days + "come_tomorrow"));
            Assert.True(Game.Enabled(Days + "get_vip_prize"));
            Player.Click(Days + "get_vip_prize");
            Game.SameJson("{'uid':1001}", Game.Sent(server, 5001));
            Game.Until(() => !Game.Enabled(Days + "get_vip_prize"), "the VIP prize taken");
        }
    }

    [Fact]
    public void AVipsPrizeTakenFirstLeavesTheFirstDaysPrizeToTakeWhenTheScreenReopens()
    {
        using (var server = HallAs(VipUser, ",\"5001\":[{\"code\":1}]"))
        {
            OpenLoginPrizes();
            Player.Click(Days + "get_vip_prize");
            Game.Until(() => !Game.Enabled(Days + "get_vip_prize"), "the VIP prize taken");
            Player.Click(Days + "btnClose");
            OpenLoginPrizes();
            // Taking only the VIP prize leaves day 0 still to take.
            Assert.Equal(new[] { 1, 0, 0, 0, 0, 0 }, Enumerable.Range(0, 6).Select(Day));
        }
    }

    [Fact]
    public void AVipsLoginPrizeRefusedAsTakenTurnsItsButtonOffAndOtherRefusalsSayTheTakingFailed()
    {
        // -200 on 5001 is the taken-today refusal that turns its button off; -2 on 5000 brings a
        // generic failure and keeps get_prize.
        using (var server = HallAs(VipUser, ",\"5001\":[{\"code\":-200}],\"5000\":[{\"code\":-2}]"))
        {
            OpenLoginPrizes();
            // A VIP sees the VIP prize of 3万 gold and no offer to become one.
            Assert.Equal("+金币3万", Game.Text(Days + "vip_prize/gold_coins"));
            Assert.True(Game.Enabled(Days + "get_vip_prize"));
            Assert.False(Game.Shown(Days + "become_vip"));

            Player.Click(Days + "get_vip_prize");
            Game.Until(() => !Game.Enabled(Days + "get_vip_prize"), "the VIP prize refused");
            Game.SameJson("{'uid':1001}", Game.Sent(server, 5001));
            Assert.Equal("你今天己经领取过奖励了，请明天再来!", Game.Tip);

            Game.TipGone();
            Player.Click(Days + "get_prize");
            Game.UntilTip("操作失败,请重试!");
            Assert.True(Game.Shown(Days + "get_prize"));
        }
    }

    // ---- sign-in ----

    const string SignIn = "UIRoot/sign_in_widget/";

    /// <summary>The sign-in prizes of days 1 to 7: gold 1000 x day, day 7 a driver.</summary>
    static string[] SignInPrizes()
    {
        // Days 1 to 6 are type 1 with {0}000, so day 2 gives 2000; day 7 is type 3 with value 1,
        // and the driver row supplies the name shown on that special prize.
        return Enumerable.Range(1, 6).Select(d => string.Format("insert into prize values({0},1,{0}000)", d))
            .Concat(new[] { "insert into prize values(7,3,1)", Driver }).ToArray();
    }

    [Fact]
    public void TheDaysFirstHallShowsTheSignInScreenWhichTakesTheDaysPrizeByItself()
    {
        // Right after login the sign-in screen is up without its close button and sends 5202 by
        // itself; the reply's days 3 and gold 3000 set the streak, the day-3 flag and the 503,000
        // label, and only then does close appear.
        using (var server = Hall(",\"5202\":[{\"code\":1,\"results\":{\"gold\":3000,\"days\":3},\"user\":{\"gold\":503000}}]", SignInPrizes()))
        {
            Assert.True(Game.Shown("UIRoot/sign_in_widget"));
            Assert.False(Game.Shown(SignIn + "widget/close"));
            Assert.Equal("第2天", Game.Text(SignIn + "normal_prize/day2/labDay"));
            Assert.Equal("2000", Game.Text(SignIn + "normal_prize/day2/labGold"));
            Assert.Contains("Bolt", Game.Text(SignIn + "specify_prize/day1/labGold"));

            Game.Until(() => Game.Text(SignIn + "labSignIn") == "连续签到3天", "the day's prize");
            Game.SameJson("{'uid':1001}", Game.Sent(server, 5202));
            Assert.Equal("领取奖励成功，获得金币+3000", Game.Tip);
            Assert.True(Game.Shown(SignIn + "normal_prize/day3/imgFlag"));
            Assert.True(Game.Shown(SignIn + "widget/close"));
            Assert.Equal("503,000", Game.Text(GoldLabel));

            Tap(SignIn + "widget/close");
            Assert.False(Game.Shown("UIRoot/sign_in_widget"));
        }
    }

    [Fact]
    public void ASignInTheServerRefusesSaysWhyAndTheSignInButtonReopensItWithTheDaysAndTheVipRewards()
    {
        const string Refused = "3天内玩牌局数低于20局，无法领取登录奖励";
        // SignInData(0, 1, 2) gives a two-day streak; every 5202 is refused with -220, and 5203
        // answers the VIP screen.
        using (var server = Hall(SignInData(0, 1, 2) + ",\"5202\":[{\"code\":-220}],\"5203\":[{\"code\":1,\"result\":{}}]", SignInPrizes()))
        {
            Game.UntilTip(Refused); // the day's first show tries by itself
            Game.Until(() => LoginPrizeInfo.getInstance().m_nTimes == 2, "the sign-in data");
            Tap(SignIn + "widget/close");
            Game.TipGone();

            HallButton("bottom/btnSignIn");
            Assert.True(Game.Shown(SignIn + "widget/close"));
            Assert.Equal("连续签到2天", Game.Text(SignIn + "labSignIn"));
            // Day 3, the next one after a two-day streak, retries 5202 and is refused again, so it
            // gets no flag; day 4 sends nothing, leaving two 5202 messages.
            Tap(SignIn + "normal_prize/day3");
            Game.UntilTip(Refused);
            Game.SameJson("{'uid':1001}", Game.Sent(server, 5202, 2));
            Assert.False(Game.Shown(SignIn + "normal_prize/day3/imgFlag"));

            Tap(SignIn + "normal_prize/day4");
            Player.Wait(1);
            Assert.Equal(2, server.Received(5202).Length);

            Tap(SignIn + "btnVipPrize");
            Assert.True(Game.Shown("UIRoot/vip_reward_widget"));
            Game.Sent(server, 5203);
        }
    }

    // ---- activities and advance ----

    [Fact]
    public void TheNoticesAfterTheSignInShowTheRechargeActivityWhichOpensRecharge()
    {
        const string Grid = "UIRoot/notice_widget/activityGrid";
        // A code-1 5202 lets the sign-in screen close; closing it brings the notices, whose single
        // activity leads to recharge and closes the notice widget.
        using (var server = Hall(",\"5202\":[{\"code\":1}]"))
        {
            Game.Until(() => Game.Shown(SignIn + "widget/close"), "the day's sign-in");
            Tap(SignIn + "widget/close");
            Game.Until(() => Player.Find(Grid).transform.childCount == 1, "the activity");
            Transform item = Player.Find(Grid).transform.GetChild(0);
            Assert.Equal("充值有礼，海量黄钻疯狂送", Game.Text(item, "labDesc"));
            Assert.Equal("[b]立即充值[-]", Game.Text(item, "labExcute"));
            Game.Click(item.Find("btnExcute"));
            Assert.True(Game.Shown("UIRoot/recharge/recharge_widget"));
            Assert.False(Game.Shown("UIRoot/notice_widget"));
        }
    }

    [Fact]
    public void TheAdvanceScreenLeavesTheRoomAndEntersTheMiddleRoomOnceTheServerLetsThePlayerOut()
    {
        // The 10001 reply has code 1 and the user's uuid 1001.
        using (var server = Hall(",\"10001\":[{\"code\":1,\"uuid\":1001}]"))
        {
            HallButton("left/btnAdvance");
            Tap("UIRoot/AdvanceWidget/btnStartGame");
            // Start sends 10000 with roomtype 4; the server records a single 10001 and the advance
            // screen closes.
            Game.SameJson("{'roomtype':4}", Game.Sent(server, 10000));
            Assert.Single(server.Received(10001));
            Assert.False(Game.Shown("UIRoot/AdvanceWidget"));

            HallButton("left/btnAdvance");
            // Tapping mash closes the screen as well.
            Tap("UIRoot/AdvanceWidget/mash");
            Assert.False(Game.Shown("UIRoot/AdvanceWidget"));
        }
    }
}
