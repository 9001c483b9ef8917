// Stand-in for the app's REST backend: products, the roulette spin, purchases and promotions.
using Newtonsoft.Json.Linq;
using static ServerApp;

public static class Shop
{
    public static void Map(RouteGroupBuilder auth, Db db)
    {
        auth.MapGet("/products", (HttpContext c) =>
        {
            var site = (string)c.Request.Query["product_site"];
            return Page(c, db["products"].Where(p => string.IsNullOrEmpty(site) || (string)p["product_site"] == site)
                .Select(p => ProductView(db, p, Me(c))));
        });

        auth.MapGet("/products/roulette-spin", (HttpContext c) =>
        {
            var me = Me(c);
            if ((int)me["spins_remaining"] <= 0) return Err(400, "spins_remaining", "No spins left.");
            var awards = db["products"].Where(p => (int)p["product_site"] == 1).ToList();
            var award = (JObject)awards[Random.Shared.Next(awards.Count)].DeepClone();
            me["spins_remaining"] = (int)me["spins_remaining"] - 1;
            me["last_free_roulette_spin"] = Now();
            switch ((int)award["product_type"])
            {
                case 4: me["feels"] = ((int?)me["feels"] ?? 0) + ((int?)award["amount_feels"] ?? 0); break;
                case 5: me["spins_remaining"] = (int)me["spins_remaining"] + 1; break;
                case 9: me["last_free_feel_u_date"] = Now(); break;
                case 7 or 8 or 10 when db.Find("premium_topics", (int?)award["activity_topic_premium"]) is { } topic:
                    db.Add("premium_unlocks", new JObject { ["user"] = me["id"], ["premium_topic"] = topic["id"] });
                    var activity = db["activities"].First(a => (int)a["topic"] == (int)topic["topic"]);
                    award["user_activity_id"] = Content.UserActivity(db, me, Id(activity), null, null)["id"];
                    break;
            }
            var v = ProductView(db, award, me);
            v["user_activity_id"] = award["user_activity_id"];
            return J(v);
        });

        auth.MapPost("/purchases", async (HttpContext c) =>
        {
            var b = await Body(c.Request);
            if (db["products"].All(p => (string)p["product_id"] != (string)b["product_id"])) return Err(400, "product_id", "Unknown product.");
            var purchase = db.Add("purchases", new JObject
            {
                ["user"] = Me(c)["id"], ["product_id"] = b["product_id"], ["token"] = b["token"], ["price"] = b["price"],
                ["mobile_so_type"] = b["mobile_so_type"], ["paywall_type"] = b["paywall_type"], ["created"] = Now(),
            });
            Me(c)["premium"] = true;
            Me(c)["premium_status"] = true;
            return J(PurchaseView(purchase), 201);
        });

        auth.MapGet("/purchases", (HttpContext c) =>
        {
            int.TryParse(c.Request.Query["product"], out var pid);
            var product = db.Find("products", pid);
            return Page(c, db["purchases"].Where(p => (int)p["user"] == Id(Me(c)) && (product == null || (string)p["product_id"] == (string)product["product_id"]))
                .Select(PurchaseView));
        });

        auth.MapPatch("/purchases/{id:int}", async (HttpContext c, int id) =>
        {
            var purchase = Content.Mine(db, "purchases", id, c);
            if (purchase == null) return Content.NotFound();
            var b = await Body(c.Request);
            if (b.ContainsKey("token")) purchase["token"] = b["token"];
            return J(PurchaseView(purchase));
        });

        auth.MapPost("/promotions/applicable_user", (HttpContext c) =>
        {
            if (db["applicable_users"].Any(a => (int)a["user"] == Id(Me(c)))) return Err(400, "user", "Promotion already applied.");
            return J(db.Add("applicable_users", new JObject { ["guid"] = Guid.NewGuid().ToString(), ["user"] = Me(c)["id"] }), 201);
        });

        auth.MapGet("/promotions/applicable_user", (HttpContext c) =>
            db["applicable_users"].FirstOrDefault(a => (int)a["user"] == Id(Me(c))) is { } a ? J(a) : Content.NotFound());
    }

    static JObject ProductView(Db db, JObject p, JObject me)
    {
        var v = (JObject)p.DeepClone();
        v["activity_topic_premium"] = db.Find("premium_topics", (int?)p["activity_topic_premium"]) is { } t ? Content.PremiumView(db, t, me) : null;
        return v;
    }

    static JObject PurchaseView(JObject p)
    {
        var v = (JObject)p.DeepClone();
        v.Remove("user");
        return v;
    }
}
