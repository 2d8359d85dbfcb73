// Stand-in for the game's servers, on loopback only: the global list and the locator (HTTP), the session's
// proxy HTTP URL and WebSocket (binary XML packs <pack len seq hsh sgn> with cmd_ctr/cmd_ctp/cmd_cts requests,
// msg_* replies and cmd_stc pushes), and the HTTPS hosts the locator names for cgi, img, ps and auth
// (passremind.php, tracker.php, support.php, promotion.php, v3_payment.php, cgi-bin/payment.cgi, the news XML),
// and an operator console (POST /operator/ban|block|kill|timeout?user=id[&error=code]) that pushes those notices to a user,
// and POST /operator/release?version=v&url=u that makes the locator name a newer client release.
// Users, rooms and tables live in its memory; nothing is fetched from anywhere.
// Usage: dotnet run --project stubs/server -- [--urls http://127.0.0.1:5000] [--https-port 5001]
//        [--write-config <data folder>] [--user <login>:<password>]... [--verbose]
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using static StandInServer.X;

namespace StandInServer
{
    public static class GameServer
    {
        public static int s_pingSeconds = 30;

        // Starts the stand-in: HTTP (global, locator, proxy, socket) on url and HTTPS (the locator's host
        // names) on httpsPort of the same loopback address; port 0 takes a free one. Returns the started app.
        public static WebApplication start(string url = "http://127.0.0.1:0", int httpsPort = 0, bool verbose = false, params string[] users)
        {
            Uri uri = new Uri(url);
            IPAddress ip = uri.Host == "localhost" ? IPAddress.Loopback : IPAddress.Parse(uri.Host.Trim('[', ']'));
            if (!IPAddress.IsLoopback(ip)) throw new ArgumentException("the stand-in binds loopback addresses only: " + url);
            X509Certificate2 cert = certificate();

            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.Services.Configure<HostOptions>(o => o.ShutdownTimeout = TimeSpan.FromSeconds(2));
            builder.WebHost.ConfigureKestrel(k =>
            {
                k.Listen(ip, uri.Port);
                k.Listen(ip, httpsPort, o => o.UseHttps(cert));
            });
            WebApplication app = builder.Build();
            World world = new World();
            foreach (string u in users) world.account(u);
            if (verbose) world.log = s => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + s);
            app.UseWebSockets();
            map(app, world);
            app.StartAsync().GetAwaiter().GetResult();

            world.m_https = new Uri(address(app, "https")).Authority;
            Timer ping = new Timer(_ => world.ping(), null, 1000, 1000);   // pings each socket every s_pingSeconds
            app.Lifetime.ApplicationStopping.Register(() => { ping.Dispose(); world.stop(); });
            return app;
        }

        // The bound address of a scheme, e.g. http://127.0.0.1:41235.
        public static string address(WebApplication app, string scheme = "http")
        {
            return app.Services.GetRequiredService<Microsoft.AspNetCore.Hosting.Server.IServer>().Features.Get<IServerAddressesFeature>()
                .Addresses.First(a => a.StartsWith(scheme + "://")).Replace("[::1]", "127.0.0.1");
        }

        // app.global.config as LGSession.globalConfigLoad reads it: the stand-in's global list and locator.
        public static string globalConfig(string httpBase)
        {
            return E("d", E("gs", E("g", At("u", Enc(httpBase + "/global")))), E("ls", E("l", At("u", Enc(httpBase + "/locator"))))).Xml();
        }

        public static string globalConfig(WebApplication app) { return globalConfig(address(app)); }

