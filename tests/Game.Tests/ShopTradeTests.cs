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
    const string Confirm = "UIRoot/ConfirmWidget/panel/widget/";
    const string Crystal = "UIRoot/_UIContainer/bottom/user_info/labCrystal";

    /// <summary>The hall after the login, with these replies (",'CID':[...]" each) and the rows in a fresh config database.</summary>
    static Server Hall(string replies, string rows = null, string user = User)
    {
        return Game.Hall(user, replies, () => { if (rows != null) YZAccessDB.QueryConfig(rows); });
    }

    static string Sprite(Transform t, string path) { return t.Find(path).GetComponent<UISprite>().spriteName; }
    static bool On(Transform t, string path) { return t.Find(path).GetComponent<UIButton>().isEnabled; }
    static void UntilGold(string gold) { Game.Until(() => Game.Text(Gold) == gold, "the gold " + gold); }
    /// <summary>New replies; waits for the tip shown to go, as it keeps others out.</summary>
    static void Replies(Server server, string replies) { server.SetReplies(Game.Login(User, replies)); Player.Wait(2.5f); }
    static T Open<T>() where T : Component { return Player.Open(typeof(T).FullName).GetComponent<T>(); }
    /// <summary>Asserts the data of the n-th request with that cid (keys in any order).</summary>
    static void Request(Server server, int cid, string expected, int n = 1) { Game.SameJson(expected, Game.Sent(server, cid, n)); }

    // ---- gold shop

    [Fact]
    public void GoldShopListsItsTableAndBuysOrOffersTheRecharge()
    {
        using (var server = Hall(",'3007':[{'code':-98}]", "insert into shop_gold values(50,500000,50000),(10,100000,5000)"))
        {
            Open<GoldShopWidget>();
            const string Item = "UIRoot/GoldShopWidget/Scroll View/Grid/gold_item(Clone)/";
            Assert.Equal("10万", Game.Text(Item + "labGold"));
            Player.Click(Item + "buttonBuy");
            Request(server, 3007, "{'gold':100000}");
            Game.Until(() => Game.Text(Confirm + "content") == "[512605]你的黄钻不足,购买失败,是否立即充值?[-]", "the recharge offer");

            Replies(server, ",'3007':[{'code':1,'gold':100000,'user':{'gold':223456,'crystal':40}}]");
            Player.Click(Item + "buttonBuy");
            UntilGold("223,456");
            Assert.Equal("恭喜，您成功购买了[fff100]10万[-]金币，您迈向富豪又近了一步！", Game.Tip);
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
            Assert.Equal("10万", TradeRow(0).GetComponent<UserTradeItem>().labGold.text);
            Assert.True(TradeRow(1).GetComponent<UserTradeItem>().btnPutOff.gameObject.activeSelf);
            Player.Wait(0.1f);

            Player.Click(Row + "/btnPurchase");
            Player.Click(Confirm + "ok");
            Request(server, 2007, "{'marketid':7}");
            UntilGold("223,456");
            Assert.Equal("购买成功!", Game.Tip);
            Game.Sent(server, 2005, 2);
        }
    }

    [Fact]
    public void MarketPagesWithinItsPagesAndFiltersWhatCanBeBought()
    {
        using (var server = Hall(Market))
        {
            Open<UserTradeWidget>();
            Offers();
            Assert.False(Game.Enabled("UIRoot/UserTradeWidget/prev_page"));
            Player.Click("UIRoot/UserTradeWidget/next_page");
            Request(server, 2005, "{'pi':2}", 2);
            Player.Click("UIRoot/UserTradeWidget/next_page");
            Request(server, 2005, "{'pi':3}", 3);
            Game.Until(() => !Game.Enabled("UIRoot/UserTradeWidget/next_page"), "the last page");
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

            Player.Click(Sell + "btnAdd");
            Player.Click(Sell + "btnOk");
            Assert.Equal("对不起，您的金币不足!", Game.Tip);
            Player.Wait(2.5f);
            Player.Click(Sell + "btnMinus");
            Player.Click(Sell + "btnOk");
            Assert.Equal("出售金币失败，您的金币不足以支付出售手续费。", Game.Tip);
            Assert.Empty(server.Received(2006));

            Replies(server, Market + ",'2006':[{'code':1,'user':{'gold':18456}}]");
            Player.Click("UIRoot/UserTradeWidget/next_page");
            Game.Until(() => ConfirmSelloffGoldWidget.m_fTax == 5, "the market's new fee");
            widget.selloffGold();
            Player.Type(Sell + "inputCrystals", "8");
            Player.Click(Sell + "btnOk");
            Request(server, 2006, "{'gold':100000,'crystal':8}");
            UntilGold("18,456");
            Assert.Equal("金币已经上架，祝早日遇到买家。", Game.Tip);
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
            Game.Click(TradeRow(1).transform.Find("btnPutOff"));
            Player.Click(Confirm + "ok");
            Request(server, 2008, "{'marketid':8}");
            Game.UntilTip("已经被别的玩家买走了，看看别的吧！");

            Replies(server, Market + ",'2008':[{'code':1,'user':{'gold':623456}}]");
            Game.Click(TradeRow(1).transform.Find("btnPutOff"));
            Player.Click(Confirm + "ok");
            UntilGold("623,456");
            Assert.Equal("金币已成功下架,返还[fff100][金币+50万][-]", Game.Tip);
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
            Assert.Equal("10万", Game.Text(list.grid.transform.GetChild(0), "gold_coins_value"));
            Assert.True(OldTradeRow(list, 1).isUserSellOff());

            OldTradeRow(list, 0).purchase();
            list.purchaseGoldConfirmWidget.GetComponent<PurchaseGoldConfirm>().ok();
            Request(server, 2007, "{'marketid':7}");
            Game.UntilTip("已经被别的玩家买走了，看看别的吧！");

            Replies(server, Market + ",'2007':[{'code':1,'user':{'gold':223456}}],'2008':[{'code':1,'user':{'gold':723456}}]");
            OldTradeRow(list, 0).purchase();
            list.purchaseGoldConfirmWidget.GetComponent<PurchaseGoldConfirm>().ok();
            UntilGold("223,456");

            Player.Wait(2.5f);
            OldTradeRow(list, 1).putOff();
            list.putOffConfirmWidget.GetComponent<PutOffGold>().ok();
            Request(server, 2008, "{'marketid':8}");
            UntilGold("723,456");
            Assert.Equal("金币已成功下架,返还[fff100][金币+50万][-]", Game.Tip);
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
            crystals.value = "500";
            sell.crystalChange();
            Assert.Equal("10", crystals.value);
            Assert.Equal("您设置的出售的价格己超出最高售价10", Game.Tip);

            sell.addIndex();
            Player.Wait(2.5f);
            sell.ok();
            Assert.Equal("对不起，您的金币不足!", Game.Tip);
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
            var horn = grid.GetChild(1).GetComponent<PropsShopItem>();
            Assert.Equal("喇叭", horn.labName.text);

            Player.Wait(0.1f);
            Game.Click(horn.btnBuy);
            var confirm = shop.confirmBuyPropsWidget;
            confirm.numberMinus();
            Assert.False(confirm.btnOk.isEnabled);
            confirm.ok();
            confirm.numberAdd();
            confirm.numberAdd();
            Assert.Equal("共需耗费 10 黄钻", confirm.labelTitle.text);
            confirm.ok();
            Request(server, 3008, "{'marketid':2,'count':2}");
            Game.Until(() => Game.Text(Crystal) == "40", "the crystals paid");
            Assert.Equal("购买成功 已到您的\"背包\"中。", Game.Tip);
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
            Transform grid = Player.Find("UIRoot/PropsWidget/Scroll View/drag_widget/Grid").transform;
            Game.Until(() => grid.childCount == 5, "the props and medals");
            Assert.Equal(new[] { "item0", "item2", "medal(Clone)", "medal(Clone)", "medal(Clone)" }, grid.Cast<Transform>().Select(t => t.name));
            Assert.Equal("3", Game.Text(grid.GetChild(0), "num"));
            Assert.Equal(3, AssetsInfo.getInstance().getpropNum(1));
        }
    }

    // ---- props and points of the other version (PropsList, PointsList, filled from ShopInfo)

    [Fact]
    public void OtherPropsShopListsShopInfoAndBuys()
    {
        using (var server = Hall(",'3008':[{'code':1,'propid':2,'count':1,'user':{'gold':123456,'crystal':40,'score':800}}]"))
        {
            ShopInfo.getInstance().addPropsInfoByJson(JToken.Parse(Game.J(
                "[{'id':1,'price':10,'resid':1,'type':4},{'id':2,'price':50,'resid':7,'type':5}]")));
            var list = Open<PropsList>();
            Assert.Equal(2, list.grid.transform.childCount);
            Transform bag = list.grid.transform.GetChild(1);
            Assert.Equal("大礼包", Game.Text(bag, "props_name"));

            var item = bag.GetComponent<PropsInfoMgr>();
            list.confirmPurchaseProps(item.getPropsID(), item.getPrice(), item.getPropsIcon());
            var buy = list.confirmWidget.GetComponent<PurchaseProps>();
            buy.numberAdd();
            buy.numberMinus();
            buy.ok();
            Request(server, 3008, "{'marketid':2,'count':1}");
            Game.Until(() => Game.Text(Crystal) == "40", "the crystals paid");
            Assert.Equal("购买成功 已到您的\"名下资产\"中。", Game.Tip);
        }
    }

    [Fact]
    public void OtherPointsShopExchangesOrSaysThePointsLack()
    {
        using (var server = Hall(",'3009':[{'code':-97}]"))
        {
            ShopInfo.getInstance().addScoreInfoByJson(JToken.Parse(Game.J("[{'id':2,'price':300,'resid':2,'type':4}]")));
            var list = Open<PointsList>();
            Player.Wait(0.1f);
            GameObject card = Player.Find("UIRoot/PointsList/props_change");
            Assert.Equal("300积分", Game.Text(card.transform, "props_points"));

            list.exchangePoints(card);
            var exchange = list.confirmWidget.GetComponent<ExchangePoints>();
            exchange.ok();
            Request(server, 3009, "{'marketid':2}");
            Game.UntilTip("对不起，您的积分不足!");

            Replies(server, ",'3009':[{'code':1,'type':4,'user':{'gold':123456,'crystal':50,'score':500}}]");
            list.exchangePoints(card);
            exchange.ok();
            Game.UntilTip("购买成功 已到您的\"名下资产\"中。");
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
            Assert.Equal("500积分", card.labPoints.text);

            Player.Wait(0.1f);
            Game.Click(card.btnExchange);
            Player.Click(Confirm + "ok");
            Request(server, 3009, "{'marketid':1}");
            Game.UntilTip("对不起，您的积分不足!");

            Replies(server, ",'3009':[{'code':1,'user':{'score':300}}]");
            Game.Click(card.btnExchange);
            Player.Click(Confirm + "ok");
            Game.UntilTip("购买成功 已到您的\"背包\"中。");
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
            Assert.Equal("2", Game.Text(grid, "5/num"));
            Assert.Equal("魅力: 1万2345", Game.Text("UIRoot/GiftWidget/Charms/Label"));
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
            Assert.False(Game.Enabled(Car + "sell"));
            Assert.False(Game.Enabled(Grid + "6/num_add"));

            Player.Type(Car + "num", "9");
            Assert.Equal("2", Game.Input(Car + "num"));
            Assert.Equal("96,000", Game.Text(Car + "prices"));
            Player.Click(Car + "num_minus");
            Player.Click(Car + "sell");
            Request(server, 3005, "{'giftid':5,'num':1}");
            UntilGold("171,456");
            Assert.Equal("出售成功。", Game.Tip);
            Assert.Equal(1, AssetsInfo.getInstance().getGiftNum(5));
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
            Assert.False(On(car.transform, "sell_off"));
            sale.OnNumAddButtonClicked(car);
            sale.OnNumAddButtonClicked(car);
            Assert.Equal("96000", Game.Text(car.transform, "gold_coins_value"));
            Assert.False(On(car.transform, "num_add"));
            sale.OnSellOffButtonClicked(car);
            Request(server, 3005, "{'giftid':5,'num':2}");
            UntilGold("171,456");
            Assert.Equal("0", Game.Text(car.transform, "num_value"));
        }
    }

    [Fact]
    public void AssetsShowTheGiftsAndPropsCounted()
    {
        using (var server = Hall(",'3004':[{'code':1,'gifts':[{'id':1,'num':4},{'id':5,'num':2}],'props':[{'id':1,'num':3}]}]"))
        {
            var assets = Open<AssetsInfoMgr>();
            Request(server, 3004, "{'uid':1001}");
            Game.Until(() => Game.Text(assets.propsGrid.transform, "prop_kicked/num") == "3", "the props");
            Assert.Equal("2", Game.Text(assets.giftGrid.transform, "gift_car/num"));
        }
    }

    // ---- gift codes

    [Fact]
    public void GiftCodeIsAskedForSentAndRewardedOrRefused()
    {
        using (var server = Hall(",'5017':[{'code':-210}]", Props))
        {
            var codes = Open<GiftExchangeScript>();
            Player.Click("UIRoot/GiftExchangeScript/btnExchange");
            Assert.Equal("亲，兑换码还没填写哦!", codes.errorLbl.text);
            Player.Type("UIRoot/GiftExchangeScript/input", "VIP888");
            Player.Click("UIRoot/GiftExchangeScript/btnExchange");
            Request(server, 5017, "{'id':'VIP888'}");
            Game.Until(() => codes.errorLbl.text == "抱歉，您输入的兑换码错误！", "the refusal");

            Replies(server, ",'5017':[{'code':1,'user':{'gold':133456},'results':[{'type':1,'val':10000},{'type':6,'val':2,'resid':'1'}]}]");
            Player.Click("UIRoot/GiftExchangeScript/btnExchange");
            UntilGold("133,456");
            Transform grid = codes.rewardMgr.transform.Find("ctx/Scroll View/Grid");
            Assert.Equal("1万金币", Game.Text(grid.GetChild(0), "name"));
            Assert.Equal("踢人卡 x 2", Game.Text(grid.GetChild(1), "name"));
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

            Replies(server, ",'3013':[{'code':1,'user':{'gold':63456}}]");
            give.giveGiftToUser(car);
            UntilGold("63,456");
            Assert.Equal("赠送成功！", Game.Tip);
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
            Assert.Equal("[ff0000]奥迪R8[-] *7天", grid.GetChild(2).GetComponent<GiveItemScript>().GetDriverName());

            give.give();
            Assert.Equal("请选择要赠送的座驾", Game.Tip);
            Player.Wait(2.5f);
            Assert.Empty(server.Received(7006));
            Game.Click(give.togSelectAll);
            give.selectAll();
            give.updateTotalCost();
            Assert.Equal("[5b2100]花费：[-][fef500]1100黄钻[-]", give.labTotalCost.text);
            give.give();
            Request(server, 7006, "{'uid':1001,'fuid':'2002','marketid':'11,11,12'}");
            Game.UntilTip("赠送成功！");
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
            Game.UntilTip("此ID已在您的好友列表中。");

            Replies(server, ",'2002':[{'code':1,'cansend':2,'user':{'gold':23456}}]");
            choose.gameObject.SetActive(true);
            choose.selectflower();
            choose.addFriend();
            Request(server, 2002, "{'uid':1001,'fuid':2002,'giftid':1}", 2);
            UntilGold("23,456");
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

            Replies(server, ",'2002':[{'code':1,'user':{'gold':23456}}]");
            select.gameObject.SetActive(true);
            select.addFriend();
            UntilGold("23,456");
        }
    }

    // ---- medal shop

    [Fact]
    public void MedalShopListsItsTableAndExchangesOrSaysWhyNot()
    {
        using (var server = Hall(",'3010':[{'code':-92}]", "insert into shop_medal values(1,10,0,0,0,6),(13,0,5,2,5,5)"))
        {
            Open<MedalShopWidget>();
            const string Copper = "UIRoot/MedalShopWidget/topContent/copper/Label";
            Assert.Equal("20", Game.Text(Copper));
            Transform grid = Player.Find("UIRoot/MedalShopWidget/Scroll View/Grid").transform;
            var gold = grid.GetChild(0).GetComponent<MedalShopItem>();

            Player.Wait(0.1f);
            Game.Click(gold.btnExchange);
            Player.Click("UIRoot/MedalShopWidget/tipsScript/confirm/yes");
            Request(server, 3010, "{'marketid':1}");
            Game.UntilTip("奖章不足");

            Replies(server, ",'3010':[{'code':1,'usermedal':[{'medaltype':1,'num':10}],'user':{'gold':133456}}]");
            Game.Click(gold.btnExchange);
            Player.Click("UIRoot/MedalShopWidget/tipsScript/confirm/yes");
            Game.Until(() => Game.Text(Copper) == "10", "the medals paid");
            Assert.Equal("133,456", Game.Text(Gold));
        }
    }

    // ---- official gold of the other version (OfficalGoldList, filled from ShopInfo)

    [Fact]
    public void OtherGoldShopBuysOrRechargesTheCrystalsNeeded()
    {
        using (var server = Hall(",'3007':[{'code':-98,'crystal':20}]"))
        {
            ShopInfo.getInstance().addGoldInfoByJson(JToken.Parse(Game.J("[{'crystal':10,'gold':100000,'pregold':5000}]")));
            var shop = Open<OfficalGoldList>();
            Player.Wait(0.1f);
            Transform item = shop.goldGrid.transform.GetChild(0);
            Assert.Equal("10万", Game.Text(item, "gold_coins_value"));

            item.GetComponent<OfficalGoldInfoMgr>().Purchase();
            Request(server, 3007, "{'gold':100000}");
            Request(server, 1003, "{'amount':20,'nature':2,'golded':1,'os':'android'}");

            Replies(server, ",'3007':[{'code':1,'gold':100000,'user':{'gold':223456,'crystal':40,'score':800}}]");
            item.GetComponent<OfficalGoldInfoMgr>().Purchase();
            UntilGold("223,456");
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
            Game.Until(() => Game.Text(W + "limit") == "上限100万", "the wallet");
            Assert.False(Game.Enabled(W + "store_in/store"));

            wallet.addStoreIn();
            wallet.addStoreIn();
            wallet.storeIn();
            Request(server, 3003, "{'uid':1001,'gold':20000}");
            Game.Until(() => Game.Text(W + "gold_store/value") == "2万", "the gold stored");
            Assert.Equal("10万3456", Game.Text(W + "gold_carry/value"));

            Replies(server, ",'3003':[{'code':1,'gold':-10000,'user':{'gold':113456,'crystal':50,'score':800}}]");
            wallet.addStoreOut();
            wallet.storeOut();
            Request(server, 3003, "{'uid':1001,'gold':-10000}", 2);
            Game.Until(() => Game.Text(W + "gold_store/value") == "1万", "the gold taken");

            for (int i = 0; i < 12; i++) wallet.addStoreIn();
            wallet.storeIn();
            Assert.Equal("[512605]存入失败，存入的金币数额大于钱包能存入的最大数值， 充值并提高VIP等级可存入更多金币。[-]", Game.Text(Confirm + "content"));
            Player.Wait(2.5f);
            wallet.addStoreOut();
            wallet.addStoreOut();
            wallet.storeOut();
            Assert.Equal("取出金币失败，取出的金币数大于钱包的金币数。", Game.Tip);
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
            Assert.Equal("钱包可存取的金币上限为：100万", Game.Text(wallet.transform, "wallet_bg/limitValue"));
            wallet.addStoreOut();
            wallet.storeOut();
            Assert.Equal("取出金币失败，取出的金币数大于钱包的金币数。", Game.Tip);

            wallet.addStoreIn();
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
            Request(server, 10017, "{}");
            Game.Until(() => crystal.btnPlay.isEnabled, "the game open");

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
            Assert.True(mine.getBtn.isEnabled);

            Player.Click("UIRoot/GoldmineWidgetScript/getBtn");
            Request(server, 5100, "{}");
            UntilGold("124,456");
            Assert.Equal("恭喜您，领取了1000金币，明天再来吧！", Game.Tip);
            Assert.False(mine.getBtn.isEnabled);

            Player.Click("UIRoot/GoldmineWidgetScript/buyView/btnBuy");
            Request(server, 1003, "{'amount':30,'nature':2,'golded':2,'os':'android'}");
            Game.Until(() => mine.dayLbl.text == "30", "the days bought");
            Assert.Equal("20", Game.Text(Crystal));
        }
    }
}
