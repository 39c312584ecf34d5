using System.Linq;
using SYNEVAN;
using UnityEngine;
using Xunit;

/// <summary>Drivers, the driver shop, descriptions and owners, the bullet screen, auctions, gifts and the combo controls.</summary>
public class DriverAuctionTests
{
    /// <summary>The user wears driver 501 (type 3).</summary>
    const string User = "{\"uid\":1001,\"nickname\":\"Alice\",\"gold\":5000000,\"sex\":1,\"did\":501,\"drivid\":3}";
    const string Jeep = "[ff0000]Jeep[-]", Bike = "[008000]Bike[-]", Ferrari = "[800080]Ferrari[-]";

    /// <summary>The config database's three driver types and two gifts.</summary>
    static void Config()
    {
        YZAccessDB.QueryConfig("insert into driver values (9,'Ferrari',3,5,2,-10,-20,-30);"
            + "insert into driver values (1,'Bike',1,1,1,0,0,0);insert into driver values (3,'Jeep',2,3,1,-5,10,20);"
            + "insert into gift values (1,'Rose',1000,'gift_rose');insert into gift values (2,'Car',50000,'gift_car');");
    }

    static bool Shown(Transform t, string path) { return t.Find(path).gameObject.activeInHierarchy; }

    static Transform ConfirmPanel() { return Object.FindObjectsOfType<ConfirmWidget>()[0].transform.Find("panel"); }

    /// <summary>Waits for the confirm box with that text and taps OK (or Cancel).</summary>
    static void Confirm(string contains, bool ok = true)
    {
        Game.Until(() => ConfirmPanel().gameObject.activeSelf && Game.Text(ConfirmPanel(), "widget/content").Contains(contains), "the question " + contains);
        Game.Click(ConfirmPanel().Find(ok ? "widget/ok" : "widget/cancle"));
    }

    // ---- my drivers ----

    const string MyDrivers = "\"3011\":[{\"code\":1,\"results\":[{\"id\":3,\"drivid\":501,\"endday\":0,\"state\":0},{\"id\":1,\"drivid\":502,\"endday\":7,\"state\":2}]}]";
    const string DriverGrid = "UIRoot/DriverWidget/Scroll View/drag_widget/Grid";

    [Fact]
    public void MyDriversShowTheServersDriversWithTheCurrentOneWorn()
    {
        using (var server = Game.Hall(User, MyDrivers, Config))
        {
            Player.Open("SYNEVAN.DriverWidget");
            Game.Until(() => Game.Items(DriverGrid).Length == 2, "the drivers");
            Player.Wait(0.1f);
            Transform[] items = Game.Items(DriverGrid);
            Assert.Equal(Jeep, Game.Text(items[0], "driverName"));
            Assert.Equal("driver_bg3", items[0].Find("driverBg").GetComponent<UISprite>().spriteName);
            Assert.True(Shown(items[0], "btnPutoff") && !Shown(items[0], "btnPickup"));
            Assert.Equal(Bike, Game.Text(items[1], "driverName"));
            Assert.True(Shown(items[1], "btnPickup") && !Shown(items[1], "btnPutoff"));
            Assert.Equal("7天", Game.Text(items[1], "labLimit"));
            Assert.True(Shown(items[1], "spriteLock") && !Shown(items[0], "spriteLock") && !Shown(items[0], "labLimit"));
            Assert.Single(server.Received(3011));
        }
    }

    [Fact]
    public void NoDriversShowsTheNoDriverTip()
    {
        using (var server = Game.Hall(User, "\"3011\":[{\"code\":1,\"results\":[]}]", Config))
        {
            Player.Open("SYNEVAN.DriverWidget");
            Game.Until(() => !Player.Find(DriverGrid).activeSelf, "the list hidden");
            Assert.True(Player.Find("UIRoot/DriverWidget/no_driver_tips").activeSelf);
        }
    }

    [Fact]
    public void WearingAnotherDriverSendsItAndMovesTheWornMark()
    {
        using (var server = Game.Hall(User, MyDrivers + ",\"3012\":[{\"code\":1,\"id\":502,\"drivid\":1}]", Config))
        {
            Player.Open("SYNEVAN.DriverWidget");
            Game.Until(() => Game.Items(DriverGrid).Length == 2, "the drivers");
            Player.Wait(0.1f);
            Transform[] items = Game.Items(DriverGrid);
            Game.Click(items[1].Find("btnPickup"));
            Game.Until(() => Shown(items[1], "btnPutoff"), "the worn mark on the bike");
            Assert.Contains("\"id\":502", Assert.Single(server.Received(3012)));
            Assert.Contains("\"drivid\":1", server.Received(3012)[0]);
            Assert.True(Shown(items[0], "btnPickup") && !Shown(items[1], "btnPickup"));
            Assert.Equal(502, UserInfo.getInstance().getCurrentDriver());
            Assert.Equal(1, UserInfo.getInstance().getCurrentDriverSortID());
        }
    }

