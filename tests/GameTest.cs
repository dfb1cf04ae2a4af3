// What every test starts from: a new start of the game (fresh scene, singletons and saves) through the example
// host, with its own tournament server stand-in on loopback.
using System;
using DuelsServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected const string duels = "Canvas/Duels/";
    protected readonly TournamentServer server;
    protected readonly Host host;

    protected GameTest(double quickFlashSeconds = 90)
    {
        server = GameScene.StartServer(quickFlashSeconds);
        host = new Host(scene => scene.UseServer(server.BaseUrl, server.PublicKey, server.ApiKey));
    }

    public void Dispose() => server.Dispose();

    protected string Do(string command) => host.Do(command);
    protected bool Active(string path) => host.Find(path).activeInHierarchy;
    protected string Text(string path) => host.Find(path).GetComponent<Text>().text;
    protected T Get<T>(string path) => host.Find(path).GetComponent<T>();
    protected int Rows(string path) => host.Find(path).transform.childCount;
    protected static int Coins => int.Parse(PlayerPrefs.GetString("Currency", "0"));

    /// <summary>Runs frames until the condition holds, for at most ten seconds.</summary>
    protected void Until(Func<bool> condition)
    {
        for (int i = 0; i < 100 && !condition(); i++) host.Wait(0.1f);
        Assert.True(condition());
    }

    /// <summary>Opens Duels for the first time and accepts the welcome screen with a name.</summary>
    protected void Register()
    {
        Do("click Canvas/MainMenu/DuelsButton");
        Do("type Canvas/Duels/Welcome/Name Torchbearer");
        Do("click Canvas/Duels/Welcome/Accept");
    }

    /// <summary>Registers, signs in, and waits for the tournament list.</summary>
    protected void SignIn()
    {
        Register();
        Until(() => Rows(duels + "Browser/List") == 2);
    }

    /// <summary>Plays the nth tournament of the list and reports the score, as the game would when its run ends.</summary>
    protected void PlayAndReport(int row, int score)
    {
        Do("click Canvas/Duels/Browser/List/TournamentRow(Clone)#" + row);
        Do("click Canvas/Duels/Details/Play");
        Until(() => Active("Canvas/HUD"));
        DuelsManager.GameHasFinished(score);
        Do("call Managers PanelManager EnableScreen Duels");
        Until(() => Rows(duels + "Leaderboard/List") > 1);
    }
}
