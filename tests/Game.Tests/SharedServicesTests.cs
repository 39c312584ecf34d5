using UnityEngine;
using Xunit;

public class SharedServicesTests
{
    [Fact]
    public void ATipRaisedByThePushHandlerLightsItsHallButtonAndAClickClearsIt()
    {
        using (var server = Game.Hall("{'uid':1001,'nickname':'Alice','gold':10,'viplevel':0}",
            "'1100':[{'code':1},{'cid':5201,'data':{'code':1,'days':2,'flag':0,'vipflag':1,'time':'2026-12-10 08:00:00'}},"
            + "{'cid':5201,'data':{'code':1,'days':2,'flag':0,'vipflag':1,'time':'2026-12-10'}}]"))
        {
            Assert.False(Game.Lit("btnSignIn"));
            // the first push's time has a clock the handler can't read: it is dropped, and the next push is handled
            Game.Until(() => Game.Lit("btnSignIn"), "the sign-in tip");
            Assert.False(Game.Lit("btnVip"));

            Player.Click("UIRoot/_UIContainer/bottom/btnSignIn");
            Assert.False(Game.Lit("btnSignIn"));
        }
    }
}
