/*
 * Drives the game client end to end against a scripted server, one xUnit fact per player-visible
 * behavior: the hall, room entry and refusal, a dealt hand with its betting tools, the win window,
 * the crystal match, the lottery, shops, props, gifts and chat. Each fact builds a reply script
 * with Replies, where cids map to JSON reply arrays, so that a reply array can also push extra
 * "cid"/"data" messages. It then taps UI paths through Player, waits with Game.Until, and checks
 * the labels and the requests the server received. The helpers chain Replies, Enter or EnterMatch,
 * Deal and Seated, so a fact begins from whichever state it needs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameRoomTests
{
    /// <summary>
    /// Path prefix of the game scene's play context; almost every in-room label, seat and tool path
    /// below is built on it.
    /// </summary>
    const string Ctx = "UIRoot/playCtx/";
    /// <summary>
    /// Alice is the logged-in user at seat index 0 with 123456 gold, which the seats show as
    /// "123,456"; Bob sits at index 1.
    /// </summary>
    const string Alice = """{"uid":1001,"idx":0,"nickname":"Alice","color":"ffffff","gold":123456,"sex":1}""";
    const string Bob = """{"uid":2002,"idx":1,"nickname":"Bob","color":"ffffff","gold":50000,"sex":0}""";
    /// <summary>
    /// The playing forms are the lobby players after the 100 admission of Start: 123456 - 100 =
    /// 123356 for Alice and 50000 - 100 = 49900 for Bob, each with 100 bet.
    /// </summary>
    const string AlicePlaying = """{"uid":1001,"idx":0,"nickname":"Alice","color":"ffffff","gold":123356,"sex":1,"playing":true,"bets":100}""";
    const string BobPlaying = """{"uid":2002,"idx":1,"nickname":"Bob","color":"ffffff","gold":49900,"sex":0,"playing":true,"bets":100}""";

    /// <summary>The server's replies: login, room entry, room info and the crystal match open, with the test's own cids over them.</summary>
    static string Replies(params (int cid, string replies)[] own)
    {
        // Default replies: 10000 (room entry) succeeds, 10012 seats the five-seat room 4, and
        // 10017 answers code 1, which EnterMatch needs to see the crystal match as open.
        var all = new Dictionary<int, string> { [10000] = """[{"code":1}]""", [10012] = Room(4), [10017] = """[{"code":1}]""" };
        // The test's own pairs overwrite the defaults by cid, so a test can, for example, swap
        // 10012 for Room(1) or make 10000 refuse the entry.
        foreach (var (cid, replies) in own) all[cid] = replies;
        // The login reply lists rooms 3 and 4 with their minimum limits; the refused-entry test
        // expects room 4's "2万" to reappear in its recharge offer. The dictionary is flattened
        // into "cid":reply pairs for Game.Login.
        return Game.Login("""{"uid":1001,"nickname":"Alice","gold":123456,"sex":1,"rooms":[{"id":3,"minlimit":"1千"},{"id":4,"minlimit":"2万"}]}""",
            string.Join(",", all.Select(p => "\"" + p.Key + "\":" + p.Value)));
    }

    /// <summary>The room entered (10012): the seated players, then empty seats up to five.</summary>
    static string Room(int roomId, string users = Alice + "," + Bob, int empty = 3)
    {
        // Seats are padded with "{}" after the given users, so 2 users plus 3 empty gives the five
        // seats; callers passing three users pass empty 2 to keep five. The grid 7 and roomid
        // placed here come back in the 10014 change-table request.
        return "[{\"code\":1,\"roomid\":" + roomId + ",\"grid\":7,\"curBetsMoneyIdx\":0,\"bets\":[100,200,500,1000,2000],\"playing\":false,"
            + "\"nickname\":\"Alice\",\"color\":\"ffffff\",\"driver\":0,\"users\":[" + users + string.Concat(Enumerable.Repeat(",{}", empty)) + "]}]";
    }

    /// <summary>A hand starts (10013): the two players, the pot, whose turn and which round.</summary>
    static string Start(int round = 1, int times = 15, int match = 0, string other = BobPlaying, int empty = 3)
    {
        // A 10013 push: totalBets 200 is the two 100 admissions, curBetsUserIdx 0 makes it Alice's
        // turn, mr marks a match hand, and round 2 is what enables compare. The users array pads
        // with "{}" the same way as Room.
        return "{\"cid\":10013,\"data\":{\"code\":1,\"mr\":" + match + ",\"totalBets\":200,\"lastWinIdx\":0,\"admission\":100,\"curBetsUserIdx\":0,\"round\":" + round
            + ",\"times\":" + times + ",\"curBetsMoneyIdx\":0,\"users\":[" + AlicePlaying + "," + other + string.Concat(Enumerable.Repeat(",{}", empty)) + "]}}";
    }

    /// <summary>
    /// Reply to the ready request (10002): taken, for uuid 1001. Tests put it before a Start push,
    /// so the hand begins as soon as ready is tapped.
    /// </summary>
    const string Ready = """{"code":1,"uuid":1001}""";

    /// <summary>
    /// Path prefix of the hall's room buttons, the ticket button included.
    /// </summary>
    const string Rooms = "UIRoot/_UIContainer/rooms/";

    /// <summary>Login, the hall, a tap on the middle rooms, then on room 4: the game scene with its seats.</summary>
    static void Enter(Server server)
    {
        // Game.Hall logs in with the server's script and brings up the hall before any room button
        // can be tapped.
        Game.Hall(server);
        EnterFromHall();
    }

    static void EnterFromHall()
    {
        // room_adv opens the room list on its middle level, where btn_4 asks for room 4, sent as
        // {"roomtype":4} on 10000.
        Player.Click(Rooms + "room_adv");
        Player.Click("UIRoot/room_widget/bg/midLevel/btn_4");
        // Entry is only done once the seats are filled from the 10012 reply, so every caller
        // returns with the table shown.
        Seated();
    }

    /// <summary>
    /// Bob's name at seat 1, wrapped in his color markup, is the sign that the 10012 reply has been
    /// applied; Room's default and every override used with Seated keep Bob at index 1.
    /// </summary>
    static void Seated() { Game.Until(() => Game.Text(Ctx + "users/user1/lbl_name") == "[ffffff]Bob[-]", "the seats"); }

    /// <summary>Login, the hall, the backpack's drivers tab, its crystal match (open once 10017 says so), then its play button.</summary>
    static void EnterMatch(Server server)
    {
        Game.Hall(server);
        // The crystal match is reached through the backpack's drivers tab rather than through the
        // hall's room buttons.
        Game.BagTab("drivers");
        Player.Click("UIRoot/backpack_widget/list_right/drivers/btnCrystal");
        // The play button only enables after the default 10017 reply marks the match open, so
        // waiting here keeps the click from landing on a disabled button.
        Game.Until(() => Game.Enabled("UIRoot/CrystalWidget/btnPlay"), "the open match");
        Assert.Equal("**活动已开启，请点击参赛报名**", Game.Text("UIRoot/CrystalWidget/labSubTitle"));
        Player.Click("UIRoot/CrystalWidget/btnPlay");
        Seated();
        // The match asks 10000 for roomtype 1; tests that enter the match override 10012 with
        // Room(1) to match it.
        Assert.Equal("{\"roomtype\":1}", Assert.Single(server.Received(10000)));
    }

    /// <summary>Enters (a room of the middle ones unless told otherwise), taps ready and waits until the cards are dealt and the play tools show.</summary>
    static void Deal(Server server, System.Action<Server> enter = null)
    {
        (enter ?? Enter)(server);
        // Ready sends 10002; the test's 10002 reply then pushes the 10013 start, and the follow
        // button showing marks the dealt hand.
        Player.Click(Ctx + "playTool/holdBtn/ready");
        Game.Until(() => Game.Shown(Ctx + "playTool/playBtn/follow"), "the dealt hand");
    }

    /// <summary>
    /// Checks the entry request and the seats built from the default Room(4): thousands separators
    /// on the coins, an empty "{}" seat hidden, and the ready button offered.
    /// </summary>
    [Fact]
    public void ATapOnARoomEntersItAndTheGameSceneSeatsThePlayersOfTheReply()
    {
        using (var server = new Server(Replies()))
        {
            Enter(server);
            Assert.Equal("{\"roomtype\":4}", Assert.Single(server.Received(10000)));
            Assert.Single(server.Received(10012));
            Assert.Equal("123,456", Game.Text(Ctx + "users/user0/lbl_coin"));
            Assert.Equal("50,000", Game.Text(Ctx + "users/user1/lbl_coin"));
            Assert.False(Game.Shown(Ctx + "users/user2"));
            Assert.True(Game.Shown(Ctx + "playTool/holdBtn/ready"));
        }
    }

    /// <summary>
    /// Entry refusals: code -99 turns into a recharge offer naming room 4's minimum from the login
    /// reply, and its cancel button is a quick start.
    /// </summary>
    [Fact]
    public void RefusedEntriesStayInTheHallAndSayWhy()
    {
        // 10000 answers -99, so the tap on room 4 never leaves the hall.
        using (var server = new Server(Replies((10000, """[{"code":-99,"roomtype":4}]"""))))
        {
            Game.Hall(server);
            Player.Click(Rooms + "room_adv");
            Player.Click("UIRoot/room_widget/bg/midLevel/btn_4");
            Game.Until(() => Game.Text("islandRoot/islandTexture/rechargeConfirmWidget/widget/content")?.Length > 0, "the recharge offer");
            Assert.Equal("你的金币不足该场最低限制2万", Game.Text("islandRoot/islandTexture/rechargeConfirmWidget/widget/content"));
            Assert.Equal("[b]快速开始[-]", Game.Text("islandRoot/islandTexture/rechargeConfirmWidget/widget/cancle/text"));

            // The script is swapped before the quick start so that its second 10000 request meets
            // -95, whose param 500000 is expected back as "50万" in the confirm text.
            server.SetReplies(Replies((10000, """[{"code":-95,"param":"500000"}]""")));
            Player.Click("islandRoot/islandTexture/rechargeConfirmWidget/widget/cancle");
            Game.Until(() => Game.Text("UIRoot/ConfirmWidget/panel/widget/content")?.Length > 0, "the too-rich query");
            // The quick start asks for roomtype 0, unlike the tap on room 4.
            Assert.Equal("{\"roomtype\":0}", Game.Sent(server, 10000, 2));
            Assert.Contains("超出入场限制50万", Game.Text("UIRoot/ConfirmWidget/panel/widget/content"));
            // After a second the client must still be in the hall: neither refusal loads the game
            // scene.
            Player.Wait(1);
            Assert.Equal("hall", Application.loadedLevelName);
        }
    }

    /// <summary>
    /// The 5101 reply's per-room counts go into four zero-padded digit labels on the hall's room
    /// buttons and into the room list's per-room labels.
    /// </summary>
    [Fact]
    public void TheOnlineCountsReachTheHallsRoomButtons()
    {
        // Room 6 has 2000 players, which is expected as "2000人在玩" on btn_6 of the regal level
        // below.
        string rooms = """[{"code":1,"rooms":[{"id":2,"c":1},{"id":3,"c":12},{"id":4,"c":5},{"id":5,"c":7},{"id":6,"c":2000}],"ticket":3}]""";
        using (var server = new Server(Replies((5101, rooms))))
        {
            Game.Hall(server);
            string primary = "UIRoot/_UIContainer/rooms/room_primary/onlinePeople/";
            // labNum4 is the last digit of the four, so waiting for "2" waits for the count "0012"
            // to have arrived.
            Game.Until(() => Game.Text(primary + "labNum4") == "2", "the primary room's count");
            Assert.Equal("0012", string.Concat(Enumerable.Range(1, 4).Select(i => Game.Text(primary + "labNum" + i))));
            string adv = "UIRoot/_UIContainer/rooms/room_adv/onlinePeople/";
            Assert.Equal("0013", string.Concat(Enumerable.Range(1, 4).Select(i => Game.Text(adv + "labNum" + i))));
            // The hall asks for the counts of rooms 1 to 8 in one request.
            Assert.Equal("{\"rids\":\"1,2,3,4,5,6,7,8\"}", Game.Sent(server, 5101));

            // The regal button opens the same room widget on its high level, hiding the middle
            // level.
            Player.Click(Rooms + "room_regal");
            Assert.Equal("2000人在玩", Game.Text("UIRoot/room_widget/bg/higLevel/btn_6/playUserlbl"));
            Assert.Equal("[b]富豪场[-]", Game.Text("UIRoot/room_widget/winTitle"));
            Assert.False(Game.Shown("UIRoot/room_widget/bg/midLevel"));
            Player.Click("UIRoot/room_widget/btnClose");
            Assert.False(Game.Shown("UIRoot/room_widget"));
        }
    }

    /// <summary>The answer to giving up (10005): taken, then the hand's end (10008) where Bob wins.</summary>
    const string GivenUp = """[{"code":1,"uuid":1001},{"cid":10008,"data":{"code":1,"win":2002,"wg":50300,"win_cid":10005,"uuid":1001,"expGold":0,"users":[""" +
        """{"uuid":2002,"nickname":"Bob","bets":200,"cards":[1,2,3]},{"uuid":1001,"nickname":"Alice","bets":-200,"cards":[10,20,30]}]}}]""";

    /// <summary>
    /// Walks one hand: follow, raise through the chip box, give up, then the win window built from
    /// the 10008 push inside the GivenUp reply.
    /// </summary>
    [Fact]
    public void AHandIsDealtThePlayerFollowsRaisesAndGivesUpAndTheWinWindowShowsTheWinner()
    {
        // Reply to a 10010 bet: 100 more gold leaves g = 123356 - 100 = 123256, which becomes
        // Alice's coin label, and the turn stays with her.
        string bet = """[{"code":1,"uuid":1001,"gold":100,"g":123256,"curBetsMoneyIdx":0,"curBetsUserIdx":0,"round":1,"times":15}]""";
        using (var server = new Server(Replies((10002, "[" + Ready + "," + Start() + "]"), (10010, bet), (10005, GivenUp))))
        {
            Deal(server);
            Assert.Single(server.Received(10002));
            Assert.False(Game.Shown(Ctx + "users/user1/head/winAnim"));
            // The pot starts at the 10013 totalBets of 200; compare stays disabled because Start
            // defaults to round 1.
            Assert.Equal("200", Game.Text(Ctx + "scoreMgr/lbl_total"));
            Assert.False(Game.Enabled(Ctx + "playTool/playBtn/compare"));

            Player.Click(Ctx + "playTool/playBtn/follow");
            // Alice's bets label goes from the 100 admission to 200 after following 100, and the
            // pot from 200 to 300.
            Game.Until(() => Game.Text(Ctx + "users/user0/lbl_use_coin") == "200", "the bet");
            // Following sends the current money index, 0, taken from curBetsMoneyIdx.
            Assert.Equal("{\"idx\":0}", Game.Sent(server, 10010));
            Assert.Equal("300", Game.Text(Ctx + "scoreMgr/lbl_total"));
            Assert.Equal("123,256", Game.Text(Ctx + "users/user0/lbl_coin"));

            // Add opens the chip box; its btn_2 sends money index 2 as the second 10010 request.
            Player.Click(Ctx + "playTool/playBtn/add");
            Assert.True(Game.Shown(Ctx + "playTool/betBox"));
            Player.Click(Ctx + "playTool/betBox/btn_2");
            Assert.Equal("{\"idx\":2}", Game.Sent(server, 10010, 2));

            // GivenUp answers 10005 and pushes 10008 with Bob as winner and his gold (wg) 50300.
            Player.Click(Ctx + "playTool/playBtn/giveup");
            Game.Until(() => Game.Shown(Ctx + "winWindowMgr"), "the win window");
            Assert.Single(server.Received(10005));
            Assert.Equal("Bob", Game.Text(Ctx + "winWindowMgr/users/user0/lbl_name"));
            // The winner's row shows the 200 bets of the 10008 push; Bob's seat coin takes wg, so
            // 50000 becomes "50,300".
            Assert.Equal("+200", Game.Text(Ctx + "winWindowMgr/users/user0/lbl_gold"));
            Assert.Equal("50,300", Game.Text(Ctx + "users/user1/lbl_coin"));
            Assert.True(Game.Shown(Ctx + "winWindowMgr/lose_title"));
            // Only the winner's first card is expected as the card back, while Alice's row shows
            // poker_10 from her first card, 10.
            Assert.Equal("poker_bg", Player.Find(Ctx + "winWindowMgr/users/user0/card_0").GetComponent<UISprite>().spriteName);
            Assert.Equal("poker_10", Player.Find(Ctx + "winWindowMgr/users/user1/card_0").GetComponent<UISprite>().spriteName);
            Assert.True(Game.Shown(Ctx + "users/user1/head/winAnim"));
            Assert.False(Game.Shown(Ctx + "users/user0/head/winAnim"));
            // After the hand the ready button is offered again for the next one.
            Assert.True(Game.Shown(Ctx + "playTool/holdBtn/ready"));
        }
    }

    /// <summary>
    /// Plays four lost hands in a row and tries every button of the win window: again, exit, change
    /// and replace.
    /// </summary>
    [Fact]
    public void AfterAHandTheWinWindowPlaysAgainClosesChangesTheTableAndOffersTheGoldMine()
    {
        // the hall's gold-mine button takes a day from the gold mine each new day: with one day left the mine has run out
        string replies = Replies((10002, "[" + Ready + "," + Start() + "]"), (10005, GivenUp), (10014, Room(4, Alice + "," + Bob.Replace("50000", "60000"))))
            .Replace("\"sex\":1,\"rooms\"", "\"sex\":1,\"days\":1,\"rooms\"");
        // Prefix of the win window's buttons.
        string btns = Ctx + "winWindowMgr/btns/";
        // A lost hand: waits for the deal, gives up, then waits for the win window. Every ready
        // request gets the same Ready + Start reply, so the helper can be repeated.
        void HandLost()
        {
            Game.Until(() => Game.Shown(Ctx + "playTool/playBtn/follow"), "the dealt hand");
            Player.Click(Ctx + "playTool/playBtn/giveup");
            Game.Until(() => Game.Shown(Ctx + "winWindowMgr"), "the win window");
        }
        using (var server = new Server(replies))
        {
            // Deal taps ready for the first hand; the later hands come from again or from tapping
            // ready by hand.
            Deal(server);
            HandLost();
            Assert.True(new[] { "again", "change", "replace", "exit" }.All(b => Game.Shown(btns + b)));
            Player.Click(btns + "again");
            Assert.False(Game.Shown(Ctx + "winWindowMgr"));
            // Again hides the window and must send a second ready request (10002), which deals the
            // next hand.
            Game.Sent(server, 10002, 2);

            HandLost();
            Player.Click(btns + "exit");
            Assert.False(Game.Shown(Ctx + "winWindowMgr"));
            // Exit only closes the window here; the game scene stays loaded, so ready has to be
            // tapped by hand.
            Assert.Equal("game", Application.loadedLevelName);

            Player.Click(Ctx + "playTool/holdBtn/ready");
            HandLost();
            Player.Click(btns + "change");
            // Change asks 10014 for a new table, whose reply seats Bob with 60000 gold; "60,000"
            // on seat 1 proves the new table.
            Game.Until(() => Game.Text(Ctx + "users/user1/lbl_coin") == "60,000", "the new table");
            Game.SameJson("{'grid':7,'roomid':4}", Assert.Single(server.Received(10014)));
            Assert.False(Game.Shown(Ctx + "winWindowMgr"));

            Player.Click(Ctx + "playTool/holdBtn/ready");
            HandLost();
            // No leave request (10001) has been sent yet, so the one after replace comes from that
            // button.
            Assert.Empty(server.Received(10001));
            Player.Click(btns + "replace");
            // Replace leaves the room and shows the gold mine widget in the hall, with the login's
            // "days":1 set above.
            Game.Until(() => Game.Shown("UIRoot/goldmine_widget"), "the gold mine in the hall");
            Game.Sent(server, 10001);
        }
    }

    /// <summary>
    /// Auto-follow, once switched on, waits for the player's turn and then follows by itself.
    /// </summary>
    [Fact]
    public void AutoFollowFollowsWhenThePlayersTurnComes()
    {
        // Same start, but with Bob to play first, so the auto-follow must not bet yet.
        string bobFirst = Start().Replace("\"curBetsUserIdx\":0", "\"curBetsUserIdx\":1");
        // The look reply also pushes Bob's 10010 bet, whose curBetsUserIdx 0 hands the turn to
        // Alice.
        string look = """[{"code":1,"uuid":1001,"cards":[12,25,38]},""" +
            """{"cid":10010,"data":{"code":1,"uuid":2002,"gold":100,"g":49800,"curBetsMoneyIdx":0,"curBetsUserIdx":0,"round":1,"times":15}}]""";
        // Alice's auto bet of 200 leaves 123156 and raises her bets label to 100 admission + 200 =
        // 300.
        string bet = """[{"code":1,"uuid":1001,"gold":200,"g":123156,"curBetsMoneyIdx":0,"curBetsUserIdx":1,"round":1,"times":15}]""";
        using (var server = new Server(Replies((10002, "[" + Ready + "," + bobFirst + "]"), (10003, look), (10010, bet))))
        {
            Deal(server);
            UISprite auto = Player.Find(Ctx + "autoBetsBtn").GetComponent<UISprite>();
            Assert.Equal("auto_close", auto.spriteName);
            // The button toggles its sprite from auto_close to auto_open.
            Player.Click(Ctx + "autoBetsBtn");
            Assert.Equal("auto_open", auto.spriteName);
            Assert.Empty(server.Received(10010)); // Bob's turn

            Player.Click(Ctx + "playTool/playBtn/look"); // the cards come with Bob's bet, which turns to Alice
            // With the turn on Alice, auto-follow sends money index 0 without any tap on follow.
            Assert.Equal("{\"idx\":0}", Game.Sent(server, 10010));
            Game.Until(() => Game.Text(Ctx + "users/user0/lbl_use_coin") == "300", "the bet");
            // Exactly one 10010 request: the auto-follow bets once for the turn.
            Assert.Single(server.Received(10010));
        }
    }

    /// <summary>
    /// The settings panel opens from the head tool and closes from its own button.
    /// </summary>
    [Fact]
    public void TheGamesSettingsOpenFromTheTopAndClose()
    {
        using (var server = new Server(Replies()))
        {
            Enter(server);
            Player.Click(Ctx + "headTool/btnSetting");
            Assert.True(Game.Shown(Ctx + "settingMgr"));
            Player.Click(Ctx + "settingMgr/btnClose");
            Assert.False(Game.Shown(Ctx + "settingMgr"));
        }
    }

    /// <summary>
    /// The chip box is hidden until add is tapped, closing it sends nothing, and a chip tap sends
    /// its index and closes it.
    /// </summary>
    [Fact]
    public void TheChipsShowOnlyAfterAddAndTheirBoxClosesWithOrWithoutABet()
    {
        // Bet reply for money index 3, so the next money index on the reply is 3 as well.
        string bet = """[{"code":1,"uuid":1001,"gold":1000,"g":122356,"curBetsMoneyIdx":3,"curBetsUserIdx":1,"round":1,"times":15}]""";
        using (var server = new Server(Replies((10002, "[" + Ready + "," + Start() + "]"), (10010, bet))))
        {
            Deal(server);
            Assert.False(Game.Shown(Ctx + "playTool/betBox/btn_3"));
            Player.Click(Ctx + "playTool/playBtn/add");
            Assert.True(Game.Shown(Ctx + "playTool/betBox/btn_3"));
            // btn_3 is index 3 of the room's bets [100,200,500,1000,2000], hence 1000 and the
            // chip_1000 sprite.
            Assert.Equal("chip_1000", Player.Find(Ctx + "playTool/betBox/btn_3").GetComponent<UISprite>().spriteName);
            Player.Click(Ctx + "playTool/betBox/close");
            Assert.False(Game.Shown(Ctx + "playTool/betBox"));
            Assert.Empty(server.Received(10010));

            Player.Click(Ctx + "playTool/playBtn/add");
            Player.Click(Ctx + "playTool/betBox/btn_3");
            // A chip tap sends its own index, here 3.
            Assert.Equal("{\"idx\":3}", Game.Sent(server, 10010));
            Assert.False(Game.Shown(Ctx + "playTool/betBox/btn_3"));
        }
    }

    /// <summary>
    /// Change table in a room, then an all-in in the new table's hand.
    /// </summary>
    [Fact]
    public void ChangingTheRoomSeatsTheNewTableWhereAllInBetsTheWholeGold()
    {
        // Carl takes Bob's seat index 1, so a change is seen when seat 1 reads Carl.
        string carl = """{"uid":3003,"idx":1,"nickname":"Carl","color":"ffffff","gold":80000,"sex":0}""";
        string carlPlaying = """{"uid":3003,"idx":1,"nickname":"Carl","color":"ffffff","gold":79900,"sex":0,"playing":true,"bets":100}""";
        // All-in reply: Alice bets all her 123356 and is left with g 0.
        string allIn = """[{"code":1,"uuid":1001,"gold":123356,"g":0,"curBetsMoneyIdx":0,"curBetsUserIdx":1,"round":1,"times":15}]""";
        using (var server = new Server(Replies((10014, Room(4, Alice + "," + carl)),
            (10002, "[" + Ready + "," + Start(other: carlPlaying) + "]"), (10011, allIn))))
        {
            Enter(server);
            // Change is only enabled some time after entry, so the test waits before tapping it.
            Game.Until(() => Game.Enabled(Ctx + "playTool/holdBtn/change"), "the change button");
            Player.Click(Ctx + "playTool/holdBtn/change");
            Game.Until(() => Game.Text(Ctx + "users/user1/lbl_name") == "[ffffff]Carl[-]", "the new table");
            // The change request carries the grid 7 and roomid 4 of the room entered.
            Game.SameJson("{'grid':7,'roomid':4}", Assert.Single(server.Received(10014)));
            Assert.Equal("80,000", Game.Text(Ctx + "users/user1/lbl_coin"));

            Player.Click(Ctx + "playTool/holdBtn/ready");
            Game.Until(() => Game.Shown(Ctx + "playTool/playBtn/follow"), "the dealt hand");
            Player.Click(Ctx + "playTool/playBtn/betsAll");
            // The pot goes from 200 to 200 + 123356 = 123556 with the all-in.
            Game.Until(() => Game.Text(Ctx + "scoreMgr/lbl_total") == "123,556", "the pot with the all-in");
            // All-in (betsAll) sends 10011 with an empty body.
            Assert.Equal("{}", Game.Sent(server, 10011));
            Assert.Equal("0", Game.Text(Ctx + "users/user0/lbl_coin"));
        }
    }

    /// <summary>
    /// Leaving asks for confirmation: cancel keeps the scene, quit sends 10001 and loads the hall.
    /// </summary>
    [Fact]
    public void LeavingTheRoomTellsTheServerAndReturnsToTheHall()
    {
        // The 1100 reply pushes a 5201 sign-in record, which lights the hall's sign-in button.
        using (var server = new Server(Replies((1100, "[{'code':1},{'cid':5201,'data':{'code':1,'days':2,'flag':0,'time':'2026-12-10'}}]"))))
        {
            Game.Hall(server);
            // The hall must have taken the sign-in info before entering, so that asking again on
            // return can be checked.
            Game.Until(() => Game.Lit("btnSignIn"), "the sign-in info of 2026-12-10");
            EnterFromHall();
            Player.Click(Ctx + "headTool/btnExit");
            Assert.True(Game.Shown("UIRoot/confirmQuitWidget/panel"));
            Player.Click("UIRoot/confirmQuitWidget/panel/widget/cancel");
            // Cancel sends no leave request and keeps the game scene.
            Assert.Empty(server.Received(10001));
            Assert.Equal("game", Application.loadedLevelName);

            Player.Click(Ctx + "headTool/btnExit");
            Player.Click("UIRoot/confirmQuitWidget/panel/widget/quit");
            Game.Until(() => Application.loadedLevelName == "hall", "the hall");
            Game.Sent(server, 10001);
            Game.Sent(server, 5201); // the day of the sign-in info has passed: the hall asks for it again
        }
    }

    /// <summary>
    /// A player with zero gold in the primary room is offered a recharge whose order goes to the
    /// platform's pay callback.
    /// </summary>
    [Fact]
    public void ABrokePlayerInThePrimaryRoomIsOfferedAPhoneRechargeThatThePlatformLeavesUnpaid()
    {
        string broke = """{"uid":1001,"idx":0,"nickname":"Alice","color":"ffffff","gold":0,"sex":1}""";
        // Alice enters room 3 with 0 gold and the ready request answers -99, which opens the
        // no-gold window with the bankrupt text.
        using (var server = new Server(Replies((10012, Room(3, broke + "," + Bob)), (10002, """[{"code":-99}]"""),
            (1003, """[{"code":1,"orderid":"o7","uid":"1001","amount":"10","nature":"1"}]"""))))
        {
            Game.Hall(server);
            // The primary button enters room 3 directly, with no room list, and asks for roomtype
            // 3.
            Player.Click(Rooms + "room_primary");
            Seated();
            Assert.Equal("{\"roomtype\":3}", Game.Sent(server, 10000));
            Player.Click(Ctx + "playTool/holdBtn/ready");
            Game.Until(() => Game.Shown(Ctx + "noGoldMgr"), "the no-gold window");
            Assert.Equal("抱歉,您已经破产了,充值100000金币,打个漂亮的翻身仗!", Game.Text(Ctx + "noGoldMgr/lbl"));
            Player.Wait(0.1f);
            Player.Click(Ctx + "noGoldMgr/btnOk");
            // Tapping ok places a 1003 order of amount 10, nature 1.
            string order = Game.Sent(server, 1003);
            Assert.Contains("\"amount\":10", order);
            Assert.Contains("\"nature\":1", order);
            Game.Until(() => PayCallback.CallbackCenter.Calls.Any(c => c.StartsWith("startPay")), "the payment");
            // The pay call carries the order reply's uid, orderid, amount and nature in that
            // order.
            Assert.Contains("startPay Camera|1001|o7|10|1|", PayCallback.CallbackCenter.Calls);
        }
    }

    /// <summary>
    /// In the match, a gold shortage only shows a tip rather than the no-gold window, and the
    /// waiting label counts the missing players.
    /// </summary>
    [Fact]
    public void InTheCrystalMatchTheGoldShortageIsATipAndThePlayersWaitForTheRest()
    {
        using (var server = new Server(Replies((10012, Room(1)), (10002, """[{"code":-99}]"""))))
        {
            EnterMatch(server);
            // Room(1) seats two players in five seats, so 5 - 2 = 3 players are missing.
            Assert.Equal("还差3人开始比赛", Game.Text(Ctx + "animPerfab(Clone)/waitUser/label"));
            Player.Click(Ctx + "playTool/holdBtn/ready");
            Game.UntilTip("您的金币不足");
            Assert.False(Game.Shown(Ctx + "noGoldMgr"));

            // an all-in refused for the gold has its own tip
            server.SetReplies(Replies((10012, Room(1)), (10002, "[" + Ready + "," + Start(1, 15, 1) + "]"), (10011, """[{"code":-99}]""")));
            // Waits for the first tip to go before the second one is awaited.
            Game.TipGone();
            Player.Click(Ctx + "playTool/holdBtn/ready");
            // The new 10002 reply deals a match hand (mr 1), and the all-in's 10011 then answers
            // -99.
            Game.Until(() => Game.Shown(Ctx + "playTool/playBtn/follow"), "the dealt hand");
            Player.Click(Ctx + "playTool/playBtn/betsAll");
            Game.UntilTip("您的金币不足！这可能是在对方全押后，您进行了消耗金币的操作！");
            Assert.Equal("{}", Game.Sent(server, 10011));
        }
    }

    /// <summary>
    /// Lottery state inside the 5006 replies: nextTime 90 seconds, period 51, pool 60000 and 20000
    /// already bet.
    /// </summary>
    const string TicketInfo = """{"nextTime":90,"period":51,"outcom":0,"totalgold":60000,"ponggold":20000,"betcount":2}""";

    /// <summary>
    /// The hall's lottery screen: the period's pool and countdown, one tap per suit, and a long
    /// press for several tickets.
    /// </summary>
    [Fact]
    public void TheHallsLotteryShowsThePeriodAndATapBuysOneTicketOfThatSuit()
    {
        // Buying one ticket leaves 123456 - 20000 = 103456 gold, which the hall's bottom bar
        // shows.
        string bet = """[{"code":1,"user":{"uid":1001,"gold":103456},"period":51,"model":2,"count":1}]""";
        using (var server = new Server(Replies((5006, "[{\"code\":1,\"reg\":1,\"info\":" + TicketInfo + "}]"), (5005, bet))))
        {
            Game.Hall(server);
            Player.Click(Rooms + "ticket");
            string w = "UIRoot/ticket_widget/";
            Game.Until(() => Game.Text(w + "lbl_poker") == "未开奖", "the lottery");
            // Opening the screen registers for lottery updates with reg 1.
            Assert.Equal("{\"reg\":1}", Game.Sent(server, 5006));
            Assert.Equal("总奖池：[fff100]60000[-]", Game.Text(w + "lbl_total_gold"));
            Assert.Equal("20,000", Game.Text(w + "lbl_bet_gold"));
            Player.Wait(0.1f);
            // The countdown starts from nextTime 90, that is 01：30, and has already dropped to
            // 01：29 or less, hence the "01：2" prefix with its full-width colon.
            Assert.StartsWith("01：2", Game.Text(w + "lbl_time"));

            Player.Click(w + "btns/poker2");
            Game.Until(() => Game.Text(w + "buyLbl/lbl2") == "1次", "the ticket");
            Assert.Contains("\"model\":2", Game.Sent(server, 5005));
            Assert.Equal("您已押注，可重复押注目前您已押注金额20000金币", Game.Text(w + "lbl_bet_state"));
            Assert.Equal("103,456", Game.Text("UIRoot/_UIContainer/bottom/user_info/labGoldCoins"));
            // After betting on suit 2 the other suits are disabled while suit 2 stays open for
            // more bets.
            Assert.False(Game.Enabled(w + "btns/poker1"));
            Assert.True(Game.Enabled(w + "btns/poker2"));

            // A half-second press opens the buy-more widget instead of buying one ticket, so no
            // further 5005 is sent.
            Player.Press(w + "btns/poker2", 0.5f);
            Assert.True(Game.Shown(w + "buy_more_bet_widget"));
            Assert.Single(server.Received(5005));
            Assert.False(Game.Enabled(w + "buy_more_bet_widget/ok"));
            // The count starts where ok is disabled; +10 then -1 leaves 9, which the next 5005
            // sends as count.
            Player.Click(w + "buy_more_bet_widget/btnAdd10");
            Player.Click(w + "buy_more_bet_widget/btnMinus");
            Assert.Equal("9", Game.Input(w + "buy_more_bet_widget/num"));
            Player.Click(w + "buy_more_bet_widget/ok");
            string many = Game.Sent(server, 5005, 2);
            Assert.Contains("\"model\":2", many);
            Assert.Contains("\"count\":9", many);
            Player.Press(w + "btns/poker2", 0.5f);
            // A typed count is sent as it stands, here 25 in the third request.
            Player.Type(w + "buy_more_bet_widget/num", "25");
            Player.Click(w + "buy_more_bet_widget/ok");
            Assert.Contains("\"count\":25", Game.Sent(server, 5005, 3));
        }
    }

    /// <summary>
    /// Lottery records: one row per result period, one card per entry in the period.
    /// </summary>
    [Fact]
    public void TheLotteryRecordsShowEachPeriodsCards()
    {
        // Two periods: the first with one card (cardId 12, cardType 4), the second with two (0 and
        // 9).
        string records = """[{"code":1,"total":2,"results":[[{"cardId":12,"cardType":"4"}],[{"cardId":0,"cardType":"1"},{"cardId":9,"cardType":"2"}]]}]""";
        using (var server = new Server(Replies((10031, records))))
        {
            Game.Hall(server);
            Player.Click(Rooms + "ticket");
            Player.Click("UIRoot/ticket_widget/btnRecords");
            string rows = "UIRoot/ticket_widget/objTicketRecords/lTicketRecordsArray/";
            Game.Until(() => Game.Shown(rows + "period1"), "the records");
            Assert.Equal("{\"uid\":1001}", Game.Sent(server, 10031));
            // Only two periods came back, so no third row is shown.
            Assert.False(Game.Shown(rows + "period2"));
            // The expected labels tie cardId 12 to A, 0 to 2 and 9 to J, and cardType 4 to the
            // poker4 sprite.
            Assert.Equal("A", Game.Text(rows + "period0/TicketItem/card0/labNumber"));
            Assert.Equal("poker4", Player.Find(rows + "period0/TicketItem/card0/sprPoker").GetComponent<UISprite>().spriteName);
            // The first period has one card, so its second card slot stays hidden.
            Assert.False(Game.Shown(rows + "period0/TicketItem/card1"));
            Assert.Equal("2", Game.Text(rows + "period1/TicketItem/card0/labNumber"));
            Assert.Equal("J", Game.Text(rows + "period1/TicketItem/card1/labNumber"));
        }
    }

    /// <summary>
    /// The lottery opened in a room buys through the room's own panel and unregisters when it
    /// closes.
    /// </summary>
    [Fact]
    public void TheLotteryInTheGameBuysThroughTheRoomAndClosesItsScreenAtTheServer()
    {
        string bet = """[{"code":1,"user":{"uid":1001,"gold":103456},"period":51,"model":4,"count":1}]""";
        using (var server = new Server(Replies((5006, "[{\"code\":1,\"reg\":1,\"info\":" + TicketInfo + "}]"), (5005, bet))))
        {
            Enter(server);
            Player.Click(Ctx + "headTool/btnTicket");
            Game.Until(() => Game.Shown(Ctx + "ticketMgr"), "the lottery");
            // The room's panel states the 20000 price per bet before any bet.
            Assert.Equal("请选择一个牌型进行押注，每次押注20000金币", Game.Text(Ctx + "ticketMgr/lbl_bet_state"));
            Player.Wait(0.1f);
            Player.Click(Ctx + "ticketMgr/btns/poker4");
            Game.Until(() => Game.Text(Ctx + "ticketMgr/lbl_my_betsCount") == "1", "the ticket");
            Assert.Contains("\"model\":4", Game.Sent(server, 5005));
            // The bet reply's gold 103456 updates Alice's seat coin, not the hall bar.
            Assert.Equal("103,456", Game.Text(Ctx + "users/user0/lbl_coin"));

            Player.Click(Ctx + "ticketMgr/btnClose");
            // Closing sends reg 0 as the second 5006 request, ending the registration made on
            // opening.
            Assert.Equal("{\"reg\":0}", Game.Sent(server, 5006, 2));
            Assert.False(Game.Shown(Ctx + "ticketMgr"));
        }
    }

    /// <summary>
    /// The situation widget fills its totals and one grid row per hand of the 10030 detail list.
    /// </summary>
    [Fact]
    public void TheSituationWidgetListsThePlayersHands()
    {
        // Two hands: type 10, looked at, and type 9, not looked at; total and gold are strings
        // here.
        string list = """[{"code":1,"results":{"total":"12","gold":"3400","detail":[{"cards":"12,25,38","gold":500,"type":10,"islooked":1},{"cards":"0,14,28","gold":100,"type":9,"islooked":0}]}}]""";
        using (var server = new Server(Replies((10030, list))))
        {
            Enter(server);
            Player.Click(Ctx + "headTool/btnSituation");
            string w = Ctx + "situation_widget/widget/";
            // The gold label waits on "3400" from the reply, which proves the list arrived.
            Game.Until(() => Game.Text(w + "border/Labels/Money_Label") == "金币总数:3400", "the situation");
            Assert.Equal("{\"uid\":1001}", Game.Sent(server, 10030));
            Assert.Equal("12", Game.Text(w + "border/Labels/RoundsplayedCount_Label"));
            Transform grid = Player.Find(w + "list/ctx/Scroll View/Grid").transform;
            // One grid row per detail entry, here 2.
            Assert.Equal(2, grid.childCount);
            Transform first = grid.GetChild(0);
            // Row labels follow each hand's type, and the look flag selects isLook (1) or notLook
            // (0).
            Assert.Equal("豹子", first.Find("Handpatterns").GetComponent<UILabel>().text);
            Assert.Equal("A", first.Find("PokerNumber2").GetComponent<UILabel>().text);
            Assert.Equal("poker2", first.Find("HandPoker2").GetComponent<UISprite>().spriteName);
            Assert.True(first.Find("isLook").gameObject.activeSelf);
            Transform second = grid.GetChild(1);
            Assert.Equal("同花顺", second.Find("Handpatterns").GetComponent<UILabel>().text);
            Assert.Equal("2", second.Find("PokerNumber1").GetComponent<UILabel>().text);
            Assert.True(second.Find("notLook").gameObject.activeSelf);

            Player.Click(w + "btnClose");
            Assert.False(Game.Shown(Ctx + "situation_widget"));
        }
    }

    /// <summary>
    /// The online reward's one-minute countdown carries over between rooms; when it ends the get
    /// button replaces the timer, and 10019 takes the reward.
    /// </summary>
    [Fact]
    public void TheOnlineRewardIsOfferedWhenTheMinuteSavedAcrossRoomsRunsOutAndTakenAtTheServer()
    {
        using (var server = new Server(Replies((10019, """[{"code":1}]"""))))
        {
            Enter(server);
            // 40 of the 60 seconds pass in the first room before leaving.
            Player.Wait(40);
            Player.Click(Ctx + "headTool/btnExit");
            Player.Click("UIRoot/confirmQuitWidget/panel/widget/quit");
            Game.Until(() => Application.loadedLevelName == "hall", "the hall");
            EnterFromHall();
            // About 20 seconds remain after re-entering, minus the time taken, so the timer reads
            // 0:1x.
            Assert.StartsWith("0:1", Game.Text(Ctx + "onlineMgr/timeLbl"));
            Assert.True(Game.Shown(Ctx + "onlineMgr/timingBtn"));
            // The remaining 20 seconds run out, so get replaces the timing button.
            Player.Wait(20);
            Assert.True(Game.Shown(Ctx + "onlineMgr/getBtn"));
            Assert.False(Game.Shown(Ctx + "onlineMgr/timingBtn"));
            Player.Click(Ctx + "onlineMgr/getBtn");
            Game.Until(() => Game.Shown(Ctx + "onlineMgr/timingBtn"), "the reward");
            Assert.Single(server.Received(10019));
            // The reward tip shows 1000 gold, and the timer returns for the next minute.
            Assert.Equal("金币+1000", Game.Tip);
            Assert.False(Game.Shown(Ctx + "onlineMgr/getBtn"));
        }
    }

    /// <summary>
    /// Look reveals the player's cards; a round 2 start enables compare, and its reply marks the
    /// loser's cards.
    /// </summary>
    [Fact]
    public void LookingShowsTheOwnCardsAndFromTheSecondRoundACompareMarksTheLoser()
    {
        string look = """[{"code":1,"uuid":1001,"cards":[12,25,38]}]""";
        // Compare reply: Alice wins against 2002 and bets 200 more, so the pot goes from 200 to
        // 400.
        string compare = """[{"code":1,"uuid":1001,"targetUuid":2002,"gold":200,"g":123156,"win":1001,"lose":2002,"curBetsUserIdx":0,"round":2,"times":15}]""";
        using (var server = new Server(Replies((10002, "[" + Ready + "," + Start(2) + "]"), (10003, look), (10004, compare))))
        {
            Deal(server);
            // Start(2) begins in round 2, where compare becomes available along with the tip.
            Game.Until(() => Game.Enabled(Ctx + "playTool/playBtn/compare"), "the compare button");
            Assert.Equal("可以比牌了", Game.Text(Ctx + "animPerfab(Clone)/tips/label"));

            Player.Click(Ctx + "playTool/playBtn/look");
            // Look disables itself once the cards have arrived.
            Game.Until(() => !Game.Enabled(Ctx + "playTool/playBtn/look"), "the cards");
            Assert.Single(server.Received(10003));
            // The reply's first card, 12, lands on slot card4 and its last, 38, on card0.
            Assert.Equal("poker_12", Player.Find(Ctx + "animPerfab(Clone)/playPoker/card4").GetComponent<UISprite>().spriteName);
            Assert.Equal("poker_38", Player.Find(Ctx + "animPerfab(Clone)/playPoker/card0").GetComponent<UISprite>().spriteName);

            Player.Click(Ctx + "playTool/playBtn/compare");
            Game.Until(() => Game.Shown(Ctx + "animPerfab(Clone)/compare"), "the compare");
            // The request names the target as "targetuuid" in lower case, while the reply uses
            // targetUuid.
            Assert.Contains("\"targetuuid\":2002", Game.Sent(server, 10004));
            Assert.Equal("[ffffff]Alice[-] VS [ffffff]Bob[-]", Game.Text(Ctx + "animPerfab(Clone)/compare/label"));
            // The loser's seat card sprite changes to poker_vs_failed.
            Game.Until(() => Player.Find(Ctx + "users/user1/user_cards").GetComponent<UISprite>().spriteName == "poker_vs_failed", "the loser");
            Assert.Equal("400", Game.Text(Ctx + "scoreMgr/lbl_total"));
        }
    }

    /// <summary>
    /// With more than one opponent, compare asks for a seat first and sends only the tapped one.
    /// </summary>
    [Fact]
    public void WithTwoOpponentsInPlayTheCompareIsWithTheSeatTapped()
    {
        string carl = """{"uid":3003,"idx":2,"nickname":"Carl","color":"ffffff","gold":80000,"sex":0}""";
        string carlPlaying = """{"uid":3003,"idx":2,"nickname":"Carl","color":"ffffff","gold":79900,"sex":0,"playing":true,"bets":100}""";
        // Three seated players with two empty seats keep five seats, in both Room and Start.
        using (var server = new Server(Replies((10012, Room(4, Alice + "," + Bob + "," + carl, 2)),
            (10002, "[" + Ready + "," + Start(2, other: BobPlaying + "," + carlPlaying, empty: 2) + "]"))))
        {
            Deal(server);
            Game.Until(() => Game.Enabled(Ctx + "playTool/playBtn/compare"), "the compare button");
            Player.Click(Ctx + "playTool/playBtn/compare");
            // Each playing opponent gets a compare mark, and nothing is sent until one is tapped.
            Assert.True(Game.Shown(Ctx + "users/user1/user_cards/compare"));
            Assert.True(Game.Shown(Ctx + "users/user2/user_cards/compare"));
            Assert.Empty(server.Received(10004));
            Player.Click(Ctx + "users/user2/user_cards/compare");
            Assert.Contains("\"targetuuid\":3003", Game.Sent(server, 10004));
            // Tapping Carl's mark sends his uid and hides the others.
            Assert.False(Game.Shown(Ctx + "users/user1/user_cards/compare"));
        }
    }

    /// <summary>
    /// When the turn timer runs out, a 10020 sync sets which tools stay enabled.
    /// </summary>
    [Fact]
    public void WhenTheTurnTimeRunsOutTheRoomAsksTheServerWhichToolsStillHold()
    {
        string sync = """[{"code":1,"uid":1001,"bbta":true,"badb":false,"bcmp":true}]""";
        // times 2 gives a two-second turn, so the timer ends during the test.
        using (var server = new Server(Replies((10002, "[" + Ready + "," + Start(1, 2) + "]"), (10020, sync))))
        {
            Deal(server);
            Assert.True(Game.Shown(Ctx + "timeMgr"));
            Assert.True(Game.Enabled(Ctx + "playTool/playBtn/add"));
            // The asserts tie bbta to betsAll, badb to add and bcmp to compare, so add goes from
            // enabled to disabled.
            Game.Until(() => Game.Enabled(Ctx + "playTool/playBtn/compare"), "the synced tools");
            Assert.Single(server.Received(10020));
            Assert.True(Game.Enabled(Ctx + "playTool/playBtn/betsAll"));
            Assert.False(Game.Enabled(Ctx + "playTool/playBtn/add"));
            Assert.Equal("0", Game.Text(Ctx + "timeMgr/lbl_time"));
        }
    }

    /// <summary>
    /// Chat pushes show a text bubble over the sender's seat and a colored line in the history; a
    /// face message animates over the seat and shows as a placeholder in the history.
    /// </summary>
    [Fact]
    public void ChatMessagesShowOverTheSeatAndInTheHistory()
    {
        // Two 10007 pushes: Bob's text and Alice's smile face.
        string chat = """{"cid":10007,"data":{"code":1,"uuid":2002,"msg":"你好"}},{"cid":10007,"data":{"code":1,"uuid":1001,"msg":"::face::smile"}}""";
        // TrimEnd drops only the reply array's final "]", since the character before it is "}", so
        // the chat pushes join the 10012 array.
        using (var server = new Server(Replies((10012, Room(4).TrimEnd(']') + "," + chat + "]"))))
        {
            Enter(server);
            Game.Until(() => Game.Text(Ctx + "users/user1/lbl_chat") == "你好", "the message");
            Game.Until(() => Game.Text(Ctx + "chatMgr/lbl_history").Contains("[表情]"), "the face");
            // Each history line wraps the sender's colored name in a per-seat color, one line per
            // message.
            Assert.Equal("[ff6ca8][ffffff]Bob[-][-]: 你好\n[3a9dff][ffffff]Alice[-][-]: [表情]", Game.Text(Ctx + "chatMgr/lbl_history"));
            Player.Wait(0.5f);
            UISprite face = Player.Find(Ctx + "users/user0/Sprite").GetComponent<UISprite>();
            Assert.StartsWith("smile_expression_", face.spriteName);
            // The face sprite is animated by a YZSpriteAnimation component.
            Assert.NotNull(face.GetComponent<YZSpriteAnimation>());
            // After five seconds the bubble hides and the face sprite object is destroyed.
            Player.Wait(5);
            Assert.False(Game.Shown(Ctx + "users/user1/lbl_chat"));
            Assert.Null(Player.Find(Ctx + "users/user0/Sprite"));
        }
    }

    /// <summary>
    /// The last hand of the crystal match replaces the win window with a ranking and leaves only
    /// exit.
    /// </summary>
    [Fact]
    public void TheCrystalMatchIsEnteredFromTheBackpackAndItsLastHandShowsTheRankingAndOnlyTheExit()
    {
        // The end push flags exit and 4 crystals, and lists two ranking entries in wins.
        string end = """{"cid":10008,"data":{"code":1,"win":2002,"wg":99900,"win_cid":10005,"uuid":1001,"exit":1,"crystal":4,"score":5,"users":[""" +
            """{"uuid":2002,"nickname":"Bob","bets":1100},{"uuid":1001,"nickname":"Alice","bets":-1100}],""" +
            """ "wins":[{"g":99900,"i":"","n":"Bob","s":"0","u":2002},{"g":0,"i":"","n":"Alice","s":"1","u":1001}]}}""";
        using (var server = new Server(Replies((10012, Room(1)), (10002, "[" + Ready + "," + Start(1, 15, 1) + "]"), (10005, """[{"code":1,"uuid":1001},""" + end + "]"))))
        {
            // Deal enters through the backpack instead of the room list.
            Deal(server, EnterMatch);
            Player.Click(Ctx + "playTool/playBtn/giveup");
            Game.Until(() => Game.Shown(Ctx + "winWindowMgr/matchWinMgr"), "the ranking");
            string lines = Ctx + "winWindowMgr/matchWinMgr/lines/";
            Assert.Equal("Bob", Game.Text(lines + "line0/name"));
            Assert.Equal("99900", Game.Text(lines + "line0/gold"));
            // The winner's line shows the push's crystal count as "+4".
            Assert.Equal("+4", Game.Text(lines + "line0/crystal"));
            Assert.Equal("red_bg", Player.Find(lines + "line1").GetComponent<UISprite>().spriteName);
            // Only two ranking entries came back, so line2 stays hidden.
            Assert.False(Game.Shown(lines + "line2"));
            Assert.True(Game.Shown(Ctx + "winWindowMgr/matchWinMgr/loseTitle"));
            Assert.True(Game.Shown(Ctx + "winWindowMgr/btns/exit"));
            Assert.False(Game.Shown(Ctx + "winWindowMgr/btns/again"));
            Assert.Equal("比赛第1局", Game.Text(Ctx + "scoreMgr/lbl_match"));
            // Once the hand started, the waiting-for-players label is gone.
            Assert.False(Game.Shown(Ctx + "animPerfab(Clone)/waitUser"));

            Player.Click(Ctx + "winWindowMgr/btns/exit");
            Game.Until(() => Application.loadedLevelName == "hall", "the hall");
        }
    }

    /// <summary>
    /// A pushed 999 saying the player is not in the room sends the client back to the hall.
    /// </summary>
    [Fact]
    public void AReconnectThatFindsThePlayerOutOfTheRoomReturnsToTheHall()
    {
        // As in the chat test, the push is appended inside the 10012 reply array.
        using (var server = new Server(Replies((10012, Room(4).TrimEnd(']') + ",{\"cid\":999,\"data\":{\"inRoom\":false}}]"))))
        {
            Enter(server);
            Game.Until(() => Application.loadedLevelName == "hall", "the hall");
        }
    }

    /// <summary>
    /// The no-gold window leads to the gold shop: buying with crystals (3007) and a quick recharge
    /// order (1003) pushed as paid.
    /// </summary>
    [Fact]
    public void WhenTheGoldRunsOutTheNoGoldWindowOpensTheGoldShopWhichBuysWithCrystalsOrAQuickRecharge()
    {
        string bought = """[{"code":1,"uid":1001,"user":{"uid":1001,"gold":223456,"crystal":5}}]""";
        string paid = """[{"orderid":"Q1","uid":1001,"amount":10,"nature":2},{"cid":105,"data":{"code":1,"user":{"gold":323456,"crystal":5},"amount":10}}]""";
        using (var server = new Server(Replies((10002, """[{"code":-99}]"""), (3007, bought), (1003, paid))))
        {
            Game.Hall(server);
            // The shop and quick recharge read local tables, so their rows go in after login and
            // before entering.
            YZAccessDB.QueryTask("insert into shop_gold values (10, 100000, 20000)");
            YZAccessDB.QueryTask("insert into quick_recharge values (10, 100000, '座驾', '2万金币')");
            EnterFromHall();
            Player.Click(Ctx + "playTool/holdBtn/ready");
            Game.Until(() => Game.Shown(Ctx + "noGoldMgr"), "the no-gold window");
            Assert.StartsWith("您的金币不足,很快面临破产", Game.Text(Ctx + "noGoldMgr/lbl"));
            Player.Wait(0.1f);
            Player.Click(Ctx + "noGoldMgr/btnOk");
            Assert.False(Game.Shown(Ctx + "noGoldMgr"));
            Assert.True(Game.Shown(Ctx + "buyWidget"));
            Transform item = Player.Find(Ctx + "buyWidget/goldGrid").transform.GetChild(0);
            // The shop row shows 100000 as 10万 with the 20000 gift as 2万.
            Assert.Equal("[6a2213]10万[-][97622f](赠送2万)[-]", item.Find("lbl_gold").GetComponent<UILabel>().text);
            Game.Click(item);
            // The purchase reply sets Alice's gold to 123456 + 100000 = 223456 and crystals to 5.
            Game.Until(() => Game.Text(Ctx + "users/user0/lbl_coin") == "223,456", "the gold");
            Assert.Equal("{\"gold\":100000}", Game.Sent(server, 3007));
            Assert.Equal("5", Game.Text(Ctx + "buyWidget/lbl_crystal"));
            Assert.Equal("[582100]购买成功！[-]", Game.Text(Ctx + "tipsMgr/alert/widget/Label"));

            Player.Click(Ctx + "buyWidget/btnQuickRecharge");
            Assert.Equal("[4f2c0c]充值[ff0000]10[-]元获得[ff0000]10万[-]金币,首次充值赠送以下奖励[-]", Game.Text(Ctx + "quick_recharge_widget/labTitle"));
            Player.Click(Ctx + "quick_recharge_widget/btnClose");
            Assert.False(Game.Shown(Ctx + "quick_recharge_widget"));
            // Closing the quick recharge widget places no order.
            Assert.Empty(server.Received(1003));
            Player.Click(Ctx + "buyWidget/btnQuickRecharge");
            Player.Click(Ctx + "quick_recharge_widget/btnRecharge");
            // The recharge order has nature 2, unlike the phone recharge's 1.
            string order = Game.Sent(server, 1003);
            Assert.Contains("\"nature\":2", order);
            Assert.Contains("\"amount\":10", order);
            Assert.False(Game.Shown(Ctx + "quick_recharge_widget"));
            Game.Until(() => Game.Shown("UIRoot/rechargeSucceedWidget"), "the recharge success");
            // The pushed 105 carries gold 323456, another 100000, shown on the seat.
            Assert.Equal("323,456", Game.Text(Ctx + "users/user0/lbl_coin"));
            Player.Click("UIRoot/rechargeSucceedWidget/ok");
            Player.Click(Ctx + "buyWidget/btnClose");
            Assert.False(Game.Shown(Ctx + "buyWidget"));

            Player.Click(Ctx + "playTool/holdBtn/ready");
            // The ready reply is still -99, so the no-gold window opens again; closing it this
            // time opens no shop.
            Game.Until(() => Game.Shown(Ctx + "noGoldMgr"), "the no-gold window again");
            Player.Click(Ctx + "noGoldMgr/btnClose");
            Assert.False(Game.Shown(Ctx + "noGoldMgr"));
            Assert.False(Game.Shown(Ctx + "buyWidget"));
        }
    }

    /// <summary>
    /// Props come from the bag (3004); using one sends 10006, and an empty prop is offered for
    /// purchase, which leads to a recharge on -98.
    /// </summary>
    [Fact]
    public void PropsComeFromTheBagAndAMissingOneIsOfferedForSale()
    {
        // Prop 6 has one left, prop 4 none.
        string bag = """[{"code":1,"props":[{"id":6,"num":1},{"id":4,"num":0}]}]""";
        string used = """[{"code":1,"propid":6,"uuid":1001}]""";
        // Replace inserts useProps right after the room's only "code":1, so the room allows props.
        string propsRoom = Room(2).Replace("\"code\":1,", "\"code\":1,\"useProps\":true,");
        using (var server = new Server(Replies((10012, propsRoom), (10002, "[" + Ready + "," + Start() + "]"), (3004, bag), (10006, used),
            (3008, """[{"code":-98}]"""), (1003, """[{"orderid":"A1","uid":1001,"amount":10,"nature":2},{"cid":105,"data":{"code":1,"user":{"gold":223456,"crystal":17},"amount":10}}]"""))))
        {
            Deal(server);
            Assert.True(Game.Shown(Ctx + "usePropBtn"));
            Player.Click(Ctx + "usePropBtn");
            Game.Until(() => Game.Shown(Ctx + "propsMgr"), "the props");
            // The hall had already asked 3004 with the uid, and the props screen asks again with
            // an empty body.
            Assert.Equal(new[] { "{\"uid\":1001}", "{}" }, server.Received(3004)); // the hall's, then the props screen's
            Assert.Equal("1", Game.Text(Ctx + "propsMgr/lbl_prop_2"));
            // With the asserts below, slot 2 holds prop 6 and slot 3 prop 4, while slot 1 stays
            // disabled.
            Assert.False(Game.Enabled(Ctx + "propsMgr/btn_prop1"));

            Player.Click(Ctx + "propsMgr/btn_prop3");
            Assert.Equal("[512605]道具数量不足，确认购买吗?[-]", Game.Text("UIRoot/ConfirmWidget/panel/widget/content"));
            Player.Click("UIRoot/ConfirmWidget/panel/widget/ok");
            // The purchase names market id "4" as a string, matching prop 4.
            Assert.Contains("\"marketid\":\"4\"", Game.Sent(server, 3008));
            Game.Until(() => Game.Text("UIRoot/ConfirmWidget/panel/widget/content") == "[512605]黄钻不足,确认充值吗?[-]", "the recharge question");
            Player.Click("UIRoot/ConfirmWidget/panel/widget/ok");
            Assert.True(Game.Shown(Ctx + "recharge_widget"));
            Player.Click(Ctx + "recharge_widget/Grid/recharge10");
            Game.Until(() => Game.Shown("UIRoot/rechargeSucceedWidget"), "the recharge success");
            // The pushed gold 223456 is expected as 22.34万, two decimals cut rather than rounded.
            Assert.Equal("充值成功\r\n您获得[fff100][金币+22.34万][-]", Game.Text("UIRoot/rechargeSucceedWidget/desc"));
            Player.Click("UIRoot/rechargeSucceedWidget/ok");
            Assert.False(Game.Shown("UIRoot/rechargeSucceedWidget"));
            Player.Click(Ctx + "recharge_widget/btnClose");
            Assert.False(Game.Shown(Ctx + "recharge_widget"));

            Player.Click(Ctx + "propsMgr/btn_prop2");
            // Using prop 6 marks Alice's seat with the props6 sprite and closes the props screen.
            Game.Until(() => Player.Find(Ctx + "users/user0/propStat").GetComponent<UISprite>().spriteName == "props6", "the prop's mark");
            Assert.Contains("\"propid\":6", Game.Sent(server, 10006));
            Assert.False(Game.Shown(Ctx + "propsMgr"));
            Player.Click(Ctx + "usePropBtn");
            Assert.Equal("0", Game.Text(Ctx + "propsMgr/lbl_prop_2"));
            // Reopening shows 0 left without a third 3004 request.
            Assert.Equal(2, server.Received(3004).Length);
            Player.Click(Ctx + "propsMgr/btnClose");
            Assert.False(Game.Shown(Ctx + "propsMgr"));
        }
    }

    /// <summary>
    /// Tapping another seat loads that player's info (3014); a gift goes alone through 3013, or
    /// with a friend request through 2002.
    /// </summary>
    [Fact]
    public void ATapOnASeatShowsThePlayersInfoWhereTheChosenGiftIsSentAloneOrWithAFriendRequest()
    {
        string info = """[{"code":1,"result":{"uid":2002,"nickname":"Bob","color":"ffffff","gold":50000,"viplevel":3}}]""";
        // The friend request answers -3, which is expected as the login-check failure tip.
        using (var server = new Server(Replies((3014, info), (3013, """[{"code":1,"user":{"uid":1001,"gold":120000}}]"""),
            (2002, """[{"code":-3}]"""))))
        {
            Enter(server);
            Player.Click(Ctx + "users/user1");
            Game.Until(() => Game.Shown(Ctx + "userInfoMgr"), "the player's info");
            Assert.Equal("{\"userid\":2002}", Game.Sent(server, 3014));
            Assert.Equal("[ffffff]Bob[-]", Game.Text(Ctx + "userInfoMgr/lbl_name"));
            Assert.Equal("50,000", Game.Text(Ctx + "userInfoMgr/lbl_gold"));
            Assert.Equal("VIP3", Game.Text(Ctx + "userInfoMgr/lbl_vip"));
            // Selling is not offered on another player's info.
            Assert.False(Game.Shown(Ctx + "userInfoMgr/btnSell"));
            string gifts = Ctx + "userInfoMgr/giftMgr";
            Player.Click(Ctx + "userInfoMgr/btnGift");
            Assert.True(Game.Shown(gifts + "/choosePanel/gift3"));
            Player.Click(gifts + "/choosePanel/gift3");
            Game.UntilTip("赠送成功");
            // A sent gift closes the gift panel.
            Assert.False(Game.Shown(gifts));
            string gift = Game.Sent(server, 3013);
            Assert.Contains("\"fuid\":2002", gift);
            Assert.Contains("\"giftid\":3", gift);

            Player.Wait(2.1f);
            Player.Click(Ctx + "userInfoMgr/btnFriend");
            // The friend path opens the panel without gift3, so gift5 is chosen.
            Assert.False(Game.Shown(gifts + "/choosePanel/gift3"));
            Player.Click(gifts + "/choosePanel/gift5");
            Game.UntilTip("登录校验失败");
            Assert.Contains("\"giftid\":5", Game.Sent(server, 2002));

            Player.Click(Ctx + "userInfoMgr/btnClose");
            Assert.False(Game.Shown(Ctx + "userInfoMgr"));
        }
    }

    /// <summary>
    /// On the player's own info, gifts from the bag can be sold, up to the bag's count, at a price
    /// read from the local gift table.
    /// </summary>
    [Fact]
    public void OnTheOwnInfoGiftsAreSoldNoMoreThanTheBagHoldsAtTheirPrice()
    {
        string info = """[{"code":1,"result":{"uid":1001,"nickname":"Alice","color":"ffffff","gold":123456}}]""";
        using (var server = new Server(Replies((3014, info), (3004, """[{"code":1,"gifts":[{"id":5,"num":2}]}]"""), (3005, """[{"code":1}]"""))))
        {
            Game.Hall(server);
            // Gift 5 costs 1000 in the local table.
            YZAccessDB.QueryTask("insert into gift values (5, 'car', 1000, '')");
            EnterFromHall();
            Player.Click(Ctx + "users/user0");
            Game.Until(() => Game.Shown(Ctx + "userInfoMgr"), "the own info");
            Assert.False(Game.Shown(Ctx + "userInfoMgr/btnGift"));
            Player.Click(Ctx + "userInfoMgr/btnSell");
            string car = Ctx + "userInfoMgr/giftMgr/sellPanel/gift5/";
            Assert.False(Game.Shown(Ctx + "userInfoMgr/giftMgr/choosePanel"));
            // Sell is disabled while the count is 0.
            Assert.False(Game.Enabled(car + "sell"));
            Player.Click(car + "num_add");
            Player.Click(car + "num_add");
            Assert.Equal("2", Game.Text(car + "num_5"));
            // Two gifts are expected at 1,600, that is 800 each against the table's 1000.
            Assert.Equal("1,600", Game.Text(car + "lbl_gold"));
            // The bag holds 2, so add disables at 2.
            Assert.False(Game.Enabled(car + "num_add"));
            Player.Click(car + "num_minus");
            Assert.Equal("800", Game.Text(car + "lbl_gold"));
            Player.Click(car + "sell");
            // Selling one sends giftid 5 with num 1, after the minus.
            Game.SameJson("{'giftid':5,'num':1}", Game.Sent(server, 3005));
            Game.UntilTip("出售成功");
        }
    }
}