    [Fact]
    public void DeletingADriverAsksFirstThenRemovesItOrSaysItIsGone()
    {
        using (var server = Game.Hall(User, MyDrivers + ",\"7007\":[{\"code\":-500,\"did\":502}]", Config))
        {
            Player.Open("SYNEVAN.DriverWidget");
            Game.Until(() => Game.Items(DriverGrid).Length == 2, "the drivers");
            Player.Wait(0.1f);
            Game.Click(Game.Items(DriverGrid)[0].Find("btnDelete"));
            Confirm(Jeep + " 正在装备使用", false);
            Game.Click(Game.Items(DriverGrid)[1].Find("btnDelete"));
            Confirm("您确定要删除座驾 " + Bike + " 吗?");
            Game.UntilTip("座驾不存在");
            Assert.Equal(2, Game.Items(DriverGrid).Length);
            Assert.Contains("\"did\":502", Assert.Single(server.Received(7007)));

            server.SetReplies(Game.Login(User, ",\"7007\":[{\"code\":1,\"did\":502}]"));
            Player.Wait(2.5f);
            Game.Click(Game.Items(DriverGrid)[1].Find("btnDelete"));
            Confirm("删除座驾");
            Game.UntilTip("删除成功");
            Game.Until(() => Game.Items(DriverGrid).Length == 1, "the bike gone");
            Assert.Equal(Jeep, Game.Text(Game.Items(DriverGrid)[0], "driverName"));
        }
    }

    [Fact]
    public void DriverSortPutsLowerTypesFirstThenLowerIds()
    {
        using (var server = Game.Hall(User, "\"3011\":[{\"code\":1,\"results\":[{\"id\":3,\"drivid\":9},{\"id\":1,\"drivid\":8},{\"id\":9,\"drivid\":2},{\"id\":1,\"drivid\":5}]}]", Config))
        {
            Player.Open("SYNEVAN.DriverWidget");
            Game.Until(() => Game.Items(DriverGrid).Length == 4, "the drivers");
            BetterList<Transform> list = Player.Find(DriverGrid).GetComponent<UIGrid>().GetChildList();
            var order = Enumerable.Range(0, list.size).Select(i => list[i].GetComponent<DriverItem>())
                .Select(d => d.getDriverTypeID() + ":" + d.getDriverID());
            Assert.Equal(new[] { "1:5", "1:8", "3:9", "9:2" }, order);
        }
    }

    [Fact]
    public void TheOlderDriverListShowsTheDriversOfTheServer()
    {
        using (var server = Game.Hall(User, MyDrivers, Config))
        {
            GameObject list = Player.Open("SYNEVAN.DriverList");
            Game.Until(() => Game.Items(Game.PathOf(list.transform) + "/grid").Length == 2, "the drivers");
            Transform[] items = Game.Items(Game.PathOf(list.transform) + "/grid");
            Assert.Equal(Jeep, Game.Text(items[0], "name"));
            Assert.Equal("type2", items[0].Find("type").GetComponent<UISprite>().spriteName);
            Assert.False(Shown(items[0], "endDay"));
            Assert.Equal("7天", Game.Text(items[1], "endDay"));
        }
    }

    [Fact]
    public void APlayersDriverShowsItsNameOrTheEmptyState()
    {
        using (var server = Game.Hall(User, "", Config))
        {
            PlayerDriver driver = Player.Open("SYNEVAN.PlayerDriver").GetComponent<PlayerDriver>();
            Assert.True(driver.emptyState.activeSelf && !driver.driverState.activeSelf);
            driver.setDriverID(9);
            Assert.True(!driver.emptyState.activeSelf && driver.driverState.activeSelf);
            Assert.Equal(Ferrari, driver.driverName.text);
            Assert.Equal("driver_bg5", driver.driver_bg.spriteName);
        }
    }

    [Fact]
    public void TheDriverHelpListsEveryDriverTypeByLevel()
    {
        using (var server = Game.Hall(User, "", Config))
        {
            GameObject help = Player.Open("DriverScript");
            Transform[] items = Game.Items(Game.PathOf(help.transform) + "/Grid");
            Assert.Equal(new[] { Bike, Jeep, Ferrari }, items.Select(t => Game.Text(t, "name")));
            Assert.Equal("driver_bg5", items[2].Find("driver_bg").GetComponent<UISprite>().spriteName);
        }
    }

