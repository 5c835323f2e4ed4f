// A replacement for the game's card web service, not the service itself: a small local HTTP
// server that deals cards from the plain text lists in Cards/ and records flags in a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

public class CardServer : IDisposable
{
    const string Error = "error";
    static readonly object FlagLock = new object();
    readonly HttpListener _listener = new HttpListener();

    public int Port { get; private set; }
    /// <summary>Base address without a trailing slash, e.g. http://127.0.0.1:5123.</summary>
    public string Url => "http://127.0.0.1:" + Port;
    /// <summary>Folder of the card lists (Cards/ beside the binaries, else under the current directory).</summary>
    public string CardsDir { get; set; }

    /// <summary>Starts listening on 127.0.0.1; a port of 0 or less picks a free one.</summary>
    public static CardServer Start(int port)
    {
        if (port <= 0) { var t = new TcpListener(IPAddress.Loopback, 0); t.Start(); port = ((IPEndPoint)t.LocalEndpoint).Port; t.Stop(); }
        var s = new CardServer { Port = port };
        s.CardsDir = Path.Combine(AppContext.BaseDirectory, "Cards");
        if (!Directory.Exists(s.CardsDir)) s.CardsDir = Path.Combine(Environment.CurrentDirectory, "Cards");
        s._listener.Prefixes.Add(s.Url + "/");
        s._listener.Start();
        Task.Run(s.Loop);
        return s;
    }

    public void Dispose() { try { _listener.Close(); } catch (ObjectDisposedException) { } }

    async Task Loop()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await _listener.GetContextAsync(); } catch (Exception) { return; }
            _ = Task.Run(() => Serve(ctx));
        }
    }

    void Serve(HttpListenerContext ctx)
    {
        string body;
        try { body = Answer(ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath, ReadForm(ctx.Request)); }
        catch (Exception) { body = Error; }
        try
        {
            byte[] bytes = Encoding.UTF8.GetBytes("<html><body>" + body + "</body></html>");
            ctx.Response.StatusCode = 200;
            ctx.Response.ContentType = "text/html; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
        catch (Exception) { }
    }

    /// <summary>The text between &lt;body&gt; and &lt;/body&gt; for a request.</summary>
    public string Answer(string method, string path, Dictionary<string, string> f)
    {
        path = path.TrimEnd('/').ToLowerInvariant();
        if (method != "POST" || !f.TryGetValue("game", out string game)) return Error;
        string[] lines = Load(game);
        if (lines == null) return Error;
        int[] ids = Enumerable.Range(1, lines.Length).Where(i => lines[i - 1].Length > 0).ToArray();
        if (ids.Length == 0) return Error;
        if (path == "/cards" && Int(f, "index", out int index) && Int(f, "seed", out int seed) && Int(f, "count", out int count) && count > 0 && count <= 1000)
        {
            int[] order = ids;
            var rng = new Random(seed);
            for (int i = order.Length - 1; i > 0; i--) { int j = rng.Next(i + 1); (order[i], order[j]) = (order[j], order[i]); }
            var cards = new List<string>();
            for (int k = 0; k < count; k++)
            {
                int n = order[(int)((((long)index + k) % order.Length + order.Length) % order.Length)];
                cards.Add(n + "|" + lines[n - 1]);
            }
            return string.Join("\n", cards);
        }
        if (path == "/flag" && Int(f, "id", out int id) && ids.Contains(id) && Int(f, "flag", out int flag) && (flag == 1 || flag == 2))
        {
            string file = Environment.GetEnvironmentVariable("CARD_SERVER_FLAGS");
            if (string.IsNullOrEmpty(file)) file = Path.Combine(Environment.CurrentDirectory, "flags.txt");
            lock (FlagLock) File.AppendAllText(file, $"{game}\t{id}\t{flag}\t{DateTime.UtcNow:yyyy-MM-ddTHH:mm:ssZ}\n");
            return "ok";
        }
        return Error;
    }

    /// <summary>A game's list, one entry a line; the card id is the line number (1-based), blank lines are never dealt.</summary>
    string[] Load(string game)
    {
        string file = Path.Combine(CardsDir, game + ".txt");
        return Regex.IsMatch(game, "^[a-z0-9_-]+$") && File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Trim()).ToArray() : null;
    }

    static bool Int(Dictionary<string, string> f, string key, out int v)
    {
        v = 0;
        return f.TryGetValue(key, out string s) && int.TryParse(s.Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out v);
    }

    /// <summary>Form fields from an x-www-form-urlencoded body.</summary>
    static Dictionary<string, string> ReadForm(HttpListenerRequest req)
    {
        var f = new Dictionary<string, string>();
        if (!req.HasEntityBody) return f;
        string text;
        using (var r = new StreamReader(req.InputStream, Encoding.UTF8)) text = r.ReadToEnd();
        foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string k = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq)), v = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            f[k] = v;
        }
        return f;
    }
}