        static X509Certificate2 certificate()
        {
            using RSA rsa = RSA.Create(2048);
            var req = new CertificateRequest("CN=127.0.0.1", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var san = new SubjectAlternativeNameBuilder();
            san.AddIpAddress(IPAddress.Loopback);
            san.AddIpAddress(IPAddress.IPv6Loopback);
            san.AddDnsName("localhost");
            req.CertificateExtensions.Add(san.Build());
            req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            using X509Certificate2 c = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            return X509CertificateLoader.LoadPkcs12(c.Export(X509ContentType.Pfx), null);
        }

        static IResult xml(string body) { return Results.Content(body, "text/xml; charset=utf-8"); }

        static async Task<XElement> body(HttpRequest r)
        {
            string s = await new StreamReader(r.Body).ReadToEndAsync();
            try { return XElement.Parse(s); }
            catch (System.Xml.XmlException) { return new XElement("data"); }
        }

        static void map(WebApplication app, World world)
        {
            // The global list names the stand-in again; the locator gives the proxy pair and the host names.
            app.MapGet("/global", (HttpRequest r) => xml(globalConfig(r.Scheme + "://" + r.Host)));
            app.MapPost("/locator", async (HttpRequest r) => xml(world.locator(await body(r), r.Scheme + "://" + r.Host, r.HttpContext.Connection.RemoteIpAddress?.ToString())));
            // The proxy HTTP URL: one command per POST (x-mepscmd* headers repeat what the body says).
            app.MapPost("/proxy", async (HttpRequest r) => xml(world.handle(null, await body(r))?.Xml() ?? E("error", At("code", 1)).Xml()));
            World.mapExternal(app, world);   // the external games' real-time socket (External.cs)
            World.mapProfile(app, world);    // photo album, own avatar and account deletion (Profile.cs)
            app.Map("/sock", async (HttpContext c) =>
            {
                if (!c.WebSockets.IsWebSocketRequest) { c.Response.StatusCode = 400; return; }
                Conn conn = new Conn(await c.WebSockets.AcceptWebSocketAsync());
                world.opened(conn);
                await conn.run(world);
            });
            app.Map("/passremind.php", (HttpRequest r) => xml(world.remind(r.Query["email"].ToString())));
            app.Map("/tracker.php", () => xml(E("ok").Xml()));
            app.Map("/social/push.php", () => xml(E("ok").Xml()));
            app.Map("/support.php", async (HttpRequest r) => xml(world.support(r.Query["cm"].ToString(), r.Query["key"].ToString(), await new StreamReader(r.Body).ReadToEndAsync())));
            app.MapPost("/operator/release", (HttpRequest r) => xml(world.release(r.Query["version"], r.Query["url"])));
            app.MapPost("/operator/{action}", (string action, HttpRequest r) => xml(world.operatorPush(action,
                int.TryParse(r.Query["user"], out int id) ? id : 0, int.TryParse(r.Query["error"], out int error) ? error : 0)));
            app.Map("/auth/index.php", () => xml(E("error", At("code", 1001)).Xml()));   // no social network stands behind it
            app.Map("/promotion.php", async (HttpRequest r) => xml(world.promotion(await body(r))));
            app.Map("/v3_payment.php", async (HttpRequest r) => xml(world.store(await body(r))));
            app.Map("/cgi-bin/payment.cgi", async (HttpRequest r) =>
            {
                if (r.Query.ContainsKey("cm")) return xml(world.store(E("data", E("user", At("cm", r.Query["cm"].ToString()), At("key", r.Query["key"].ToString())))));
                string s = await new StreamReader(r.Body).ReadToEndAsync();
                if (s.TrimStart().StartsWith("{")) return Results.Content("{\"status\":\"unpaid\",\"token\":\"\"}", "application/json");
                try { return xml(world.store(XElement.Parse(s), "info")); }
                catch (System.Xml.XmlException) { return xml(world.store(new XElement("data"))); }
            });
            app.Map("/tools/pay_in.php", () => Results.Text("error: unpaid"));
            app.MapGet("/xml/news/{project}/{file}.xml", (string project, string file) => Results.Text(world.news(file), "text/xml; charset=utf-8"));
            app.MapPost("/node/{handle}", async (string handle, HttpRequest r) => xml(world.slotScript(handle, await body(r))));   // slot scripts (Slots.cs)
        }

        public static int Main(string[] args)
        {
            string url = "http://127.0.0.1:5000", configDir = null;
            int httpsPort = 5001;
            bool verbose = false;
            var users = new System.Collections.Generic.List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--urls" && i + 1 < args.Length) url = args[++i].Split(';')[0];
                else if (args[i] == "--https-port" && i + 1 < args.Length) httpsPort = int.Parse(args[++i]);
                else if (args[i] == "--write-config" && i + 1 < args.Length) configDir = args[++i];
                else if (args[i] == "--verbose") verbose = true;
                else if (args[i] == "--user" && i + 1 < args.Length) users.Add(args[++i]);
                else if (int.TryParse(args[i], out int port)) url = "http://127.0.0.1:" + port;
            }
            WebApplication app = start(url, httpsPort, verbose, users.ToArray());
            string config = globalConfig(app);
            Console.WriteLine("game server stand-in on " + address(app) + " and " + address(app, "https"));
            Console.WriteLine("app.global.config: " + config);
            if (configDir != null)
            {
                Directory.CreateDirectory(configDir);
                File.WriteAllText(Path.Combine(configDir, "app.global.config"), config);
                Console.WriteLine("written to " + Path.Combine(configDir, "app.global.config"));
            }
            app.WaitForShutdown();
            return 0;
        }
    }

    public partial class World
    {
        public string m_https = "127.0.0.1";
        public string m_release, m_releaseUrl;   // the newest client version the operator released and where it is; none: the client's own

        // POST /operator/release?version=&url=: the locator then names that version; no version withdraws it.
        public string release(string version, string url)
        {
            lock (m_lock) { m_release = string.IsNullOrEmpty(version) ? null : version; m_releaseUrl = url; }
            return E("ok").Xml();
        }

        // The locator's <ok>: the client as seen, the proxy HTTP/socket pair on this address, the HTTPS host names.
        public string locator(XElement data, string httpBase, string ip)
        {
            string ws = "ws" + httpBase.Substring(4);
            return E("ok",
                E("client", At("version", data.A("client.version")), At("ip", ip ?? "127.0.0.1"), At("country", 0), At("city", 0), At("language", 0),
                    At("geo", "1"), At("gui", data.A("client.interface"))),
                E("config",
                    E("show", At("announce", "no"), At("emergency", "no")),
                    m_release != null ? E("version", At("v", m_release), At("content", m_releaseUrl ?? "")) : null,
                    E("connect", E("proxy", At("cgi", httpBase + "/proxy"), At("sock", ws + "/sock"))),
                    E("urls", At("auth", m_https), At("cgi", m_https), At("img", m_https), At("ps", m_https), At("single", m_https), At("nodejs", m_https + "/node/")),
                    E("tracker", E("lg", At("enable", "0"), At("url", httpBase + "/tracker.php"))),
                    E("support", E("path", At("send_email", httpBase + "/support.php"), At("send_problem", httpBase + "/support.php?cm=problem&key="),
                        At("send_log", httpBase + "/support.php?cm=log&key="), At("chat_ban", httpBase + "/support.php")),
                        E("email", At("bug_report", "support@localhost"), At("from_default", "player@localhost"), At("bug_report_cc", ""))))).Xml();
        }
    }
}
