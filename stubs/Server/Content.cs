// Stand-in for the app's REST backend: cards, daily digest, categories, journeys (maps), quizzes, activities, premium topics and FeelU.
using Newtonsoft.Json.Linq;
using static ServerApp;

public static class Content
{
    public static void Map(RouteGroupBuilder auth, Db db)
    {
        auth.MapGet("/cards", (HttpContext c) => Page(c, Cards(db, Me(c), "feed")));
        auth.MapGet("/cards/dynamics", (HttpContext c) => Page(c, Cards(db, Me(c), "dynamics")));
        auth.MapGet("/cards/dating", (HttpContext c) =>
            Page(c, (int?)Me(c)["couple_state"] == 1 ? Cards(db, Me(c), "dating") : Enumerable.Empty<JToken>()));

        auth.MapGet("/daily-couple-user-activities", (HttpContext c) =>
            Page(c, db["daily"].Where(d => (int)d["user"] == Id(Me(c))).Reverse().Select(d => DailyView(db, d))));

        auth.MapPatch("/daily-couple-user-activities/{id:int}", async (HttpContext c, int id) =>
        {
            var daily = db["daily"].FirstOrDefault(d => (int)d["user"] == Id(Me(c)) && (int)d["user_activity"] == id);
            if (daily == null) return NotFound();
            daily["seen"] = (bool?)(await Body(c.Request))["seen"] ?? true;
            return J(DailyView(db, daily));
        });

        auth.MapGet("/categories", (HttpContext c) => Page(c, db["categories"].OrderBy(x => (int?)x["order"]).Select(x => CategoryView(db, x, Me(c)))));
        auth.MapGet("/categories/explore", (HttpContext c) =>
            Page(c, db["categories"].Where(x => db["posts"].Any(p => (int?)p["category"] == Id(x))).Select(x => CategoryView(db, x, Me(c)))));

        auth.MapGet("/categories/{id:int}/self-evaluation-quiz", (HttpContext c, int id) =>
        {
            var cat = db.Find("categories", id);
            if (cat == null) return NotFound();
            return J(new JObject
            {
                ["id"] = cat["id"], ["name"] = cat["name"],
                ["activities"] = new JArray(db["self_evaluation"].Where(q => (int)q["category"] == id).Select(Question)),
            });
        });

        auth.MapPost("/categories/{id:int}/answer-self-evaluation-quiz", async (HttpContext c, int id) =>
        {
            var cat = db.Find("categories", id);
            if (cat == null) return NotFound();
            var answers = await Body(c.Request);
            var score = Score(db["self_evaluation"].Where(q => (int)q["category"] == id), answers);
            db["feedback"].RemoveAll(f => (int)f["user"] == Id(Me(c)) && (int)f["category"] == id);
            db.Add("feedback", new JObject
            {
                ["user"] = Me(c)["id"], ["category"] = id, ["answers"] = answers,
                ["text"] = score >= 60 ? $"{cat["name"]}: a strong point ({score}%)." : $"{cat["name"]}: room to grow ({score}%).",
            });
            return J(new JObject { ["score"] = score }, 201);
        });

        auth.MapGet("/usermaps", (HttpContext c) =>
        {
            int.TryParse(c.Request.Query["category"], out var cat);
            var maps = db["maps"].Where(m => cat == 0 || (int)m["category"] == cat).OrderBy(m => (int)m["order"]);
            return Page(c, maps.Select(m => UserMapView(db, UserMap(db, Me(c), Id(m)), Me(c))));
        });

        auth.MapGet("/usermaps/{id:int}", (HttpContext c, int id) =>
            Mine(db, "usermaps", id, c) is { } um ? J(UserMapView(db, um, Me(c))) : NotFound());

        auth.MapGet("/usermaps/{id:int}/initial-quiz", (HttpContext c, int id) =>
        {
            var um = Mine(db, "usermaps", id, c);
            if (um == null) return NotFound();
            var map = db.Find("maps", (int)um["map"]);
            return Page(c, (map["initial_quiz"] ?? new JArray()).Select(a => UserActivityView(db, UserActivity(db, Me(c), (int)a, null, id), Me(c))));
        });

        auth.MapPost("/usermaps/{id:int}/answer-quiz", async (HttpContext c, int id) =>
        {
            var um = Mine(db, "usermaps", id, c);
            if (um == null) return NotFound();
            foreach (var item in (await Body(c.Request))["activities"] ?? new JArray())
                if (Mine(db, "user_activities", (int)item["id"], c) is { } ua)
                {
                    Answer(ua).Merge(item["answer"]);
                    ua["is_answered"] = true;
                }
            um["initial_quiz_answered"] = true;
            um["initialized"] = true;
            return J(new JObject(), 201);
        });

        auth.MapGet("/initial-quiz", (HttpContext c) => Page(c, db["initial_quiz"].Select(Question)));

        auth.MapPost("/initial-quiz/answer", async (HttpContext c) =>
        {
            var answers = await Body(c.Request);
            db["iq_answers"].RemoveAll(a => (int)a["user"] == Id(Me(c)));
            db.Add("iq_answers", new JObject { ["user"] = Me(c)["id"], ["answers"] = answers });
            Me(c)["iq_available"] = false;
            // Once both partners answered, the couple's lowest-scoring area becomes the one to reinforce.
            if (db.CoupleOf(Me(c)) is { } couple && db.Partner(Me(c)) is { } partner
                && db["iq_answers"].FirstOrDefault(a => (int)a["user"] == Id(partner)) is { } theirs)
                couple["category_to_reinforce"] = db["categories"].Where(x => (int)x["category_type"] == 1 && !(bool)x["is_initial"])
                    .OrderBy(x => Score(db["initial_quiz"].Where(q => (int)q["category"] == Id(x)), answers)
                                  + Score(db["initial_quiz"].Where(q => (int)q["category"] == Id(x)), (JObject)theirs["answers"]))
                    .First()["id"];
            return J(new JObject(), 201);
        });

        auth.MapGet("/user-progress/stats", (HttpContext c) =>
        {
            var me = Me(c);
            var partner = db.Partner(me);
            var mine = db["iq_answers"].FirstOrDefault(a => (int)a["user"] == Id(me));
            var theirs = partner == null ? null : db["iq_answers"].FirstOrDefault(a => (int)a["user"] == Id(partner));
            var cats = db["categories"].Where(x => (int)x["category_type"] == 1 && !(bool)x["is_initial"]).ToList();
            return J(new JObject
            {
                ["iq_available"] = me["iq_available"],
                ["couple_iq_available"] = partner != null && (bool)partner["iq_available"],
                ["categories"] = new JArray(cats.Select(x => CategoryView(db, x, me))),
                ["couple_quizzes"] = mine == null || theirs == null ? null : new JArray(cats.Select(x => new JObject
                {
                    ["id"] = x["id"], ["category"] = x["id"],
                    ["value"] = (Score(db["initial_quiz"].Where(q => (int)q["category"] == Id(x)), (JObject)mine["answers"])
                               + Score(db["initial_quiz"].Where(q => (int)q["category"] == Id(x)), (JObject)theirs["answers"])) / 2,
                })),
                ["total_questions"] = db["initial_quiz"].Count,
            });
        });

        // The caller reads their own user activity or the partner's (a reminder or a shared answer points to it).
        auth.MapGet("/user-activities/{id:int}", (HttpContext c, int id) =>
            (Mine(db, "user_activities", id, c) ?? (db.Partner(Me(c)) is { } partner && db.Find("user_activities", id) is { } x && (int)x["user"] == Id(partner) ? x : null)) is { } ua
                ? J(UserActivityView(db, ua, db.Find("users", (int)ua["user"]))) : NotFound());

        auth.MapPatch("/user-activities/{id:int}", async (HttpContext c, int id) =>
        {
            var ua = Mine(db, "user_activities", id, c);
            if (ua == null) return NotFound();
            var b = await Body(c.Request);
            foreach (var p in b.Properties().Where(p => p.Name != "answer" && p.Name != "id" && p.Name != "user")) ua[p.Name] = p.Value;
            if (b["answer"] is JObject answer)
            {
                Answer(ua).Merge(answer);
                if (!(bool?)answer["postponed"] ?? true) ua["is_answered"] = true;
            }
            // The partner's daily digest gets this answered activity once.
            if (db.Partner(Me(c)) is { } partner && (bool)ua["is_answered"])
            {
                if (!db["daily"].Any(d => (int)d["user"] == Id(partner) && (int)d["user_activity"] == Id(ua)))
                    db.Add("daily", new JObject { ["user"] = partner["id"], ["user_activity"] = ua["id"], ["seen"] = false });
            }
            return J(UserActivityView(db, ua, Me(c)));
        });

        auth.MapGet("/user-activities/{id:int}/like", (HttpContext c, int id) =>
        {
            // The caller likes the partner's answer (or their own).
            var ua = Mine(db, "user_activities", id, c)
                     ?? (db.Partner(Me(c)) is { } partner && db.Find("user_activities", id) is { } x && (int)x["user"] == Id(partner) ? x : null);
            if (ua == null) return NotFound();
            Answer(ua)["like"] = !((bool?)ua["answer"]["like"] ?? false);
            return J(UserActivityView(db, ua, Me(c)));
        });

        auth.MapGet("/user-activities/{id:int}/choose-truth-dare", (HttpContext c, int id) =>
        {
            var ua = Mine(db, "user_activities", id, c);
            int.TryParse(c.Request.Query["topic_id"], out var topic);
            var activity = db["activities"].FirstOrDefault(a => (int)a["topic"] == topic);
            if (ua == null || activity == null) return NotFound();
            var chosen = UserActivity(db, Me(c), Id(activity), null, null);
            chosen["parent"] = id;
            return J(UserActivityView(db, chosen, Me(c)));
        });

        auth.MapGet("/activity-topics-premium", (HttpContext c) => Page(c, db["premium_topics"].Select(t => PremiumView(db, t, Me(c)))));
        auth.MapGet("/activity-topics-premium/{id:int}", (HttpContext c, int id) =>
            db.Find("premium_topics", id) is { } t ? J(PremiumView(db, t, Me(c))) : NotFound());

        auth.MapGet("/feelu", (HttpContext c) => Page(c, db["feelu"]));
        auth.MapGet("/feelu/{id:int}", (int id) => db.Find("feelu", id) is { } f ? J(f) : NotFound());
    }

