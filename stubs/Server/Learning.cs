// Stand-in for the app's REST backend: posts, saved posts, events (seen/liked/saved) and the posts' quizzes.
using Newtonsoft.Json.Linq;
using static ServerApp;

public static class Learning
{
    static readonly string[] EventFields = { "event_type", "card_state", "reproduction_time", "saved", "shared", "like", "dislike" };

    public static void Map(RouteGroupBuilder auth, Db db)
    {
        auth.MapGet("/posts", (HttpContext c) =>
        {
            var q = c.Request.Query;
            var posts = db["posts"].Where(p => (string.IsNullOrEmpty(q["type"]) || (string)p["type"] == q["type"])
                                               && (string.IsNullOrEmpty(q["category"]) || (string)p["category"] == q["category"]));
            return Page(c, Newest(posts).Select(p => PostView(db, p, Me(c))));
        });

        auth.MapGet("/posts/preview", (HttpContext c) => Page(c, Newest(db["posts"]).Take(4).Select(p => PostView(db, p, Me(c)))));

        auth.MapGet("/posts/saved", (HttpContext c) =>
            Page(c, Newest(db["posts"]).Where(p => Saved(db, Me(c), p)).Select(p => PostView(db, p, Me(c)))));

        auth.MapGet("/posts/{id:int}", (HttpContext c, int id) =>
            db.Find("posts", id) is { } p ? J(PostView(db, p, Me(c))) : Content.NotFound());

        auth.MapPost("/events", async (HttpContext c) =>
        {
            var b = await Body(c.Request);
            var ev = Event(db, Me(c), (string)b["instance_guid"], (int?)b["event_type"] ?? 0);
            Merge(ev, b);
            return J(EventView(ev), 201);
        });

        auth.MapGet("/events/{guid}", (HttpContext c, string guid) =>
            Find(db, Me(c), guid) is { } ev ? J(EventView(ev)) : Content.NotFound());

        auth.MapPatch("/events/{guid}", async (HttpContext c, string guid) =>
        {
            var ev = Find(db, Me(c), guid);
            if (ev == null) return Content.NotFound();
            Merge(ev, await Body(c.Request));
            return J(EventView(ev));
        });

        auth.MapDelete("/events/{guid}", (HttpContext c, string guid) =>
        {
            var ev = Find(db, Me(c), guid);
            if (ev == null) return Content.NotFound();
            db["events"].Remove(ev);
            return Results.NoContent();
        });

        auth.MapPost("/quiz/user-quiz", async (HttpContext c) =>
        {
            var post = (int?)(await Body(c.Request))["post"];
            var quiz = db["quizzes"].FirstOrDefault(q => (int?)q["post"] == post);
            if (quiz == null) return Err(400, "post", "This post has no quiz.");
            var uq = db["user_quizzes"].FirstOrDefault(x => (int)x["user"] == Id(Me(c)) && (int)x["quiz"] == Id(quiz))
                     ?? db.Add("user_quizzes", new JObject { ["user"] = Me(c)["id"], ["quiz"] = quiz["id"], ["guid"] = Guid.NewGuid().ToString() });
            return J(UserQuizView(db, uq, Me(c)), 201);
        });

        auth.MapDelete("/quiz/user-quiz/{id:int}", (HttpContext c, int id) =>
        {
            var uq = Content.Mine(db, "user_quizzes", id, c);
            if (uq == null) return Content.NotFound();
            var answers = AnswerIds(db.Find("quizzes", (int)uq["quiz"]));
            db["user_answers"].RemoveAll(a => (int)a["user"] == Id(Me(c)) && answers.Contains((int)a["answer"]));
            db["user_quizzes"].Remove(uq);
            return Results.NoContent();
        });

        auth.MapGet("/quiz/user-answer", (HttpContext c) =>
            Page(c, db["user_answers"].Where(a => (int)a["user"] == Id(Me(c))).Select(AnswerView)));

        auth.MapPost("/quiz/user-answer", async (HttpContext c) =>
        {
            var answer = (int?)(await Body(c.Request))["answer"];
            var question = db["quizzes"].SelectMany(q => q["questions"]).FirstOrDefault(q => q["answers"].Any(a => (int)a["id"] == answer));
            if (question == null) return Err(400, "answer", "Unknown answer.");
            var siblings = question["answers"].Select(a => (int)a["id"]).ToList();
            db["user_answers"].RemoveAll(a => (int)a["user"] == Id(Me(c)) && siblings.Contains((int)a["answer"]));
            var ua = db.Add("user_answers", new JObject { ["user"] = Me(c)["id"], ["answer"] = answer, ["guid"] = Guid.NewGuid().ToString() });
            return J(AnswerView(ua), 201);
        });
    }

