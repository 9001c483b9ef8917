// Stand-in for the app's REST backend: accounts, tokens, the user, couples, avatars, devices, chat ids and HubSpot's contacts.
using Newtonsoft.Json.Linq;
using static ServerApp;

public static class Accounts
{
    static readonly string[] Fixed = { "id", "password", "couple", "avatar", "couple_info", "couple_detail", "invitation_code", "pending_notifications" };

    public static void Map(WebApplication app, RouteGroupBuilder api, RouteGroupBuilder auth, Db db)
    {
        foreach (var u in db["users"]) Fill(db, u, (string)u["email"]);

        api.MapPost("/auth/registration", async (HttpContext c) =>
        {
            var b = await Body(c.Request);
            var email = (string)b["email"];
            if (string.IsNullOrWhiteSpace(email)) return Err(400, "email", "This field is required.");
            if (db["users"].Any(u => string.Equals((string)u["email"], email, StringComparison.OrdinalIgnoreCase)))
                return Err(400, "already_registered", "A user is already registered with this e-mail address.");
            if (string.IsNullOrEmpty((string)b["password1"]) || (string)b["password1"] != (string)b["password2"])
                return Err(400, "non_field_errors", "The two password fields didn't match.");
            var user = db.Add("users", new JObject { ["password"] = (string)b["password1"] });
            Fill(db, user, email);
            user["first_name"] = (string)b["first_name"] ?? email;
            return J(new JObject { ["key"] = db.NewToken(user), ["id"] = user["id"] }, 201);
        });

        api.MapPost("/auth/login", async (HttpContext c) =>
        {
            var b = await Body(c.Request);
            var name = (string)b["email"] ?? (string)b["username"];
            var user = db["users"].FirstOrDefault(u => string.Equals((string)u["email"], name, StringComparison.OrdinalIgnoreCase)
                                                    || (string)u["username"] == name);
            if (user == null || (string)user["password"] != (string)b["password"])
                return Err(400, "non_field_errors", "Unable to log in with provided credentials.");
            return J(new JObject { ["key"] = db.NewToken(user), ["id"] = user["id"] });
        });

        api.MapPost("/auth/logout", (HttpContext c) =>
        {
            var key = c.Request.Headers.Authorization.ToString().Split(' ').Last();
            db.Tokens.Remove(key);
            return J(new JObject { ["detail"] = "Successfully logged out." });
        });

        api.MapPost("/password_reset", async (HttpContext c) =>
        {
            var email = (string)(await Body(c.Request))["email"];
            if (!db["users"].Any(u => string.Equals((string)u["email"], email, StringComparison.OrdinalIgnoreCase)))
                return Err(400, "email", "There is no active user associated with this e-mail address.");
            db.Add("password_resets", new JObject { ["email"] = email, ["created"] = Now() });
            return J(new JObject { ["status"] = "OK" });
        });

        auth.MapGet("/auth/user", (HttpContext c) => J(UserView(db, Me(c))));

        auth.MapPatch("/auth/user", async (HttpContext c) =>
        {
            var u = Me(c);
            var b = await Body(c.Request);
            foreach (var p in b.Properties().Where(p => !Fixed.Contains(p.Name)))
                u[p.Name] = p.Name == "couple_state" ? State(p.Value) : p.Value;
            if (b["couple_detail"] is JObject detail)
            {
                var couple = db.CoupleOf(u);
                if (couple != null)
                    foreach (var p in detail.Properties().Where(p => p.Name != "id" && p.Name != "users"))
                        couple[p.Name] = p.Name == "couple_state" ? State(p.Value) : p.Value;
                var state = couple != null ? couple["couple_state"] : detail.ContainsKey("couple_state") ? State(detail["couple_state"]) : null;
                if (couple != null) foreach (var m in couple["users"]) db.Find("users", (int)m)["couple_state"] = state;
                else if (state != null) u["couple_state"] = state;
            }
            return J(UserView(db, u));
        });

        auth.MapGet("/users/invitation-link", (HttpContext c) =>
            J($"https://app.deeplink.example/?invitation_code={Me(c)["invitation_code"]}"));

        auth.MapGet("/users/dynamic-link", (HttpContext c) =>
            J($"https://app.deeplink.example/?invitation_code={Me(c)["invitation_code"]}&main_page=MapsPage"));

        auth.MapPost("/users/link-couple", async (HttpContext c) =>
        {
            var me = Me(c);
            var b = await Body(c.Request);
            var code = (string)b["invitation_code"];
            var partner = db["users"].FirstOrDefault(u => string.Equals((string)u["invitation_code"], code?.Trim(), StringComparison.OrdinalIgnoreCase));
            if (partner == null || partner == me) return Err(400, "invitation_code", "Invalid invitation code.");
            if (me["couple"].Type != JTokenType.Null || partner["couple"].Type != JTokenType.Null)
                return Err(400, "invitation_code", "This user already has a couple.");
            var state = State(b["couple_state"]);
            var couple = db.Add("couples", new JObject
            {
                ["users"] = new JArray(me["id"], partner["id"]), ["couple_coexistence_type"] = null, ["couple_relationship_time"] = null,
                ["number_of_children"] = 0, ["couple_type"] = 0, ["couple_state"] = state, ["couple_avatar"] = null,
                ["category_to_reinforce"] = null, ["created"] = Now(),
            });
            foreach (var u in new[] { me, partner }) { u["couple"] = couple["id"]; u["couple_state"] = state; }
            return J(new JObject(), 201);
        });

        auth.MapPost("/users/unlink-couple", (HttpContext c) =>
        {
            var couple = db.CoupleOf(Me(c));
            if (couple == null) return Err(400, "couple", "There is no couple to unlink.");
            Unlink(db, couple);
            return J(new JObject());
        });

        auth.MapPost("/unsubscribe-form", async (HttpContext c) =>
        {
            var me = Me(c);
            var form = await Body(c.Request);
            form["email"] = me["email"];
            db.Add("unsubscribe_forms", form);
            if (db.CoupleOf(me) is { } couple) Unlink(db, couple);
            foreach (var k in db.Tokens.Where(t => t.Value == Id(me)).Select(t => t.Key).ToList()) db.Tokens.Remove(k);
            db["users"].Remove(me);
            return J(new JObject(), 201);
        });

        auth.MapGet("/couples/{id:int}", (HttpContext c, int id) =>
            db.CoupleOf(Me(c)) is { } couple && Id(couple) == id ? J(CoupleView(couple)) : J(new JObject { ["detail"] = "Not found." }, 404));

        auth.MapPatch("/couples/{id:int}", (HttpContext c, int id) =>
        {
            var couple = db.Find("couples", id);
            if (couple == null) return J(new JObject { ["detail"] = "Not found." }, 404);
            if (!couple["users"].Any(x => (int)x == Id(Me(c)))) return J(new JObject { ["detail"] = "Not a member." }, 403);
            if (c.Request.HasFormContentType && c.Request.Form.Files["couple_avatar"] is { } f) couple["couple_avatar"] = Save(c, f);
            return J(CoupleView(couple));
        });

        auth.MapPost("/avatars", (HttpContext c) =>
        {
            var f = c.Request.HasFormContentType ? c.Request.Form.Files["image"] : null;
            if (f == null) return Err(400, "image", "No file was submitted.");
            var avatar = db.Add("avatars", new JObject { ["image"] = Save(c, f), ["avatar_type"] = 2, ["user"] = Me(c)["id"] });
            Me(c)["avatar"] = avatar["id"];
            return J(AvatarView(db, Id(avatar)), 201);
        });

        auth.MapPatch("/avatars/{id:int}", (HttpContext c, int id) =>
        {
            var avatar = db.Find("avatars", id);
            if (avatar == null) return J(new JObject { ["detail"] = "Not found." }, 404);
            if ((int?)avatar["user"] != Id(Me(c))) return J(new JObject { ["detail"] = "Not the owner." }, 403);
            if (c.Request.HasFormContentType && c.Request.Form.Files["image"] is { } f) avatar["image"] = Save(c, f);
            return J(AvatarView(db, id));
        });

        auth.MapPost("/devices", async (HttpContext c) =>
        {
            var b = await Body(c.Request);
            var device = db["devices"].FirstOrDefault(d => (string)d["registration_id"] == (string)b["registration_id"])
                         ?? db.Add("devices", new JObject());
            device.Merge(b);
            device["user"] = Me(c)["id"];
            Me(c)["registration_id"] = device["registration_id"];
            return J(device, 201);
        });

        auth.MapPatch("/devices/{rid}", async (HttpContext c, string rid) =>
        {
            var device = db["devices"].FirstOrDefault(d => (string)d["registration_id"] == rid);
            if (device == null) return J(new JObject { ["detail"] = "Not found." }, 404);
            device.Merge(await Body(c.Request));
            device["user"] = Me(c)["id"];
            Me(c)["registration_id"] = device["registration_id"];
            return J(device);
        });

        auth.MapGet("/users-chat-ai/identity", (HttpContext c) =>
            J(ChatView(db["chat_ai"].FirstOrDefault(x => (int)x["user"] == Id(Me(c))))));

        auth.MapGet("/users-chat-ai/{identity}", (HttpContext c, string identity) =>
            db["chat_ai"].FirstOrDefault(x => (int)x["user"] == Id(Me(c)) && (string)x["identity"] == identity) is { } chat
                ? J(ChatView(chat)) : J(new JObject { ["detail"] = "Not found." }, 404));

        auth.MapPost("/users-chat-ai", async (HttpContext c) =>
        {
            var b = await Body(c.Request);
            var chat = db["chat_ai"].FirstOrDefault(x => (int)x["user"] == Id(Me(c))) ?? db.Add("chat_ai", new JObject { ["user"] = Me(c)["id"] });
            chat["identity"] = b["identity"];
            chat["chat_thread_id"] = b["chat_thread_id"];
            return J(ChatView(chat), 201);
        });

        // HubSpot CRM's contact routes (the app reaches them through HUBSPOT_URL).
        app.MapPost("/crm/v3/objects/contacts", async (HttpContext c) =>
        {
            var props = (JObject)(await Body(c.Request))["properties"] ?? new JObject();
            var old = db["hubspot_contacts"].FirstOrDefault(x => (string)x["properties"]["email"] == (string)props["email"]);
            if (old != null)
                return J(new JObject { ["status"] = "error", ["category"] = "CONFLICT", ["message"] = $"Contact already exists. Existing ID: {old["id"]}" }, 409);
            // HubSpot's create response also carries updatedAt, archived and default properties it
            // sets itself, such as createdate and hs_object_id. This stub returns only the
            // properties sent and createdAt, plus whatever the Db adds to the stored record.
            var contact = db.Add("hubspot_contacts", new JObject { ["properties"] = props, ["createdAt"] = Now() });
            return J(contact, 201);
        });

        // HubSpot also accepts an idProperty query, such as email, to address a contact by another
        // unique property. This stub ignores that query and matches only integer ids, so any other
        // id never reaches this handler.
        app.MapPatch("/crm/v3/objects/contacts/{id:int}", async (HttpContext c, int id) =>
        {
            var contact = db.Find("hubspot_contacts", id);
            if (contact == null) return J(new JObject { ["status"] = "error", ["message"] = "Object not found." }, 404);
            ((JObject)contact["properties"]).Merge((await Body(c.Request))["properties"]);
            contact["updatedAt"] = Now();
            return J(contact);
        });
    }

