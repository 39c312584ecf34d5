/*
 * Covers the hall's shop, backpack, gift code, wallets, crystal game and gold mine against
 * scripted replies. Where a screen reads tables, rows are inserted into the config database
 * through the callback the Hall helper passes to Game.Hall. Replies swaps the script and waits 2.5
 * seconds. RefusedThenDone plays a refusal, then repeats the same taps with success replies. Tests
 * assert the request each tap sends, the labels and tips that follow, and that input refused on
 * the client sends nothing.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Shop and trade, reached from the hall: the shop's tabs (gold, props, points, medals, the market and its other
/// version), the backpack's tabs (props, gifts, the wallet), the gift sale, the gift code and the gold mine.</summary>
public class ShopTradeTests
{
    /// <summary>
    /// The backpack shows these medals as 20, 0 and 1: type 2 is absent and counts as zero.
    /// </summary>
    const string User = "{'uid':1001,'gold':123456,'crystal':50,'score':800,'usermedal':[{'medaltype':1,'num':20},{'medaltype':3,'num':1}]}";
    const string Gold = "UIRoot/_UIContainer/bottom/user_info/labGoldCoins";
    const string Crystal = "UIRoot/_UIContainer/bottom/user_info/labCrystal";
    const string Confirm = "UIRoot/ConfirmWidget/panel/widget/";
    /// <summary>
    /// Roots of the shop's and the backpack's right-hand lists.
    /// </summary>
    const string Shop = "UIRoot/shop_widget/list_right/", Bag = "UIRoot/backpack_widget/list_right/";

    /// <summary>The hall after the login, with these replies (",'CID':[...]" each) and the rows in a fresh config database.</summary>
    static Server Hall(string replies, string rows = null, string user = User)
    {
        // When rows is null the callback does nothing, so the config database gets no inserts.
        return Game.Hall(user, replies, () => { if (rows != null) YZAccessDB.QueryConfig(rows); });
    }

    /// <summary>
    /// Polls until the hall's gold label reads the formatted value, such as "223,456".
    /// </summary>
    static void UntilGold(string gold) { Game.Until(() => Game.Text(Gold) == gold, "the gold " + gold); }
    /// <summary>New replies; waits for the tip shown to go, as it keeps others out.</summary>
    static void Replies(Server server, string replies) { server.SetReplies(Game.Login(User, replies)); Player.Wait(2.5f); }
    /// <summary>
    /// The path doubles as the wait's description.
    /// </summary>
    static void UntilShown(string path) { Game.Until(() => Game.Shown(path), path); }

    /// <summary>Taps the button, then OK: the server refuses with that tip; then, with the new replies, taps them again.</summary>
    static void RefusedThenDone(Server server, string button, string ok, string refusal, string replies)
    {
        Player.Click(button);
        Player.Click(ok);
        // The refusal arrives only after OK sends the request, so both taps come before the wait;
        // after the new replies the same taps send a second request.
        Game.UntilTip(refusal);
        Replies(server, replies);
        Player.Click(button);
        Player.Click(ok);
    }

    // ---- gold shop (the shop's first tab)

    [Fact]
    public void GoldShopListsItsTableAndBuysOrOffersTheRecharge()
    {
        // The rows go in 50 first, yet the list shows 10万 before 50万, so its order is not the
        // insert order.
        using (var server = Hall(",'3007':[{'code':-98}]", "insert into shop_gold values(50,500000,50000),(10,100000,5000)"))
        {
            Player.Click("UIRoot/_UIContainer/top/btnShop");
            const string Item = Shop + "gold/Scroll View/Grid/gold_item(Clone)";
            UntilShown(Item);
            Assert.Equal("10万", Game.Text(Item + "/labGold"));
            // "#2" picks the second row of the same name.
            Assert.Equal("50万", Game.Text(Item + "#2/labGold"));
            Player.Click(Item + "/buttonBuy");
            // The buy sends the row's gold, 100000; code -98 then brings up the recharge offer.
            Game.Request(server, 3007, "{'gold':100000}");
            Game.Until(() => Game.Text(Confirm + "content") == "[512605]你的黄钻不足,购买失败,是否立即充值?[-]", "the recharge offer");

            Replies(server, ",'3007':[{'code':1,'gold':100000,'user':{'gold':223456,'crystal':40}}]");
            Player.Click(Item + "/buttonBuy");
            UntilGold("223,456");
            // The tip repeats the 100000 bought as 10万.
            Assert.Equal("恭喜，您成功购买了[fff100]10万[-]金币，您迈向富豪又近了一步！", Game.Tip);
            Player.Click("UIRoot/shop_widget/btnClose");
            Assert.False(Game.Shown("UIRoot/shop_widget"));
        }
    }

    // ---- the market (UserTradeWidget)

    const string Market = ",'2005':[{'code':1,'tp':3,'tax':0.05,'results':["
        + "{'id':7,'selluid':2002,'username':'Bob','color':'ff0000','crystal':10,'gold':100000,'unitprice':10000},"
        + "{'id':8,'selluid':1001,'username':'Alice','crystal':60,'gold':500000,'unitprice':8333}]}]";
    /// <summary>
    /// The market reply: tp 3 pages and tax 0.05. Offer 7 belongs to another seller and offers
    /// purchase; offer 8 is the user's own uid 1001 and offers put-off.
    /// </summary>
    const string Trade = Shop + "trade/", Row = Trade + "Scroll View/Grid/user_trade_item(Clone)";

    /// <summary>
    /// Opens the trade tab and waits for the first offer row.
    /// </summary>
    static void Offers() { Game.ShopTab("trade"); UntilShown(Row); }

    [Fact]
    public void MarketListsOffersAndBuysOneAfterConfirming()
    {
        using (var server = Hall(Market + ",'2007':[{'code':1,'user':{'gold':223456,'crystal':40}}]"))
        {
            Offers();
            Game.Request(server, 2005, "{'pi':1}");
            Assert.Equal("10万", Game.Text(Row + "/labGold"));
            // Own offers show put-off in place of purchase.
            Assert.True(Game.Shown(Row + "/btnPurchase") && !Game.Shown(Row + "/btnPutOff"));
            Assert.True(Game.Shown(Row + "#2/btnPutOff"));

            Player.Click(Row + "/btnPurchase");
            Player.Click(Confirm + "ok");
            Game.Request(server, 2007, "{'marketid':7}");
            UntilGold("223,456");
            Assert.Equal("购买成功!", Game.Tip);
            // After a purchase the list is fetched again, making a second 2005 request.
            Game.Sent(server, 2005, 2);
        }
    }

    [Fact]
    public void MarketPagesWithinItsPagesAndFiltersWhatCanBeBought()
    {
        using (var server = Hall(Market))
        {
            Offers();
            // Page 1 of 3 has no previous page.
            Assert.False(Game.Enabled(Trade + "prev_page"));
            Player.Click(Trade + "next_page");
            Game.Request(server, 2005, "{'pi':2}", 2);
            Player.Click(Trade + "next_page");
            Game.Request(server, 2005, "{'pi':3}", 3);
            // After page 3, which equals tp, the next-page button is disabled.
            Game.Until(() => !Game.Enabled(Trade + "next_page"), "the last page");
            Player.Click(Trade + "see_can_buy");
            // The filter keeps the current page and adds crystal 1.
            Game.Request(server, 2005, "{'pi':3,'crystal':1}", 4);
        }
    }

    [Fact]
    public void SellingGoldRefusesAPriceOverTheMostAndWhatTheGoldCannotPay()
    {
        // Tax 0.3 on 123456 gold: selling 100000 costs a 30000 fee, and 130000 exceeds the gold.
        using (var server = Hall(Market.Replace("0.05", "0.3") + ",'2006':[{'code':1,'user':{'gold':18456}}]"))
        {
            Offers();
            const string Sell = Trade + "confirmSelloffGoldWidget/";
            Player.Click(Trade + "btnSellOff");
            Assert.Equal("10万金币", Game.Text(Sell + "labelGoldCoins"));
            Player.Type(Sell + "inputCrystals", "50");
            // The typed 50 is cut back to the highest price, 10, with a tip.
            Assert.Equal("10", Game.Input(Sell + "inputCrystals"));
            Assert.Equal("您设置的出售的价格己超出最高售价10", Game.Tip);
            // Waits out the tip so that the next one can be read.
            Player.Wait(2.5f);

            Player.Click(Sell + "btnAdd");
            Player.Click(Sell + "btnOk");
            // After btnAdd the amount exceeds the 123456 gold carried, and the sale is refused on
            // the client.
            Assert.Equal("对不起，您的金币不足!", Game.Tip);
            Player.Wait(2.5f);
            Player.Click(Sell + "btnMinus");
            Player.Click(Sell + "btnOk");
            // Back at 100000, the amount fits but not with the 0.3 fee.
            Assert.Equal("出售金币失败，您的金币不足以支付出售手续费。", Game.Tip);
            // Neither refusal sent a sell request.
            Assert.Empty(server.Received(2006));

            Replies(server, Market + ",'2006':[{'code':1,'user':{'gold':18456}}]");
            // Paging fetches the market again, and the sale then passes against its 0.05 tax.
            Player.Click(Trade + "next_page");
            Game.Sent(server, 2005, 2);
            Player.Wait(0.5f);
            Player.Click(Trade + "btnSellOff");
            Player.Type(Sell + "inputCrystals", "8");
            Player.Click(Sell + "btnOk");
            Game.Request(server, 2006, "{'gold':100000,'crystal':8}");
            // 123456 - 100000 - 5000 fee = 18456, the gold the reply sets.
            UntilGold("18,456");
            Assert.Equal("金币已经上架，祝早日遇到买家。", Game.Tip);
        }
    }

    [Fact]
    public void PuttingOffAnOwnOfferReturnsItsGoldOrSaysWhyNot()
    {
        // Code -203 on put-off gives the already-bought tip.
        using (var server = Hall(Market + ",'2008':[{'code':-203}]"))
        {
            Offers();
            Player.Click(Row + "#2/btnPutOff");
            Player.Click(Confirm + "ok");
            Game.Request(server, 2008, "{'marketid':8}");
            Game.UntilTip("已经被别的玩家买走了，看看别的吧！");

            Replies(server, Market + ",'2008':[{'code':1,'user':{'gold':623456}}]");
            Player.Click(Row + "#2/btnPutOff");
            Player.Click(Confirm + "ok");
            UntilGold("623,456");
            // The tip returns the offer's gold, 500000, as 50万.
            Assert.Equal("金币已成功下架,返还[fff100][金币+50万][-]", Game.Tip);
        }
    }

    // ---- the market's other version (GoldTradeList, the shop's last tab)

    const string Other = Shop + "gold_trade/", OtherRow = Other + "Scroll View/grid/tradePrefabs(Clone)";

    [Fact]
    public void OtherMarketListsBuysAndPutsOff()
    {
        // Code -201 on a purchase gives the same tip text as -203 on a put-off.
        using (var server = Hall(Market + ",'2007':[{'code':-201}]"))
        {
            Game.ShopTab("gold_trade");
            Game.Request(server, 2005, "{'pi':1}");
            UntilShown(OtherRow);
            Assert.Equal("10万", Game.Text(OtherRow + "/gold_coins_value"));
            // Same offers as the other tab: the own row shows put_off and no buy_in.
            Assert.True(Game.Shown(OtherRow + "/buy_in") && Game.Shown(OtherRow + "#2/put_off") && !Game.Shown(OtherRow + "#2/buy_in"));
            // prve_page is the previous-page button of this tab and is disabled on page 1.
            Assert.False(Game.Enabled(Other + "prve_page"));

            Player.Click(OtherRow + "/buy_in");
            // The confirmation text shows the offer's 10 crystal against its 10万 gold.
            Assert.Equal("请确认此购买信息\r\n[fff100][黄钻-10][-] 换取 [fff100][金币+10万][-]", Game.Text(Other + "purchaseGoldConfirmWidget/content"));
            Player.Click(Other + "purchaseGoldConfirmWidget/btnOk");
            Game.Request(server, 2007, "{'marketid':7}");
            Game.UntilTip("已经被别的玩家买走了，看看别的吧！");

            Replies(server, Market + ",'2007':[{'code':1,'user':{'gold':223456}}],'2008':[{'code':1,'user':{'gold':723456}}]");
            Player.Click(OtherRow + "/buy_in");
            Player.Click(Other + "purchaseGoldConfirmWidget/btnOk");
            UntilGold("223,456");
            Assert.Equal("购买成功!", Game.Tip);

            // Waits out the purchase tip before the put-off.
            Player.Wait(2.5f);
            Player.Click(OtherRow + "#2/put_off");
            Player.Click(Other + "putOffConfirmWidget/btnOk");
            Game.Request(server, 2008, "{'marketid':8}");
            UntilGold("723,456");
            Assert.Equal("金币已成功下架,返还[fff100][金币+50万][-]", Game.Tip);
        }
    }

    [Fact]
    public void OtherMarketSellKeepsThePriceInLimitsAndTheGoldCovered()
    {
        // Tax 0.05 on 123456 gold; after the first sale the reply sets 102000.
        using (var server = Hall(Market + ",'2006':[{'code':1,'user':{'gold':102000}}]"))
        {
            Game.ShopTab("gold_trade");
            UntilShown(OtherRow);
            const string Sell = Other + "sellOffWidget/";
            Player.Click(Other + "btnSellOff");
            Player.Type(Sell + "crystalV", "500");
            // As on the other tab, 500 is cut back to the highest price, 10.
            Assert.Equal("10", Game.Input(Sell + "crystalV"));
            Assert.Equal("您设置的出售的价格己超出最高售价10", Game.Tip);

            Player.Click(Sell + "btnAdd");
            // btnAdd raises the amount to 50万, beyond the gold carried.
            Assert.Equal("50万金币", Game.Text(Sell + "goldV"));
            Player.Wait(2.5f);
            Player.Click(Sell + "btnOk");
            Assert.Equal("对不起，您的金币不足!", Game.Tip);
            Player.Click(Sell + "btnMinus");
            Player.Type(Sell + "crystalV", "9");
            Player.Click(Sell + "btnOk");
            // After btnMinus the amount is back at 100000, priced at 9 crystal.
            Game.Request(server, 2006, "{'gold':100000,'crystal':9}");
            UntilGold("102,000");
            // A sale that succeeds closes the sell widget.
            Assert.False(Game.Shown(Sell));
            Assert.Single(server.Received(2006));

            // the gold covers the amount but not its fee
            Player.Wait(2.5f);
            // 100000 fits within 102000, but with the 5000 fee it needs 105000.
            Player.Click(Other + "btnSellOff");
            Player.Click(Sell + "btnOk");
            Assert.Equal("出售金币失败，您的金币不足以支付出售手续费。", Game.Tip);
            Player.Wait(0.5f);
            // Still one sell request after the wait: the fee refusal sent nothing.
            Assert.Single(server.Received(2006));
        }
    }

    // ---- props shop (the shop's second tab)

    const string Props = "insert into props values(1,'踢人卡','将玩家踢出房间',1),(3,'喇叭','可以公开喊话',3);";

    [Fact]
    public void PropsShopListsItsTableAndBuysTheNumberChosenButNone()
    {
        // Row (2,5,3) is listed second, priced 5 crystal, and its last value matches the props row
        // whose name is shown.
        using (var server = Hall(",'3008':[{'code':1,'propid':2,'count':3,'user':{'gold':123456,'crystal':35}}]",
            Props + "insert into shop_props values(1,10,1),(2,5,3);"))
        {
            Game.ShopTab("props");
            const string Horn = Shop + "props/Scroll View/Grid/probs_item(Clone)#2", Buy = Shop + "props/confirmBuyPropsWidget/";
            UntilShown(Horn);
            Assert.Equal("喇叭", Game.Text(Horn + "/labName"));

            Player.Click(Horn + "/btnBuy");
            Player.Click(Buy + "btnMinus");
            // Stepping down to none disables OK.
            Assert.False(Game.Enabled(Buy + "btnOk"));
            Player.Type(Buy + "labelNum", "2");
            Player.Click(Buy + "btnAdd");
            // 2 typed plus one add gives 3, and 3 × 5 = 15 crystal.
            Assert.Equal("共需耗费 15 黄钻", Game.Text(Buy + "labelTitle"));
            Player.Click(Buy + "btnOk");
            // The request sends the row's first value as marketid, with the count.
            Game.Request(server, 3008, "{'marketid':2,'count':3}");
            // 50 - 15 = 35 crystal.
            Game.Until(() => Game.Text(Crystal) == "35", "the crystals paid");
            Assert.Equal("购买成功 已到您的\"背包\"中。", Game.Tip);
            Assert.False(Game.Shown(Buy));
        }
    }

    // ---- points shop

    [Fact]
    public void PointsShopListsItsTableAndExchangesWhenThePointsDo()
    {
        // Row (1,500,1,4) costs 500 points; the success reply's score of 300 is 800 - 500.
        using (var server = Hall(",'3009':[{'code':-97}]", "insert into shop_points values(1,500,1,4),(7,5000,23,3)"))
        {
            Game.ShopTab("points");
            const string Card = Shop + "points/Scroll View/Grid/points_item(Clone)";
            UntilShown(Card);
            Assert.Equal("500积分", Game.Text(Card + "/labPoints"));

            RefusedThenDone(server, Card + "/btnExchange", Confirm + "ok", "对不起，您的积分不足!", ",'3009':[{'code':1,'user':{'score':300}}]");
            Game.Request(server, 3009, "{'marketid':1}");
            Game.UntilTip("购买成功 已到您的\"背包\"中。");
            // Both the refused and the successful exchange sent 3009.
            Game.Sent(server, 3009, 2);
        }
    }

    // ---- medal shop

    [Fact]
    public void MedalShopListsItsRowsAndExchangesOrSaysWhyNot()
    {
        // Each non-zero medal count in a row adds a line; the first two rows also show a 1W gold
        // line and the third does not.
        using (var server = Hall(",'3010':[{'code':-92}]", "insert into shop_medal values(1,12,0,0,0,6),(2,0,3,0,0,6),(13,0,5,2,5,5)"))
        {
            Game.ShopTab("medals");
            const string Copper = Shop + "medals/topContent/copper/Label", Item = Shop + "medals/Scroll View/Grid/medal_item(Clone)";
            UntilShown(Item);
            // The copper label shows medal type 1's count, 20.
            Assert.Equal("20", Game.Text(Copper));
            Assert.Equal(new[] { "[000000]1W金币[-]\n铜章x12", "[000000]1W金币[-]\n银章x3", "银章x5\n金章x2" },
                Game.Texts(Shop + "medals/Scroll View/Grid", "labMedalNum"));

            RefusedThenDone(server, Item + "/btnExchange", Shop + "medals/tipsScript/confirm/yes", "奖章不足",
                ",'3010':[{'code':1,'usermedal':[{'medaltype':1,'num':8}],'user':{'gold':133456}}]");
            Game.Request(server, 3010, "{'marketid':1}");
            // 20 - 12 copper for the first row, and the gold rises by the 1W: 123456 + 10000 =
            // 133456.
            Game.Until(() => Game.Text(Copper) == "8", "the medals paid");
            Assert.Equal("133,456", Game.Text(Gold));
            Assert.Equal("兑换成功！", Game.Tip);
        }
    }

    // ---- the backpack: props and medals, gifts, selling gifts

    [Fact]
    public void BackpackOpensOnThePropsCountedAndTheMedals()
    {
        // Prop 8 has no props row, so only props 1 and 3 are listed, followed by three medal
        // cells.
        using (var server = Hall(",'3004':[{'code':1,'props':[{'id':1,'num':3},{'id':8,'num':2},{'id':3,'num':5}]}]", Props))
        {
            Player.Click("UIRoot/_UIContainer/bottom/btnBackpack");
            const string Grid = Bag + "props/Scroll View/drag_widget/Grid";
            Game.Until(() => Game.Items(Grid).Length == 5, "the props and medals");
            // By the time the grid fills, 3004 has been sent for the second time.
            Game.Request(server, 3004, "{'uid':1001}", 2);
            // Prop cells are named by their index in the reply: 0 and 2, since index 1, prop 8, is
            // skipped.
            Assert.Equal(new[] { "item0", "item2", "medal(Clone)", "medal(Clone)", "medal(Clone)" }, Game.Items(Grid).Select(t => t.name));
            Assert.Equal(new[] { "3", "5", "20", "0", "1" }, Game.Texts(Grid, "num"));
            // The icon sprite is named after the prop id, here 3.
            Assert.Equal("props3", Game.Items(Grid)[1].Find("icon").GetComponent<UISprite>().spriteName);
            Assert.Equal("123,456", Game.Text(Bag + "props/gold/Label"));
            Player.Click("UIRoot/backpack_widget/btnClose");
            Assert.False(Game.Shown("UIRoot/backpack_widget"));
        }
    }

    /// <summary>
    /// Gift rows; the third value is the price, 60000 for id 5.
    /// </summary>
    const string Gifts = "insert into gift values(5,'跑车',60000,'gift_car'),(6,'游艇',100000,'gift_ship'),(7,'直升机',500000,'gift_copter'),(8,'飞机',2000000,'gift_plane');";
    /// <summary>
    /// Gift 5 is held twice and gift 6 not at all; charm 12345.
    /// </summary>
    const string HeldGifts = ",'3004':[{'code':1,'charm':12345,'gifts':[{'id':5,'num':2},{'id':6,'num':0}]}]";

    [Fact]
    public void GiftTabListsTheGiftsCountedAndTheCharm()
    {
        using (var server = Hall(HeldGifts, Gifts))
        {
            Game.BagTab("gifts");
            const string Grid = Bag + "gifts/Scroll View/drag_widget/Grid/";
            // Gift cells are named by gift id.
            UntilShown(Grid + "5");
            Assert.Equal("2", Game.Text(Grid + "5/num"));
            Assert.Equal("gift_car", Player.Find(Grid + "5/icon").GetComponent<UISprite>().spriteName);
            Assert.Equal("0", Game.Text(Grid + "6/num"));
            // 12345 is shown as 1万2345.
            Assert.Equal("魅力: 1万2345", Game.Text(Bag + "gifts/Charms/Label"));
        }
    }

    [Fact]
    public void SellingGiftsKeepsTheNumberTypedToWhatIsHeld()
    {
        using (var server = Hall(HeldGifts + ",'3005':[{'code':1,'giftid':5,'charm':100,'user':{'gold':171456},'gifts':[{'id':5,'num':1}]}]", Gifts))
        {
            Game.BagTab("gifts");
            UntilShown(Bag + "gifts/Scroll View/drag_widget/Grid/5");
            Player.Click(Bag + "gifts/btnSellOff");
            const string Grid = "UIRoot/SellOffGiftWidget/Scroll%20View/drag_widget/Grid/", Car = Grid + "5/";
            // Selling starts with no number chosen, and a gift held zero times cannot be raised.
            Assert.False(Game.Enabled(Car + "sell"));
            Assert.False(Game.Enabled(Grid + "6/num_add"));

            Player.Type(Car + "num", "9");
            // 9 typed is cut back to the 2 held.
            Assert.Equal("2", Game.Input(Car + "num"));
            // 2 × 48000, which is 80% of the 60000 price.
            Assert.Equal("96,000", Game.Text(Car + "prices"));
            Player.Click(Car + "num_minus");
            Player.Click(Car + "sell");
            // One sold: 123456 + 48000 = 171456, the gold in the reply.
            Game.Request(server, 3005, "{'giftid':5,'num':1}");
            UntilGold("171,456");
            Assert.Equal("出售成功。", Game.Tip);
            Assert.Equal("1", Game.Text(Bag + "gifts/Scroll View/drag_widget/Grid/5/num"));
            Assert.Equal("魅力: 100", Game.Text(Bag + "gifts/Charms/Label"));
            // After the sale the typed number returns to 0 while the backpack shows 1 left.
            Assert.Equal("0", Game.Input(Car + "num"));
            Player.Click("UIRoot/SellOffGiftWidget/btnClose");
            Assert.False(Game.Shown("UIRoot/SellOffGiftWidget"));
        }
    }

    // ---- gift codes (the hall's button)

    [Fact]
    public void GiftCodeIsAskedForSentAndRewardedOrRefused()
    {
        using (var server = Hall(",'5017':[{'code':-210}]", Props))
        {
            const string Codes = "UIRoot/GiftExchangeScript/";
            Player.Click("UIRoot/_UIContainer/top/btnGiftCode");
            Player.Click(Codes + "btnExchange");
            // An empty code is refused on the client with a message and no request.
            Assert.Equal("亲，兑换码还没填写哦!", Game.Text(Codes + "errorLbl"));
            Player.Type(Codes + "input", "VIP888");
            Player.Click(Codes + "btnExchange");
            Game.Request(server, 5017, "{'id':'VIP888'}");
            Game.Until(() => Game.Text(Codes + "errorLbl") == "抱歉，您输入的兑换码错误！", "the refusal");

            // Type 1 is gold, 10000 shown as 1万; type 6 is a prop, resid 1 naming the props row,
            // with count 2.
            Replies(server, ",'5017':[{'code':1,'user':{'gold':133456},'results':[{'type':1,'val':10000},{'type':6,'val':2,'resid':'1'}]}]");
            Player.Click(Codes + "btnExchange");
            UntilGold("133,456");
            Assert.Equal(new[] { "1万金币", "踢人卡 x 2" }, Game.Texts("UIRoot/reward_get_widget/ctx/Scroll View/Grid", "name"));
            // The template item stays hidden while the grid shows the rewards.
            Assert.False(Game.Shown("UIRoot/reward_get_widget/ctx/Scroll View/item"));
            Player.Click("UIRoot/reward_get_widget/btnClose");
            Assert.False(Game.Shown("UIRoot/reward_get_widget"));
            Player.Click(Codes + "btnClose");
            Assert.False(Game.Shown(Codes));
        }
    }

    // ---- wallet (the backpack's fourth tab)

    const string Vip = "insert into vip values(0,0,0,100,50),(1,0,0,300,60);";
    /// <summary>
    /// Root of the backpack's wallet tab.
    /// </summary>
    const string Wallet = Bag + "wallet/";

    [Fact]
    public void WalletStoresAndTakesInTenThousandsWithinWhatThereIs()
    {
        using (var server = Hall(",'3003':[{'code':1,'gold':20000,'user':{'gold':103456,'crystal':50,'score':800}}]", Vip))
        {
            Game.BagTab("wallet");
            // The 100 in the level-0 vip row appears as the limit 100万.
            Game.Until(() => Game.Text(Wallet + "limit") == "上限100万", "the wallet");
            // Store is disabled while the amount is zero.
            Assert.False(Game.Enabled(Wallet + "store_in/store"));

            Player.Click(Wallet + "store_in/button_add");
            Player.Click(Wallet + "store_in/button_add");
            // Two adds make 2 × 10000, so 20000 is sent.
            Player.Click(Wallet + "store_in/store");
            Game.Request(server, 3003, "{'uid':1001,'gold':20000}");
            Game.Until(() => Game.Text(Wallet + "gold_store/value") == "2万", "the gold stored");
            // 103456 is shown as 10万3456.
            Assert.Equal("10万3456", Game.Text(Wallet + "gold_carry/value"));

            Replies(server, ",'3003':[{'code':1,'gold':-10000,'user':{'gold':113456,'crystal':50,'score':800}}]");
            Player.Type(Wallet + "store_out/num", "9");
            // 9 is cut back to the 2万 stored, and the minus leaves 1.
            Assert.Equal("2", Game.Input(Wallet + "store_out/num"));
            Player.Click(Wallet + "store_out/button_minus");
            Player.Click(Wallet + "store_out/get");
            // Taking out sends a negative amount, -10000.
            Game.Request(server, 3003, "{'uid':1001,'gold':-10000}", 2);
            Game.Until(() => Game.Text(Wallet + "gold_store/value") == "1万", "the gold taken");
            Assert.Equal(2, server.Received(3003).Length);
        }
    }

    [Fact]
    public void WalletRefusesToStorePastItsLimit()
    {
        // 950000 stored against a 1000000 limit; typing 6 asks for 60000 more, reaching 1010000.
        using (var server = Hall("", Vip, "{'uid':1001,'gold':1500000,'bankgold':950000}"))
        {
            Game.BagTab("wallet");
            Game.Until(() => Game.Text(Wallet + "gold_store/value") == "95万", "the wallet");
            Player.Type(Wallet + "store_in/num", "6");
            Player.Click(Wallet + "store_in/store");
            Assert.Equal("[512605]存入失败，存入的金币数额大于钱包能存入的最大数值， 充值并提高VIP等级可存入更多金币。[-]", Game.Text(Confirm + "content"));
            Player.Wait(0.5f);
            // The refusal is shown before any request is sent.
            Assert.Empty(server.Received(3003));
        }
    }

    // ---- the older wallet (the details page of the user centre, from the hall's user picture)

    [Fact]
    public void OlderWalletStoresAndTakesOutOrSaysWhyNot()
    {
        const string Old = "UIRoot/UserDetailMgr/listRight/wallet_info/", Offer = "UIRoot/recommandRechargeWidget/";
        using (var server = Hall(",'3003':[{'code':1,'gold':20000,'user':{'gold':103456,'crystal':50,'score':800}}]", Vip, "{'uid':1001,'gold':123456,'bankgold':30000}"))
        {
            Player.Click("UIRoot/_UIContainer/bottom/user_info/texUserIcon");
            Player.Click("UIRoot/UserCenterWidget/btnDetail");
            // bankgold 30000 is shown as 3万.
            Assert.Equal("3万", Game.Text(Old + "goldCoinsStore"));
            Assert.Equal("钱包可存取的金币上限为：100万", Game.Text(Old + "wallet_bg/limitValue"));
            Player.Type(Old + "store_in/input", "13");
            Player.Click(Old + "btnInput");
            // 13 is refused with the limit text and the recharge offer, and nothing is sent.
            Assert.Equal("存入失败，存入的金币数额大于钱包能存入的最大数值， 充值并提高VIP等级可存入更多金币。", Game.Text(Offer + "labDesc"));
            Player.Click(Offer + "btnCancle");
            Assert.False(Game.Shown(Offer.TrimEnd('/')));

            // 2 sends 20000.
            Player.Type(Old + "store_in/input", "2");
            Player.Click(Old + "btnInput");
            Game.Request(server, 3003, "{'uid':1001,'gold':20000}");
            // The tip gives the room left: 100万 - 5万 stored = 95万.
            Game.UntilTip("存入金币成功,当前用户级别,还可以存入95万");
            Assert.Equal("5万", Game.Text(Old + "goldCoinsStore"));
            // 103456 carried is shown cut to 10.34万.
            Assert.Equal("10.34万", Game.Text(Old + "goldCoinsCarry"));

            Replies(server, ",'3003':[{'code':-1}]");
            Player.Type(Old + "store_out/input", "6");
            Player.Click(Old + "btnOutput");
            // 6万 asked against 5万 stored is refused on the client, so still one 3003 request.
            Game.UntilTip("取出金币失败，取出的金币数大于钱包的金币数。");
            Assert.Single(server.Received(3003));
            // The next tip can be read only after this one has gone.
            Game.TipGone();
            Player.Type(Old + "store_out/input", "5");
            Player.Click(Old + "btnOutput");
            Game.Request(server, 3003, "{'uid':1001,'gold':-50000}", 2);
            // The -50000 request gets code -1, which shows the generic failure tip.
            Game.UntilTip("操作失败,请重试!");
        }
    }

    // ---- crystal game (from the backpack's drivers tab)

    [Fact]
    public void CrystalGameShowsItsRoomAndWhetherItIsOpen()
    {
        // Adds a room to the user reply; its pay, crystal and minlimit fill the rule text below.
        string rooms = User.Replace("'score':800", "'score':800,'rooms':[{'id':1,'minlimit':'2万','pay':'1万','crystal':5,'score':10}]");
        using (var server = Hall(",'3011':[{'code':1,'results':[]}],'10017':[{'code':1,'p':1}]", null, rooms))
        {
            Game.BagTab("drivers");
            Player.Click(Bag + "drivers/btnCrystal");
            // The pay of 1万, 5 players and the minlimit of 2万 come straight from the room.
            Assert.Equal("1.报名费1万金币,凑齐5个人自动开场,开场每人发2万金币.", Game.Text("UIRoot/CrystalWidget/labLimit"));
            Game.Request(server, 10017, "{}");
            // The 10017 reply with p 1 brings the games-used-up subtitle, yet Play stays enabled.
            Game.Until(() => Game.Text("UIRoot/CrystalWidget/labSubTitle") == "**您今天比赛次数已用光**", "the games used up");
            Assert.True(Game.Enabled("UIRoot/CrystalWidget/btnPlay"));
            Player.Click("UIRoot/CrystalWidget/btnClose");
            Assert.False(Game.Shown("UIRoot/CrystalWidget"));
        }
    }

    // ---- gold mine (the hall's button)

    [Fact]
    public void GoldMineGivesItsRewardOnceAndItsPurchaseAddsDays()
    {
        // The claim adds 1000: 123456 + 1000 = 124456. The purchase reply is a command 108 entry
        // with 30 days and crystal 20.
        using (var server = Hall(",'5100':[{'code':1,'gold':1000,'user':{'gold':124456}}]"
            + ",'1003':[{'cid':108,'data':{'amount':30,'days':30,'user':{'gold':124456,'crystal':20}}}]"))
        {
            const string Mine = "UIRoot/goldmine_widget/";
            Player.Click("UIRoot/_UIContainer/top/btnGoldmine");
            Assert.True(Game.Shown(Mine + "buyView") && Game.Enabled(Mine + "getBtn"));

            Player.Click(Mine + "getBtn");
            Game.Request(server, 5100, "{}");
            UntilGold("124,456");
            Assert.Equal("恭喜您，领取了1000金币，明天再来吧！", Game.Tip);
            // After one claim the get button is disabled.
            Assert.False(Game.Enabled(Mine + "getBtn"));

            Player.Click(Mine + "buyView/btnBuy");
            // The mine's purchase goes through 1003 with golded 2, where a plain recharge sends 0.
            Game.Request(server, 1003, "{'amount':30,'nature':2,'golded':2,'os':'android'}");
            Game.Until(() => Game.Text(Mine + "dayLbl") == "30", "the days bought");
            // Bought days switch the mine from its buy view to its time view.
            Assert.True(Game.Shown(Mine + "timeView") && !Game.Shown(Mine + "buyView"));
            Assert.Equal("20", Game.Text(Crystal));
            Player.Click(Mine + "btnClose");
            Assert.False(Game.Shown(Mine));
        }
    }
}
