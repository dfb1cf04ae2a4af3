// Stand-in for the tournament web service that DuelsManager talks to (a game's server is not rebuilt here): an
// HttpListener on 127.0.0.1 that answers the calls DuelsManager sends, each answer computed from the requests it has
// had. It makes the game's key pair and API key when it starts; its caller reads them and gives the tournaments.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using DUELSEncryption;

namespace DuelsServer
{
    public class PrizeBundle
    {
        public string title, description;
        public int rankFrom, rankTo;
    }

    public class Tournament
    {
        public string title, subtitle, imageUrl = "", metadata = "";
        /// <summary>Start and end, counted from the server's start.</summary>
        public TimeSpan start, end;
        public int playersPerMatch = 10;
        public PrizeBundle[] prizeBundles = new PrizeBundle[0];
        /// <summary>Other players already in each new match, with their scores.</summary>
        public Dictionary<string, int> otherPlayers = new Dictionary<string, int>();
        internal string id;
    }

    public class TournamentServer : IDisposable
    {
        private class Player
        {
            public string id, token, publicKey, name;
        }

        private class Match
        {
            public string id;
            public Tournament tournament;
            public readonly Dictionary<string, (string name, int score)> scores = new Dictionary<string, (string, int)>();
        }

        private static readonly DateTime first1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private readonly HttpListener listener = new HttpListener();
        private readonly string privateKey;
        private readonly DateTime started = DateTime.UtcNow;
        private readonly List<Tournament> tournaments;
        private readonly List<Player> players = new List<Player>();
        private readonly Dictionary<string, Player> sessions = new Dictionary<string, Player>();
        private readonly List<Match> matches = new List<Match>();
        private int nextId;

        public string PublicKey { get; }
        public string ApiKey { get; } = Guid.NewGuid().ToString("N");
        public string BaseUrl { get; }

        public TournamentServer(int port, params Tournament[] tournaments)
        {
            KeyPair keys = KeyPair.Generate(1024);
            PublicKey = keys.Public;
            privateKey = keys.Private;
            this.tournaments = tournaments.ToList();
            foreach (var tournament in tournaments) tournament.id = "t" + ++nextId;
            BaseUrl = "http://127.0.0.1:" + port + "/v1";
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(Serve);
        }