    /// <summary>A couple state as sent by the app; -1 ("no partner") means none.</summary>
    static JToken State(JToken v) => v == null || v.Type == JTokenType.Null || (int)v < 0 ? JValue.CreateNull() : v;

    static void Unlink(Db db, JObject couple)
    {
        foreach (var m in couple["users"]) if (db.Find("users", (int)m) is { } u) u["couple"] = null;
        db["couples"].Remove(couple);
    }

    /// <summary>Gives a user record every field the app reads that it doesn't hold yet.</summary>
    static void Fill(Db db, JObject u, string email)
    {
        var d = new JObject
        {
            ["username"] = email, ["first_name"] = email, ["last_name"] = "", ["email"] = email, ["avatar"] = null,
            ["date_of_birth"] = null, ["country"] = null, ["gender"] = null, ["gender_other_text"] = null, ["couple"] = null,
            ["couple_state"] = null, ["invitation_code"] = NewCode(db), ["feels"] = 0, ["premium_status"] = false,
            ["premium"] = false, ["premium_free"] = false, ["spins_remaining"] = 1, ["is_noa_available"] = false,
            ["last_feels_daily"] = null, ["last_free_roulette_spin"] = null, ["last_free_feel_u_date"] = null,
            ["is_send_notifications"] = false, ["registration_id"] = null, ["language"] = null, ["is_rate_the_app"] = false,
            ["couple_rating"] = null, ["velvivan_discover"] = null, ["velvivan_discover_other_text"] = null,
            ["register_type"] = 0, ["iq_available"] = true, ["date_joined"] = Now(),
        };
        foreach (var p in d.Properties()) if (!u.ContainsKey(p.Name)) u[p.Name] = p.Value;
    }

