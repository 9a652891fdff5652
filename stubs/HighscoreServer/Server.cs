// Stand-in for the game's highscore server, not the real one: it keeps the tables in memory and answers
// the JSON requests the game posts to request.php. It listens on 127.0.0.1 at the port given on its
// command line; the game reaches it through http_proxy=http://127.0.0.1:PORT.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace HighscoreServer
{
    public class Server
    {
        private class Entry
        {
            public string Name;
            public int Score;
            public int Seconds;
        }

        private Dictionary<string, List<Entry>> tables = new Dictionary<string, List<Entry>>();
        private WebApplication app;

        public static void Main(string[] args)
        {
            Server server = new Server();
            server.Start(int.Parse(args[0]));
            Console.WriteLine("Highscore stand-in listening on 127.0.0.1:" + args[0]);
            server.app.WaitForShutdown();
        }

        public void Start(int port)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            app = builder.Build();
            app.Urls.Add("http://127.0.0.1:" + port);
            app.MapPost("/request.php", answer);
            app.StartAsync().Wait();
        }

        public void Stop()
        {
            app.StopAsync().Wait();
        }

        private async Task answer(HttpContext context)
        {
            Dictionary<string, string> request = await JsonSerializer.DeserializeAsync<Dictionary<string, string>>(context.Request.Body);
            Dictionary<string, string> result;
            lock (tables)
                result = handle(request);
            await context.Response.WriteAsJsonAsync(result);
        }

        private Dictionary<string, string> handle(Dictionary<string, string> request)
        {
            string function;
            request.TryGetValue("function", out function);
            switch (function)
            {
                case "requesthighscores":
                {
                    IEnumerable<Entry> best = table(request).OrderByDescending(e => e.Score).Take(int.Parse(request["limit"]));
                    string data = string.Join(";", best.Select(e => e.Name + "," + e.Score + "," + e.Seconds));
                    return new Dictionary<string, string> { { "success", "1" }, { "data", data } };
                }
                case "sethighscore":
                {
                    table(request).Add(new Entry { Name = request["name"], Score = int.Parse(request["score"]), Seconds = int.Parse(request["time"]) });
                    return new Dictionary<string, string> { { "success", "1" } };
                }
                default:
                    return new Dictionary<string, string> { { "success", "0" }, { "error_code", "unknown function" } };
            }
        }

        private List<Entry> table(Dictionary<string, string> request)
        {
            string key = request["gamemode"] + "," + request["levelid"];
            if (!tables.ContainsKey(key))
                tables[key] = new List<Entry>();
            return tables[key];
        }
    }
}
