using SYNEVAN;
using UnityEngine;
using Xunit;

public class RechargeTests
{
    const string User = "{\"uid\":1001,\"nickname\":\"Alice\",\"gold\":123456,\"crystal\":7,\"sex\":1,\"viplevel\":2,\"vipmoney\":40}";
    const string GiftList = "{\"code\":1,\"results\":[{\"amount\":10,\"text\":\"送5万金币\"},{\"amount\":100,\"text\":\"送100万金币\"}]}";
    const string Gifts = "\"5204\":[" + GiftList + "]";
    const string Order = "{\"orderid\":\"A1\",\"uid\":1001,\"amount\":10,\"nature\":2}";
    const string GoldLabel = "UIRoot/_UIContainer/bottom/user_info/labGoldCoins";
    const string Hall = "UIRoot/recharge/recharge_widget/";

    /// <summary>The server stand-in with the login and these replies; the player in the hall.</summary>
    static Server InHall(string replies)
    {
        Server server = Game.Hall(User, replies);
        Game.Until(() => Game.Text(GoldLabel) == "123,456", "the user's gold");
        PayCallback.CallbackCenter.Calls.Clear();
        return server;
    }

    [Fact]
    public void TheGameRechargeScreenListsTheGiftsAndAnUnpaidChoiceSaysSoAndCreditsNothing()
    {
        using (var server = InHall(Gifts + ",\"1003\":[" + Order + "]"))
        {
            Player.Open("GameRechargeWidget");
            const string W = "UIRoot/GameRechargeWidget/";
            Game.Until(() => Game.Text(W + "Grid/recharge100/imgGiveTips/labGiveTips") == "送100万金币", "the gifts");
            Assert.Contains("\"amount\":\"10,30,50,100,500,2000\"", Assert.Single(server.Received(5204)));
            Assert.Equal("送5万金币", Game.Text(W + "Grid/recharge10/imgGiveTips/labGiveTips"));
            Assert.False(Game.Shown(W + "Grid/recharge30/imgGiveTips"));
            Assert.False(Game.Shown("UIRoot/loadingWidget"));
            Assert.Equal("[512605]再充值[ffff00]40[-]元即可升级至[-]", Game.Text(W + "tips"));
            Assert.Equal("level_vip3", Player.Find(W + "tips/vip_icon").GetComponent<UISprite>().spriteName);

            Player.Click(W + "Grid/recharge10");
            Game.Until(() => Game.Text("UIRoot/toastWidget/labContent") == "充值失败", "the refusal");
            string asked = Assert.Single(server.Received(1003));
            Assert.Contains("\"amount\":10", asked);
            Assert.Contains("\"nature\":2", asked);
            Assert.Equal("startPay Camera|1001|A1|10|2|", Assert.Single(PayCallback.CallbackCenter.Calls));
            Player.Wait(1);
            Assert.Equal("123,456", Game.Text(GoldLabel));
            Assert.False(Game.Shown("UIRoot/rechargeSucceedWidget"));
        }
    }

    [Fact]
    public void TheHallRechargeShownByOtherScreensFollowsTheVipLevel()
    {
        const string Vip = "{\"cid\":100,\"data\":{\"code\":1,\"user\":{\"viplevel\":7,\"vipmoney\":500}}}";
        using (var server = InHall("\"5204\":[" + GiftList + "," + Vip + "]"))
        {
            ShowRechargeWidget.showWidgetST();
            Assert.True(Game.Shown(Hall));
            Assert.Equal("[512605]再充值[ffff00]40[-]元即可升级至[-]", Game.Text(Hall + "labTips"));
            Assert.Equal("level_vip3", Player.Find(Hall + "spriteNextVip").GetComponent<UISprite>().spriteName);
            Assert.False(Game.Shown(Hall + "vipTips"));

            Game.Until(() => Game.Shown(Hall + "vipTips"), "the vip tips");
            Assert.False(Game.Shown(Hall + "labTips"));
            Assert.Equal("[512605]用户, 再充值[ffff00]500[-]元即可升级至[-]", Game.Text(Hall + "labPoints"));
            Assert.Equal("level_vip7", Player.Find(Hall + "spriteVip").GetComponent<UISprite>().spriteName);
            Assert.Equal("level_vip8", Player.Find(Hall + "spriteNext").GetComponent<UISprite>().spriteName);
        }
    }

    [Fact]
    public void AfterTheQueryAPaidRechargeCreditsTheGoldOfTheSuccessReplyAndShowsIt()
    {
        const string Success = "{\"cid\":105,\"data\":{\"code\":1,\"user\":{\"gold\":223456,\"crystal\":17},\"amount\":10,\"viplevel\":3}}";
        using (var server = InHall(Gifts + ",\"1003\":[" + Order + "," + Success + "]"))
        {
            Player.Open("SYNEVAN.QueryRechargeWidget");
            Assert.Equal("您的黄钻不足，立即充值？", Game.Text("UIRoot/QueryRechargeWidget/desc"));

            PayCallback.CallbackCenter.AnswerPaid = true;
            try
            {
                Player.Open("SYNEVAN.RechargeMgr");
                Game.Until(() => Game.Text(Hall + "Grid/recharge10/imgGiveTips/labGiveTips") == "送5万金币", "the gifts");
                Player.Click(Hall + "Grid/recharge10");
                Game.Until(() => Game.Text(GoldLabel) == "223,456", "the credited gold");
            }
            finally { PayCallback.CallbackCenter.AnswerPaid = false; }
            Assert.Equal("17", Game.Text("UIRoot/_UIContainer/bottom/user_info/labCrystal"));
            Assert.Equal("startPay Camera|1001|A1|10|2|", Assert.Single(PayCallback.CallbackCenter.Calls));
            Assert.True(Game.Shown("UIRoot/rechargeSucceedWidget"));
            Assert.Equal("充值成功\r\n您获得[fff100][金币+22.34万][-]", Game.Text("UIRoot/rechargeSucceedWidget/desc"));
            Assert.False(Game.Shown("UIRoot/toastWidget"));
            Assert.Equal("level_vip4", Player.Find(Hall + "spriteNextVip").GetComponent<UISprite>().spriteName);
        }
    }