    static string NewCode(Db db)
    {
        const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        while (true)
        {
            var code = new string(Enumerable.Range(0, 8).Select(_ => chars[Random.Shared.Next(chars.Length)]).ToArray());
            if (!db["users"].Any(u => (string)u["invitation_code"] == code)) return code;
        }
    }

    public static JObject AvatarView(Db db, int? id) =>
        db.Find("avatars", id) is { } a ? new JObject { ["id"] = a["id"], ["image"] = a["image"], ["avatar_type"] = a["avatar_type"] } : null;

    public static JObject CoupleView(JObject couple)
    {
        var v = (JObject)couple.DeepClone();
        v.Remove("users");
        return v;
    }

    static JObject ChatView(JObject chat) =>
        new() { ["identity"] = chat?["identity"], ["chat_thread_id"] = chat?["chat_thread_id"] };

    /// <summary>The UserModel: the record with its avatar, partner (couple_info), couple (couple_detail) and unread count.</summary>
    public static JObject UserView(Db db, JObject u)
    {
        var v = (JObject)u.DeepClone();
        v.Remove("password");
        v["avatar"] = AvatarView(db, (int?)u["avatar"]);
        var couple = db.CoupleOf(u);
        var p = db.Partner(u);
        v["couple_detail"] = couple == null ? null : CoupleView(couple);
        v["couple_info"] = p == null ? null : new JObject
        {
            ["id"] = p["id"], ["first_name"] = p["first_name"], ["last_name"] = p["last_name"], ["email"] = p["email"],
            ["avatar"] = AvatarView(db, (int?)p["avatar"]), ["premium_status"] = p["premium_status"], ["premium"] = p["premium"],
            ["premium_free"] = p["premium_free"], ["date_of_birth"] = p["date_of_birth"],
        };
        v["pending_notifications"] = db["user_in_app_notifications"].Count(n => (int)n["user"] == Id(u) && (bool)n["new"]);
        return v;
    }
}
