/*
 * Drives sign-in and the hall against a scripted server. Each test waits on labels or the loaded
 * scene, then checks the requests the server received. The cases are the hall's name and gold, a
 * pushed gold change, a refused login, and an account switch that signs in again.
 */
using UnityEngine;
using Xunit;

public class LoginHallTests
{
    /// <summary>
    /// The gold of 123456 is expected on the label as "123,456", so the hall groups thousands with
    /// commas.
    /// </summary>
    const string User = "{\"uid\":1001,\"nickname\":\"Alice\",\"gold\":123456,\"sex\":1}";
    const string GoldLabel = "UIRoot/_UIContainer/bottom/user_info/labGoldCoins";

    [Fact]
    public void LoginWithTheAccountOpensTheHallWithTheUsersNameAndGold()
    {
        using (var server = Game.Hall(User))
        {
            // The label fills only after the login reply is handled, so the test polls for it
            // instead of reading it at once.
            Game.Until(() => Game.Text(GoldLabel) == "123,456", "the gold");
            Assert.Contains("Alice", Game.Text("UIRoot/_UIContainer/bottom/user_info/labUserName"));
            // The login request carries the uid as the string "1001" although the user reply holds
            // the number, and exactly one 11000 request is expected.
            Assert.Contains("\"uid\":\"1001\"", Assert.Single(server.Received(11000)));
        }
    }

    [Fact]
    public void APushChangesTheGoldTheHallShows()
    {
        // The 1100 reply list first answers the request, then carries a command 100 entry whose
        // user gold is 999; the hall is expected to show the login gold first and then 999.
        using (var server = Game.Hall(User, "'1100':[{'code':1},{'cid':100,'data':{'code':1,'user':{'gold':999}}}]"))
        {
            Game.Until(() => Game.Text(GoldLabel) == "123,456", "the gold of the login");
            Game.Until(() => Game.Text(GoldLabel) == "999", "the gold of the push");
            Assert.Single(server.Received(1100));
        }
    }

    [Fact]
    public void ARefusedLoginStaysOnTheLoginSceneAndSaysWhy()
    {
        // A server scripted straight from JSON: login on 11000, answered only with code -3.
        using (var server = new Server("{\"login\":11000,\"replies\":{\"11000\":[{\"code\":-3}]}}"))
        {
            Game.Start(server, "login");
            Game.Until(() => Game.Text("UIRoot/labTips")?.Length > 0, "the refusal");
            // The tip must equal the error text looked up for -3, so the assertion follows
            // whatever that lookup returns.
            Assert.Equal(InfoMgr.getInstance().getErrorInfo(-3), Game.Text("UIRoot/labTips"));
            // Two seconds later the scene must still be login, so the refusal does not move on
            // after its tip.
            Player.Wait(2);
            Assert.Equal("login", Application.loadedLevelName);
        }
    }

    [Fact]
    public void SwitchingTheAccountSignsInAgainAndTheNextHallAsksForPushesAgain()
    {
        using (var server = Game.Hall(User, "'1100':[{'code':1},{'cid':100,'data':{'code':1,'user':{'gold':999}}}]"))
        {
            Game.Until(() => Game.Text(GoldLabel) == "999", "the pushes");
            Player.Click("UIRoot/_UIContainer/top/btnSwitchAccount");
            // Received(11000) holds every sign-in request, so a count of 2 means the switch signed
            // in once more.
            Game.Until(() => server.Received(11000).Length == 2, "the second sign-in");
            Game.Until(() => Application.loadedLevelName == "hall", "the hall again");
            // The new hall must send the 1100 request a second time.
            Game.Sent(server, 1100, 2);
        }
    }
}
