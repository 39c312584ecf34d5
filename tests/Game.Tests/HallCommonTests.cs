using System.Linq;
using UnityEngine;
using Xunit;

public class HallCommonTests
{
    const string Tip = "UIRoot/TipsWidget/Panel/widget/text";
    const string Confirm = "UIRoot/ConfirmWidget/panel/widget/";

    /// <summary>Login to the hall with these more replies (",\"cid\":[...]"); the config database of this start.</summary>
    static Server Hall(string replies = "")
    {
        var server = new Server("{\"login\":11000,\"replies\":{\"11000\":[{\"code\":1,\"user\":"
            + "{\"uid\":1001,\"nickname\":\"Alice\",\"gold\":500,\"crystal\":3}}]" + replies + "}}");
        Game.Start(server, "login");
        YZAccessDB.initDBPath(Application.dataPath, Application.persistentDataPath);
        Game.Until(() => Application.loadedLevelName == "hall", "the hall");
        return server;
    }

    static bool Shown(string path) { return Player.Find(path)?.activeInHierarchy == true; }

    // ---- broadcasts

    [Fact]
    public void SendingABroadcastSendsTheTextAndUsesAHorn()
    {
        using (var server = Hall(",\"1002\":[{\"code\":1,\"user\":{\"gold\":400}}]"))
        {
            YZAccessDB.QueryConfig("insert into user_prop values(1001,3,2)");
            Player.Open("SendBroadcastWidget");
            Player.Type("UIRoot/SendBroadcastWidget/broadcast_text", "hello all");
            Player.Click("UIRoot/SendBroadcastWidget/btnSend");
            Game.Until(() => Game.Label("UIRoot/_UIContainer/bottom/user_info/labGoldCoins").text == "400", "the reply");
            Assert.Equal("{\"msg\":\"hello all\"}", Assert.Single(server.Received(1002)));
            Assert.Equal("", Player.Find("UIRoot/SendBroadcastWidget/broadcast_text").GetComponent<UIInput>().value);
            Assert.Equal(1, SYNEVAN.AssetsInfo.getInstance().getpropNum(3));
        }
    }

    [Fact]
    public void AnEmptyBroadcastIsNotSentAndWithoutHornsTheShopIsOffered()
    {
        using (var server = Hall(",\"1002\":[{\"code\":-307}]"))
        {
            Player.Open("SendBroadcastWidget");
            Player.Click("UIRoot/SendBroadcastWidget/btnSend");
            Assert.False(Shown(Confirm + "content"));

            Player.Type("UIRoot/SendBroadcastWidget/broadcast_text", "hi");
            Player.Click("UIRoot/SendBroadcastWidget/btnSend");
            Assert.Contains("您没有喇叭,无法发送消息哦!", Game.Label(Confirm + "content").text);
            Player.Click(Confirm + "cancle");
            Assert.False(Shown(Confirm + "content") || Shown("UIRoot/shop_widget"));

            Player.Click("UIRoot/SendBroadcastWidget/btnSend");
            Player.Click(Confirm + "ok");
            Assert.True(Shown("UIRoot/shop_widget"));
            Assert.Empty(server.Received(1002));
        }
    }

    [Fact]
    public void ARefusedBroadcastSaysWhy()
    {
        using (var server = Hall(",\"1002\":[{\"code\":-307}]"))
        {
            YZAccessDB.QueryConfig("insert into user_prop values(1001,3,2)");
            Player.Open("SendBroadcastWidget");
            Player.Type("UIRoot/SendBroadcastWidget/broadcast_text", "hi");
            Player.Click("UIRoot/SendBroadcastWidget/btnSend");
            Game.Until(() => Shown(Tip), "the tip");
            Assert.Equal("您已被禁发广播消息，请稍候再试", Game.Label(Tip).text);
            Assert.Equal("hi", Player.Find("UIRoot/SendBroadcastWidget/broadcast_text").GetComponent<UIInput>().value);
            Assert.Equal(2, SYNEVAN.AssetsInfo.getInstance().getpropNum(3));
        }
    }

    [Fact]
    public void TheBroadcastSwitchShowsTheSystemOrTheWorldList()
    {
        using (var server = Hall())
        {
            Player.Open("BroadcastSwitch");
            Player.Wait(0.1f);
            Assert.True(Shown("UIRoot/BroadcastSwitch/widget/systemlist"));
            Assert.False(Shown("UIRoot/BroadcastSwitch/widget/worldlist") || Shown("UIRoot/BroadcastSwitch/widget/top"));
            Player.Click("UIRoot/BroadcastSwitch/widget/world_page");
            Assert.True(Shown("UIRoot/BroadcastSwitch/widget/worldlist") && Shown("UIRoot/BroadcastSwitch/widget/top"));
            Assert.False(Shown("UIRoot/BroadcastSwitch/widget/systemlist"));
            Player.Click("UIRoot/BroadcastSwitch/widget/system_page");
            Assert.True(Shown("UIRoot/BroadcastSwitch/widget/systemlist"));
            Assert.False(Shown("UIRoot/BroadcastSwitch/widget/worldlist") || Shown("UIRoot/BroadcastSwitch/widget/top"));
        }
    }
}
