// Stand-in for the app's REST backend: partner notifications, in-app and modal notifications, dialogs, rate dialogs and walkthroughs.
using Newtonsoft.Json.Linq;
using static ServerApp;

public static class Notices
{
    public static void Map(RouteGroupBuilder auth, Db db)
    {
        auth.MapPost("/notification/send", async (HttpContext c) =>
        {
            var b = await Body(c.Request);
            var template = db["in_app_notifications"].FirstOrDefault(n => (string)n["code"] == (string)b["code"]);
            var to = db.Find("users", (int?)b["user_id_to_send_notification"]);
            if (template == null) return Err(400, "code", "Unknown notification code.");
            if (to == null) return Err(400, "user_id_to_send_notification", "Unknown user.");
            var props = new JObject { ["name"] = Me(c)["first_name"] };
            var n = db.Add("user_in_app_notifications", new JObject
            {
                ["user"] = to["id"], ["sender"] = Me(c)["id"], ["in_app_notification"] = template["id"], ["guid"] = Guid.NewGuid().ToString(),
                ["new"] = true, ["state"] = 0, ["instance_id"] = b["instance_id"], ["couple_instance_id"] = b["couple_instance_id"],
                ["user_map"] = b["user_map"], ["user_activity"] = b["user_activity"], ["url"] = b["url"],
                ["color"] = b["color"], ["primary_image"] = template["primary_image"], ["secondary_image"] = template["secondary_image"],
                ["image"] = b["image"], ["expiration_datetime"] = null, ["title_props"] = props, ["description_props"] = props.DeepClone(),
                ["creation_datetime"] = Now(),
            });
            return J(InAppView(db, n), 201);
        });

        auth.MapGet("/user-in-app-notifications", (HttpContext c) =>
            Page(c, db["user_in_app_notifications"].Where(n => (int)n["user"] == Id(Me(c))).Reverse().Select(n => InAppView(db, n))));

        auth.MapPatch("/user-in-app-notifications/{id:int}", async (HttpContext c, int id) =>
        {
            var n = Content.Mine(db, "user_in_app_notifications", id, c);
            if (n == null) return Content.NotFound();
            var b = await Body(c.Request);
            foreach (var f in new[] { "state", "new" }) if (b.ContainsKey(f)) n[f] = b[f];
            return J(InAppView(db, n));
        });

        auth.MapDelete("/user-in-app-notifications/{id:int}", (HttpContext c, int id) => Delete(db, "user_in_app_notifications", id, c));

        auth.MapGet("/user-modal-notifications", (HttpContext c) =>
            Page(c, db["user_modal_notifications"].Where(n => (int)n["user"] == Id(Me(c))).Select(n => new JObject
            {
                ["id"] = n["id"], ["guid"] = n["guid"], ["modal_notification"] = db.Find("modal_notifications", (int)n["modal_notification"]),
                ["title_props"] = new JObject { ["name"] = Me(c)["first_name"] }, ["description_props"] = new JObject { ["name"] = Me(c)["first_name"] },
            })));

        auth.MapDelete("/user-modal-notifications/{id:int}", (HttpContext c, int id) => Delete(db, "user_modal_notifications", id, c));

        auth.MapGet("/dialogs", (HttpContext c) => Page(c, Unread(db, "dialogs", c).Select(DialogView)));
        auth.MapPatch("/dialogs/{id:int}", (HttpContext c, int id) => MarkRead(db, "dialogs", id, c));

        auth.MapGet("/main_dialogs", (HttpContext c) =>
        {
            var page = (string)c.Request.Query["page"];
            var unread = Unread(db, "dialogs", c).ToList();
            return Page(c, db["main_dialogs"].Where(m => page == null || (string)m["page"] == page)
                .Select(m => new JObject
                {
                    ["id"] = m["id"], ["guid"] = m["guid"],
                    ["dialogs"] = new JArray(unread.Where(d => m["dialogs"].Any(x => (int)x == Id(d))).Select(DialogView)),
                })
                .Where(m => m["dialogs"].Any()));
        });

        auth.MapGet("/rate_dialogs", (HttpContext c) => Page(c, Unread(db, "rate_dialogs", c).Select(DialogView)));
        auth.MapPatch("/rate_dialogs/{id:int}", (HttpContext c, int id) => MarkRead(db, "rate_dialogs", id, c));

        auth.MapGet("/walkthrough", (HttpContext c) => Page(c, Unread(db, "walkthroughs", c).Select(DialogView)));
        auth.MapPatch("/walkthrough/{id:int}", (HttpContext c, int id) => MarkRead(db, "walkthroughs", id, c));
    }

    static IResult Delete(Db db, string table, int id, HttpContext c)
    {
        var row = Content.Mine(db, table, id, c);
        if (row == null) return Content.NotFound();
        db[table].Remove(row);
        return Results.NoContent();
    }

    static JObject InAppView(Db db, JObject n)
    {
        var v = (JObject)n.DeepClone();
        v["in_app_notification"] = db.Find("in_app_notifications", (int)n["in_app_notification"]);
        return v;
    }

    static IEnumerable<JObject> Unread(Db db, string table, HttpContext c) =>
        db[table].Where(d => !(d["users"] ?? new JArray()).Any(u => (int)u == Id(Me(c))));

    /// <summary>Adds the uids in "users" (and "users_ready") to the item's read sets.</summary>
    static async Task<IResult> MarkRead(Db db, string table, int id, HttpContext c)
    {
        var item = db.Find(table, id);
        if (item == null) return Content.NotFound();
        var b = await Body(c.Request);
        foreach (var set in new[] { "users", "users_ready" })
            foreach (var uid in b[set] ?? new JArray())
            {
                var have = item[set] as JArray ?? (JArray)(item[set] = new JArray());
                if (!have.Any(x => (int)x == (int)uid)) have.Add((int)uid);
            }
        return J(DialogView(item));
    }

    static JObject DialogView(JObject d)
    {
        var v = (JObject)d.DeepClone();
        v.Remove("users");
        v.Remove("users_ready");
        return v;
    }
}