    // ---- driver shop ----

    const string ShopList = "\"7001\":[{\"code\":1,\"results\":[{\"id\":11,\"drivid\":3,\"price\":500,\"days\":0,\"num\":2,\"cycle\":1},"
        + "{\"id\":12,\"drivid\":9,\"price\":9000,\"days\":0,\"num\":0,\"cycle\":0},{\"id\":13,\"drivid\":1,\"price\":50,\"days\":7,\"num\":0,\"cycle\":2}]}]";
    const string ShopGrid = "UIRoot/DriverShopWidget/Scroll View/Grid";

    [Fact]
    public void TheDriverShopShowsPricesAndWhatRemains()
    {
        using (var server = Game.Hall(User, ShopList, Config))
        {
            Player.Open("SYNEVAN.DriverShopWidget");
            Game.Until(() => Game.Items(ShopGrid).Length == 3, "the shop's drivers");
            Assert.Equal("{\"state\":0}", Assert.Single(server.Received(7001)));
            Transform[] items = Game.Items(ShopGrid);
            Assert.Equal(Jeep, Game.Text(items[0], "name"));
            Assert.Equal("[512605]售价: [ffff00]500[-] 黄钻[-]", Game.Text(items[0], "price"));
            Assert.Equal("本周剩余：2辆", Game.Text(items[0], "remain/num"));
            Assert.Equal("己售完", Game.Text(items[1], "remain/num"));
            Assert.False(items[1].Find("buy").GetComponent<UIButton>().isEnabled || items[1].Find("give").GetComponent<UIButton>().isEnabled);
            Assert.Equal("限时7天", Game.Text(items[2], "remain/num"));
            Assert.True(items[2].Find("buy").GetComponent<UIButton>().isEnabled);
            Game.Click(items[0].Find("give"));
            Assert.True(Object.FindObjectsOfType<GiveWidgetScript>()[0].gameObject.activeInHierarchy);
        }
    }

    [Fact]
    public void BuyingADriverAsksSendsAndCountsItDown()
    {
        using (var server = Game.Hall(User, ShopList + ",\"7002\":[{\"code\":1,\"drivid\":3,\"num\":1,\"user\":{\"gold\":4000000}}]", Config))
        {
            Player.Open("SYNEVAN.DriverShopWidget");
            Game.Until(() => Game.Items(ShopGrid).Length == 3, "the shop's drivers");
            Game.Click(Game.Items(ShopGrid)[0].Find("buy"));
            Confirm("你确定要消费[ffff00]500[-] 黄钻购买座驾" + Jeep + "吗？");
            Game.UntilTip("购买座驾成功，可以在\"背包\"中查看己购买的座驾。");
            Assert.Equal("本周剩余：1辆", Game.Text(Game.Items(ShopGrid)[0], "remain/num"));
            string sent = Assert.Single(server.Received(7002));
            Assert.Contains("\"drivid\":3", sent);
            Assert.Contains("\"price\":500", sent);
            Assert.Contains("\"state\":0", sent);
            Assert.Equal(4000000, UserInfo.getInstance().getGoldCoinsCarry());
        }
    }

    [Fact]
    public void ARefusedPurchaseSaysWhy()
    {
        using (var server = Game.Hall(User, ShopList + ",\"7002\":[{\"code\":-501}]", Config))
        {
            Player.Open("SYNEVAN.DriverShopWidget");
            Game.Until(() => Game.Items(ShopGrid).Length == 3, "the shop's drivers");
            Game.Click(Game.Items(ShopGrid)[2].Find("buy"));
            Confirm("黄钻购买限时座驾" + Bike);
            Game.UntilTip("该座驾己经售完,明日请早!");
            Assert.Contains("\"state\":1", Assert.Single(server.Received(7002)));

            server.SetReplies(Game.Login(User, ",\"7002\":[{\"code\":-98}]"));
            Game.Click(Game.Items(ShopGrid)[0].Find("buy"));
            Confirm("黄钻购买座驾");
            Confirm("由于你的黄钻不足,购买座驾失败,是否立即充值？", false);
            Assert.Equal(2, server.Received(7002).Length);
        }
    }

