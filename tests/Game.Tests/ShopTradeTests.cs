using System.Linq;
using Newtonsoft.Json.Linq;
using SYNEVAN;
using UnityEngine;
using Xunit;

/// <summary>Shop and trade. "The other ..." is the other version of a screen; its buttons' methods are set in the Inspector.</summary>
public class ShopTradeTests
{
    const string User = "{'uid':1001,'gold':123456,'crystal':50,'score':800,'usermedal':[{'medaltype':1,'num':20},{'medaltype':3,'num':1}]}";
    const string Gold = "UIRoot/_UIContainer/bottom/user_info/labGoldCoins";
    const string Tip = "UIRoot/TipsWidget/Panel/widget/text";
    const string Confirm = "UIRoot/ConfirmWidget/panel/widget/";
    const string Crystal = "UIRoot/_UIContainer/bottom/user_info/labCrystal";

    /// <summary>JSON written with ' for ".</summary>
    static string J(string s) { return s.Replace('\'', '"'); }

    /// <summary>The hall after the login, with these replies (",'CID':[...]" each) and the rows in a fresh config database.</summary>
    static Server Hall(string replies, string rows = null, string user = User)
    {
        var server = new Server(J("{'login':11000,'replies':{'11000':[{'code':1,'user':" + user + "}]" + replies + "}}"));
        Game.Start(server, "login");
        Game.Until(() => Application.loadedLevelName == "hall", "the hall");
        YZAccessDB.initDBPath(Application.dataPath, Application.persistentDataPath);
        if (rows != null) YZAccessDB.QueryConfig(rows);
        return server;
    }

    static string Text(string path) { return Game.Label(path)?.text; }
    static string Text(Transform t, string path) { return t.Find(path).GetComponent<UILabel>().text; }
    static string Sprite(Transform t, string path) { return t.Find(path).GetComponent<UISprite>().spriteName; }
    static bool On(Transform t, string path) { return t.Find(path).GetComponent<UIButton>().isEnabled; }
    static bool On(string path) { return Player.Find(path).GetComponent<UIButton>().isEnabled; }
    static string Input(string path) { return Player.Find(path).GetComponent<UIInput>().value; }
    static void UntilTip(string tip) { Game.Until(() => Text(Tip) == tip, "the tip " + tip); }
    static void UntilGold(string gold) { Game.Until(() => Text(Gold) == gold, "the gold " + gold); }
    /// <summary>New replies; waits for the tip shown to go, as it keeps others out.</summary>
    static void Replies(Server server, string replies) { server.SetReplies(J("{'replies':{" + replies.Substring(1) + "}}")); Player.Wait(2.5f); }

