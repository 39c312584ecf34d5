using UnityEngine;
using Xunit;

public class SharedServicesTests
{
    const string Login = "\"11000\":[{\"code\":1,\"user\":{\"uid\":1001,\"nickname\":\"Alice\",\"gold\":10,\"viplevel\":0}}]";

    static bool Lit(string button)
    {
        return Player.Find("UIRoot/_UIContainer/bottom/" + button).GetComponent<TweenRotation>().enabled;
    }

    [Fact]
    public void ATipRaisedByThePushHandlerLightsItsHallButtonAndAClickClearsIt()
    {
        using (var server = new Server("{\"login\":11000,\"replies\":{" + Login + ",\"1100\":[{\"code\":1},"
            + "{\"cid\":5201,\"data\":{\"code\":1,\"days\":2,\"flag\":0,\"vipflag\":1,\"time\":\"2026-12-10\"}}]}}"))
        {
            Game.Start(server, "login");
            Game.Until(() => Application.loadedLevelName == "hall", "the hall");
            Assert.False(Lit("btnSignIn"));
            Game.Until(() => Lit("btnSignIn"), "the sign-in tip");
            Assert.False(Lit("btnVip"));

            Player.Click("UIRoot/_UIContainer/bottom/btnSignIn");
            Assert.False(Lit("btnSignIn"));
        }
    }
}
