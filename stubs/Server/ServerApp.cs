// Stand-in for the app's REST backend: builds the minimal API, its in-memory store and the shared helpers.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class ServerApp
{
    /// <summary>Builds the server; the seed file defaults to seed.json beside the assembly (override: --seed PATH).</summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        var app = builder.Build();
        var db = new Db(app.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));

        // One request at a time against the in-memory state; the "users/..." actions come without a
        // trailing slash and the rest with one, so routes are matched without it.
        app.Use(async (c, next) =>
        {
            c.Items["db"] = db;
            c.Items["path"] = c.Request.Path.Value;
            var p = c.Request.Path.Value;
            if (p.Length > 1 && p.EndsWith('/')) c.Request.Path = p.TrimEnd('/');
            await db.Gate.WaitAsync();
            try { await next(); } finally { db.Gate.Release(); }
        });
        app.UseRouting();

        var api = app.MapGroup("/api");
        var auth = api.MapGroup("").AddEndpointFilter(async (ctx, next) =>
        {
            var c = ctx.HttpContext;
            var user = db.UserByToken(c.Request.Headers.Authorization.ToString());
            if (user == null) return J(new JObject { ["detail"] = "Invalid token." }, 401);
            c.Items["user"] = user;
            return await next(ctx);
        });

        app.MapGet("/media/{name}", (string name) =>
            db.Media.TryGetValue(name, out var f) ? Results.File(f, "application/octet-stream") : Results.NotFound());
        app.MapGet("/frequently_asked_questions", () => Results.Content("<html><body><h1>FAQ</h1></body></html>", "text/html"));
        app.MapGet("/acknowledgements", () => Results.Content("<html><body><h1>Acknowledgements</h1></body></html>", "text/html"));

        Accounts.Map(app, api, auth, db);
        Content.Map(auth, db);
        Learning.Map(auth, db);
        Notices.Map(auth, db);
        Shop.Map(auth, db);
        return app;
    }

    // ---- helpers shared by the areas ----

    public static Db DbOf(HttpContext c) => (Db)c.Items["db"];

    public static JObject Me(HttpContext c) => (JObject)c.Items["user"];

    public static int Id(JToken o) => (int)o["id"];

    public static JToken Parse(string s)
    {
        using var r = new JsonTextReader(new StringReader(s)) { DateParseHandling = DateParseHandling.None };
        return JToken.ReadFrom(r);
    }

    /// <summary>The JSON body, or an empty object for no body or a multipart form (its files are read apart).</summary>
    public static async Task<JObject> Body(HttpRequest r)
    {
        if (r.HasFormContentType) return new JObject();
        var text = await new StreamReader(r.Body).ReadToEndAsync();
        return string.IsNullOrWhiteSpace(text) ? new JObject() : Parse(text) as JObject ?? new JObject();
    }

    public static IResult J(JToken t, int status = 200) =>
        Results.Content(t.ToString(Formatting.None), "application/json", System.Text.Encoding.UTF8, status);

    public static IResult Err(int status, string field, string msg) =>
        J(new JObject { [field] = new JArray(msg) }, status);

    public static string BaseUrl(HttpContext c) => $"{c.Request.Scheme}://{c.Request.Host}";

    /// <summary>The page shape {count, next, previous, results}; offset/limit page it, all on page 1 by default.</summary>
    public static IResult Page(HttpContext c, IEnumerable<JToken> items)
    {
        var all = items.ToList();
        var q = c.Request.Query;
        var offset = int.TryParse(q["offset"], out var o) ? o : 0;
        var limit = int.TryParse(q["limit"], out var l) ? l : 1000;
        string Link(int off)
        {
            var rest = q.Where(kv => kv.Key != "offset" && kv.Key != "limit").Select(kv => $"{kv.Key}={kv.Value}");
            var query = string.Join("&", rest.Append($"offset={off}").Append($"limit={limit}"));
            return $"{BaseUrl(c)}{c.Items["path"]}?{query}";
        }
        return J(new JObject
        {
            ["count"] = all.Count,
            ["next"] = offset + limit < all.Count ? Link(offset + limit) : null,
            ["previous"] = offset > 0 ? Link(Math.Max(0, offset - limit)) : null,
            ["results"] = new JArray(all.Skip(offset).Take(limit)),
        });
    }

    /// <summary>Keeps an uploaded file in memory and gives its absolute /media URL.</summary>
    public static string Save(HttpContext c, IFormFile f)
    {
        using var ms = new MemoryStream();
        f.CopyTo(ms);
        var name = $"{Guid.NewGuid():N}{Path.GetExtension(f.FileName)}";
        DbOf(c).Media[name] = ms.ToArray();
        return $"{BaseUrl(c)}/media/{name}";
    }

    public static string Now() => DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.ffffffZ");
}

/// <summary>The in-memory state: named tables of JSON objects, the tokens and uploaded files.</summary>
public class Db
{
    public readonly SemaphoreSlim Gate = new(1);
    public readonly Dictionary<string, List<JObject>> Tables = new();
    public readonly Dictionary<string, int> Seq = new();
    public readonly Dictionary<string, int> Tokens = new();
    public readonly Dictionary<string, byte[]> Media = new();

    public Db(string seedPath)
    {
        foreach (var p in ((JObject)ServerApp.Parse(File.ReadAllText(seedPath))).Properties())
        {
            Tables[p.Name] = p.Value.Cast<JObject>().ToList();
            Seq[p.Name] = Tables[p.Name].Select(o => (int?)o["id"] ?? 0).DefaultIfEmpty(0).Max();
        }
    }

    public List<JObject> this[string table] => Tables.TryGetValue(table, out var l) ? l : Tables[table] = new List<JObject>();

    public JObject Find(string table, int? id) => id == null ? null : this[table].FirstOrDefault(o => (int?)o["id"] == id);

    public JObject Add(string table, JObject o)
    {
        Seq[table] = (Seq.TryGetValue(table, out var n) ? n : 0) + 1;
        o["id"] = Seq[table];
        this[table].Add(o);
        return o;
    }

    /// <summary>The user the header's token belongs to ("Token KEY" or "Bearer KEY").</summary>
    public JObject UserByToken(string header)
    {
        var parts = header.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        var key = parts.Length == 2 ? parts[1] : null;
        return key != null && Tokens.TryGetValue(key, out var uid) ? Find("users", uid) : null;
    }

    public string NewToken(JObject user)
    {
        var key = Guid.NewGuid().ToString("N");
        Tokens[key] = (int)user["id"];
        return key;
    }

    public JObject CoupleOf(JObject u) => Find("couples", (int?)u["couple"]);

    public JObject Partner(JObject u)
    {
        var couple = CoupleOf(u);
        return couple == null ? null : Find("users", couple["users"].Select(x => (int)x).FirstOrDefault(x => x != (int)u["id"]));
    }
}