    public static IResult NotFound() => J(new JObject { ["detail"] = "Not found." }, 404);

    /// <summary>A row of the caller's own, by id, or null.</summary>
    public static JObject Mine(Db db, string table, int id, HttpContext c) =>
        db.Find(table, id) is { } o && (int)o["user"] == Id(Me(c)) ? o : null;

    static JObject Answer(JObject ua) => ua["answer"] as JObject ?? (JObject)(ua["answer"] = new JObject());

    static JObject Question(JObject q) => new()
    {
        ["id"] = q["id"], ["resourcetype"] = q["resourcetype"], ["question"] = q["question"], ["question_negative"] = q["question_negative"],
    };

    /// <summary>0–100 from answers {"question id": 1..5}; a negative question counts reversed, unanswered ones are left out.</summary>
    static int Score(IEnumerable<JObject> questions, JObject answers)
    {
        var values = questions.Select(q => ((int?)answers[(string)q["id"]] ?? 0, (bool)q["question_negative"]))
            .Where(x => x.Item1 > 0).Select(x => x.Item2 ? 6 - x.Item1 : x.Item1).ToList();
        return values.Count == 0 ? 0 : (int)Math.Round(values.Average(v => (v - 1) * 25.0));
    }

    static IEnumerable<JToken> Cards(Db db, JObject me, string list)
    {
        foreach (var card in db["cards"].Where(x => (string)x["list"] == list))
        {
            var ev = Learning.Event(db, me, (string)card["guid"], 0);
            if ((int)ev["card_state"] is 2 or 4) continue;
            var v = (JObject)card.DeepClone();
            v.Remove("list");
            v.Remove("map");
            v["category"] = db.Find("categories", (int?)card["category"]) is { } cat ? CategoryView(db, cat, me) : null;
            v["post"] = db.Find("posts", (int?)card["post"]) is { } post ? Learning.PostView(db, post, me) : null;
            v["topic"] = db.Find("topics", (int?)card["topic"]);
            // A dating card carries the couple's two user activities for its activity.
            v.Remove("activity");
            if (card["activity"] != null)
            {
                if (db.Partner(me) is { } partner) UserActivity(db, partner, (int)card["activity"], null, null);
                var ua = UserActivityView(db, UserActivity(db, me, (int)card["activity"], null, null), me);
                v["user_activity"] = ua;
                v["couple_user_activity"] = ua["couple_user_activity"];
                v["topic"] = ua["activity"]["topic"];
                // Once answered, the card shows where the couple stands (remind or see results) instead of its play button.
                v["show_dialog_to_complete"] = ua["is_answered"];
            }
            // The daily card counts the partner's answers not seen yet.
            if ((string)card["resourcetype"] == "DailyCoupleUserActivityCardModel")
                v["count"] = db["daily"].Count(d => (int)d["user"] == Id(me) && !(bool)d["seen"]);
            if (card["map"] != null)
            {
                var um = UserMapView(db, UserMap(db, me, (int)card["map"]), me);
                v["user_map_card"] = new JObject
                {
                    ["user_map"] = um, ["user_map_available"] = um["is_available"], ["max_activity"] = 3, ["is_max_activity"] = false,
                    ["last_activity_time"] = null, ["locked_map_by_couple"] = false,
                };
            }
            yield return v;
        }
    }

