// Part of the game server stand-in (see Program.cs): not the real server; it answers the client from what it keeps in memory.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static StandInServer.X;

namespace StandInServer
{
    // The photo album (tools/adduserpic.php, /user/photo/list|info, the /userpic/ files), the own avatar image
    // (tools/avatarset.php, the /avatar_big|small/ files) and account deletion (/delete/ on the auth host).
    public partial class World
    {
        // Photos as posted: id, owner, file name ("<2 chars><owner>_<id>.jpg": the client files it under the 2 chars before '_') and bytes.
        readonly List<(int id, int user, string file, byte[] data)> m_photos = new List<(int, int, string, byte[])>();
        int m_photoNext = 1;
        readonly Dictionary<int, byte[]> m_avatars = new Dictionary<int, byte[]>();   // by user id

        void profileHandlers()
        {
            m_handlers["/user/photo/list"] = (c, cmd) =>
            {
                me(c);
                var ids = cmd.A("users.about").Split(',').Select(s => int.TryParse(s, out int v) ? v : 0).Distinct().Where(id => user(id) != null);
                return E("ok", E("users", ids.Select(id => E("user", At("id", id),
                    E("photos", m_photos.Where(p => p.user == id).Reverse().Select(p => E("photo", At("id", p.id))))))));
            };
            m_handlers["/user/photo/info"] = (c, cmd) =>
            {
                me(c);
                var p = m_photos.FirstOrDefault(x => x.id == cmd.I("photos.about"));
                if (p.data == null) throw new Fail(1);
                return E("ok", E("photos", E("photo", At("id", p.id), At("user", p.user), At("title", Enc("Photo " + p.id)), At("file", p.file))));
            };
        }

        public static void mapProfile(WebApplication app, World world)
        {
            app.Map("/tools/adduserpic.php", async (HttpRequest r) =>
            {
                var body = new MemoryStream();
                await r.Body.CopyToAsync(body);
                return Results.Content(world.userpic(r.Query.ContainsKey("DelUserpic"), r.Query["key"].ToString(), r.Query["images"].ToString(), body.ToArray()), "text/xml; charset=utf-8");
            });
            app.MapGet("/userpic/{dir}/{file}", (string file) => world.userpicFile(file) is byte[] b ? Results.Bytes(b, "image/jpeg") : Results.NotFound());
            app.Map("/tools/avatarset.php", async (HttpRequest r) =>
            {
                var body = new MemoryStream();
                await r.Body.CopyToAsync(body);
                return Results.Content(world.avatarSet(r.Query["key"].ToString(), body.ToArray()), "text/xml; charset=utf-8");
            });
            foreach (string size in new[] { "/avatar_big/{dir}/{file}", "/avatar_small/{dir}/{file}" })
                app.MapGet(size, (string file) => world.avatarFile(file) is byte[] b ? Results.Bytes(b, "image/jpeg") : Results.NotFound());
            app.Map("/delete/", (HttpRequest r) => Results.Content(world.deleteAccount(r.Query["key"].ToString()), "text/xml; charset=utf-8"));
        }

        // AddUserpic keeps the posted image and answers its id and file; DelUserpic drops the listed ids of the key's user.
        public string userpic(bool del, string key, string images, byte[] body)
        {
            lock (m_lock)
            {
                User u = byKey(key);
                if (u == null) return E("error", At("code", 1001)).Xml();
                if (del)
                {
                    var ids = images.Split(',').Select(s => int.TryParse(s, out int v) ? v : 0).ToList();
                    return m_photos.RemoveAll(p => p.user == u.m_id && ids.Contains(p.id)) > 0 ? E("ok").Xml() : E("error", At("code", 1)).Xml();
                }
                if (body.Length == 0) return E("error", At("code", 1)).Xml();
                int id = m_photoNext++;
                string file = "up" + u.m_id + "_" + id + ".jpg";
                m_photos.Add((id, u.m_id, file, body));
                return E("ok", At("id", id), At("file", file)).Xml();
            }
        }

        public byte[] userpicFile(string file)
        {
            lock (m_lock) return m_photos.FirstOrDefault(p => p.file == file).data;
        }

        // The posted image becomes the key's user's own avatar (avatar id 0), filed as <id>.jpg.
        public string avatarSet(string key, byte[] body)
        {
            lock (m_lock)
            {
                User u = byKey(key);
                if (u == null || body.Length == 0) return E("error", At("code", u == null ? 1001 : 1)).Xml();
                m_avatars[u.m_id] = body;
                u.m_avatar = 0;
                return E("ok", At("id", u.m_id), At("file", u.m_id.ToString("000000") + ".jpg")).Xml();
            }
        }

        public byte[] avatarFile(string file)
        {
            lock (m_lock) return int.TryParse(Path.GetFileNameWithoutExtension(file), out int id) ? m_avatars.GetValueOrDefault(id) : null;
        }

        // The user of that session key leaves the tables and is forgotten with its photos.
        public string deleteAccount(string key)
        {
            lock (m_lock)
            {
                User u = byKey(key);
                if (u == null) return E("error", At("code", 1001)).Xml();
                leaveLobby(u, true);
                if (u.m_conn != null) u.m_conn.m_user = null;
                u.m_conn = null;
                u.m_key = u.m_sid = u.m_hsh = null;
                m_users.Remove(u);
                m_photos.RemoveAll(p => p.user == u.m_id);
                m_avatars.Remove(u.m_id);
                return E("ok").Xml();
            }
        }
    }
}
