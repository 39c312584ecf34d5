/*
 * Drives the recharge screen from the hall's buy button and the recharge rank from the hall's left
 * button, with replies scripted per command number. The Recharge helper waits for the login gold,
 * opens the screen and waits for the last gift text, so each recharge test starts with the gifts
 * listed. Tests click a choice, check the 1003 request and the payment call, then follow success
 * and VIP replies into the gold, crystal and VIP widgets.
 */
using UnityEngine;
using Xunit;

public class RechargeTests
{
    /// <summary>
    /// With viplevel 2 the next-level sprite is expected as level_vip3, and vipmoney 40 is the
    /// amount the tip says is still needed.
    /// </summary>
    const string User = "{\"uid\":1001,\"nickname\":\"Alice\",\"gold\":123456,\"crystal\":7,\"sex\":1,\"viplevel\":2,\"vipmoney\":40}";
    /// <summary>
    /// Only amounts 10 and 100 carry gift text, so only rows recharge10 and recharge100 show their
    /// tip image; recharge30 stays hidden.
    /// </summary>
    const string GiftList = "{\"code\":1,\"results\":[{\"amount\":10,\"text\":\"送5万金币\"},{\"amount\":100,\"text\":\"送100万金币\"}]}";
    /// <summary>
    /// Wraps the gift list as the reply entry for command 5204.
    /// </summary>
    const string Gifts = "\"5204\":[" + GiftList + "]";
    const string Order = "{\"orderid\":\"A1\",\"uid\":1001,\"amount\":10,\"nature\":2}";
    const string GoldLabel = "UIRoot/_UIContainer/bottom/user_info/labGoldCoins";
    /// <summary>
    /// Root of the recharge widget; paths below append to it, and Game.Shown(W) checks the widget
    /// itself.
    /// </summary>
    const string W = "UIRoot/recharge/recharge_widget/";

    /// <summary>
    /// Reads the sprite name of the UISprite on the object at the path.
    /// </summary>
    static string Sprite(string path) { return Player.Find(path).GetComponent<UISprite>().spriteName; }

    /// <summary>The hall with these replies; its buy button opens the recharge screen, which lists the gifts.</summary>
    static Server Recharge(string replies)
    {
        Server server = Game.Hall(User, replies);
        Game.Until(() => Game.Text(GoldLabel) == "123,456", "the user's gold");
        Player.Click("UIRoot/headTool/buy_btn");
        Game.Until(() => Game.Text(W + "Grid/recharge100/imgGiveTips/labGiveTips") == "送100万金币", "the gifts");
        Player.Wait(0.1f);
        Assert.True(Game.Shown(W + "Grid/recharge10/imgGiveTips") && Game.Shown(W + "Grid/recharge100/imgGiveTips"));
        return server;
    }

    [Fact]
    public void TheHallsBuyButtonListsTheGiftsAnUnpaidChoiceCreditsAndShowsNothingAndTheVipHelpOpens()
    {
        using (var server = Recharge(Gifts + ",\"1003\":[" + Order + "]"))
        {
            // The gift request sends all six offered amounts as one comma-joined string.
            Assert.Contains("\"amount\":\"10,30,50,100,500,2000\"", Assert.Single(server.Received(5204)));
            Assert.Equal("送5万金币", Game.Text(W + "Grid/recharge10/imgGiveTips/labGiveTips"));
            Assert.False(Game.Shown(W + "Grid/recharge30/imgGiveTips"));
            Assert.False(Game.Shown("UIRoot/loadingWidget"));
            Assert.Equal("[512605]再充值[ffff00]40[-]元即可升级至[-]", Game.Text(W + "labTips"));
            Assert.Equal("level_vip3", Sprite(W + "spriteNextVip"));

            Player.Click(W + "Grid/recharge10");
            // A plain recharge sends golded 0; the gold mine's purchase sends golded 2 for the
            // same command.
            Game.SameJson("{'amount':10,'nature':2,'golded':0,'os':'android'}", Game.Sent(server, 1003));
            // The order reply's fields reach the payment call in this order: uid 1001, orderid A1,
            // amount 10, nature 2, giving "startPay Camera|1001|A1|10|2|".
            Game.Until(() => PayCallback.CallbackCenter.Calls.Contains("startPay Camera|1001|A1|10|2|"), "the payment");
            // With only the order reply scripted, a second later the gold is unchanged and neither
            // the success widget nor a toast appears.
            Player.Wait(1);
            Assert.Equal("123,456", Game.Text(GoldLabel));
            Assert.False(Game.Shown("UIRoot/rechargeSucceedWidget"));
            Assert.False(Game.Shown("UIRoot/toastWidget"));

            Player.Click(W + "btnVipHelp");
            Assert.False(Game.Shown(W));
            Assert.True(Game.Shown("UIRoot/help_widget"));
            Player.Click("UIRoot/help_widget/btnClose");
            Assert.False(Game.Shown("UIRoot/help_widget"));
        }
    }