    [Fact]
    public void ADriverOfTheShopShowsItsDescription()
    {
        using (var server = Game.Hall(User, ShopList, Config))
        {
            Player.Open("SYNEVAN.DriverShopWidget");
            Game.Until(() => Game.Items(ShopGrid).Length == 3, "the shop's drivers");
            Game.Click(Game.Items(ShopGrid)[0]);
            DriverIntroductionWidget intro = Object.FindObjectsOfType<DriverIntroductionWidget>()[0];
            Assert.True(intro.gameObject.activeInHierarchy);
            Assert.Equal(Jeep, intro.labName.text);
            Assert.Equal("座驾等级: 3 \n玩牌税率-0.5%\n出售金币税率+2.0%\n出售礼物价格+1.0%", intro.labDesc.text);
            Assert.Equal("可拍卖", intro.labAuctionState.text);
            Game.Click(Game.Items(ShopGrid)[2]);
            Assert.Equal("不可拍卖", intro.labAuctionState.text);
            Assert.Equal("座驾等级: 1 \n", intro.labDesc.text);
        }
    }

    // ---- descriptions ----

    [Fact]
    public void TheDriverListOfDescriptionsShowsEachTypeAndItsDescription()
    {
        using (var server = Game.Hall(User, "", Config))
        {
            Player.Open("SYNEVAN.DriverDescList");
            Transform[] items = Game.Items("UIRoot/DriverDescList/Scroll View/Grid");
            Assert.Equal(new[] { Bike, Jeep, Ferrari }, items.Select(t => Game.Text(t, "driverName")));
            Game.Click(items[2]);
            DriverIntroductionWidget intro = Object.FindObjectsOfType<DriverIntroductionWidget>()[0];
            Assert.True(intro.gameObject.activeInHierarchy && !intro.auctionStateBg.activeSelf);
            Assert.Equal("driver9", intro.spriteDriver.spriteName);
            Assert.Equal("座驾等级: 5 \n上线广播\n玩牌税率-1.0%\n出售金币税率-3.0%\n出售礼物价格-2.0%", intro.labDesc.text);
        }
    }

    // ---- the bullet screen ----

    static DriverBulletScreenWidget Bullet() { return WidgetMgr.getInstance().driverBulletScreenWidget; }
    static string Playing() { return Bullet().gameObject.activeSelf ? Game.Text(Bullet().transform, "labContent") : null; }
    static void Add(int nType, string text)
    {
        DriverBulletScreenMgr.getInstance().addDriverBulletScreen(new DriverBulletScreenInfo { nDriverTypeID = nType, strContent = text });
    }

    [Fact]
    public void TheBulletScreenSkipsLowDriversAndPlaysTheNextWhenOneEnds()
    {
        using (var server = Game.Hall(User, "", Config))
        {
            Add(3, "jeep");
            Assert.Null(Playing());
            Add(9, "first");
            Add(1, "bike");
            Add(9, "second");
            Assert.Equal("first", Playing());
            Assert.Equal("driver9", Bullet().transform.Find("imgDriver").GetComponent<UISprite>().spriteName);
            Game.Until(() => Playing() == "second", "the next one", 60);
            Game.Until(() => Playing() == null, "the end", 60);
        }
    }

    static string Push(string msg, int type) { return "{'cid':120,'data':{'code':1,'msg':'" + msg + "','uid':2002,'type':" + type + ",'val':9}}"; }

    [Fact]
    public void TheHallPlaysThePushedDriversOfTypeOneOrTwo()
    {
        using (var server = Game.Hall(User, "'1100':[{'code':1}," + Push("other", 3) + "," + Push("first", 1) + "," + Push("second", 2) + "]", Config))
        {
            Game.Until(() => Playing() != null, "the pushed driver");
            Assert.Equal("first", Playing());
            Game.Until(() => Playing() == "second", "the next one", 60);
        }
    }

    [Fact]
    public void TheBulletScreenKeepsTheLastHundredWaiting()
    {
        using (var server = Game.Hall(User, "", Config))
        {
            Add(9, "playing");
            for (int i = 0; i <= 100; i++) Add(9, "waiting" + i);
            Game.Until(() => Playing() != "playing", "the next one", 60);
            Assert.Equal("waiting1", Playing());
        }
    }

    // ---- giving a gift ----

    [Fact]
    public void ChoosingAGiftForAPlayerSendsItAndSaysItWasGiven()
    {
        using (var server = Game.Hall(User, "\"3013\":[{\"code\":1,\"user\":{\"gold\":4950000}}]", Config))
        {
            WidgetMgr.getInstance().chooseGiftToPlayer(2002);
            ChooseGiftToPlayerWidget widget = WidgetMgr.getInstance().chooseGiftToPlayerWidget;
            Transform[] gifts = Game.Items(Game.PathOf(widget.transform) + "/widget/gift_list/Grid");
            Assert.Equal(new[] { "1000", "5万" }, gifts.Select(t => Game.Text(t, "price")));
            Assert.Equal("gift_car", gifts[1].Find("icon").GetComponent<UISprite>().spriteName);
            Game.Click(gifts[1]);
            Game.UntilTip("礼物赠送成功；赠人玫瑰，手有余香哦!");
            Assert.False(widget.gameObject.activeSelf);
            Assert.Contains("\"giftid\":2", Assert.Single(server.Received(3013)));
            Assert.Contains("\"fuid\":2002", server.Received(3013)[0]);
            Assert.Equal(4950000, UserInfo.getInstance().getGoldCoinsCarry());
        }
    }