    static JObject DailyView(Db db, JObject d) => new()
    {
        ["seen"] = d["seen"], ["user_activity"] = UserActivityView(db, db.Find("user_activities", (int)d["user_activity"]),
            db.Find("users", (int)db.Find("user_activities", (int)d["user_activity"])["user"])),
    };

    public static JObject CategoryView(Db db, JObject cat, JObject me)
    {
        var v = (JObject)cat.DeepClone();
        var maps = db["maps"].Where(m => (int)m["category"] == Id(cat)).OrderBy(m => (int)m["order"]).ToList();
        var done = maps.Count(m => Progress(db, me, m) >= 1);
        var feedback = db["feedback"].FirstOrDefault(f => (int)f["user"] == Id(me) && (int)f["category"] == Id(cat));
        v["user_category_feedback"] = feedback == null ? null : new JObject { ["id"] = feedback["id"], ["text"] = feedback["text"] };
        v["total_maps"] = Math.Max(1, maps.Count);
        v["maps_progress"] = done;
        v["course_maps"] = $"{done}/{maps.Count}";
        v["current_map_name"] = maps.FirstOrDefault(m => Progress(db, me, m) < 1)?["name"];
        v["total_activities"] = maps.Sum(m => StepTopics(m).Count());
        v["total_new_activities"] = 0;
        v["available"] = !(bool?)cat["premium"] ?? true || IsPremium(db, me);
        return v;
    }

