// The Duels part of the example scene: the tournament screens DuelsManager drives, their prefabs, and the
// tournaments of the stand-in server that the example starts on a free loopback port.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using DuelsServer;
using UnityEngine;
using UnityEngine.UI;

public partial class GameScene
{
    private DuelsManager duelsManager;

    /// <summary>Starts the tournament server stand-in: one tournament a week long, one that ends soon (ninety seconds).</summary>
    public static TournamentServer StartServer(double quickFlashSeconds = 90)
    {
        var prizes = new[]
        {
            new PrizeBundle { title = "First Prize", description = "A large pile of coins", rankFrom = 1, rankTo = 1 },
            new PrizeBundle { title = "Second Prize", description = "A medium pile of coins", rankFrom = 2, rankTo = 3 },
            new PrizeBundle { title = "Third Prize", description = "A small pile of coins", rankFrom = 4, rankTo = 10 },
        };
        var others = new Dictionary<string, int> { { "Glowworm", 900 }, { "Moth", 450 }, { "Lantern", 120 } };
        return new TournamentServer(FreePort(),
            new Tournament { title = "Weekly Glow", subtitle = "Light the way", start = TimeSpan.FromHours(-1), end = TimeSpan.FromDays(7), prizeBundles = prizes, otherPlayers = others },
            new Tournament { title = "Quick Flash", subtitle = "Ends soon", start = TimeSpan.FromMinutes(-1), end = TimeSpan.FromSeconds(quickFlashSeconds), prizeBundles = prizes, otherPlayers = others });
    }

    /// <summary>A loopback port that nothing listens on now.</summary>
    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>Points DuelsManager's settings at a tournament service.</summary>
    public void UseServer(string baseUrl, string gamePublicKey, string gameApiKey)
    {
        Set(duelsManager, "baseUrl", baseUrl, "gamePublicKey", gamePublicKey, "gameApiKey", gameApiKey);
    }