    [Fact]
    public void TheConfirmAnswersEachShowingWithItsOwnCallback()
    {
        using (var server = InHall(Gifts))
        {
            var confirm = Player.Open("RechargeConfirmWidget").GetComponent<RechargeConfirmWidget>();
            string W = Game.PathOf(confirm.transform) + "/widget/";
            bool? first = null, second = null;
            confirm.showWidget("你的金币不足该场最低限制1万", "快速开始", "补充金币", "*降低场次", "*首充返回双倍黄钻", ok => first = ok);
            Assert.Equal("你的金币不足该场最低限制1万", Game.Text(W + "content"));
            Assert.Equal("[b]补充金币[-]", Game.Text(W + "ok/text"));
            Assert.Equal("*降低场次", Game.Text(W + "cancle_desc"));
            Player.Click(W + "ok");
            Assert.True(first);
            Assert.False(confirm.gameObject.activeSelf);

            confirm.showWidget("你的金币不足该场最低限制10万", ok => second = ok);
            Assert.Equal("[b]取消[-]", Game.Text(W + "cancle/text"));
            Player.Click(W + "cancle");
            Assert.False(second);
            Assert.True(first);
            Assert.False(confirm.gameObject.activeSelf);
        }
    }

    [Fact]
    public void TheQuickRechargeShowsTheOfferOfTheConfigDatabase()
    {
        using (var server = InHall(Gifts))
        {
            YZAccessDB.QueryTask("insert into quick_recharge values(6, 600000, '法拉利(1天)', '10万金币')");
            Player.Open("QuickRechargeWidget");
            const string W = "UIRoot/QuickRechargeWidget/";
            Assert.Equal("[4f2c0c]充值[ff0000]6[-]元获得[ff0000]60万[-]金币,首次充值赠送以下奖励[-]", Game.Text(W + "labTitle"));
            Assert.Equal("[4f2c0c]法拉利(1天)[-]", Game.Text(W + "driver/labDriver"));
            Assert.Equal("[4f2c0c]10万金币[-]", Game.Text(W + "gold/labGold"));
            Player.Click(W + "btnRecharge");
            Assert.False(Game.Shown("UIRoot/QuickRechargeWidget"));
        }
    }

    [Fact]
    public void TheRechargeRankFillsFromItsReplyAndSaysWhenThereIsNone()
    {
        const string Rank = "{\"code\":1,\"ranktype\":4,\"results\":[{\"uid\":7,\"nickname\":\"Bob\",\"rank\":1,\"sex\":1},"
            + "{\"uid\":8,\"nickname\":\"Eve\",\"rank\":4,\"color\":\"ff0000\"}]}";
        using (var server = InHall(Gifts + ",\"5009\":[" + Rank + "]"))
        {
            GameObject rank = Player.Open("RechargeRankWidget");
            Transform grid = rank.transform.Find("Scroll View/Grid");
            Game.Until(() => grid.childCount == 2, "the rank");
            string asked = Assert.Single(server.Received(5009));
            Assert.Contains("\"ranktype\":4", asked);
            Assert.Contains("\"day\":0", asked);
            Transform bob = grid.GetChild(0), eve = grid.GetChild(1);
            Assert.Equal("[ffffff]Bob[-]", bob.Find("labelName").GetComponent<UILabel>().text);
            Assert.Equal("rank1", bob.Find("spriteRank").GetComponent<UISprite>().spriteName);
            Assert.Equal("[ff0000]Eve[-]", eve.Find("labelName").GetComponent<UILabel>().text);
            Assert.Equal("4", eve.Find("labelRank").GetComponent<UILabel>().text);
            Assert.False(eve.Find("spriteRank").gameObject.activeSelf);
            Assert.False(Game.Shown("UIRoot/RechargeRankWidget/labNoData"));

            // another rank's reply is not this list's; -208 is an empty rank
            rank.SetActive(false);
            server.SetReplies("{\"replies\":{\"5009\":[{\"code\":1,\"ranktype\":1,\"results\":[{\"uid\":9,\"rank\":1}]},{\"code\":-208}]}}");
            Player.Open("RechargeRankWidget");
            Game.Until(() => Game.Shown("UIRoot/RechargeRankWidget/labNoData"), "no data");
            Assert.Equal(2, server.Received(5009).Length);
            Assert.Equal(0, grid.childCount);

            Player.Click("UIRoot/RechargeRankWidget/btnRecharge");
            Assert.True(Game.Shown(Hall));
        }
    }
}
