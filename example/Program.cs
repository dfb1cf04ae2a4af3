// Starts the example host: builds the scene, then reads one command a line from standard input.
using System;

public static class Program
{
    public static void Main()
    {
        var server = GameScene.StartServer();
        var host = new Host(scene => scene.UseServer(server.BaseUrl, server.PublicKey, server.ApiKey));
        Console.WriteLine("Scene started. Commands: " + Host.Help);
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            Console.Write(host.Do(line));
    }
}