    [Fact]
    public void ASuccessReplyCreditsAndShowsItsGoldAndTheScreenFollowsTheVipLevel()
    {
        // Command 105 follows the order: gold 223456 and crystal 17 replace the user's values, and
        // viplevel 3 moves the next-level sprite to level_vip4.
        const string Success = "{\"cid\":105,\"data\":{\"code\":1,\"user\":{\"gold\":223456,\"crystal\":17},\"amount\":10,\"viplevel\":3}}";
        // A command 100 push that raises the user to VIP 7 with 500 still needed.
        const string Vip = "{\"cid\":100,\"data\":{\"code\":1,\"user\":{\"viplevel\":7,\"vipmoney\":500}}}";
        using (var server = Recharge(Gifts + ",\"1003\":[" + Order + "," + Success + "]"))
        {
            Player.Click(W + "Grid/recharge10");
            Game.Until(() => Game.Text(GoldLabel) == "223,456", "the credited gold");
            Assert.Equal("17", Game.Text("UIRoot/_UIContainer/bottom/user_info/labCrystal"));
            Assert.True(Game.Shown("UIRoot/rechargeSucceedWidget"));
            // The text carries the reply's total gold: 223456 is 22.3456 in units of ten thousand,
            // shown cut to 22.34 rather than rounded to 22.35.
            Assert.Equal("充值成功\r\n您获得[fff100][金币+22.34万][-]", Game.Text("UIRoot/rechargeSucceedWidget/desc"));
            Assert.Equal("level_vip4", Sprite(W + "spriteNextVip"));
            Player.Click("UIRoot/rechargeSucceedWidget/ok");
            Assert.False(Game.Shown("UIRoot/rechargeSucceedWidget"));

            // above VIP 5 the screen shows the VIP line instead of the tip
            Player.Click(W + "btnClose");
            Assert.False(Game.Shown(W));
            // The new 5204 list answers with the gifts and then pushes the VIP 7 update, so
            // reopening the screen shows the VIP line.
            server.SetReplies(Game.Login(User, "\"5204\":[" + GiftList + "," + Vip + "]"));
            Player.Click("UIRoot/headTool/buy_btn");
            Game.Until(() => Game.Shown(W + "vipTips"), "the vip tips");
            Assert.False(Game.Shown(W + "labTips"));
            // The VIP line takes the 500 still needed from the push.
            Assert.Equal("[512605]用户, 再充值[ffff00]500[-]元即可升级至[-]", Game.Text(W + "labPoints"));
            Assert.Equal("level_vip7", Sprite(W + "spriteVip"));
            Assert.Equal("level_vip8", Sprite(W + "spriteNext"));
        }
    }

    [Fact]
    public void TheRechargeRankFillsFromItsReplyEachTabAsksAgainAndAnEmptyRankSaysSo()
    {
        // Two rank rows: the first has rank 1 and no color, the second has rank 4 and color
        // ff0000.
        const string Rank = "{\"code\":1,\"ranktype\":4,\"results\":[{\"uid\":7,\"nickname\":\"Bob\",\"rank\":1,\"sex\":1},"
            + "{\"uid\":8,\"nickname\":\"Eve\",\"rank\":4,\"color\":\"ff0000\"}]}";
        const string R = "UIRoot/RechargeRankWidget/";
        using (var server = Game.Hall(User, "\"5009\":[" + Rank + "]"))
        {
            Player.Click("UIRoot/_UIContainer/left/btnRechargeRank");
            Transform grid = Player.Find(R + "Scroll View/Grid").transform;
            // Polls for one grid child per result.
            Game.Until(() => grid.childCount == 2, "the rank");
            // Opening the rank asks for ranktype 4 and day 0; the yesterday tab later asks for day
            // -1.
            Game.SameJson("{'ranktype':4,'day':0}", Game.Sent(server, 5009));
            Transform bob = grid.GetChild(0), eve = grid.GetChild(1);
            // A row without a color is wrapped in white, ffffff.
            Assert.Equal("[ffffff]Bob[-]", Game.Text(bob, "labelName"));
            Assert.Equal("rank1", bob.Find("spriteRank").GetComponent<UISprite>().spriteName);
            Assert.Equal("[ff0000]Eve[-]", Game.Text(eve, "labelName"));
            // A rank above the sprite range shows its number, and its rank sprite is hidden.
            Assert.Equal("4", Game.Text(eve, "labelRank"));
            Assert.False(eve.Find("spriteRank").gameObject.activeSelf);
            Assert.False(Game.Shown(R + "labNoData"));

            // another rank's reply is not this list's; -208 is an empty rank
            server.SetReplies(Game.Login(User, "\"5009\":[{\"code\":1,\"ranktype\":1,\"results\":[{\"uid\":9,\"rank\":1}]},{\"code\":-208}]"));
            Player.Click(R + "toggleGroup/yesterday");
            // The ranktype 1 reply comes first and must be ignored; only the -208 reply shows the
            // no-data label.
            Game.Until(() => Game.Shown(R + "labNoData"), "no data");
            Game.SameJson("{'ranktype':4,'day':-1}", Game.Sent(server, 5009, 2));
            // The empty reply also clears the rows from the earlier tab.
            Assert.Equal(0, grid.childCount);

            // The rank's recharge button opens the recharge widget over it.
            Player.Click(R + "btnRecharge");
            Assert.True(Game.Shown(W));
            Player.Click(R + "btnClose");
            Assert.False(Game.Shown(R));
        }
    }
}
