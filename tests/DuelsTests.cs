/*
 * Runs the duels flow end to end against the test tournament server: first-visit welcome and
 * registration, sign-in on later visits, browsing and opening tournaments, and playing and
 * reporting a score. It goes on through leaderboards, the recent-tournament popup and prize claim,
 * a refused score, closing back to the main menu, a network error, image loading, the placeholder
 * game and the admin buttons. Each test acts through GameTest helpers on scene paths, mostly under
 * the duels prefix, and waits with Until wherever the server answers asynchronously. SignIn and
 * PlayAndReport bring a test to a listed browser or a reported score before its own checks.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DuelsTests : GameTest
{
    /// <summary>
    /// The base is built with quickFlashSeconds: 4. Tests that play the second tournament row rely
    /// on it ending soon after: they wait for its end date, or for its "Quick Flash" row to leave
    /// the list.
    /// </summary>
    public DuelsTests() : base(quickFlashSeconds: 4) { }

    [Fact]
    public void FirstVisitShowsTheWelcomeThenRegistersAndListsTournaments()
    {
        Do("click Canvas/MainMenu/DuelsButton");
        Assert.True(Active(duels + "Welcome"));
        // Accept stays disabled until a name is typed. Accepting registers, and the wait lasts
        // until both live tournaments are listed; by then the welcome is gone and the name is
        // saved under DuelsPlayerName.
        Assert.False(Get<Button>(duels + "Welcome/Accept").interactable);
        Do("type Canvas/Duels/Welcome/Name Torchbearer");
        Assert.True(Get<Button>(duels + "Welcome/Accept").interactable);
        Do("click Canvas/Duels/Welcome/Accept");
        Until(() => Rows(duels + "Browser/List") == 2);
        Assert.False(Active(duels + "Welcome"));
        Assert.Equal("Torchbearer", PlayerPrefs.GetString("DuelsPlayerName"));
    }

    [Fact]
    public void LaterVisitsSignInAtOnce()
    {
        SignIn();
        Do("click Canvas/Duels/Browser/Close");
        Assert.True(Active("Canvas/MainMenu"));
        Do("click Canvas/MainMenu/DuelsButton");
        Assert.False(Active(duels + "Welcome"));
        // A saved registration skips the welcome: Busy shows at once while signing in, then gives
        // way to the browser with both tournaments.
        Assert.True(Active(duels + "Busy"));
        Until(() => Active(duels + "Browser") && !Active(duels + "Busy"));
        Assert.Equal(2, Rows(duels + "Browser/List"));
    }

    [Fact]
    public void BrowsingListsTheLiveTournamentsWithTheirTimeLeft()
    {
        SignIn();
        Assert.Equal("Weekly Glow", Text(duels + "Browser/List/TournamentRow(Clone)/Title"));
        Assert.Equal("Light the way", Text(duels + "Browser/List/TournamentRow(Clone)/Subtitle"));
        // Only the days, hours and minutes are fixed, because the seconds move as the test runs.
        Assert.StartsWith("6d / 23:59:", Text(duels + "Browser/List/TournamentRow(Clone)/TimeLeft"));
        Assert.False(Active(duels + "Browser/NoTournaments"));
    }

    [Fact]
    public void WithNoLiveTournamentTheBrowserSaysSo()
    {
        // A fresh server has no live tournaments, so the browser shows NoTournaments and hides the
        // list.
        using var empty = new DuelsServer.TournamentServer(GameScene.FreePort());
        host.Scene.UseServer(empty.BaseUrl, empty.PublicKey, empty.ApiKey);
        Register();
        Until(() => Active(duels + "Browser/NoTournaments"));
        Assert.False(Active(duels + "Browser/List"));
    }

    [Fact]
    public void OpeningATournamentShowsItsDetailsAndPrizes()
    {
        SignIn();
        Do("click Canvas/Duels/Browser/List/TournamentRow(Clone)");
        Assert.False(Active(duels + "Browser"));
        Assert.Equal("Weekly Glow", Text(duels + "Details/Title"));
        // Prize rows are found by the number after '#'. The third holds the first prize at rank 1,
        // the second a shared span shown as "2 - 3", and the first row's image is named after its
        // resource.
        const string prize = duels + "Details/Prizes/PrizeRow(Clone)#";
        Assert.Equal(3, Rows(duels + "Details/Prizes"));
        Assert.Equal("First Prize", Text(prize + "3/Title"));
        Assert.Equal("1", Text(prize + "3/Rank"));
        Assert.Equal("2 - 3", Text(prize + "2/Rank"));
        Assert.Equal("DuelsPrize_CoinsSmall", Get<RawImage>(prize + "1/Image").texture.name);
        // Leaderboard stays disabled for a tournament that has not been played yet.
        Assert.False(Get<Button>(duels + "Details/Leaderboard").interactable);
    }

    [Fact]
    public void PlayingEntersTheTournamentAndStartsARun()
    {
        SignIn();
        Do("click Canvas/Duels/Browser/List/TournamentRow(Clone)");
        Do("click Canvas/Duels/Details/Play");
        Until(() => Active("Canvas/HUD"));
        Assert.False(Active("Canvas/Duels"));
        // Play hides Duels, shows the HUD and puts the game in the InGame state.
        Assert.True(GameManager.IsCurrentGameState(GameState.InGame));
    }

    [Fact]
    public void ReportingTheResultSubmitsTheScoreAndShowsTheLeaderboard()
    {
        SignIn();
        // After a score of 500 on the first tournament the leaderboard lists 5 rows with the
        // player second. Only that row shows the You marker, and the recently-played record is
        // saved.
        PlayAndReport(1, 500);
        Until(() => Rows(duels + "Leaderboard/List") == 5);
        Assert.Equal("Weekly Glow", Text(duels + "Leaderboard/Title"));
        Assert.Equal("Torchbearer", Text(duels + "Leaderboard/List/LeaderboardRow(Clone)#2/Name"));
        Assert.Equal("500", Text(duels + "Leaderboard/List/LeaderboardRow(Clone)#2/Score"));
        Assert.True(Active(duels + "Leaderboard/List/LeaderboardRow(Clone)#2/You"));
        Assert.False(Active(duels + "Leaderboard/List/LeaderboardRow(Clone)#1/You"));
        Assert.True(PlayerPrefs.HasKey("MatchesAndTournamentsRecentlyPlayed"));
    }

    [Fact]
    public void TheLeaderboardOpensFromTheDetailsOfAPlayedTournamentAndGoesBack()
    {
        SignIn();
        // With 200 the player ranks third. Going Back returns to Details, whose Leaderboard button
        // is now enabled, and reopening the board shows three rows under YourScore once Busy
        // clears.
        PlayAndReport(1, 200);
        Until(() => !Active(duels + "Busy"));
        Do("click Canvas/Duels/Leaderboard/Back");
        Assert.True(Active(duels + "Details"));
        Assert.True(Get<Button>(duels + "Details/Leaderboard").interactable);
        Do("click Canvas/Duels/Details/Leaderboard");
        Until(() => Active(duels + "Leaderboard") && Rows(duels + "Leaderboard/List") == 5);
        Assert.Equal("3", Text(duels + "Leaderboard/List/LeaderboardRow(Clone)#3/Rank"));
        Assert.Equal("Torchbearer", Text(duels + "Leaderboard/List/LeaderboardRow(Clone)#3/Name"));
        Until(() => !Active(duels + "Busy"));
        Assert.Equal(3, Rows(duels + "Leaderboard/YourScore"));
    }

    [Fact]
    public void APlayedTournamentThatEndsShowsTheRankAndPrizeToClaim()
    {
        SignIn();
        // The second tournament ends soon after it is played, so closing Details shows the
        // recent-tournament popup with rank 2 and the Second Prize. Claiming pays 250 coins, and
        // the browser then drops the ended "Quick Flash" row.
        PlayAndReport(2, 500);
        Do("click Canvas/Duels/Leaderboard/Back");
        Do("click Canvas/Duels/Details/Close");
        Until(() => Active(duels + "RecentTournament"));
        Assert.Equal("2", Text(duels + "RecentTournament/Rank"));
        Assert.Equal("Second Prize", Text(duels + "RecentTournament/Prize/Title"));
        Assert.True(Active(duels + "RecentTournament/Won") && !Active(duels + "RecentTournament/NotWon"));
        Assert.Equal("Claim Prize", Text(duels + "RecentTournament/Close/Text"));
        Do("click Canvas/Duels/RecentTournament/Close");
        Assert.Equal(250, Coins);
        Assert.False(Active(duels + "RecentTournament"));
        Until(() => Rows(duels + "Browser/List") > 0 && !Do("show " + duels + "Browser/List").Contains("Quick Flash"));
    }

    [Fact]
    public void AScoreTheServiceRefusesIsNotCountedAsPlayed()
    {
        SignIn();
        Do("click Canvas/Duels/Browser/List/TournamentRow(Clone)#2");
        Do("click Canvas/Duels/Details/Play");
        Until(() => Active("Canvas/HUD"));
        // Waiting past the end date of the tournament just entered means the 300 submitted next is
        // refused. So no recently-played record is written and no leaderboard opens.
        Until(() => DuelsManager.lastTournamentEntered.GetEndDate() < DateTime.UtcNow);
        DuelsManager.GameHasFinished(300);
        Do("call Managers PanelManager EnableScreen Duels");
        Until(() => !Active(duels + "Busy"));
        Assert.False(PlayerPrefs.HasKey("MatchesAndTournamentsRecentlyPlayed"));
        Assert.False(Active(duels + "Leaderboard"));
    }

    [Fact]
    public void ClosingGoesBackOneScreenAtATimeToTheMainMenu()
    {
        SignIn();
        Do("click Canvas/Duels/Browser/List/TournamentRow(Clone)");
        Do("click Canvas/Duels/Details/Close");
        Assert.True(Active(duels + "Browser") && !Active(duels + "Details"));
        Do("click Canvas/Duels/Close");
        Assert.False(Active("Canvas/Duels"));
        Assert.True(Active("Canvas/MainMenu"));
    }

    [Fact]
    public void AnUnreachableServiceShowsANetworkErrorAndClosesDuels()
    {
        // Nothing listens on the free port, so registration cannot connect: Network Error shows,
        // Duels closes and the main menu returns.
        host.Scene.UseServer("http://127.0.0.1:" + GameScene.FreePort() + "/v1", server.PublicKey, server.ApiKey);
        Register();
        Until(() => Active("Canvas/Popups/Default"));
        Assert.Equal("Network Error", Text("Canvas/Popups/Default/Title"));
        Assert.False(Active("Canvas/Duels"));
        Assert.True(Active("Canvas/MainMenu"));
    }

    [Fact]
    public void ImagesLoadByNameFromResourcesOrFromAUrl()
    {
        Do("click Canvas/MainMenu/DuelsButton");
        var image = host.Find(duels + "Details/Image").GetComponent<RawImage>();
        var manager = Get<DuelsManager>("Canvas/Duels");
        // A name with no sprite logs the message that Do's output captures and leaves the texture
        // null. A real name loads through Resources, and a file URL loads later, hence the wait.
        Assert.Contains("Could not load sprite named 'Nope'", Do("call Canvas/Duels DuelsManager GetImageByName @Canvas/Duels/Details/Image Nope"));
        Assert.Null(image.texture);
        manager.GetImageByName(image, "DuelsPrize_CoinsMedium");
        Assert.Equal("DuelsPrize_CoinsMedium", image.texture.name);
        manager.GetImageFromURL(image, new Uri(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources/DuelsSprites/DuelsPrize_CoinsLarge.png")).AbsoluteUri);
        Until(() => image.texture.name == "DuelsPrize_CoinsLarge");
    }

    [Fact]
    public void ThePlaceholderGameSubmitsATypedScoreAndRefusesAnythingElse()
    {
        SignIn();
        Do("click Canvas/Duels/Browser/List/TournamentRow(Clone)");
        Do("click Canvas/Duels/Details/Play");
        Until(() => Active("Canvas/HUD"));
        Do("call Managers PanelManager EnableScreen Duels");
        Do("call Canvas/Duels/PlaceholderGame GameObject SetActive true");
        Do("type Canvas/Duels/PlaceholderGame/Score lots");
        // Text that is not a number is refused with a message. 700 is then submitted and must
        // appear on a row marked as the player's, after which the placeholder game is hidden.
        Assert.Contains("Could not parse 'lots' into a valid number", Do("click Canvas/Duels/PlaceholderGame/Finish"));
        Do("type Canvas/Duels/PlaceholderGame/Score 700");
        Do("click Canvas/Duels/PlaceholderGame/Finish");
        // Enabling Duels and Finish each submit a score and fetch the leaderboard, so its rows may come twice.
        Until(() => Enumerable.Range(1, Rows(duels + "Leaderboard/List") - 1).Select(i => duels + "Leaderboard/List/LeaderboardRow(Clone)#" + i)
            .Any(row => Active(row + "/You") && Text(row + "/Score") == "700"));
        Assert.False(Active(duels + "PlaceholderGame"));
    }

    [Fact]
    public void AdminButtonsSayWhatIsNotSetUp()
    {
        Do("click Canvas/MainMenu/DuelsButton");
        Do("click Canvas/Duels/Admin/AddPrizes");
        Do("click Canvas/Duels/Admin/AddTournament");
        Do("click Canvas/Duels/Admin/CloseTournament");
        // Each admin button with nothing set up appends its own line to the admin console, so the
        // three lines come in click order.
        Assert.Equal("'Prizes To Add' not set in the Inspector!\n'Tournament' not set up in the Inspector!\n'Tournament Id To Close' not set up in the Inspector!\n",
            Text(duels + "Admin/Console"));
    }
}