    [Fact]
    public void ARefusedGiftSaysWhy()
    {
        using (var server = Game.Hall(User, "\"3013\":[{\"code\":-114}]", Config))
        {
            WidgetMgr.getInstance().chooseGiftToPlayer(2002);
            Game.Click(Game.Items(Game.PathOf(WidgetMgr.getInstance().chooseGiftToPlayerWidget.transform) + "/widget/gift_list/Grid")[0]);
            Game.UntilTip("礼物不存在");
            server.SetReplies(Game.Login(User, ",\"3013\":[{\"code\":-99}]"));
            WidgetMgr.getInstance().chooseGiftToPlayer(2002);
            Game.Click(Game.Items(Game.PathOf(WidgetMgr.getInstance().chooseGiftToPlayerWidget.transform) + "/widget/gift_list/Grid")[0]);
            Confirm("由于你的金币不足，赠送礼物失败，是否立即充值？", false);
        }
    }

    // ---- the combo and star controls ----

    [Fact]
    public void TheStarsLightUpToTheTappedOne()
    {
        using (var server = Game.Hall(User, "", Config))
        {
            ClickStarsScript stars = Player.Open("ClickStarsScript").GetComponent<ClickStarsScript>();
            GameObject[] star = { stars.star1, stars.star2, stars.star3, stars.star4, stars.star5 };
            foreach (GameObject go in star) go.SetActive(true); // the stars the scene shows
            Assert.Equal(5, stars.getClickWhichStar());
            Game.Click(stars.star2.transform);
            Assert.Equal(2, stars.getClickWhichStar());
            Assert.Equal(new[] { "level_skill_light", "level_skill_light", "level_skill_dark", "level_skill_dark", "level_skill_dark" },
                star.Select(go => go.GetComponent<UISprite>().spriteName));
        }
    }

    [Fact]
    public void TheComboButtonListsItsRangeAndShowsTheChosenValue()
    {
        using (var server = Game.Hall(User, "", Config))
        {
            ComboxButton combo = Player.Open("SYNEVAN.ComboxButton").GetComponent<ComboxButton>();
            combo.strExtUnit = "月";
            combo.resetList(1, 12);
            Assert.Equal(12, combo.grid.transform.childCount);
            combo.setValue("3");
            Assert.Equal("3月", combo.labShow.text);
            Assert.Equal("3", combo.getValue());
            combo.setValue("5");
            Assert.Equal("5", combo.getValue());
            Assert.False(combo.grid.transform.Find("3").GetComponent<ComboxButtonItem>().spriteSelect.gameObject.activeSelf);
            Assert.True(combo.grid.transform.Find("5").GetComponent<ComboxButtonItem>().spriteSelect.gameObject.activeSelf);
            combo.resetList(3, 1);
            Assert.Equal(new[] { "3", "2" }, combo.grid.transform.Cast<Transform>().Select(t => t.name));
        }
    }

    [Fact]
    public void TheComboListPopsUpAndTellsTheChoice()
    {
        using (var server = Game.Hall(User, "", Config))
        {
            UICombox combo = Player.Open("SYNEVAN.UICombox").GetComponent<UICombox>();
            var chosen = new System.Collections.Generic.List<string>();
            combo.initList(new[] { "1 hour", "", "1 day", "1 week" }, 2, s => chosen.Add(s));
            Player.Click("UIRoot/UICombox/button");
            Assert.Equal("1 day", Game.Text("UIRoot/UICombox/button/content"));
            Assert.Equal(new[] { "0", "2", "3" }, Game.Items("UIRoot/UICombox/popup_list/Scroll View/Grid").Select(t => t.name));
            Player.Click("UIRoot/UICombox/popup_list/Scroll View/Grid/3");
            Assert.False(Player.Find("UIRoot/UICombox/popup_list").activeSelf);
            Assert.Equal("1 week", combo.getCurrContent());
            Assert.Equal(3, combo.getCurrIndex());
            Assert.Equal(new[] { "1 day", "1 week" }, chosen);
        }
    }

    // ---- famous drivers and their owners ----

