/*
 * Drives the game's driver screens through a canned server, with tests for the backpack's drivers
 * tab, the older driver list in the user centre, and the shop's driver shop, descriptions, famous
 * drivers and auction tabs. It also covers giving drivers and gifts and the bullet screen of
 * pushed drivers. Each test enters the hall through Hall with a set of replies keyed by request
 * code. It taps objects found by their scene path and waits with Game.Until or Game.UntilTip. It
 * then checks labels, sprites and the request bodies the server received. Replies swaps the
 * server's answers mid-test, so one test can play a refusal and then a success on the same screen.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Drivers, reached from the hall: my drivers (the backpack's drivers tab), the shop's driver shop, auction, famous
/// drivers and descriptions tabs, the owners, giving a driver or a gift, and the bullet screen of pushed drivers.</summary>
public class DriverAuctionTests
{
    /// <summary>The user wears driver 501 (type 3).</summary>
    const string User = "{'uid':1001,'nickname':'Alice','gold':5000000,'sex':1,'did':501,'drivid':3}";
    /// <summary>
    /// The three driver names as the labels show them, each wrapped in its colour tag; Config gives
    /// them types 3, 1 and 9.
    /// </summary>
    const string Jeep = "[ff0000]Jeep[-]", Bike = "[008000]Bike[-]", Ferrari = "[800080]Ferrari[-]";
    /// <summary>
    /// Path prefixes of the shop's right-hand list and of the shared confirm box, joined to child
    /// names in the tests below.
    /// </summary>
    const string Shop = "UIRoot/shop_widget/list_right/", Confirm = "UIRoot/ConfirmWidget/panel/widget/";

    /// <summary>The config database's three driver types and two gifts.</summary>
    static void Config()
    {
        // Writes the drivers and gifts into the config database. The first value of a driver row
        // is the type that replies use as drivid or id. The fourth shows as the level. The last
        // three show as percentages at one tenth: type 3's -5, 10, 20 read -0.5%, +2.0% and +1.0%,
        // with the last value shown before the middle one. The type-1 row's zeros show only the
        // level line.
        YZAccessDB.QueryConfig("insert into driver values (9,'Ferrari',3,5,2,-10,-20,-30),(1,'Bike',1,1,1,0,0,0),(3,'Jeep',2,3,1,-5,10,20);"
            + "insert into gift values (1,'Rose',1000,'gift_rose'),(2,'Car',50000,'gift_car');");
    }

    /// <summary>
    /// Every test starts here: logged in as the user above, the config written, the server
    /// answering with the given replies.
    /// </summary>
    static Server Hall(string replies) { return Game.Hall(User, replies, Config); }
    /// <summary>
    /// Swaps the server's replies for a fresh login plus the new ones, then pauses 2.5 seconds, the
    /// same pause the tests put between two awaited tips.
    /// </summary>
    static void Replies(Server server, string replies) { server.SetReplies(Game.Login(User, replies)); Player.Wait(2.5f); }

    /// <summary>Waits for the confirm box with that text and taps OK (or Cancel).</summary>
    static void Answer(string contains, bool ok = true)
    {
        // Matches on part of the text, since several questions embed a driver name or price in
        // longer wording.
        Game.Until(() => Game.Shown(Confirm) && Game.Text(Confirm + "content").Contains(contains), "the question " + contains);
        // "cancle" is the confirm box's own object name.
        Player.Click(Confirm + (ok ? "ok" : "cancle"));
    }

    // ---- my drivers (the backpack's second tab)

    const string MyDrivers = ",'3011':[{'code':1,'results':[{'id':3,'drivid':501,'endday':0,'state':0},{'id':1,'drivid':502,'endday':7,'state':2}]}]";
    /// <summary>
    /// A "#2" suffix addresses the second clone of the same name, as the tests use it for the
    /// second row of a list.
    /// </summary>
    const string Mine = "UIRoot/backpack_widget/list_right/drivers/", Driver = Mine + "Scroll View/drag_widget/Grid/backpack_driver_item(Clone)";

    /// <summary>
    /// Waits for the grid to hold count rows, so a test reads the rows only after the 3011 reply
    /// has built them.
    /// </summary>
    static void MyDriversTab(int count = 2)
    {
        Game.BagTab("drivers");
        Game.Until(() => Game.Items(Mine + "Scroll View/drag_widget/Grid").Length == count, "my drivers");
    }

    [Fact]
    public void MyDriversShowTheServersDriversWithTheCurrentOneWorn()
    {
        // In 3011 results "id" is the driver type and "drivid" the driver's own id; 501 matches
        // the user's did, so that row is the worn one.
        using (var server = Hall(MyDrivers))
        {
            MyDriversTab();
            // The drivers tab asks with an empty body.
            Game.Request(server, 3011, "{}");
            Assert.Equal(Jeep, Game.Text(Driver + "/driverName"));
            // The background sprite takes the row's type: type 3 gives driver_bg3.
            Assert.Equal("driver_bg3", Player.Find(Driver + "/driverBg").GetComponent<UISprite>().spriteName);
            Assert.True(Game.Shown(Driver + "/btnPutoff") && !Game.Shown(Driver + "/btnPickup"));
            Assert.Equal(Bike, Game.Text(Driver + "#2/driverName"));
            Assert.True(Game.Shown(Driver + "#2/btnPickup") && !Game.Shown(Driver + "#2/btnPutoff"));
            // endday 7 on the second row shows as a 7-day limit; the first row's endday 0 hides
            // the limit label.
            Assert.Equal("7天", Game.Text(Driver + "#2/labLimit"));
            // The lock shows on the second row (state 2) and not on the first (state 0).
            Assert.True(Game.Shown(Driver + "#2/spriteLock") && !Game.Shown(Driver + "/spriteLock") && !Game.Shown(Driver + "/labLimit"));
        }
    }

    [Fact]
    public void NoDriversShowsTheNoDriverTip()
    {
        // An empty results list hides the grid and shows the no-driver tip instead.
        using (var server = Hall(",'3011':[{'code':1,'results':[]}]"))
        {
            Game.BagTab("drivers");
            Game.Until(() => !Game.Shown(Mine + "Scroll View/drag_widget/Grid"), "the list hidden");
            Assert.True(Game.Shown(Mine + "no_driver_tips"));
        }
    }

    [Fact]
    public void WearingTheSecondDriverSendsItAndMovesTheWornMark()
    {
        // The 3012 body swaps the keys: "id" is the driver's own id (502) and "drivid" its type
        // (1), the reverse of the 3011 rows.
        using (var server = Hall(MyDrivers + ",'3012':[{'code':1,'id':502,'drivid':1}]"))
        {
            MyDriversTab();
            Player.Click(Driver + "#2/btnPickup");
            Game.Request(server, 3012, "{'id':502,'drivid':1}");
            Game.Until(() => Game.Shown(Driver + "#2/btnPutoff"), "the worn mark on the bike");
            // After the reply the type-3 row offers pickup again, so only one row at a time
            // carries the worn mark.
            Assert.True(Game.Shown(Driver + "/btnPickup") && !Game.Shown(Driver + "#2/btnPickup"));
        }
    }

    [Fact]
    public void DeletingADriverAsksFirstThenRemovesItOrSaysItIsGone()
    {
        // The first 7007 reply is a refusal (-500), so the list must stay at two rows.
        using (var server = Hall(MyDrivers + ",'7007':[{'code':-500,'did':502}]"))
        {
            MyDriversTab();
            Player.Click(Driver + "/btnDelete");
            // The worn driver gets a different question, answered with Cancel, so no 7007 goes out
            // for it.
            Answer(Jeep + " 正在装备使用", false);
            Player.Click(Driver + "#2/btnDelete");
            Answer("您确定要删除座驾 " + Bike + " 吗?");
            Game.UntilTip("座驾不存在");
            Game.Request(server, 7007, "{'uid':1001,'did':502}");
            // The refusal leaves the list unchanged.
            Assert.Equal(2, Game.Items(Mine + "Scroll View/drag_widget/Grid").Length);

            // A success reply this time; the same delete then removes the second row and leaves
            // the type-3 driver.
            Replies(server, MyDrivers + ",'7007':[{'code':1,'did':502}]");
            Player.Click(Driver + "#2/btnDelete");
            Answer("删除座驾");
            Game.UntilTip("删除成功");
            Game.Until(() => Game.Items(Mine + "Scroll View/drag_widget/Grid").Length == 1, "the bike gone");
            Assert.Equal(Jeep, Game.Text(Driver + "/driverName"));
        }
    }

    [Fact]
    public void MyDriversAreSortedLowerTypesFirstThenLowerIds()
    {
        // Rows of types 3, 1, 9 and 1 must come out as 1, 1, 3, 9. The check reads names only, so
        // the order of the two type-1 rows is not tested.
        using (var server = Hall(",'3011':[{'code':1,'results':[{'id':3,'drivid':9},{'id':1,'drivid':8},{'id':9,'drivid':2},{'id':1,'drivid':5}]}]"))
        {
            MyDriversTab(4);
            // The grid's child list gives the displayed order, which differs from the order of the
            // scene's children.
            BetterList<Transform> list = Player.Find(Mine + "Scroll View/drag_widget/Grid").GetComponent<UIGrid>().GetChildList();
            Assert.Equal(new[] { Bike, Bike, Jeep, Ferrari }, Enumerable.Range(0, list.size).Select(i => Game.Text(list[i], "driverName")));
        }
    }

    // ---- the older driver list (the details page of the user centre, from the hall's user picture)

    [Fact]
    public void TheOlderDriverListShowsTheServersDriversAndPicksUpOrPutsOff()
    {
        // Paths of the user centre's details page and of its driver rows.
        const string Details = "UIRoot/UserDetailMgr/listRight/", Item = Details + "driver_list/Scroll View/grid/driverPrefabs(Clone)";
        using (var server = Hall(MyDrivers + ",'3012':[{'code':1,'drivid':3}]"))
        {
            Player.Click("UIRoot/_UIContainer/bottom/user_info/texUserIcon");
            Player.Click("UIRoot/UserCenterWidget/btnDetail");
            // The same 3011 reply fills this list, but its rows use other child names (name,
            // endDay, pickup, putoff).
            Game.Until(() => Game.Items(Details + "driver_list/Scroll View/grid").Length == 2, "the drivers");
            Game.Request(server, 3011, "{}");
            Assert.Equal(Jeep, Game.Text(Item + "/name"));
            Assert.Equal("7天", Game.Text(Item + "#2/endDay"));
            // Unlike the backpack tab, the first row here shows no putoff though the user wears
            // 501; the 3012 reply below sets it.
            Assert.False(Game.Shown(Item + "/endDay") || Game.Shown(Item + "/putoff"));

            Player.Click(Item + "/pickup");
            Game.Request(server, 3012, "{'drivid':3}");
            Game.Until(() => Game.Shown(Item + "/putoff"), "the jeep worn");
            // Wearing also updates the driver name in the page's base info.
            Assert.Equal(Jeep, Game.Text(Details + "base_info/driver_info/driver_bg/name"));
            Player.Click(Item + "/putoff");
            // Putting off sends type 0; the 2 goes with this being the second 3012 of the test.
            Game.Request(server, 3012, "{'drivid':0}", 2);
        }
    }

    // ---- the driver shop (a tab of the shop)

    const string ShopList = ",'7001':[{'code':1,'results':[{'id':11,'drivid':3,'price':500,'days':0,'num':2,'cycle':1},"
        + "{'id':12,'drivid':9,'price':9000,'days':0,'num':0,'cycle':0},{'id':13,'drivid':1,'price':50,'days':7,'num':0,'cycle':2}]}]";
    /// <summary>
    /// Path of the first driver shop row; the rows follow the 7001 results in order.
    /// </summary>
    const string ShopItem = Shop + "drivers/Scroll View/Grid/driver_shop_item(Clone)";

    /// <summary>
    /// Opens the shop's drivers tab and waits for all three rows of ShopList.
    /// </summary>
    static void DriverShop()
    {
        Game.ShopTab("drivers");
        Game.Until(() => Game.Items(Shop + "drivers/Scroll View/Grid").Length == 3, "the shop's drivers");
    }

    [Fact]
    public void TheDriverShopShowsPricesAndWhatRemains()
    {
        using (var server = Hall(ShopList))
        {
            DriverShop();
            // The shop list is asked for with state 0.
            Game.Request(server, 7001, "{'state':0}");
            Assert.Equal(Jeep, Game.Text(ShopItem + "/name"));
            Assert.Equal("[512605]售价: [ffff00]500[-] 黄钻[-]", Game.Text(ShopItem + "/price"));
            Assert.Equal("本周剩余：2辆", Game.Text(ShopItem + "/remain/num"));
            // Entry 12 has num 0 and shows as sold out with buy and give disabled.
            Assert.Equal("己售完", Game.Text(ShopItem + "#2/remain/num"));
            Assert.False(Game.Enabled(ShopItem + "#2/buy") || Game.Enabled(ShopItem + "#2/give"));
            // Entry 13 also has num 0 yet stays buyable; its 7 days are shown in place of a
            // remaining count.
            Assert.Equal("限时7天", Game.Text(ShopItem + "#3/remain/num"));
            Assert.True(Game.Enabled(ShopItem + "#3/buy"));
        }
    }

    [Fact]
    public void BuyingADriverAsksSendsAndCountsItDown()
    {
        // The 7002 reply carries the new remaining count and the user's new gold.
        using (var server = Hall(ShopList + ",'7002':[{'code':1,'drivid':3,'num':1,'user':{'gold':4000000}}]"))
        {
            DriverShop();
            Player.Click(ShopItem + "/buy");
            Answer("你确定要消费[ffff00]500[-] 黄钻购买座驾" + Jeep + "吗？");
            Game.UntilTip("购买座驾成功，可以在\"背包\"中查看己购买的座驾。");
            // The body names the type (3), not the shop entry id (11), and the price from the
            // list.
            Game.Request(server, 7002, "{'uid':1001,'drivid':3,'price':500,'state':0}");
            Assert.Equal("本周剩余：1辆", Game.Text(ShopItem + "/remain/num"));
            // Gold 4000000 from the reply shows with thousands separators.
            Assert.Equal("4,000,000", Game.Text("UIRoot/_UIContainer/bottom/user_info/labGoldCoins"));
        }
    }

    [Fact]
    public void ARefusedPurchaseSaysWhy()
    {
        using (var server = Hall(ShopList + ",'7002':[{'code':-501}]"))
        {
            DriverShop();
            Player.Click(ShopItem + "#3/buy");
            Answer("黄钻购买限时座驾" + Bike);
            Game.UntilTip("该座驾己经售完,明日请早!");
            Assert.Contains("\"state\":1", Game.Sent(server, 7002));

            Replies(server, ",'7002':[{'code':-98}]");
            Player.Click(ShopItem + "/buy");
            Answer("黄钻购买座驾");
            // Code -98 leads to a recharge question; Cancel closes it.
            Answer("由于你的黄钻不足,购买座驾失败,是否立即充值？", false);
            // Both buys reached the server, the refused one included.
            Assert.Equal(2, server.Received(7002).Length);
        }
    }

    [Fact]
    public void ADriverOfTheShopShowsItsDescription()
    {
        using (var server = Hall(ShopList))
        {
            DriverShop();
            // The description panel opens on a tap on the row itself, not on its buttons.
            const string Intro = "UIRoot/driverIntroductionWidget/";
            Player.Click(ShopItem);
            Assert.True(Game.Shown(Intro));
            Assert.Equal(Jeep, Game.Text(Intro + "labName"));
            // Type 3's config values traced through: level 3 and three non-zero percentages.
            Assert.Equal("座驾等级: 3 \n玩牌税率-0.5%\n出售金币税率+2.0%\n出售礼物价格+1.0%", Game.Text(Intro + "labDesc"));
            Assert.Equal("可拍卖", Game.Text(Intro + "labAuctionState"));
            Player.Click(ShopItem + "#3");
            Assert.Equal("不可拍卖", Game.Text(Intro + "labAuctionState"));
            // Type 1's rates are all zero, so only the level line remains, with its trailing space
            // and newline.
            Assert.Equal("座驾等级: 1 \n", Game.Text(Intro + "labDesc"));
            Player.Click(Intro + "btnClose");
            Assert.False(Game.Shown(Intro));
        }
    }

    [Fact]
    public void GivingADriverSendsItToTheFriendsChosen()
    {
        // Three friends, one with a colour that wraps the name in a colour tag.
        const string Friends = ",'7008':[{'code':1,'results':[{'uid':2002,'nickname':'Bob'},{'uid':2003,'nickname':'Carol','color':'ff0000'},{'uid':2004,'nickname':'Dan'}]}]";
        using (var server = Hall(ShopList + Friends + ",'7006':[{'code':1,'user':{'crystal':20}}]"))
        {
            DriverShop();
            const string Give = "UIRoot/GiveWidgetScript/", Friend = Give + "Scroll View/grid/item(Clone)";
            Player.Click(ShopItem + "/give");
            Game.Request(server, 7008, "{'uid':1001}");
            Game.Until(() => Game.Items(Give + "Scroll View/grid").Length == 3, "the friends");
            Assert.Equal("[ff0000]Carol[-]", Game.Text(Friend + "#2/goFriendName"));

            Player.Click(Give + "btnGive");
            // Give with no friend chosen shows a tip and sends nothing.
            Assert.Equal("请选择要赠送的好友", Game.Tip);
            // The tip has to be gone before the next question is awaited.
            Game.TipGone();
            Player.Click(Give + "togSelectAll");
            // Entry 11 has 2 left against 3 friends, so selecting all raises this question,
            // answered with OK.
            Answer("座驾：" + Jeep + "只剩[ffffff]2[-]辆，不足以赠送所有好友");
            Player.Click(Friend + "/goToggle");
            Player.Click(Friend + "#2/goToggle");
            // Two friends at 500 each gives the total of 1000.
            Assert.Equal("[5b2100]花费：[-][fef500]1000黄钻[-]", Game.Text(Give + "labTotalCost"));
            // With as many friends chosen as drivers left (2), the third friend's toggle is
            // disabled.
            Assert.False(Player.Find(Friend + "#3/goToggle").GetComponent<UIToggle>().enabled);
            Player.Click(Give + "btnGive");
            // fuid lists the chosen uids joined by a comma, and marketid is the shop entry id
            // (11), not the type.
            Game.Request(server, 7006, "{'uid':1001,'fuid':'2002,2003','marketid':'11'}");
            Game.UntilTip("赠送成功！");
            Assert.False(Game.Shown(Give));
            // The give panel can be opened again after a successful give and closed with its close
            // button.
            Player.Click(ShopItem + "/give");
            Assert.True(Game.Shown(Give));
            Player.Click(Give + "btnClose");
            Assert.False(Game.Shown(Give));
        }
    }

    // ---- descriptions (a tab of the shop)

    [Fact]
    public void TheDescriptionsListEachTypeAndShowItsDescription()
    {
        // No replies: this tab is built from the config database alone.
        using (var server = Hall(""))
        {
            Game.ShopTab("driver_desc");
            const string Grid = Shop + "driver_desc/Scroll View/Grid";
            // Listed by type: 1, 3, 9.
            Assert.Equal(new[] { Bike, Jeep, Ferrari }, Game.Texts(Grid, "driverName"));
            Player.Click(Grid + "/driver_desc_item(Clone)#3");
            const string Intro = "UIRoot/driverIntroductionWidget/";
            // This tab's intro hides the auction-state background that the shop's rows show.
            Assert.True(Game.Shown(Intro) && !Game.Shown(Intro + "auctionStateBg"));
            Assert.Equal("driver9", Player.Find(Intro + "spriteDriver").GetComponent<UISprite>().spriteName);
            // Type 9's values traced through: level 5, an extra line, and -1.0%, -3.0%, -2.0%.
            Assert.Equal("座驾等级: 5 \n上线广播\n玩牌税率-1.0%\n出售金币税率-3.0%\n出售礼物价格-2.0%", Game.Text(Intro + "labDesc"));
        }
    }

    // ---- the bullet screen of pushed drivers

    const string Bullet = "UIRoot/driverBulletScreenWidget";
    /// <summary>
    /// The text now on the bullet screen, or null while it is hidden.
    /// </summary>
    static string Playing() { return Game.Shown(Bullet) ? Game.Text(Bullet + "/labContent") : null; }
    /// <summary>
    /// One push message: msg is the text shown, type the push type, val the driver type (9 unless
    /// given).
    /// </summary>
    static string Push(string msg, int type, int driver = 9)
    {
        return "{'cid':120,'data':{'code':1,'msg':'" + msg + "','uid':2002,'type':" + type + ",'val':" + driver + "}}";
    }

    [Fact]
    public void TheHallPlaysThePushedTopDriversOfTypeOneOrTwoOneAfterAnother()
    {
        // Five pushes after the login reply; only the two of type 1 or 2 with driver 9 should
        // play, in order.
        using (var server = Hall("'1100':[{'code':1}," + Push("other", 3) + "," + Push("jeep", 1, 3) + "," + Push("first", 1) + ","
            + Push("bike", 2, 1) + "," + Push("second", 2) + "]"))
        {
            // The type-3 push and the pushes carrying driver 3 and driver 1 are passed over, so
            // "first" plays first.
            Game.Until(() => Playing() != null, "the pushed driver");
            Assert.Equal("first", Playing());
            Assert.Equal("driver9", Player.Find(Bullet + "/imgDriver").GetComponent<UISprite>().spriteName);
            // The 60 lets this wait run long enough for a whole play to finish.
            Game.Until(() => Playing() == "second", "the next one", 60);
            // After "second" nothing else plays and the screen hides.
            Game.Until(() => Playing() == null, "the end", 60);
        }
    }

    [Fact]
    public void TheBulletScreenKeepsTheLastHundredWaiting()
    {
        // 101 waiting pushes, waiting0 to waiting100, behind the one that plays first.
        string pushes = string.Join(",", Enumerable.Range(0, 101).Select(i => Push("waiting" + i, 1)));
        using (var server = Hall("'1100':[{'code':1}," + Push("playing", 1) + "," + pushes + "]"))
        {
            Game.Until(() => Playing() == "playing", "the first pushed driver");
            Game.Until(() => Playing() != "playing", "the next one", 60);
            // Keeping the last hundred drops the oldest, waiting0, so waiting1 plays next.
            Assert.Equal("waiting1", Playing());
        }
    }

    // ---- famous drivers (a tab of the shop), their owners, and a gift to an owner

    const string Famous = ",'7009':[{'code':1,'results':[{'id':9,'counts':3},{'id':1,'counts':0}]}]";
    /// <summary>
    /// One owner on page 1 of 2 (tp 2), with a family whose name goes to the family label.
    /// </summary>
    const string Owners = ",'7010':[{'code':1,'tp':2,'results':[{'uid':2002,'uname':'Bob','unamecolor':'ff0000',"
        + "'lasttime':'2016-05-01','sex':1,'family':{'fid':7,'fname':'Kings','flevel':5}}]}]";
    /// <summary>
    /// Famous rows keep the 7009 order: type 9, then type 1.
    /// </summary>
    const string FamousItem = Shop + "famous_drivers/Scroll View/Grid/famousDriverItem(Clone)";
    /// <summary>
    /// Paths of the owners panel and of its first row.
    /// </summary>
    const string Owner = "UIRoot/driverOwnerWidget/", OwnerItem = Owner + "Scroll View/Grid/item(Clone)";

    /// <summary>
    /// Opens the famous drivers tab and waits for both rows of Famous.
    /// </summary>
    static void FamousDrivers()
    {
        Game.ShopTab("famous_drivers");
        Game.Until(() => Game.Items(Shop + "famous_drivers/Scroll View/Grid").Length == 2, "the famous drivers");
    }

    [Fact]
    public void FamousDriversShowTheirSalesAndTheirDescription()
    {
        using (var server = Hall(Famous))
        {
            FamousDrivers();
            Game.Request(server, 7009, "{}");
            Assert.Equal(new[] { Ferrari, Bike }, Game.Texts(Shop + "famous_drivers/Scroll View/Grid", "labDriverName"));
            // counts feeds the sold label: 3 and 0.
            Assert.Equal(new[] { "已售数量：3辆", "已售数量：0辆" }, Game.Texts(Shop + "famous_drivers/Scroll View/Grid", "sellNumBg/labSellNum"));
            // Owners can be looked up only for a driver that has sold; counts 0 disables the
            // button.
            Assert.True(Game.Enabled(FamousItem + "/btnCheckOwner") && !Game.Enabled(FamousItem + "#2/btnCheckOwner"));
            Player.Click(FamousItem);
            Assert.True(Game.Shown("UIRoot/driverIntroductionWidget"));
            Assert.Equal(Ferrari, Game.Text("UIRoot/driverIntroductionWidget/labName"));
            Assert.StartsWith("座驾等级: 5 \n上线广播", Game.Text("UIRoot/driverIntroductionWidget/labDesc"));
        }
    }

    [Fact]
    public void TheOwnersOfAFamousDriverComePageByPageAndATapShowsThePlayer()
    {
        using (var server = Hall(Famous + Owners))
        {
            FamousDrivers();
            Player.Click(FamousItem + "/btnCheckOwner");
            // The owners are asked for by page (pi 1), type (9) and page size 10.
            Game.Request(server, 7010, "{'pi':1,'id':9,'pagesize':10}");
            Game.Until(() => Game.Shown(OwnerItem), "the owners");
            Assert.Equal("[ff0000]Bob[-]", Game.Text(OwnerItem + "/labName"));
            Assert.Equal("[ffff00]家族：[-][ffa500]Kings[-]", Game.Text(OwnerItem + "/labFamilyName"));
            Assert.Equal("2016-05-01", Game.Text(OwnerItem + "/labTime"));
            // Page 1 disables the previous-page button.
            Assert.False(Game.Enabled(Owner + "btnPrevPage"));
            Player.Click(OwnerItem);
            // Tapping an owner asks 3014 for that uid and opens the player panel.
            Game.Request(server, 3014, "{'userid':2002}");
            Assert.True(Game.Shown("UIRoot/playerInfoWidget"));

            Player.Click(Owner + "btnNextPage");
            // The next page asks pi 2, the second 7010 of the test.
            Game.Request(server, 7010, "{'pi':2,'id':9,'pagesize':10}", 2);
            Player.Click(Owner + "btnClose");
            Assert.False(Game.Shown(Owner));
        }
    }

    /// <summary>Famous drivers, the owners, a tap on the owner, and the player's send-gift button: the gifts to choose.</summary>
    static string GiftsForTheOwner()
    {
        // Walks from the famous drivers to the owner's player panel and its send-gift button, then
        // waits for both config gifts.
        FamousDrivers();
        Player.Click(FamousItem + "/btnCheckOwner");
        Game.Until(() => Game.Shown(OwnerItem), "the owners");
        Player.Click(OwnerItem);
        Player.Click("UIRoot/playerInfoWidget/btnSendGift");
        const string Grid = "UIRoot/chooseGiftToPlayerWidget/widget/gift_list/Grid";
        Game.Until(() => Game.Items(Grid).Length == 2, "the gifts");
        return Grid;
    }

    [Fact]
    public void AGiftChosenForAnOwnerIsSentAndSaidToBeGiven()
    {
        using (var server = Hall(Famous + Owners + ",'3013':[{'code':1,'user':{'gold':4950000}}]"))
        {
            string grid = GiftsForTheOwner();
            // Prices 1000 and 50000 show as 1000 and 5万.
            Assert.Equal(new[] { "1000", "5万" }, Game.Texts(grid, "price"));
            // The icon takes the gift's sprite from the config row.
            Assert.Equal("gift_car", Game.Items(grid)[1].Find("icon").GetComponent<UISprite>().spriteName);
            Game.Click(Game.Items(grid)[1]);
            // The body names the owner and the gift id from the config (2).
            Game.Request(server, 3013, "{'fuid':2002,'giftid':2}");
            Game.UntilTip("礼物赠送成功；赠人玫瑰，手有余香哦!");
            Assert.False(Game.Shown("UIRoot/chooseGiftToPlayerWidget"));
            // The 3013 reply's gold replaces the shown gold.
            Assert.Equal("4,950,000", Game.Text("UIRoot/_UIContainer/bottom/user_info/labGoldCoins"));
        }
    }

    [Fact]
    public void ARefusedGiftSaysWhy()
    {
        // Code -114 is a refusal tip; code -99 further down leads to a recharge question.
        using (var server = Hall(Famous + Owners + ",'3013':[{'code':-114}]"))
        {
            Game.Click(Game.Items(GiftsForTheOwner())[0]);
            Game.UntilTip("礼物不存在");
            Replies(server, Famous + Owners + ",'3013':[{'code':-99}]");
            // The owner list is still shown, so the test goes back through the owner and the
            // send-gift button.
            Player.Click(OwnerItem);
            Player.Click("UIRoot/playerInfoWidget/btnSendGift");
            Game.Until(() => Game.Items("UIRoot/chooseGiftToPlayerWidget/widget/gift_list/Grid").Length == 2, "the gifts");
            Game.Click(Game.Items("UIRoot/chooseGiftToPlayerWidget/widget/gift_list/Grid")[0]);
            Answer("由于你的金币不足，赠送礼物失败，是否立即充值？", false);
            // Both gift requests reached the server.
            Assert.Equal(2, server.Received(3013).Length);
            Player.Click("UIRoot/chooseGiftToPlayerWidget/btnClose");
            Assert.False(Game.Shown("UIRoot/chooseGiftToPlayerWidget"));
        }
    }

    // ---- auctions (a tab of the shop)

    const string Auctions = ",'7000':[{'code':1,'tp':2,'results':[{'id':71,'uid':2002,'did':601,'drivid':9,'fixprice':500000,"
        + "'sellprice':120000,'day':1,'uname':'Bob','unamecolor':'ff0000','family':{'id':7,'fname':'Kings','flevel':5}},"
        + "{'id':72,'uid':1001,'did':501,'drivid':3,'sellprice':100000,'hour':5,'uname':'Alice'}]}]";
    /// <summary>
    /// Paths of the auction tab, its grid and its first row.
    /// </summary>
    const string Auction = Shop + "auction/", AuctionGrid = Auction + "Scroll View/Grid", Item = AuctionGrid + "/acution_item(Clone)";
    /// <summary>
    /// Path of the bid panel opened from a row.
    /// </summary>
    const string Bid = Auction + "buyActionDriverWidget/";

    /// <summary>
    /// Opens the auction tab and waits for count rows.
    /// </summary>
    static void AuctionTab(int count = 2)
    {
        Game.ShopTab("auction");
        Game.Until(() => Game.Items(AuctionGrid).Length == count, "the auctions");
    }

    [Fact]
    public void TheAuctionsShowPricesSellersAndPages()
    {
        using (var server = Hall(Auctions))
        {
            AuctionTab();
            Assert.Equal(Ferrari, Game.Text(Item + "/labName"));
            // 500000 shows as 500K and 120000 as 120K.
            Assert.Equal("500K", Game.Text(Item + "/labFixPrice"));
            Assert.Equal("120K", Game.Text(Item + "/labCurrPrice"));
            Assert.Equal("[ff0000]Bob[-]", Game.Text(Item + "/labSellerName"));
            Assert.Equal("[ffa500]Kings[-]", Game.Text(Item + "/labSellerFamilyName"));
            // The other seller's auction offers a bid; the user's own (uid 1001) offers putoff
            // instead.
            Assert.True(Game.Shown(Item + "/btnAcution") && !Game.Shown(Item + "/btnPutOff"));
            Assert.True(Game.Shown(Item + "#2/btnPutOff") && !Game.Shown(Item + "#2/btnAcution"));
            // Auction 72 has no fixprice, so its fixed-price label is empty.
            Assert.Equal("", Game.Text(Item + "#2/labFixPrice"));
            Assert.False(Game.Enabled(Auction + "prev_page"));
            // the grid puts my own auctions first
            Assert.Equal(Jeep, Game.Text(Player.Find(AuctionGrid).GetComponent<UIGrid>().GetChildList()[0], "labName"));
            Player.Click(Auction + "next_page");
            // Next page asks pi 2, the second 7000 of the test.
            Game.Request(server, 7000, "{'pi':2}", 2);
            // The first list request asked pi 1, read here as the exact JSON received.
            Assert.Equal("{\"pi\":1}", server.Received(7000)[0]);
        }
    }

    [Fact]
    public void NoAuctionsShowTheTipAndAFailedListSaysSo()
    {
        // code 0 fails the list and shows the error tip; the new replies and the refresh then give
        // an empty list.
        using (var server = Hall(",'7000':[{'code':0}]"))
        {
            Game.ShopTab("auction");
            Game.UntilTip("加载数据时发生错误,请检查网络后重试!");
            server.SetReplies(Game.Login(User, ",'7000':[{'code':1,'results':[]}]"));
            Player.Click(Auction + "reflush");
            Game.Until(() => !Game.Shown(AuctionGrid), "the list hidden");
            Assert.True(Game.Shown(Auction + "no_acution_tips"));
        }
    }

    [Fact]
    public void AnAuctionWithNoTimeLeftLeavesTheList()
    {
        // Without 'hour':5 auction 72 has no time left and leaves the list.
        using (var server = Hall(Auctions.Replace(",'hour':5", "")))
        {
            AuctionTab(1);
            Player.Wait(0.5f);
            // Only the type-9 auction remains.
            Assert.Equal(Ferrari, Game.Text(Assert.Single(Game.Items(AuctionGrid)), "labName"));
        }
    }

    [Fact]
    public void BiddingRefusesATooLowPriceThenSendsTheBidAndShowsTheNewPrice()
    {
        using (var server = Hall(Auctions + ",'7003':[{'code':1,'state':1,'did':601,'price':135000}]"))
        {
            AuctionTab();
            Player.Click(Item + "/btnAcution");
            // The bid starts at the current price plus one step: 120000 + 10000 = 130000.
            Assert.Equal("130000", Game.Input(Bid + "inputMyPrice"));
            Assert.Equal("当前价格：12万金币,竟拍1万金币/次", Game.Text(Bid + "labCurrPrice"));
            Player.Type(Bid + "inputMyPrice", "120000");
            Assert.Equal("你出的竟价是：12万金币", Game.Text(Bid + "labMyPriceDesc"));
            Player.Click(Bid + "btnAcution");
            // A bid equal to the current price (120000) is refused.
            Game.UntilTip("竟拍价不能小于当前价格!");
            Player.Wait(2.5f);
            Player.Type(Bid + "inputMyPrice", "125000");
            Player.Click(Bid + "btnAcution");
            // 125000 is above 120000 but by less than the 10000 step, so it is refused too.
            Game.UntilTip("竟拍的加价幅度不能小于1万金币!");
            // Neither refused bid reached the server.
            Assert.Empty(server.Received(7003));
            Player.Wait(2.5f);
            Player.Type(Bid + "inputMyPrice", "135000");
            Player.Click(Bid + "btnAcution");
            Game.UntilTip("竟拍成功,当前的竟拍价是135000");
            Assert.False(Game.Shown(Bid));
            // The new price from the reply (135000) shows as 135K in the row.
            Assert.Equal("135K", Game.Text(Item + "/labCurrPrice"));
            // A bid goes out as state 1 with the auction id (71) and the price typed.
            Game.Request(server, 7003, "{'state':1,'uid':1001,'did':601,'auctionId':71,'price':135000}");
        }
    }

    [Fact]
    public void BuyingAtTheFixedPriceTakesTheAuctionOffTheList()
    {
        using (var server = Hall(Auctions + ",'7003':[{'code':1,'state':2,'did':601,'price':500000}]"))
        {
            AuctionTab();
            Player.Click(Item + "/btnAcution");
            Player.Click(Bid + "btnBuy");
            Game.UntilTip("购买成功,可在\"背包\"中查看");
            // Buying outright goes out as state 2 with price 0.
            Game.Request(server, 7003, "{'state':2,'uid':1001,'did':601,'price':0,'auctionId':71}");
            // The bought auction leaves the list; the user's own remains.
            Assert.Equal(Jeep, Game.Text(Assert.Single(Game.Items(AuctionGrid)), "labName"));
        }
    }

    [Fact]
    public void TakingBackMyAuctionAsksFirstAndARefusalSaysWhy()
    {
        using (var server = Hall(Auctions + ",'7003':[{'code':-502,'state':0}]"))
        {
            AuctionTab();
            Player.Click(Item + "#2/btnPutOff");
            Answer("您确定要赎回此拍卖中的座驾？");
            Game.UntilTip("该座驾己经被拍卖出去,无法赎回!");
            // Taking back goes out as state 0 with the user's driver (501) and auction 72.
            Game.Request(server, 7003, "{'state':0,'uid':1001,'did':501,'price':0,'auctionId':72}");
            // A refused take-back (-502) leaves both rows listed.
            Assert.Equal(2, Game.Items(AuctionGrid).Length);
        }
    }

    // ---- putting my driver up for auction

    const string MyAuctionDrivers = ",'7004':[{'code':1,'results':[{'id':501,'drivingid':3},{'id':502,'drivingid':1}]}]";
    /// <summary>
    /// Paths of the panel that picks the driver to put up and of the price panel that follows it.
    /// </summary>
    const string Pick = Auction + "myAcutionDriverWidget/", Price = "UIRoot/SetAcutionPriceWidget/";

    /// <summary>
    /// From the auction tab, opens the picker and waits for both rows of MyAuctionDrivers.
    /// </summary>
    static void MyAuctionDrivers_()
    {
        AuctionTab();
        Player.Click(Auction + "acution");
        Game.Until(() => Game.Items(Pick + "Scroll View/Grid").Length == 2, "my drivers");
    }

    [Fact]
    public void PuttingTheSecondDriverUpShowsThePricesTypedChecksThemThenSendsThem()
    {
        using (var server = Hall(Auctions + MyAuctionDrivers + ",'7005':[{'code':1}]"))
        {
            MyAuctionDrivers_();
            // The picker asks 7004 with the user's uid; its rows carry the driver's own id and its
            // type as drivingid.
            Game.Request(server, 7004, "{'uid':1001}");
            Player.Click(Pick + "Scroll View/Grid/my_acution_item(Clone)#2");
            Player.Click(Pick + "widget/ok");
            Assert.True(Game.Shown(Price) && !Game.Shown(Pick));
            Assert.Equal(Bike, Game.Text(Price + "labName"));
            // The fixed price starts at 500000, shown as 50万; typing 450000 shows 45万.
            Assert.Equal("一口价50万金币", Game.Text(Price + "labFixPriceDesc"));
            Player.Type(Price + "inputFixPrice", "450000");
            Assert.Equal("一口价45万金币", Game.Text(Price + "labFixPriceDesc"));
            Player.Type(Price + "inputFixPrice", "100000");
            Player.Click(Price + "btnOk");
            // A fixed price of 100000 is refused as not above the starting price.
            Game.UntilTip("一口价必须大于起拍价!");
            Player.Wait(2.5f);
            Player.Type(Price + "inputFixPrice", "0");
            Player.Type(Price + "inputBasePrice", "0");
            Assert.Equal("起拍价0金币", Game.Text(Price + "labBasePriceDesc"));
            Player.Click(Price + "btnOk");
            // Both prices at 0 is refused as well.
            Game.UntilTip("起拍价或一口价至少要有一个大于0!");
            Player.Type(Price + "inputFixPrice", "300000");
            Player.Click(Price + "btnOk");
            // The prices go out as strings, and did is the picked driver's own id (502).
            Game.Request(server, 7005, "{'uid':1001,'did':502,'fixprice':'300000','baseprice':'0'}");
            // After putting up, the auction list is asked for again, the second 7000 of the test.
            Game.Sent(server, 7000, 2);
            Assert.False(Game.Shown(Price));
        }
    }

    [Fact]
    public void PuttingUpTheWornDriverTakesItOffFirst()
    {
        using (var server = Hall(Auctions + MyAuctionDrivers + ",'3012':[{'code':1,'id':0,'drivid':0}]"))
        {
            MyAuctionDrivers_();
            // Taps OK without picking, on the first row, driver 501, the one the user wears.
            Player.Click(Pick + "widget/ok");
            Answer("你的座驾\"" + Jeep + "\"正在装备状态,是否卸载并进行拍卖？");
            Game.Until(() => Game.Shown(Price), "the price");
            // Answering OK takes the worn driver off with 3012 sending id 0 and drivid 0 before
            // the price panel opens.
            Game.Request(server, 3012, "{'id':0,'drivid':0}");
            Assert.Equal(Jeep, Game.Text(Price + "labName"));
            // The previous-step button goes back from the price panel to the picker.
            Player.Click(Price + "btnPrevStep");
            Assert.True(Game.Shown(Pick) && !Game.Shown(Price));
        }
    }
}