    public static bool IsPremium(Db db, JObject me) =>
        new[] { me, db.Partner(me) }.Any(u => u != null && ((bool)u["premium"] || (bool)u["premium_free"]));

    static IEnumerable<JToken> StepTopics(JObject map) => map["steps"].SelectMany(s => s["steptopics"]);

    static double Progress(Db db, JObject me, JObject map)
    {
        var total = StepTopics(map).Count();
        var answered = StepTopics(map).Count(st => db["user_activities"].Any(ua =>
            (int)ua["user"] == Id(me) && (int?)ua["step_topic"] == (int)st["id"] && (bool)ua["is_answered"]));
        return total == 0 ? 0 : (double)answered / total;
    }

    public static JObject UserMap(Db db, JObject me, int mapId) =>
        db["usermaps"].FirstOrDefault(u => (int)u["user"] == Id(me) && (int)u["map"] == mapId)
        ?? db.Add("usermaps", new JObject { ["user"] = me["id"], ["map"] = mapId, ["initialized"] = false, ["initial_quiz_answered"] = false });

    /// <summary>A map opens once the caller answered its category's self-evaluation, and after the map before it is finished.</summary>
    static bool MapAvailable(Db db, JObject me, JObject map)
    {
        var before = db["maps"].Where(m => (int)m["category"] == (int)map["category"] && (int)m["order"] < (int)map["order"]);
        return db["feedback"].Any(f => (int)f["user"] == Id(me) && (int)f["category"] == (int)map["category"])
               && before.All(m => Progress(db, me, m) >= 1);
    }

    public static JObject UserMapView(Db db, JObject um, JObject me)
    {
        var map = db.Find("maps", (int)um["map"]);
        var progress = Progress(db, me, map);
        var available = MapAvailable(db, me, map);
        var mapView = (JObject)map.DeepClone();
        mapView.Remove("initial_quiz");
        mapView.Remove("tip");
        mapView["category_id"] = map["category"];
        mapView["progress"] = progress;
        mapView["initialized"] = um["initialized"];
        mapView["is_available"] = available;
        var partner = db.Partner(me);
        var theirs = partner == null ? null : db["usermaps"].FirstOrDefault(u => (int)u["user"] == Id(partner) && (int)u["map"] == Id(map));
        return new JObject
        {
            ["id"] = um["id"], ["name"] = map["name"], ["map"] = mapView,
            ["user_activities"] = new JArray(StepTopics(map).Select(st =>
                UserActivityView(db, UserActivity(db, me, (int)st["activity"], (int)st["id"], Id(um)), me))),
            ["couple_usermap_id"] = theirs?["id"], ["progress"] = progress, ["is_available"] = available,
            ["initialized"] = um["initialized"], ["is_finished"] = progress >= 1, ["is_max_activity"] = false, ["last_activity_time"] = null,
            ["tip"] = map["tip"],
            ["initial_quiz_available"] = map["initial_quiz"] is JArray { Count: > 0 } && !(bool)um["initial_quiz_answered"],
            ["initial_quiz_answered"] = um["initial_quiz_answered"],
            ["initial_couple_quiz_answered"] = (bool?)theirs?["initial_quiz_answered"] ?? false,
        };
    }