    const string Famous = "\"7009\":[{\"code\":1,\"results\":[{\"id\":9,\"counts\":3},{\"id\":1,\"counts\":0}]}]";
    const string FamousGrid = "UIRoot/FamousDriverWidget/Scroll View/Grid";

    [Fact]
    public void FamousDriversShowTheirSalesAndTheirDescription()
    {
        using (var server = Game.Hall(User, Famous, Config))
        {
            Player.Open("FamousDriverWidget");
            Game.Until(() => Game.Items(FamousGrid).Length == 2, "the famous drivers");
            Transform[] items = Game.Items(FamousGrid);
            Assert.Equal(Ferrari, Game.Text(items[0], "labDriverName"));
            Assert.Equal("已售数量：3辆", Game.Text(items[0], "sellNumBg/labSellNum"));
            Assert.True(items[0].Find("btnCheckOwner").GetComponent<UIButton>().isEnabled);
            Assert.False(items[1].Find("btnCheckOwner").GetComponent<UIButton>().isEnabled);
            Game.Click(items[0]);
            DriverIntroductionWidget intro = WidgetMgr.getInstance().driverIntroductionWidget;
            Assert.True(intro.gameObject.activeSelf);
            Assert.Equal(Ferrari, intro.labName.text);
            Assert.StartsWith("座驾等级: 5 \n上线广播", intro.labDesc.text);
        }
    }

    [Fact]
    public void TheOwnersOfAFamousDriverComePageByPage()
    {
        using (var server = Game.Hall(User, Famous + ",\"7010\":[{\"code\":1,\"tp\":2,\"results\":[{\"uid\":2002,\"uname\":\"Bob\",\"unamecolor\":\"ff0000\","
            + "\"lasttime\":\"2016-05-01\",\"sex\":1,\"family\":{\"fid\":7,\"fname\":\"Kings\",\"flevel\":5}}]}]", Config))
        {
            Player.Open("FamousDriverWidget");
            Game.Until(() => Game.Items(FamousGrid).Length == 2, "the famous drivers");
            Game.Click(Game.Items(FamousGrid)[0].Find("btnCheckOwner"));
            string owners = Game.PathOf(WidgetMgr.getInstance().driverOwnerWidget.transform);
            Game.Until(() => Game.Items(owners + "/Scroll View/Grid").Length == 1, "the owners");
            Transform owner = Game.Items(owners + "/Scroll View/Grid")[0];
            Assert.Equal("[ff0000]Bob[-]", Game.Text(owner, "labName"));
            Assert.Equal("[ffff00]家族：[-][ffa500]Kings[-]", Game.Text(owner, "labFamilyName"));
            Assert.Equal("2016-05-01", Game.Text(owner, "labTime"));
            Assert.False(Game.Enabled(owners + "/btnPrevPage"));
            Game.Click(owner);
            Game.Until(() => server.Received(3014).Length == 1, "the owner's info");
            Assert.Equal("{\"userid\":2002}", server.Received(3014)[0]);
            Assert.True(WidgetMgr.getInstance().playerInfoWidget.gameObject.activeSelf);
            Player.Click(owners + "/btnNextPage");
            Game.Until(() => server.Received(7010).Length == 2, "the second page");
            Assert.Contains("\"pi\":1", server.Received(7010)[0]);
            Assert.Contains("\"id\":9", server.Received(7010)[0]);
            Assert.Contains("\"pi\":2", server.Received(7010)[1]);
        }
    }

    // ---- auctions ----

    const string Auctions = "\"7000\":[{\"code\":1,\"tp\":2,\"results\":[{\"id\":71,\"uid\":2002,\"did\":601,\"drivid\":9,\"fixprice\":500000,"
        + "\"sellprice\":120000,\"day\":1,\"uname\":\"Bob\",\"unamecolor\":\"ff0000\",\"family\":{\"id\":7,\"fname\":\"Kings\",\"flevel\":5}},"
        + "{\"id\":72,\"uid\":1001,\"did\":501,\"drivid\":3,\"sellprice\":100000,\"hour\":5,\"uname\":\"Alice\"}]}]";
    const string AuctionGrid = "UIRoot/AcutionDriverWidget/Scroll View/Grid";
    const string Bid = "UIRoot/AcutionDriverWidget/buyActionDriverWidget";

    static Transform[] OpenAuctions(int count = 2)
    {
        Player.Open("SYNEVAN.AcutionDriverWidget");
        Game.Until(() => Game.Items(AuctionGrid).Length == count, "the auctions");
        Player.Wait(0.1f);
        return Game.Items(AuctionGrid);
    }