        public void Dispose()
        {
            listener.Close();
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                int status;
                object reply;
                try
                {
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    lock (players) (status, reply) = Answer(context.Request, body);
                }
                catch (Exception e)
                {
                    (status, reply) = (400, new { message = e.Message });
                }
                context.Response.StatusCode = status;
                if (reply != null)
                {
                    byte[] data = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply));
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(data, 0, data.Length);
                }
                context.Response.Close();
            }
        }

        private (int, object) Answer(HttpListenerRequest request, string body)
        {
            string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
            string route = request.HttpMethod + " " + string.Join("/", path.Select((p, i) => i == 2 && path[1] != "players" ? "{id}" : p));
            if (route == "POST v1/players/register") return Register(request, body);
            if (route == "POST v1/players/auth") return Authenticate(body);
            if (request.Headers["session-id"] == null || !sessions.TryGetValue(request.Headers["session-id"], out Player player))
                return (401, new { message = "Unknown session" });

            if (route == "GET v1/tournaments")
            {
                DateTime now = DateTime.UtcNow;
                var live = tournaments.Where(t => started + t.start <= now && now < started + t.end).Select(Details).ToArray();
                return live.Length == 0 ? (204, null) : (200, new { tournaments = live });
            }
            if (route == "POST v1/tournaments/{id}/enter")
            {
                Tournament tournament = tournaments.FirstOrDefault(t => t.id == path[2]);
                if (tournament == null) return (404, new { message = "Unknown tournament" });
                Match match = matches.FirstOrDefault(m => m.tournament == tournament && m.scores.ContainsKey(player.id))
                    ?? matches.FirstOrDefault(m => m.tournament == tournament && m.scores.Count < tournament.playersPerMatch)
                    ?? NewMatch(tournament);
                if (!match.scores.ContainsKey(player.id)) match.scores[player.id] = (player.name, 0);
                return (200, Entered(match));
            }

            Match current = matches.FirstOrDefault(m => m.id == path[2] && m.scores.ContainsKey(player.id));
            if (current == null) return (404, new { message = "Unknown match" });
            switch (route)
            {
                case "POST v1/matches/{id}/enter":
                    return (200, Entered(current));
                case "PUT v1/matches/{id}/score":
                    if (DateTime.UtcNow >= started + current.tournament.end) return (400, new { message = "Tournament has ended" });
                    int score = JsonDocument.Parse(body).RootElement.GetProperty("score").GetInt32();
                    current.scores[player.id] = (player.name, Math.Max(score, current.scores[player.id].score));
                    return (200, new { score = current.scores[player.id].score });
                case "GET v1/matches/{id}":
                    return (200, new { matchId = current.id, score = current.scores[player.id].score, canEnter = true, tournamentDetails = Details(current.tournament) });
                case "GET v1/matches/{id}/leaderboard":
                    return (200, Leaderboard(current, player, request.QueryString["limit"], request.QueryString["currentPlayerNeighbors"]));
            }
            return (404, new { message = "Unknown call " + route });
        }

        private (int, object) Register(HttpListenerRequest request, string body)
        {
            if (request.Headers["x-api-key"] != ApiKey) return (403, new { message = "Invalid API key" });
            string payload = JsonDocument.Parse(body).RootElement.GetProperty("encryptedPayload").GetString();
            var player = new Player { id = "p" + ++nextId, token = Guid.NewGuid().ToString("N"), publicKey = Crypto.Decrypt(privateKey, payload) };
            string encryptedToken = Crypto.Encrypt(player.publicKey, player.token);
            players.Add(player);
            return (200, new { encryptedPlayerToken = encryptedToken, externalPlayerId = player.id });
        }

        private (int, object) Authenticate(string body)
        {
            JsonElement json = JsonDocument.Parse(body).RootElement;
            string token = Crypto.Decrypt(privateKey, json.GetProperty("encryptedPayload").GetString());
            Player player = players.FirstOrDefault(p => p.token == token);
            if (player == null) return (400, new { message = "Unknown player token" });
            player.name = json.GetProperty("playerName").GetString();
            string sessionId = Guid.NewGuid().ToString("N");
            sessions[sessionId] = player;
            return (200, new { sessionId, sessionApiKey = ApiKey, sessionExpirationDate = Millis(DateTime.UtcNow.AddDays(1)) });
        }

        private Match NewMatch(Tournament tournament)
        {
            var match = new Match { id = "m" + ++nextId, tournament = tournament };
            foreach (var other in tournament.otherPlayers) match.scores["bot-" + other.Key] = (other.Key, other.Value);
            matches.Add(match);
            return match;
        }

        private object Entered(Match match)
        {
            return new { attemptsRemaining = 1, matchId = match.id, metadata = match.tournament.metadata, tournamentId = match.tournament.id };
        }

        private object Details(Tournament t)
        {
            var bundles = t.prizeBundles.Select(b => new { b.title, b.description, b.rankFrom, b.rankTo, imageUrl = "", prizeIds = new[] { t.id + "-" + b.rankFrom } });
            return new
            {
                tournamentId = t.id, t.title, t.subtitle, description = t.subtitle, t.imageUrl, t.playersPerMatch, canEnter = true,
                matchesPerPlayer = 1, playerAttemptsPerMatch = 1, dateStart = Millis(started + t.start), dateEnd = Millis(started + t.end), prizeBundles = bundles,
            };
        }

        /// <summary>The match's players ranked by score; with neighbours, only the rows that near the player's rank.</summary>
        private static object Leaderboard(Match match, Player player, string limit, string neighbours)
        {
            var rows = match.scores.OrderByDescending(s => s.Value.score).Select((s, i) => new
            {
                externalPlayerId = s.Key, isCurrentPlayer = s.Key == player.id, playerName = s.Value.name, rank = i + 1, score = s.Value.score,
            }).ToList();
            var currentPlayer = rows.First(r => r.isCurrentPlayer);
            if (neighbours != null) rows = rows.Where(r => Math.Abs(r.rank - currentPlayer.rank) <= int.Parse(neighbours)).ToList();
            if (limit != null) rows = rows.Take(int.Parse(limit)).ToList();
            return new { currentPlayer, leaderboard = rows };
        }

        private static long Millis(DateTime date) => (long)(date - first1970).TotalMilliseconds;
    }
}