    public static JObject UserActivity(Db db, JObject user, int activity, int? stepTopic, int? userMap) =>
        db["user_activities"].FirstOrDefault(u => (int)u["user"] == Id(user) && (int)u["activity"] == activity && (int?)u["step_topic"] == stepTopic)
        ?? db.Add("user_activities", new JObject
        {
            ["user"] = user["id"], ["activity"] = activity, ["step_topic"] = stepTopic, ["usermap"] = userMap, ["is_available"] = true,
            ["purchased"] = false, ["is_answered"] = false, ["skipped"] = false, ["answer"] = null, ["show_history"] = false,
        });

    public static JObject ActivityView(Db db, int id)
    {
        var v = (JObject)db.Find("activities", id).DeepClone();
        v["topic"] = db.Find("topics", (int?)v["topic"]);
        return v;
    }

    public static JObject UserActivityView(Db db, JObject ua, JObject me)
    {
        var partner = db.Partner(me);
        var theirs = partner == null ? null : db["user_activities"].FirstOrDefault(u =>
            (int)u["user"] == Id(partner) && (int)u["activity"] == (int)ua["activity"] && (int?)u["step_topic"] == (int?)ua["step_topic"]);
        var activity = ActivityView(db, (int)ua["activity"]);
        var answer = ua["answer"] as JObject;
        // Once both chose options, each side sees the partner's choice and how far the two match.
        if (answer?["selected_options"] is JArray mine && theirs?["answer"]?["selected_options"] is JArray chosen)
        {
            answer = (JObject)answer.DeepClone();
            answer["couple_selected_options"] = chosen.DeepClone();
            answer["match_percentage"] = mine.Count == 0 ? 0 : (double)mine.Select(x => (int)x).Intersect(chosen.Select(x => (int)x)).Count() / mine.Count;
        }
        return new JObject
        {
            ["id"] = ua["id"], ["step_topic"] = ua["step_topic"], ["is_available"] = ua["is_available"], ["purchased"] = ua["purchased"],
            ["is_answered"] = ua["is_answered"], ["skipped"] = ua["skipped"], ["answer"] = answer, ["activity"] = activity,
            ["show_history"] = ua["show_history"],
            ["couple_answer"] = theirs?["is_answered"], ["is_couple_answered"] = (bool?)theirs?["is_answered"] ?? false,
            ["is_couple_skipped"] = (bool?)theirs?["skipped"] ?? false,
            ["couple_user_activity"] = theirs == null ? null : new JObject
            {
                ["id"] = theirs["id"], ["is_answered"] = theirs["is_answered"], ["skipped"] = theirs["skipped"],
                ["answer"] = theirs["answer"], ["activity"] = activity,
            },
        };
    }

    public static JObject PremiumView(Db db, JObject t, JObject me)
    {
        // The choices shown (truth, dare) are the topic's own topics; a topic without any offers itself.
        var choices = (t["topics"] ?? new JArray()).Select(x => (int)x).DefaultIfEmpty((int)t["topic"]).ToList();
        var topics = choices.Prepend((int)t["topic"]).Distinct().ToList();
        var uas = db["user_activities"].Where(u => (int)u["user"] == Id(me)
                                                   && topics.Contains((int)db.Find("activities", (int)u["activity"])["topic"])).ToList();
        var unlocked = IsPremium(db, me) || db["premium_unlocks"].Any(u => (int)u["user"] == Id(me) && (int)u["premium_topic"] == Id(t));
        if (unlocked && uas.Count == 0 && db["activities"].FirstOrDefault(a => (int)a["topic"] == (int)t["topic"]) is { } first)
            uas.Add(UserActivity(db, me, Id(first), null, null));
        JObject Topic(int id) => db.Find("topics", id) is { } x ? new JObject { ["id"] = x["id"], ["name"] = x["name"], ["activity_type"] = x["activity_type"] } : null;
        return new JObject
        {
            ["id"] = t["id"], ["category"] = t["category"], ["topic"] = Topic((int)t["topic"]),
            ["topics"] = new JArray(choices.Select(Topic)), ["new"] = t["new"], ["active"] = t["active"], ["feels"] = t["feels"],
            ["locked"] = !unlocked, ["available"] = unlocked,
            ["user_activities"] = new JArray(uas.Select(u => u["id"])), ["user_activity_id"] = uas.FirstOrDefault()?["id"],
        };
    }
}