    [Fact]
    public void TheAuctionsShowPricesSellersAndPages()
    {
        using (var server = Game.Hall(User, Auctions, Config))
        {
            Transform[] items = OpenAuctions();
            Assert.Equal(Ferrari, Game.Text(items[0], "labName"));
            Assert.Equal("500K", Game.Text(items[0], "labFixPrice"));
            Assert.Equal("120K", Game.Text(items[0], "labCurrPrice"));
            Assert.Equal("[ff0000]Bob[-]", Game.Text(items[0], "labSellerName"));
            Assert.Equal("[ffa500]Kings[-]", Game.Text(items[0], "labSellerFamilyName"));
            Assert.True(Shown(items[0], "btnAcution") && !Shown(items[0], "btnPutOff"));
            Assert.True(Shown(items[1], "btnPutOff") && !Shown(items[1], "btnAcution"));
            Assert.Equal("", Game.Text(items[1], "labFixPrice"));
            Assert.False(Game.Enabled("UIRoot/AcutionDriverWidget/prev_page"));
            // the grid puts my own auctions first
            Assert.Equal(Jeep, Game.Text(Player.Find(AuctionGrid).GetComponent<UIGrid>().GetChildList()[0], "labName"));
            Player.Click("UIRoot/AcutionDriverWidget/next_page");
            Game.Until(() => server.Received(7000).Length == 2, "the second page");
            Assert.Equal(new[] { "{\"pi\":1}", "{\"pi\":2}" }, server.Received(7000));
        }
    }

    [Fact]
    public void NoAuctionsShowTheTipAndAFailedListSaysSo()
    {
        using (var server = Game.Hall(User, "\"7000\":[{\"code\":0}]", Config))
        {
            Player.Open("SYNEVAN.AcutionDriverWidget");
            Game.UntilTip("加载数据时发生错误,请检查网络后重试!");
            server.SetReplies(Game.Login(User, ",\"7000\":[{\"code\":1,\"results\":[]}]"));
            Player.Click("UIRoot/AcutionDriverWidget/reflush");
            Game.Until(() => !Player.Find(AuctionGrid).activeSelf, "the list hidden");
            Assert.True(Player.Find("UIRoot/AcutionDriverWidget/no_acution_tips").activeSelf);
        }
    }

    [Fact]
    public void AnAuctionWithNoTimeLeftLeavesTheList()
    {
        using (var server = Game.Hall(User, Auctions.Replace(",\"hour\":5", ""), Config))
        {
            Transform[] items = OpenAuctions(1);
            Player.Wait(0.5f);
            Assert.Equal(Ferrari, Game.Text(Assert.Single(Game.Items(AuctionGrid)), "labName"));
        }
    }

    [Fact]
    public void BiddingRefusesATooLowPriceThenSendsTheBidAndShowsTheNewPrice()
    {
        using (var server = Game.Hall(User, Auctions + ",\"7003\":[{\"code\":1,\"state\":1,\"did\":601,\"price\":135000}]", Config))
        {
            Transform[] items = OpenAuctions();
            Game.Click(items[0].Find("btnAcution"));
            Assert.True(Player.Find(Bid).activeSelf);
            Assert.Equal("130000", Game.Input(Bid + "/inputMyPrice"));
            Assert.Equal("当前价格：12万金币,竟拍1万金币/次", Game.Text(Bid + "/labCurrPrice"));
            Player.Type(Bid + "/inputMyPrice", "120000");
            Player.Click(Bid + "/btnAcution");
            Game.UntilTip("竟拍价不能小于当前价格!");
            Player.Wait(2.5f);
            Player.Type(Bid + "/inputMyPrice", "125000");
            Player.Click(Bid + "/btnAcution");
            Game.UntilTip("竟拍的加价幅度不能小于1万金币!");
            Assert.Empty(server.Received(7003));
            Player.Wait(2.5f);
            Player.Type(Bid + "/inputMyPrice", "135000");
            Player.Click(Bid + "/btnAcution");
            Game.UntilTip("竟拍成功,当前的竟拍价是135000");
            Assert.False(Player.Find(Bid).activeSelf);
            Assert.Equal("135K", Game.Text(items[0], "labCurrPrice"));
            string sent = Assert.Single(server.Received(7003));
            foreach (string part in new[] { "\"state\":1", "\"did\":601", "\"auctionId\":71", "\"price\":135000" }) Assert.Contains(part, sent);
        }
    }