    partial void BuildDuels(GameObject duels, GameObject mainMenu)
    {
        var manager = duelsManager = duels.AddComponent<DuelsManager>();
        Btn(mainMenu, "DuelsButton", () => PanelManager.Instance.SwitchToScreen(PanelID.MainMenu, PanelID.Duels));
        Btn(duels, "Close", manager.CloseDuels);

        var busy = Obj("Busy", duels);
        Label(busy, "Text", "Please wait...");

        var welcome = Obj("Welcome", duels);
        var nameField = Obj("Name", welcome).AddComponent<InputField>();
        nameField.textComponent = Label(nameField.gameObject, "Text");
        var filter = Add<TextInputFilter>(welcome, "inputText", nameField, "profanitiesToFilter", new[] { "Darn", "heck" });
        nameField.onValueChanged.AddListener(text => filter.FilterTextNow());
        var accept = Btn(welcome, "Accept", manager.WelcomeScreenAccepted, true);
        Add<EnableButtonIfTextIsValid>(accept.gameObject, "textLabel", nameField.textComponent, "button", accept);

        var browser = Obj("Browser", duels);
        var list = Obj("List", browser);
        Btn(browser, "Close", manager.CloseTournamentsBrowser);
        var row = Obj("TournamentRow", prefabs);
        var rowItem = Add<TournamentListItem>(row, "titleLabel", Label(row, "Title"), "subTitleLabel", Label(row, "Subtitle"),
            "tournamentImage", Add<RawImage>(Obj("Image", row)), "timeLeftLabel", Label(row, "TimeLeft"));
        row.AddComponent<Button>().onClick.AddListener(rowItem.TournamentSelected);

        var details = Obj("Details", duels);
        var prizes = Obj("Prizes", details);
        var detailsItem = details.AddComponent<TournamentDetails>();
        var leaderboardButton = Btn(details, "Leaderboard", detailsItem.ViewLeaderboard, true);
        Set(detailsItem, "titleLabel", Label(details, "Title"), "subTitleLabel", Label(details, "Subtitle"),
            "tournamentImage", Add<RawImage>(Obj("Image", details)), "startDateLabel", Label(details, "Start"), "endDateLabel", Label(details, "End"),
            "timeLeftLabel", Label(details, "TimeLeft"), "prizesParent", prizes.transform, "prizeItemPrefab", PrizeRow(prefabs, "PrizeRow"),
            "leaderboardButton", leaderboardButton);
        Btn(details, "Play", detailsItem.TournamentSelected);
        Btn(details, "Close", manager.CloseTournamentDetails);

        var leaderboard = Obj("Leaderboard", duels);
        var rows = Obj("List", leaderboard);
        Label(rows, "Header", "Rank  Player  Score");
        var yourScore = Obj("YourScore", leaderboard);
        Btn(leaderboard, "Back", manager.CloseLeaderboardsScreen);
        var leaderRow = Obj("LeaderboardRow", prefabs);
        Add<LeaderboardListItem>(leaderRow, "ownHierarchy", Obj("You", leaderRow), "rankLabel", Label(leaderRow, "Rank"),
            "titleLabel", Label(leaderRow, "Name"), "scoreLabel", Label(leaderRow, "Score"));

        var recent = Obj("RecentTournament", duels);
        var recentPopup = recent.AddComponent<RecentTournamentPopup>();
        var claim = Btn(recent, "Close", recentPopup.DismissAndClaimPrizeIfAny);
        Set(recentPopup, "titleLabel", Label(recent, "Title"), "subTitleLabel", Label(recent, "Subtitle"),
            "tournamentImage", Add<RawImage>(Obj("Image", recent)), "rankingValueLabel", Label(recent, "Rank"),
            "prizeItem", PrizeRow(recent, "Prize").GetComponent<TournamentPrizeItem>(), "closeButtonText", Label(claim.gameObject, "Text"),
            "showWhenWonPrize", new[] { Label(recent, "Won", "You won a prize!").gameObject },
            "showWhenNotWonPrize", new[] { Label(recent, "NotWon", "No prize this time.").gameObject });

        var game = Obj("PlaceholderGame", duels);
        var scoreField = Obj("Score", game).AddComponent<InputField>();
        scoreField.textComponent = Label(scoreField.gameObject, "Text");
        Btn(game, "Finish", manager.PlaceholderGameFinishPressed);

        var admin = Obj("Admin", duels);
        Btn(admin, "AddPrizes", manager.AddPrizes);
        Btn(admin, "AddTournament", () => manager.AddTournament(0));
        Btn(admin, "CloseTournament", manager.CloseTournament);

        Set(manager, "busyPopup", busy, "welcomeScreen", welcome, "registerPlayerNameLabel", nameField.textComponent,
            "browseTournamentsScreen", browser, "noTournamentsMessage", Label(browser, "NoTournaments", "No tournaments right now").gameObject,
            "tournamentListParent", list.transform, "tournamentListItemPrefab", row, "recentTournamentPopup", recentPopup,
            "tournamentDetails", detailsItem, "leaderboardScreen", leaderboard, "leaderboardEventTitleLabel", Label(leaderboard, "Title"),
            "leaderboardListParent", rows.transform, "leaderboardListItemPrefab", leaderRow, "yourScoreListItemParent", yourScore.transform,
            "placeholderGameScreen", game, "placeholderScoreLabel", scoreField.textComponent, "adminConsoleText", Label(admin, "Console"),
            "prizesToAdd", new DuelsManager.AddPrizeListRequest { prizes = new DuelsManager.AddPrizeListRequest_Prize[0] },
            "tournamentsToAdd", new[] { new DuelsManager.AddTournamentRequest() });
    }

    private static GameObject PrizeRow(GameObject parent, string name)
    {
        var prize = Obj(name, parent);
        Add<TournamentPrizeItem>(prize, "image", Add<RawImage>(Obj("Image", prize)), "titleLabel", Label(prize, "Title"),
            "descriptionLabel", Label(prize, "Description"), "rankLabel", Label(prize, "Rank"));
        return prize;
    }
}