    /// <summary>Player.Click, for one of several objects of one name.</summary>
    static void Tap(GameObject go) { go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver); Player.Wait(0.05f); }

    static T Open<T>() where T : Component { return Player.Open(typeof(T).FullName).GetComponent<T>(); }

    /// <summary>Runs frames until the server got a request with that cid (the n-th), returns its data.</summary>
    static string Sent(Server server, int cid, int n = 1)
    {
        Game.Until(() => server.Received(cid).Length >= n, "request " + cid);
        return server.Received(cid)[n - 1];
    }

    /// <summary>Asserts the data of the n-th request with that cid (keys in any order).</summary>
    static void Request(Server server, int cid, string expected, int n = 1)
    {
        string data = Sent(server, cid, n);
        Assert.True(JToken.DeepEquals(JToken.Parse(J(expected)), JToken.Parse(data)), "request " + cid + " sent " + data);
    }

    // ---- gold shop

    [Fact]
    public void GoldShopListsItsTableAndBuysOrOffersTheRecharge()
    {
        using (var server = Hall(",'3007':[{'code':-98}]", "insert into shop_gold values(50,500000,50000),(10,100000,5000)"))
        {
            Open<GoldShopWidget>();
            const string Item = "UIRoot/GoldShopWidget/Scroll View/Grid/gold_item(Clone)/";
            Assert.Equal("10万", Text(Item + "labGold"));
            Assert.Equal("10个", Text(Item + "labCrystal"));
            Assert.Equal("赠送 5000金币", Text(Item + "labHandsel"));
            Player.Click(Item + "buttonBuy");
            Request(server, 3007, "{'gold':100000}");
            Game.Until(() => Text(Confirm + "content") == "[512605]你的黄钻不足,购买失败,是否立即充值?[-]", "the recharge offer");

            Replies(server, ",'3007':[{'code':1,'gold':100000,'user':{'gold':223456,'crystal':40}}]");
            Player.Click(Item + "buttonBuy");
            UntilGold("223,456");
            Assert.Equal("恭喜，您成功购买了[fff100]10万[-]金币，您迈向富豪又近了一步！", Text(Tip));
        }
    }

    // ---- trade between players (UserTradeWidget)

    const string Market = ",'2005':[{'code':1,'tp':3,'tax':0.05,'results':["
        + "{'id':7,'selluid':2002,'username':'Bob','color':'ff0000','crystal':10,'gold':100000,'unitprice':10000},"
        + "{'id':8,'selluid':1001,'username':'Alice','crystal':60,'gold':500000,'unitprice':8333}]}]";
    const string Row = "UIRoot/UserTradeWidget/Scroll View/Grid/user_trade_item(Clone)";

    static void Offers() { Game.Until(() => Player.Find(Row) != null, "the offers"); }
    static GameObject TradeRow(int n) { return Player.Find("UIRoot/UserTradeWidget/Scroll View/Grid").transform.GetChild(n).gameObject; }

    [Fact]
    public void MarketListsOffersAndBuysOneAfterConfirming()
    {
        using (var server = Hall(Market + ",'2007':[{'code':1,'user':{'gold':223456,'crystal':40}}]"))
        {
            Open<UserTradeWidget>();
            Request(server, 2005, "{'pi':1}");
            Offers();
            var bob = TradeRow(0).GetComponent<UserTradeItem>();
            Assert.Equal("10个", bob.labCrystal.text);
            Assert.Equal("10万", bob.labGold.text);
            Assert.Equal("[ff0000]Bob[-]", bob.labSeller.text);
            Assert.True(bob.btnPurchase.gameObject.activeSelf);
            Assert.True(TradeRow(1).GetComponent<UserTradeItem>().btnPutOff.gameObject.activeSelf);
            Player.Wait(0.1f);

            Player.Click(Row + "/btnPurchase");
            Assert.Equal("[512605]请确认此购买信息\n[ffffff][黄钻-10] 换取 [金币+10万][-][-]", Text(Confirm + "content"));
            Player.Click(Confirm + "ok");
            Request(server, 2007, "{'marketid':7}");
            UntilGold("223,456");
            Assert.Equal("购买成功!", Text(Tip));
            Sent(server, 2005, 2);
        }
    }

    [Fact]
    public void MarketPagesWithinItsPagesAndFiltersWhatCanBeBought()
    {
        using (var server = Hall(Market))
        {
            Open<UserTradeWidget>();
            Offers();
            UIButton prev = Player.Find("UIRoot/UserTradeWidget/prev_page").GetComponent<UIButton>();
            UIButton next = Player.Find("UIRoot/UserTradeWidget/next_page").GetComponent<UIButton>();
            Assert.False(prev.isEnabled);
            Assert.True(next.isEnabled);
            Player.Click("UIRoot/UserTradeWidget/next_page");
            Request(server, 2005, "{'pi':2}", 2);
            Player.Click("UIRoot/UserTradeWidget/next_page");
            Request(server, 2005, "{'pi':3}", 3);
            Game.Until(() => !next.isEnabled, "the last page");
            Player.Click("UIRoot/UserTradeWidget/see_can_buy");
            Request(server, 2005, "{'pi':3,'crystal':1}", 4);
        }
    }

    [Fact]
    public void SellingGoldRefusesWhatTheGoldCannotPayWithTheFee()
    {
        using (var server = Hall(Market.Replace("0.05", "0.3") + ",'2006':[{'code':1,'user':{'gold':18456}}]"))
        {
            var widget = Open<UserTradeWidget>();
            Offers();
            widget.selloffGold();
            Player.Wait(0.1f);
            const string Sell = "UIRoot/UserTradeWidget/confirmSelloffGoldWidget/";
            var sell = widget.confirmSelloffGoldWidget;
            Assert.Equal("10万金币", sell.labelGoldCoins.text);
            Assert.Equal("提示：出售金币需要支付30.0%的手续费", sell.labTax.text);

            Player.Click(Sell + "btnAdd");
            Assert.Equal("50万金币", sell.labelGoldCoins.text);
            Player.Click(Sell + "btnOk");
            Assert.Equal("对不起，您的金币不足!", Text(Tip));
            Player.Wait(2.5f);
            Player.Click(Sell + "btnMinus");
            Player.Click(Sell + "btnOk");
            Assert.Equal("出售金币失败，您的金币不足以支付出售手续费。", Text(Tip));
            Assert.Empty(server.Received(2006));

            Replies(server, Market + ",'2006':[{'code':1,'user':{'gold':18456}}]");
            Player.Click("UIRoot/UserTradeWidget/next_page");
            Game.Until(() => ConfirmSelloffGoldWidget.m_fTax == 5, "the market's new fee");
            widget.selloffGold();
            Player.Type(Sell + "inputCrystals", "8");
            Player.Click(Sell + "btnOk");
            Request(server, 2006, "{'gold':100000,'crystal':8}");
            Assert.False(sell.gameObject.activeInHierarchy);
            UntilGold("18,456");
            Assert.Equal("金币已经上架，祝早日遇到买家。", Text(Tip));
        }
    }

    [Fact]
    public void PuttingOffAnOwnOfferReturnsItsGoldOrSaysWhyNot()
    {
        using (var server = Hall(Market + ",'2008':[{'code':-203}]"))
        {
            Open<UserTradeWidget>();
            Offers();
            Player.Wait(0.1f);
            Tap(TradeRow(1).transform.Find("btnPutOff").gameObject);
            Player.Click(Confirm + "ok");
            Request(server, 2008, "{'marketid':8}");
            UntilTip("已经被别的玩家买走了，看看别的吧！");

            Replies(server, Market + ",'2008':[{'code':1,'user':{'gold':623456}}]");
            Tap(TradeRow(1).transform.Find("btnPutOff").gameObject);
            Player.Click(Confirm + "ok");
            Sent(server, 2008, 2);
            UntilGold("623,456");
            Assert.Equal("金币已成功下架,返还[fff100][金币+50万][-]", Text(Tip));
        }
    }

    /// <summary>A list item template with its script, inactive, as the scene holds it (clones start inactive).</summary>
    static void Template<T>(string path) where T : Component
    {
        int cut = path.LastIndexOf('/');
        var go = new GameObject(path.Substring(cut + 1));
        go.SetActive(false);
        go.transform.SetParent(Player.Find("UIRoot").transform.Find(path.Substring(0, cut)), false);
        go.AddComponent<T>();
    }

    // ---- trade between players, the other version (GoldTradeList)

    static GoldTradeInfoMgr OldTradeRow(GoldTradeList list, int n) { return list.grid.transform.GetChild(n).GetComponent<GoldTradeInfoMgr>(); }

    [Fact]
    public void OtherMarketListsBuysAndPutsOff()
    {
        using (var server = Hall(Market + ",'2007':[{'code':-201}]"))
        {
            var list = Open<GoldTradeList>();
            Request(server, 2005, "{'pi':1}");
            Game.Until(() => list.grid.transform.childCount == 2, "the offers");
            Transform bob = list.grid.transform.GetChild(0);
            Assert.Equal("10个", Text(bob, "crystal_value"));
            Assert.Equal("10万", Text(bob, "gold_coins_value"));
            Assert.Equal("[ff0000]Bob[-]", Text(bob, "seller"));
            Assert.True(OldTradeRow(list, 1).isUserSellOff());

            OldTradeRow(list, 0).purchase();
            Assert.Equal("请确认此购买信息\r\n[fff100][黄钻-10][-] 换取 [fff100][金币+10万][-]",
                Text(list.purchaseGoldConfirmWidget.transform, "content"));
            list.purchaseGoldConfirmWidget.GetComponent<PurchaseGoldConfirm>().ok();
            Request(server, 2007, "{'marketid':7}");
            UntilTip("已经被别的玩家买走了，看看别的吧！");
            Assert.False(list.purchaseGoldConfirmWidget.activeInHierarchy);

            Replies(server, Market + ",'2007':[{'code':1,'user':{'gold':223456}}],'2008':[{'code':1,'user':{'gold':723456}}]");
            OldTradeRow(list, 0).purchase();
            list.purchaseGoldConfirmWidget.GetComponent<PurchaseGoldConfirm>().ok();
            UntilGold("223,456");
            Assert.Equal("购买成功!", Text(Tip));

            Player.Wait(2.5f);
            OldTradeRow(list, 1).putOff();
            list.putOffConfirmWidget.GetComponent<PutOffGold>().ok();
            Request(server, 2008, "{'marketid':8}");
            UntilGold("723,456");
            Assert.Equal("金币已成功下架,返还[fff100][金币+50万][-]", Text(Tip));
            Assert.False(list.putOffConfirmWidget.activeSelf);
        }
    }

    [Fact]
    public void OtherMarketSellKeepsThePriceInLimitsAndTheGoldCovered()
    {
        using (var server = Hall(Market + ",'2006':[{'code':1,'user':{'gold':23456}}]"))
        {
            var list = Open<GoldTradeList>();
            Game.Until(() => list.grid.transform.childCount == 2, "the offers");
            var sell = list.sellOffWidget.GetComponent<GoldSellOffWidget>();
            list.sellOffWidget.SetActive(true);
            UIInput crystals = list.sellOffWidget.transform.Find("crystalV").GetComponent<UIInput>();
            Assert.Equal("提示：出售金币需要支付5%的手续费", Text(list.sellOffWidget.transform, "desc"));
            crystals.value = "500";
            sell.crystalChange();
            Assert.Equal("10", crystals.value);
            Assert.Equal("您设置的出售的价格己超出最高售价10", Text(Tip));

            sell.addIndex();
            Assert.Equal("50万金币", Text(list.sellOffWidget.transform, "goldV"));
            Player.Wait(2.5f);
            sell.ok();
            Assert.Equal("对不起，您的金币不足!", Text(Tip));
            sell.minusIndex();
            crystals.value = "9";
            sell.crystalChange();
            sell.ok();
            Request(server, 2006, "{'gold':100000,'crystal':9}");
            UntilGold("23,456");
            Assert.False(list.sellOffWidget.activeSelf);
        }
    }

    // ---- props shop

    const string Props = "insert into props values(1,'踢人卡','将玩家踢出房间',1),(3,'喇叭','可以公开喊话',3);";

    [Fact]
    public void PropsShopListsItsTableAndBuysTheNumberChosenButNone()
    {
        using (var server = Hall(",'3008':[{'code':1,'propid':2,'count':2,'user':{'gold':123456,'crystal':40}}]",
            Props + "insert into shop_props values(1,10,1),(2,5,3); insert into user_prop values(1001,3,2)"))
        {
            var shop = Open<PropsShopWidget>();
            Transform grid = Player.Find("UIRoot/PropsShopWidget/Scroll View/Grid").transform;
            Assert.Equal(2, grid.childCount);
            var horn = grid.GetChild(1).GetComponent<PropsShopItem>();
            Assert.Equal("喇叭", horn.labName.text);
            Assert.Equal("可以公开喊话", horn.labDesc.text);
            Assert.Equal("props3", horn.spriteIcon.spriteName);
            Assert.Equal("5个", horn.labPrice.text);

            Player.Wait(0.1f);
            Tap(horn.btnBuy.gameObject);
            var confirm = shop.confirmBuyPropsWidget;
            Assert.Equal("共需耗费 5 黄钻", confirm.labelTitle.text);
            confirm.numberMinus();
            Assert.False(confirm.btnOk.isEnabled);
            confirm.ok();
            confirm.numberAdd();
            confirm.numberAdd();
            Assert.Equal("共需耗费 10 黄钻", confirm.labelTitle.text);
            confirm.ok();
            Request(server, 3008, "{'marketid':2,'count':2}");
            Game.Until(() => Text(Crystal) == "40", "the crystals paid");
            Assert.Equal("购买成功 已到您的\"背包\"中。", Text(Tip));
            Assert.False(confirm.gameObject.activeSelf);
            Assert.Equal(4, AssetsInfo.getInstance().getpropNum(3));
        }
    }

    // ---- backpack props (PropsWidget)

    [Fact]
    public void BackpackListsThePropsCountedAndTheMedals()
    {
        using (var server = Hall(",'3004':[{'code':1,'props':[{'id':1,'num':3},{'id':8,'num':2},{'id':3,'num':0}]}]",
            Props + "insert into user_prop values(1001,1,1)"))
        {
            Template<BackpackPropItem>("PropsWidget/Scroll View/drag_widget/probs");
            Template<BackpackPropItem>("PropsWidget/Scroll View/drag_widget/medal");
            Open<PropsWidget>();
            Request(server, 3004, "{'uid':1001}");
            Assert.Equal("123,456", Text("UIRoot/PropsWidget/gold/Label"));
            Transform grid = Player.Find("UIRoot/PropsWidget/Scroll View/drag_widget/Grid").transform;
            Game.Until(() => grid.childCount == 5, "the props and medals");
            Assert.Equal(new[] { "item0", "item2", "medal(Clone)", "medal(Clone)", "medal(Clone)" }, grid.Cast<Transform>().Select(t => t.name));
            Assert.Equal("props1", Sprite(grid.GetChild(0), "icon"));
            Assert.Equal("3", Text(grid.GetChild(0), "num"));
            Assert.Equal("medal1", Sprite(grid.GetChild(2), "icon"));
            Assert.Equal("20", Text(grid.GetChild(2), "num"));
            Assert.Equal(3, AssetsInfo.getInstance().getpropNum(1));
        }
    }

    // ---- props and points of the other version (PropsList, PointsList, filled from ShopInfo)

    [Fact]
    public void OtherPropsShopListsShopInfoAndBuys()
    {
        using (var server = Hall(",'3008':[{'code':1,'propid':2,'count':1,'user':{'gold':123456,'crystal':40,'score':800}}]"))
        {
            ShopInfo.getInstance().addPropsInfoByJson(JToken.Parse(J(
                "[{'id':1,'price':10,'resid':1,'type':4},{'id':2,'price':50,'resid':7,'type':5}]")));
            var list = Open<PropsList>();
            Assert.Equal(2, list.grid.transform.childCount);
            Transform bag = list.grid.transform.GetChild(1);
            Assert.Equal("大礼包", Text(bag, "props_name"));
            Assert.Equal("踢人卡*10 换牌卡*5 小喇叭*10 禁比卡*1 翻5倍*5 翻10倍*2", Text(bag, "props_desc"));
            Assert.Equal("prize_package", Sprite(bag, "props_icon"));
            Assert.Equal("50个", Text(bag, "crystal_value"));

            var item = bag.GetComponent<PropsInfoMgr>();
            list.confirmPurchaseProps(item.getPropsID(), item.getPrice(), item.getPropsIcon());
            var buy = list.confirmWidget.GetComponent<PurchaseProps>();
            Assert.Equal("共需耗费 50 黄钻", buy.labelTitle.GetComponent<UILabel>().text);
            buy.numberAdd();
            Assert.Equal("2", buy.labelNum.GetComponent<UILabel>().text);
            buy.numberMinus();
            buy.ok();
            Request(server, 3008, "{'marketid':2,'count':1}");
            Game.Until(() => Text(Crystal) == "40", "the crystals paid");
            Assert.Equal("购买成功 已到您的\"名下资产\"中。", Text(Tip));
            Assert.False(list.confirmWidget.activeSelf);
        }
    }

    [Fact]
    public void OtherPointsShopExchangesOrSaysThePointsLack()
    {
        using (var server = Hall(",'3009':[{'code':-97}]"))
        {
            ShopInfo.getInstance().addScoreInfoByJson(JToken.Parse(J("[{'id':2,'price':300,'resid':2,'type':4}]")));
            var list = Open<PointsList>();
            Player.Wait(0.1f);
            GameObject card = Player.Find("UIRoot/PointsList/props_change");
            Assert.Equal("300积分", Text(card.transform, "props_points"));

            list.exchangePoints(card);
            var exchange = list.confirmWidget.GetComponent<ExchangePoints>();
            Assert.Equal("换牌卡", exchange.labelName.GetComponent<UILabel>().text);
            Assert.Equal("300", exchange.labelPoints.GetComponent<UILabel>().text);
            exchange.ok();
            Request(server, 3009, "{'marketid':2}");
            UntilTip("对不起，您的积分不足!");
            Assert.False(list.confirmWidget.activeSelf);

            Replies(server, ",'3009':[{'code':1,'type':4,'user':{'gold':123456,'crystal':50,'score':500}}]");
            list.exchangePoints(card);
            exchange.ok();
            Sent(server, 3009, 2);
            UntilTip("购买成功 已到您的\"名下资产\"中。");
            Assert.Equal(500, UserInfo.getInstance().getPoints());
        }
    }

    // ---- points shop

    [Fact]
    public void PointsShopListsItsTableAndExchangesWhenThePointsDo()
    {
        using (var server = Hall(",'3009':[{'code':-97}]", "insert into shop_points values(1,500,1,4),(7,5000,23,3)"))
        {
            Open<PointsShopWidget>();
            Transform grid = Player.Find("UIRoot/PointsShopWidget/Scroll View/Grid").transform;
            var card = grid.GetChild(0).GetComponent<PointsShopItem>();
            var car = grid.GetChild(1).GetComponent<PointsShopItem>();
            Assert.Equal("500积分", card.labPoints.text);
            Assert.Equal("props1", card.spriteIcon.spriteName);
            Assert.False(card.driverBg.activeSelf);
            Assert.Equal("driver23", car.spriteIcon.spriteName);
            Assert.True(car.driverBg.activeSelf);

            Player.Wait(0.1f);
            Tap(car.btnExchange.gameObject);
            Assert.Equal("[512605]商品名称：[ffffff]宝马X5[-]\n需要积分：[ffffff]5000[-][-]", Text(Confirm + "content"));
            Player.Click(Confirm + "cancle");
            Tap(card.btnExchange.gameObject);
            Player.Click(Confirm + "ok");
            Request(server, 3009, "{'marketid':1}");
            UntilTip("对不起，您的积分不足!");

            Replies(server, ",'3009':[{'code':1,'user':{'score':300}}]");
            Tap(card.btnExchange.gameObject);
            Player.Click(Confirm + "ok");
            UntilTip("购买成功 已到您的\"背包\"中。");
            Assert.Equal(300, UserInfo.getInstance().getPoints());
        }
    }

    // ---- gifts: backpack, selling, the other version's selling, assets

    const string Gifts = "insert into gift values(5,'跑车',60000,'gift_car'),(6,'游艇',100000,'gift_ship'),(7,'直升机',500000,'gift_copter'),(8,'飞机',2000000,'gift_plane');";

    [Fact]
    public void GiftBackpackListsTheGiftsCountedAndTheCharm()
    {
        using (var server = Hall(",'3004':[{'code':1,'charm':12345,'gifts':[{'id':5,'num':2},{'id':6,'num':1}]}]", Gifts))
        {
            Template<BackpackGiftItem>("GiftWidget/Scroll View/drag_widget/gift");
            Open<GiftWidget>();
            Request(server, 3004, "{'uid':1001}");
            Transform grid = Player.Find("UIRoot/GiftWidget/Scroll View/drag_widget/Grid").transform;
            Game.Until(() => grid.childCount == 2, "the gifts");
            Assert.Equal("gift_car", Sprite(grid, "5/icon"));
            Assert.Equal("2", Text(grid, "5/num"));
            Assert.Equal("魅力: 1万2345", Text("UIRoot/GiftWidget/Charms/Label"));
        }
    }

    [Fact]
    public void SellingGiftsKeepsTheNumberToWhatIsHeld()
    {
        using (var server = Hall(",'3005':[{'code':1,'giftid':5,'charm':100,'user':{'gold':171456},'gifts':[{'id':5,'num':1}]}]",
            Gifts + "insert into user_gift values(1001,5,2),(1001,6,0)"))
        {
            Open<SellOffGiftWidget>();
            const string Grid = "UIRoot/SellOffGiftWidget/Scroll View/drag_widget/Grid/", Car = Grid + "5/";
            Assert.Equal(4, Player.Find(Grid).transform.childCount);
            Assert.Equal("gift5", Player.Find(Car + "icon").GetComponent<UISprite>().spriteName);
            Assert.False(On(Car + "sell"));
            Assert.False(On(Grid + "6/num_add"));

            Player.Type(Car + "num", "9");
            Assert.Equal("2", Input(Car + "num"));
            Assert.Equal("96,000", Text(Car + "prices"));
            Assert.False(On(Car + "num_add"));
            Player.Click(Car + "num_minus");
            Assert.Equal("48,000", Text(Car + "prices"));
            Player.Click(Car + "sell");
            Request(server, 3005, "{'giftid':5,'num':1}");
            UntilGold("171,456");
            Assert.Equal("出售成功。", Text(Tip));
            Assert.Equal(1, AssetsInfo.getInstance().getGiftNum(5));
            Assert.Equal("0", Input(Car + "num"));
            Assert.Equal(100, UserInfo.getInstance().getCharms());
        }
    }

    [Fact]
    public void OtherGiftSaleCountsUpToWhatIsHeld()
    {
        using (var server = Hall(",'3005':[{'code':1,'user':{'gold':171456,'crystal':50,'score':800},'gifts':[{'id':5,'num':0}]}]",
            "insert into user_gift values(1001,4,0),(1001,5,2)"))
        {
            GameObject car = Player.Find("UIRoot").transform.Find("GiftInfoMgr/widget_bg/car").gameObject;
            var sale = Open<GiftInfoMgr>();
            Assert.True(On(car.transform, "num_add"));
            Assert.False(On(car.transform, "sell_off"));
            sale.OnNumAddButtonClicked(car);
            sale.OnNumAddButtonClicked(car);
            Assert.Equal("2", Text(car.transform, "num_value"));
            Assert.Equal("96000", Text(car.transform, "gold_coins_value"));
            Assert.False(On(car.transform, "num_add"));
            sale.OnSellOffButtonClicked(car);
            Request(server, 3005, "{'giftid':5,'num':2}");
            UntilGold("171,456");
            Assert.Equal("出售成功。", Text(Tip));
            Assert.Equal("0", Text(car.transform, "num_value"));
            Assert.False(On(car.transform, "num_add"));
        }
    }

    [Fact]
    public void AssetsShowTheGiftsAndPropsCounted()
    {
        using (var server = Hall(",'3004':[{'code':1,'gifts':[{'id':1,'num':4},{'id':5,'num':2}],'props':[{'id':1,'num':3}]}]"))
        {
            var assets = Open<AssetsInfoMgr>();
            Request(server, 3004, "{'uid':1001}");
            Game.Until(() => Text(assets.propsGrid.transform, "prop_kicked/num") == "3", "the props");
            Assert.Equal("4", Text(assets.giftGrid.transform, "gift_flower/num"));
            Assert.Equal("2", Text(assets.giftGrid.transform, "gift_car/num"));
            Assert.Equal("0", Text(assets.propsGrid.transform, "prop_speaker/num"));
        }
    }

    // ---- gift codes

    [Fact]
    public void GiftCodeIsAskedForSentAndRewardedOrRefused()
    {
        using (var server = Hall(",'5017':[{'code':-210}]", Props))
        {
            var codes = Open<GiftExchangeScript>();
            codes.Click_do_reward();
            Assert.Equal("亲，兑换码还没填写哦!", codes.errorLbl.text);
            Player.Type("UIRoot/GiftExchangeScript/input", "VIP888");
            codes.Click_do_reward();
            Request(server, 5017, "{'id':'VIP888'}");
            Game.Until(() => codes.errorLbl.text == "抱歉，您输入的兑换码错误！", "the refusal");
            Assert.True(codes.errorLbl.gameObject.activeSelf);

            Replies(server, ",'5017':[{'code':1,'user':{'gold':133456},'results':[{'type':1,'val':10000},{'type':6,'val':2,'resid':'1'}]}]");
            codes.Click_do_reward();
            UntilGold("133,456");
            Assert.False(codes.errorLbl.gameObject.activeSelf);
            Transform grid = codes.rewardMgr.transform.Find("ctx/Scroll View/Grid");
            Assert.Equal(2, grid.childCount);
            Assert.Equal("gold", Sprite(grid.GetChild(0), "icon"));
            Assert.Equal("1万金币", Text(grid.GetChild(0), "name"));
            Assert.Equal("踢人卡 x 2", Text(grid.GetChild(1), "name"));
        }
    }

    // ---- giving gifts and drivers

    [Fact]
    public void GivingAGiftSendsItOrOffersTheRecharge()
    {
        using (var server = Hall(",'3013':[{'code':-99}]"))
        {
            var give = Open<GiveGiftWidget>();
            give.setUserTo(2002);
            GameObject car = give.transform.Find("gift5").gameObject;
            give.giveGiftToUser(car);
            Request(server, 3013, "{'fuid':2002,'giftid':'5'}");
            Game.Until(() => give.recommandRechargeWidget.activeSelf, "the recharge offer");
            Assert.Equal("由于你的金币不足，赠送礼物失败，是否立即充值？",
                give.recommandRechargeWidget.GetComponent<RecommandRechargeWidget>().labDesc.GetComponent<UILabel>().text);

            Replies(server, ",'3013':[{'code':1,'user':{'gold':63456}}]");
            give.giveGiftToUser(car);
            UntilGold("63,456");
            Assert.Equal("赠送成功！", Text(Tip));
        }
    }

    const string Drivers = "insert into driver values(23,'宝马X5',1,2,1,0,0,0),(24,'奥迪R8',1,3,1,0,0,0);";
    const string DriverShop = ",'7001':[{'code':1,'results':[{'id':11,'drivid':23,'price':300,'num':2,'state':0},{'id':12,'drivid':24,'price':500,'num':0,'state':0}]}]";

    [Fact]
    public void GivingDriversListsTheShopAndSendsTheChosen()
    {
        using (var server = Hall(DriverShop + ",'7006':[{'code':1,'user':{'crystal':20}}]", Drivers))
        {
            var give = Open<GiveWidgetScript>();
            give.gameObject.SetActive(false);
            give.giveWhichDriver(2002);
            Request(server, 7001, "{'state':0}");
            Request(server, 7001, "{'state':1}", 2);
            Transform grid = give.grid.transform;
            Game.Until(() => grid.childCount == 3, "the drivers");
            Assert.Equal("[2b2bff]宝马X5[-]", grid.GetChild(0).GetComponent<GiveItemScript>().GetDriverName());
            Assert.Equal("300黄钻", grid.GetChild(0).GetComponent<GiveItemScript>().GetDriverCost());
            Assert.Equal("[ff0000]奥迪R8[-] *7天", grid.GetChild(2).GetComponent<GiveItemScript>().GetDriverName());

            give.give();
            Assert.Equal("请选择要赠送的座驾", Text(Tip));
            Player.Wait(2.5f);
            Assert.Empty(server.Received(7006));
            Tap(give.togSelectAll.gameObject);
            give.selectAll();
            give.updateTotalCost();
            Assert.Equal("[5b2100]花费：[-][fef500]1100黄钻[-]", give.labTotalCost.text);
            give.give();
            Request(server, 7006, "{'uid':1001,'fuid':'2002','marketid':'11,11,12'}");
            UntilTip("赠送成功！");
            Assert.False(give.gameObject.activeSelf);
            Assert.Equal(20, UserInfo.getInstance().getCrystals());
        }
    }

    // ---- adding a friend with a gift

    [Fact]
    public void AddingAFriendSendsTheGiftChosen()
    {
        using (var server = Hall(",'2002':[{'code':-1000}]"))
        {
            var choose = Open<AddFriendGiftChooseWidget>();
            choose.setFriendID(2002, null);
            choose.selectShip();
            choose.addFriend();
            Request(server, 2002, "{'uid':1001,'fuid':2002,'giftid':6}");
            UntilTip("此ID已在您的好友列表中。");
            Assert.False(choose.gameObject.activeSelf);

            Replies(server, ",'2002':[{'code':1,'cansend':2,'user':{'gold':23456}}]");
            choose.gameObject.SetActive(true);
            choose.selectflower();
            choose.addFriend();
            Request(server, 2002, "{'uid':1001,'fuid':2002,'giftid':1}", 2);
            UntilGold("23,456");
            Assert.Equal("添加成功", Text(Tip));
        }
    }

    [Fact]
    public void OtherAddFriendSendsTheGiftChosen()
    {
        using (var server = Hall(",'2002':[{'code':-1003}]"))
        {
            var select = Open<SelectGiftWidget>();
            select.setUserTo(2002);
            select.selectCar();
            select.addFriend();
            Request(server, 2002, "{'uid':1001,'fuid':2002,'giftid':5}");
            Game.Until(() => select.recommandRechargeWidget.activeSelf, "the recharge offer");
            Assert.Equal("添加好友失败，您的好友数量已达上限。充值并提升VIP等级可添加更多的好友",
                select.recommandRechargeWidget.GetComponent<RecommandRechargeWidget>().labDesc.GetComponent<UILabel>().text);
            Assert.False(select.gameObject.activeSelf);

            Replies(server, ",'2002':[{'code':1,'user':{'gold':23456}}]");
            select.gameObject.SetActive(true);
            select.addFriend();
            UntilGold("23,456");
            Assert.Equal("添加成功", Text(Tip));
        }
    }

    // ---- medal shop

    [Fact]
    public void MedalShopListsItsTableAndExchangesOrSaysWhyNot()
    {
        using (var server = Hall(",'3010':[{'code':-92}]", "insert into shop_medal values(1,10,0,0,0,6),(13,0,5,2,5,5)"))
        {
            var shop = Open<MedalShopWidget>();
            const string Copper = "UIRoot/MedalShopWidget/topContent/copper/Label";
            Assert.Equal("20", Text(Copper));
            Transform grid = Player.Find("UIRoot/MedalShopWidget/Scroll View/Grid").transform;
            var gold = grid.GetChild(0).GetComponent<MedalShopItem>();
            var car = grid.GetChild(1).GetComponent<MedalShopItem>();
            Assert.Equal("[000000]1W金币[-]\n铜章x10", gold.labMedalNum.text);
            Assert.Equal("银章x5\n金章x2", car.labMedalNum.text);
            Assert.Equal("gift5", car.spriteIcon.spriteName);

            Player.Wait(0.1f);
            Tap(gold.btnExchange.gameObject);
            Assert.Equal("[582100]商品名称：1W金币\n需要奖章：10铜章[-]", shop.tipsScript.confirmlabel.text);
            shop.tipsScript.Click_yes_Callback();
            Request(server, 3010, "{'marketid':1}");
            UntilTip("奖章不足");

            Replies(server, ",'3010':[{'code':1,'usermedal':[{'medaltype':1,'num':10}],'user':{'gold':133456}}]");
            Tap(gold.btnExchange.gameObject);
            shop.tipsScript.Click_yes_Callback();
            Game.Until(() => Text(Copper) == "10", "the medals paid");
            Assert.Equal("133,456", Text(Gold));
            Assert.Equal("兑换成功！", Text(Tip));
        }
    }

    // ---- official gold of the other version (OfficalGoldList, filled from ShopInfo)

    [Fact]
    public void OtherGoldShopBuysOrRechargesTheCrystalsNeeded()
    {
        using (var server = Hall(",'3007':[{'code':-98,'crystal':20}]"))
        {
            ShopInfo.getInstance().addGoldInfoByJson(JToken.Parse(J("[{'crystal':10,'gold':100000,'pregold':5000}]")));
            var shop = Open<OfficalGoldList>();
            Player.Wait(0.1f);
            Transform item = shop.goldGrid.transform.GetChild(0);
            Assert.Equal("10万", Text(item, "gold_coins_value"));
            Assert.Equal("10个", Text(item, "crystal_value"));
            Assert.Equal("赠送 5000金币", Text(item, "pre_gold_value"));

            item.GetComponent<OfficalGoldInfoMgr>().Purchase();
            Request(server, 3007, "{'gold':100000}");
            Request(server, 1003, "{'amount':20,'nature':2,'golded':1,'os':'android'}");

            Replies(server, ",'3007':[{'code':1,'gold':100000,'user':{'gold':223456,'crystal':40,'score':800}}]");
            item.GetComponent<OfficalGoldInfoMgr>().Purchase();
            UntilGold("223,456");
            Assert.Equal("恭喜，您成功购买了[fff100]10万[-]金币，您迈向富豪又近了一步！", Text(Tip));
        }
    }

    // ---- wallet

    const string Vip = "insert into vip values(0,0,0,100,50),(1,0,0,300,60);";

    [Fact]
    public void WalletStoresAndTakesInTenThousandsWithinWhatThereIs()
    {
        using (var server = Hall(",'3003':[{'code':1,'gold':20000,'user':{'gold':103456,'crystal':50,'score':800}}]", Vip))
        {
            var wallet = Open<WalletWidget>();
            const string W = "UIRoot/WalletWidget/";
            Game.Until(() => Text(W + "limit") == "上限100万", "the wallet");
            Assert.Equal("12万3456", Text(W + "gold_carry/value"));
            Assert.Equal("提示：升级至VIP1，钱包上限可增至300万", Text(W + "VIP/tips"));
            Assert.False(On(W + "store_in/store"));
            Assert.False(On(W + "store_out/button_add"));

            wallet.addStoreIn();
            wallet.addStoreIn();
            Assert.Equal("2", Input(W + "store_in/num"));
            Assert.True(On(W + "store_in/store"));
            wallet.storeIn();
            Request(server, 3003, "{'uid':1001,'gold':20000}");
            Game.Until(() => Text(W + "gold_store/value") == "2万", "the gold stored");
            Assert.Equal("10万3456", Text(W + "gold_carry/value"));
            Assert.Equal("存入金币成功,当前用户级别,还可以存入98万", Text(Tip));

            Replies(server, ",'3003':[{'code':1,'gold':-10000,'user':{'gold':113456,'crystal':50,'score':800}}]");
            wallet.addStoreOut();
            wallet.storeOut();
            Request(server, 3003, "{'uid':1001,'gold':-10000}", 2);
            Game.Until(() => Text(W + "gold_store/value") == "1万", "the gold taken");
            Assert.Equal("取出金币成功,当前用户级别,还可以存入99万", Text(Tip));

            for (int i = 0; i < 12; i++) wallet.addStoreIn();
            wallet.storeIn();
            Assert.Equal("[512605]存入失败，存入的金币数额大于钱包能存入的最大数值， 充值并提高VIP等级可存入更多金币。[-]", Text(Confirm + "content"));
            Player.Wait(2.5f);
            wallet.addStoreOut();
            wallet.addStoreOut();
            wallet.storeOut();
            Assert.Equal("取出金币失败，取出的金币数大于钱包的金币数。", Text(Tip));
            Player.Wait(0.5f);
            Assert.Equal(2, server.Received(3003).Length);
        }
    }

    [Fact]
    public void OtherWalletStoresAndRefusesToTakeMoreThanItHolds()
    {
        using (var server = Hall(",'3003':[{'code':1,'gold':10000,'user':{'gold':113456,'crystal':50,'score':800}}]", Vip))
        {
            var wallet = Open<WalletInfoMgr>();
            Assert.Equal("12.34万", wallet.goldCoinsCarry.GetComponent<UILabel>().text);
            Assert.Equal("钱包可存取的金币上限为：100万", Text(wallet.transform, "wallet_bg/limitValue"));
            wallet.addStoreOut();
            wallet.storeOut();
            Assert.Equal("取出金币失败，取出的金币数大于钱包的金币数。", Text(Tip));

            wallet.addStoreIn();
            Assert.True(On(wallet.transform, "btnInput"));
            wallet.storeIn();
            Request(server, 3003, "{'uid':1001,'gold':10000}");
            Game.Until(() => wallet.goldCoinsStore.GetComponent<UILabel>().text == "1万", "the gold stored");
            Assert.Equal("11.34万", wallet.goldCoinsCarry.GetComponent<UILabel>().text);
        }
    }

    // ---- crystal game

    [Fact]
    public void CrystalGameShowsItsRoomAndWhetherItIsOpen()
    {
        string rooms = User.Replace("'score':800", "'score':800,'rooms':[{'id':1,'minlimit':'2万','pay':'1万','crystal':5,'score':10}]");
        using (var server = Hall(",'10017':[{'code':1}]", null, rooms))
        {
            var crystal = Open<CrystalWidget>();
            Assert.Equal("1.报名费1万金币,凑齐5个人自动开场,开场每人发2万金币.", crystal.labLimit.text);
            Assert.Equal("活动奖励:最终获胜者,黄钻+5,积分+10,并有一定几率获得豪华座驾.", crystal.labPrize.text);
            Request(server, 10017, "{}");
            Game.Until(() => crystal.btnPlay.isEnabled, "the game open");
            Assert.Equal("**活动已开启，请点击参赛报名**", crystal.labSubTitle.text);

            Replies(server, ",'10017':[{'code':1,'p':1}]");
            crystal.gameObject.SetActive(false);
            crystal.gameObject.SetActive(true);
            Game.Until(() => crystal.labSubTitle.text == "**您今天比赛次数已用光**", "the games used up");
        }
    }

    // ---- gold mine

    [Fact]
    public void GoldMineGivesItsRewardOnceAndItsPurchaseAddsDays()
    {
        using (var server = Hall(",'5100':[{'code':1,'gold':1000,'user':{'gold':124456}}]"
            + ",'1003':[{'cid':108,'data':{'amount':30,'days':30,'user':{'gold':124456,'crystal':20}}}]"))
        {
            var mine = Open<GoldmineWidgetScript>();
            mine.openWidget();
            Assert.True(mine.buyView.activeSelf);
            Assert.True(mine.getBtn.isEnabled);
            Assert.Equal("[fff400]连续30天内,破产保护金币x10倍[-][ffffae]\n(您当前VIP0，破产时可奖励金币50000)[-]", mine.descLbl.text);

            mine.click_getReward();
            Request(server, 5100, "{}");
            UntilGold("124,456");
            Assert.Equal("恭喜您，领取了1000金币，明天再来吧！", Text(Tip));
            Assert.False(mine.getBtn.isEnabled);

            mine.click_buy();
            Request(server, 1003, "{'amount':30,'nature':2,'golded':2,'os':'android'}");
            Game.Until(() => mine.dayLbl.text == "30", "the days bought");
            Assert.True(mine.timeView.activeSelf);
            Assert.Equal("30", mine.goldMineBtn.dayLbl.text);
            Assert.False(mine.goldMineBtn.addIcon.activeSelf);
            Assert.Equal("20", Text(Crystal));
        }
    }
}
