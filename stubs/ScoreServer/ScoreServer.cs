// Stand-in for the game's PHP score server (the scripts under /unity/php/): players and score rows kept in memory,
// answered in plain text, on 127.0.0.1 only.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

public static class ScoreServer
{
    // The same key as HSController's secretKey.
    const string SecretKey = "YOUR_SECRET_KEY";

    record Player(int Id, string Name, string Email, string Pass);

    class Row
    {
        public int Id, User, Score, Level;
        public DateTime Day;
    }

    static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : "5080").WaitForShutdown();
    }

    /// <summary>Starts the server on 127.0.0.1 and the port given (0: any free one, then read from Urls).</summary>
    public static WebApplication Start(string port)
    {
        List<Player> players = new List<Player>();
        List<Row> rows = new List<Row>();
        WebApplicationBuilder builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        WebApplication app = builder.Build();
        app.Urls.Add("http://127.0.0.1:" + port);
        app.MapGet("/unity/php/register.php", (string name, string email, string pass) =>
        {
            lock (players)
            {
                if (players.Exists(p => p.Name == name || p.Email == email))
                {
                    return "exists";
                }
                players.Add(new Player(players.Count + 1, name, email, pass));
                return "success;" + players.Count;
            }
        });
        app.MapGet("/unity/php/login.php", (string email, string pass) =>
        {
            lock (players)
            {
                Player player = players.Find(p => p.Email == email && p.Pass == pass);
                return player == null ? "wrong email or password" : player.Id + ";" + player.Name;
            }
        });
        app.MapGet("/unity/php/updateScore.php", (int? id, int user, int score, int? level, string hash) =>
        {
            lock (players)
            {
                Player player = players.Find(p => p.Id == user);
                if (player == null || hash != Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(player.Name + score + SecretKey))))
                {
                    return "wrong hash";
                }
                if (id == null)
                {
                    rows.Add(new Row { Id = rows.Count + 1, User = user, Score = score, Level = level ?? 0, Day = DateTime.Today });
                    return "ok";
                }
                Row row = rows.Find(r => r.Id == id);
                if (row == null)
                {
                    return "unknown id " + id;
                }
                row.Score = score;
                return "ok";
            }
        });
        app.MapGet("/unity/php/display.php", (int by, int? user, int? level, string date) =>
        {
            DateTime? day = date == null ? null : DateTime.ParseExact(date, new[] { "yyyy/MM/dd", "yyyy-M-d" }, CultureInfo.InvariantCulture);
            lock (players)
            {
                IEnumerable<Row> found = rows.Where(r => (user == null || r.User == user) && (level == null || r.Level == level) && (day == null || r.Day == day));
                found = by == 1 ? found.OrderByDescending(r => r.Level).ThenByDescending(r => r.Score) : found.OrderByDescending(r => r.Score);
                return string.Join(";", found.Select(r => r.Id + ";" + players.Find(p => p.Id == r.User).Name + ";" + r.Score));
            }
        });
        app.MapGet("/unity/php/servertime.php", () => DateTime.Now.ToString("yyyy-MM-dd H:mm:ss", CultureInfo.InvariantCulture));
        app.StartAsync().Wait();
        return app;
    }
}