    [Fact]
    public void BuyingAtTheFixedPriceTakesTheAuctionOffTheList()
    {
        using (var server = Game.Hall(User, Auctions + ",\"7003\":[{\"code\":1,\"state\":2,\"did\":601,\"price\":500000}]", Config))
        {
            Transform[] items = OpenAuctions();
            Game.Click(items[0].Find("btnAcution"));
            Player.Wait(0.1f);
            Player.Click(Bid + "/btnBuy");
            Game.UntilTip("购买成功,可在\"背包\"中查看");
            Assert.Equal(Jeep, Game.Text(Assert.Single(Game.Items(AuctionGrid)), "labName"));
            Assert.Contains("\"state\":2", Assert.Single(server.Received(7003)));
        }
    }

    [Fact]
    public void TakingBackMyAuctionAsksFirstAndARefusalSaysWhy()
    {
        using (var server = Game.Hall(User, Auctions + ",\"7003\":[{\"code\":-502,\"state\":0}]", Config))
        {
            Transform[] items = OpenAuctions();
            Game.Click(items[1].Find("btnPutOff"));
            Confirm("您确定要赎回此拍卖中的座驾？");
            Game.UntilTip("该座驾己经被拍卖出去,无法赎回!");
            string sent = Assert.Single(server.Received(7003));
            foreach (string part in new[] { "\"state\":0", "\"did\":501", "\"auctionId\":72", "\"price\":0" }) Assert.Contains(part, sent);
            Assert.Equal(2, Game.Items(AuctionGrid).Length);
        }
    }

    // ---- putting my driver up for auction ----

    const string MyAuctionDrivers = "\"7004\":[{\"code\":1,\"results\":[{\"id\":501,\"drivingid\":3},{\"id\":502,\"drivingid\":1}]}]";
    const string Mine = "UIRoot/AcutionDriverWidget/myAcutionDriverWidget";
    const string Price = "UIRoot/SetAcutionPriceWidget";

    static Transform[] OpenMyAuctionDrivers()
    {
        OpenAuctions();
        Player.Click("UIRoot/AcutionDriverWidget/acution");
        Game.Until(() => Game.Items(Mine + "/Scroll View/Grid").Length == 2, "my drivers");
        Player.Wait(0.1f);
        return Game.Items(Mine + "/Scroll View/Grid");
    }

    [Fact]
    public void PuttingMyDriverUpChecksThePricesThenSendsThem()
    {
        using (var server = Game.Hall(User, Auctions + "," + MyAuctionDrivers + ",\"7005\":[{\"code\":1}]", Config))
        {
            Transform[] mine = OpenMyAuctionDrivers();
            Assert.Equal("{\"uid\":1001}", Assert.Single(server.Received(7004)));
            Assert.True(mine[0].GetComponent<UIToggle>().value);
            Game.Click(mine[1]);
            Player.Click(Mine + "/widget/ok");
            Assert.True(Player.Find(Price).activeSelf && !Player.Find(Mine).activeSelf);
            Assert.Equal(Bike, Game.Text(Price + "/labName"));
            Assert.Equal("起拍价10万金币", Game.Text(Price + "/labBasePriceDesc"));
            Player.Type(Price + "/inputFixPrice", "100000");
            Player.Click(Price + "/btnOk");
            Game.UntilTip("一口价必须大于起拍价!");
            Player.Wait(2.5f);
            Player.Type(Price + "/inputFixPrice", "0");
            Player.Type(Price + "/inputBasePrice", "0");
            Player.Click(Price + "/btnOk");
            Game.UntilTip("起拍价或一口价至少要有一个大于0!");
            Player.Type(Price + "/inputFixPrice", "300000");
            Player.Click(Price + "/btnOk");
            Game.Until(() => server.Received(7000).Length == 2, "the list again");
            string sent = Assert.Single(server.Received(7005));
            foreach (string part in new[] { "\"did\":502", "\"fixprice\":\"300000\"", "\"baseprice\":\"0\"" }) Assert.Contains(part, sent);
        }
    }

    [Fact]
    public void PuttingUpTheWornDriverTakesItOffFirst()
    {
        using (var server = Game.Hall(User, Auctions + "," + MyAuctionDrivers + ",\"3012\":[{\"code\":1,\"id\":0,\"drivid\":0}]", Config))
        {
            OpenMyAuctionDrivers();
            Player.Click(Mine + "/widget/ok");
            Confirm("你的座驾\"" + Jeep + "\"正在装备状态,是否卸载并进行拍卖？");
            Game.Until(() => Player.Find(Price).activeSelf, "the price");
            Assert.Contains("\"drivid\":0", Assert.Single(server.Received(3012)));
            Assert.Equal(Jeep, Game.Text(Price + "/labName"));
            Assert.Equal(0, UserInfo.getInstance().getCurrentDriver());
            Player.Wait(0.1f);
            Player.Click(Price + "/btnPrevStep");
            Assert.True(Player.Find(Mine).activeSelf);
        }
    }
}