    static IEnumerable<JObject> Newest(IEnumerable<JObject> posts) => posts.OrderByDescending(p => (string)p["creation_datetime"]);

    static JObject Find(Db db, JObject me, string guid) =>
        db["events"].FirstOrDefault(e => (int)e["user"] == Id(me) && (string)e["instance_guid"] == guid);

    /// <summary>The caller's event for a card or post guid, made (not seen) when missing.</summary>
    public static JObject Event(Db db, JObject me, string guid, int eventType) =>
        Find(db, me, guid) ?? db.Add("events", new JObject
        {
            ["user"] = me["id"], ["instance_guid"] = guid, ["event_type"] = eventType, ["card_state"] = 0, ["reproduction_time"] = "00:00:00",
            ["saved"] = false, ["shared"] = false, ["like"] = false, ["dislike"] = false,
        });

    static void Merge(JObject ev, JObject b)
    {
        foreach (var f in EventFields) if (b.ContainsKey(f)) ev[f] = b[f];
    }

    static JObject EventView(JObject ev)
    {
        var v = (JObject)ev.DeepClone();
        v.Remove("user");
        return v;
    }

    static bool Saved(Db db, JObject me, JObject post) => (bool?)Find(db, me, (string)post["guid"])?["saved"] ?? false;

    public static JObject PostView(Db db, JObject post, JObject me)
    {
        var v = (JObject)post.DeepClone();
        v["category"] = db.Find("categories", (int?)post["category"]) is { } cat ? Content.CategoryView(db, cat, me) : null;
        v["owner"] = null;
        v["is_saved"] = Saved(db, me, post);
        return v;
    }

    static JObject AnswerView(JObject a) => new() { ["id"] = a["id"], ["guid"] = a["guid"], ["answer"] = a["answer"] };

    static List<int> AnswerIds(JObject quiz) => quiz["questions"].SelectMany(q => q["answers"]).Select(a => (int)a["id"]).ToList();

    static JObject UserQuizView(Db db, JObject uq, JObject me)
    {
        var quiz = db.Find("quizzes", (int)uq["quiz"]);
        var quizView = (JObject)quiz.DeepClone();
        quizView.Remove("post");
        (bool Done, JToken Result, JArray Stats) For(JObject user)
        {
            var chosen = user == null ? new List<JToken>() : quiz["questions"].SelectMany(q => q["answers"])
                .Where(a => db["user_answers"].Any(x => (int)x["user"] == Id(user) && (int)x["answer"] == (int)a["id"])).ToList();
            var done = chosen.Count > 0 && chosen.Count == quiz["questions"].Count();
            var stats = new JArray(quiz["quiz_results"].Select(r => new JObject
            {
                ["id_quiz_result"] = r["id"],
                ["progress"] = chosen.Count(a => (int)a["quiz_result"] == (int)r["id"]),
                // The app reads this one under its member name (UserQuizStatModel has no JsonProperty on it).
                ["ProgressPercentage"] = chosen.Count == 0 ? 0 : 100 * chosen.Count(a => (int)a["quiz_result"] == (int)r["id"]) / chosen.Count,
            }));
            var best = quiz["quiz_results"].OrderByDescending(r => chosen.Count(a => (int)a["quiz_result"] == (int)r["id"])).First();
            return (done, done ? best : null, stats);
        }
        var mine = For(me);
        var theirs = For(db.Partner(me));
        return new JObject
        {
            ["id"] = uq["id"], ["guid"] = uq["guid"], ["quiz"] = quizView, ["is_completed"] = mine.Done, ["is_completed_couple"] = theirs.Done,
            ["quiz_result"] = mine.Result, ["couple_quiz_result"] = theirs.Result, ["stats_results"] = mine.Stats, ["couple_stats_results"] = theirs.Stats,
        };
    }
}
