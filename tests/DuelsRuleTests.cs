/*
 * Checks single rules of the duels feature: how a prize turns into coins, how the
 * recent-tournament popup behaves without a prize, and that played matches are saved and read
 * back. It also covers the name field's length and word filter, date and time-left conversions,
 * match equality, and how a refused registration or sign-in is shown. Some tests call DuelsManager
 * directly. Others go through the scene with GameTest's Do, Until and SignIn against the test
 * tournament server, and read Coins for the player's coin total after each award.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DuelsRuleTests : GameTest
{
    [Fact]
    public void APrizeGivesTheOwlRewardTimesItsMultiplierButAtLeastItsMinimum()
    {
        SignIn();
        var manager = Get<DuelsManager>("Canvas/Duels");
        // Builds a prize bundle with just a title and one prize id, which is all AwardPrize is
        // given here.
        DuelsManager.GetCommonResponse_PrizeBundle Prize(string title) => new DuelsManager.GetCommonResponse_PrizeBundle { title = title, prizeIds = new[] { "p" } };
        manager.AwardPrize(Prize("Third Prize"), "t1", "m1");
        Assert.Equal(100, Coins);
        // With firstPrizeMinimum at 0 nothing lifts the first prize, so it adds only its reward
        // times its multiplier. That is 30, taking the total from 100 to 130.
        DesignManager.Instance.firstPrizeMinimum = 0;
        manager.AwardPrize(Prize("First Prize"), "t1", "m1");
        Assert.Equal(130, Coins);
        // The stub Debug writes to the console, so standard output is swapped for a StringWriter
        // to catch what a title AwardPrize cannot process logs. Standard output is put back before
        // asserting, and the total must stay at 130.
        var console = Console.Out;
        var log = new System.IO.StringWriter();
        Console.SetOut(log);
        manager.AwardPrize(Prize("Grand Prize"), "t1", "m1");
        Console.SetOut(console);
        Assert.Contains("Problem processing a prize", log.ToString());
        Assert.Equal(130, Coins);
    }

    [Fact]
    public void TheRecentPopupWithoutAPrizeOffersToCloseOnly()
    {
        SignIn();
        var details = new DuelsManager.GetMatchDetailsResponse_TournamentDetails { tournamentId = "t1", title = "Weekly Glow" };
        // Init gets rank 7 and a null prize, and the popup is then enabled. With no prize only
        // NotWon shows and the button reads Close, and clicking it pays nothing and closes the
        // popup.
        Get<RecentTournamentPopup>(duels + "RecentTournament").Init(Get<DuelsManager>("Canvas/Duels"), details, "m1", 7, null);
        Do("call Canvas/Duels/RecentTournament GameObject SetActive true");
        Assert.Equal("7", Text(duels + "RecentTournament/Rank"));
        Assert.False(Active(duels + "RecentTournament/Prize") || Active(duels + "RecentTournament/Won"));
        Assert.True(Active(duels + "RecentTournament/NotWon"));
        Assert.Equal("Close", Text(duels + "RecentTournament/Close/Text"));
        Do("click Canvas/Duels/RecentTournament/Close");
        Assert.Equal(0, Coins);
        Assert.False(Active(duels + "RecentTournament"));
    }

    [Fact]
    public void ARecentlyPlayedMatchIsSavedAndReadBackOnTheNextVisit()
    {
        SignIn();
        // Plays the first tournament for 300, then closes and reopens Duels so the match list is
        // read back. The first row's Leaderboard button must be enabled, and the unplayed second
        // row's must not.
        PlayAndReport(1, 300);
        Do("click Canvas/Duels/Close");
        Do("click Canvas/MainMenu/DuelsButton");
        Until(() => Active(duels + "Browser") && !Active(duels + "Busy"));
        Do("click Canvas/Duels/Browser/List/TournamentRow(Clone)");
        Assert.True(Get<Button>(duels + "Details/Leaderboard").interactable);
        Do("click Canvas/Duels/Details/Close");
        Do("click Canvas/Duels/Browser/List/TournamentRow(Clone)#2");
        Assert.False(Get<Button>(duels + "Details/Leaderboard").interactable);
    }

    [Fact]
    public void TheNameFieldKeepsItsLimitAndClearsListedWordsWhateverTheirCase()
    {
        Do("click Canvas/MainMenu/DuelsButton");
        const string field = "Canvas/Duels/Welcome/Name";
        // Twenty letters go in and sixteen stay, so the field holds at most 16 characters.
        Do("type " + field + " ABCDEFGHIJKLMNOPQRST");
        Assert.Equal("ABCDEFGHIJKLMNOP", Get<InputField>(field).text);
        // A listed word inside other text, in another case, still empties what the text component
        // shows. A listed word on its own empties the field's own text.
        Do("type " + field + " OhHECKno");
        Assert.Equal("", Text(field + "/Text"));
        Do("type " + field + " darned");
        Assert.Equal("", Get<InputField>(field).text);
        // An accepted name enables Accept. A listed word disables it and sets the Animator's
        // Inactive bool.
        Do("type " + field + " Lantern");
        Assert.True(Get<Button>("Canvas/Duels/Welcome/Accept").interactable);
        Do("type " + field + " heck");
        Assert.False(Get<Button>("Canvas/Duels/Welcome/Accept").interactable);
        Assert.True(Get<Animator>("Canvas/Duels/Welcome/Accept").GetBool("Inactive"));
    }

    [Fact]
    public void DatesAndTimeLeftConvertBothWays()
    {
        var date = new DateTime(2026, 12, 14, 10, 30, 0, DateTimeKind.Utc);
        // 1797244200000 is 20801 whole days plus 37800 seconds (10.5 hours), in milliseconds from
        // the Unix epoch. LongToDate must turn it back into the same UTC date.
        Assert.Equal(1797244200000L, DuelsManager.DateToLong(date));
        Assert.Equal(date, DuelsManager.LongToDate(1797244200000L));
        // The target is 2 days, 3 hours, 4 minutes and 5.5 seconds ahead. The extra half second
        // covers the time that passes before FormatTimeLeft reads the clock, so the seconds still
        // read 05.
        string left = DuelsManager.FormatTimeLeft(DateTime.UtcNow.AddDays(2).AddHours(3).AddMinutes(4).AddSeconds(5.5));
        Assert.Equal("2d / 03:04:05", left);
    }

    [Fact]
    public void MatchesAreTheSameWhenTheirMatchIdsAre()
    {
        // Equality follows the match id alone: a different tournament id still compares equal, and
        // Assert.Contains, which uses the default equality, finds the match. A null match id makes
        // a match invalid.
        var match = new DuelsManager.MatchInfo("t1", "m1");
        Assert.True(match == new DuelsManager.MatchInfo("t2", "m1"));
        Assert.True(match != new DuelsManager.MatchInfo("t1", "m2"));
        Assert.Contains(match, new List<DuelsManager.MatchInfo> { new DuelsManager.MatchInfo("t9", "m1") });
        Assert.False(new DuelsManager.MatchInfo("t1", null).IsValid());
    }

    [Fact]
    public void ARefusedRegistrationShowsTheErrorAndTheWelcomeComesBack()
    {
        // The test server is given a wrong API key, so registration is refused. A Network Error
        // popup shows, Duels closes and the welcome is not marked accepted, so reopening Duels
        // shows the welcome again.
        host.Scene.UseServer(server.BaseUrl, server.PublicKey, "wrong-key");
        Register();
        Until(() => Active("Canvas/Popups/Default"));
        Assert.Equal("Network Error", Text("Canvas/Popups/Default/Title"));
        Assert.False(Active("Canvas/Duels"));
        Assert.Equal(0, PlayerPrefs.GetInt("DuelsWelcomeAccepted", 0));
        Do("click Canvas/Popups/Default/Confirm");
        Do("click Canvas/MainMenu/DuelsButton");
        Assert.True(Active(duels + "Welcome"));
    }

    [Fact]
    public void ARefusedSignInShowsTheErrorAndKeepsTheRegistration()
    {
        // After a normal sign-in the game is pointed at a second, fresh server. Signing in there
        // fails with the service message, while the saved acceptance stays at 1.
        SignIn();
        Do("click Canvas/Duels/Close");
        using var other = new DuelsServer.TournamentServer(GameScene.FreePort());
        host.Scene.UseServer(other.BaseUrl, other.PublicKey, other.ApiKey);
        Do("click Canvas/MainMenu/DuelsButton");
        Until(() => Active("Canvas/Popups/Default"));
        Assert.Equal("Unable to reach the tournament service. Please try again later.", Text("Canvas/Popups/Default/Message"));
        Assert.False(Active("Canvas/Duels"));
        Assert.Equal(1, PlayerPrefs.GetInt("DuelsWelcomeAccepted", 0));
    }
}
