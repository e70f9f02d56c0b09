using System;
using System.Collections.Generic;
using System.Linq;

namespace Player
{
    // Player settings: `--name value` on the command line, else the environment variable, else the default.
    public class Settings
    {
        public string Build;              // --build / PLAYER_BUILD: key of BuildsRelation.AllBuilds (null: the app's full build)
        public int Width = 1024;          // --screen WxH / PLAYER_SCREEN
        public int Height = 768;
        public string DataPath;           // --data / UNITY_PERSISTENT_DATA_PATH (null: the engine's default)
        public List<string> InstalledApps; // --installed-apps a,b / DEVICE_INSTALLED_APPS (null: the device's default)
        public string Language;           // --language / DEVICE_LANGUAGE (null: "en")
        public string Country;            // --country / DEVICE_COUNTRY (null: "US")
        public string NewsUrl;            // --news-url / PLAYER_NEWS_URL: the news document's address (null: no news)

        public static Settings Read(string[] args)
        {
            var values = new Dictionary<string, string>();
            for (var i = 0; i < args.Length; i++)
            {
                if (!args[i].StartsWith("--") || i + 1 >= args.Length)
                {
                    throw new ArgumentException("usage: Player [--build NAME] [--screen WxH] [--data DIR] [--installed-apps ID,ID] [--language LL] [--country CC] [--news-url URL]");
                }
                values[args[i].Substring(2)] = args[++i];
            }
            Func<string, string, string> get = (name, env) =>
            {
                string value;
                value = values.TryGetValue(name, out value) ? value : Environment.GetEnvironmentVariable(env);
                return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
            };
            var settings = new Settings
            {
                Build = get("build", "PLAYER_BUILD"),
                DataPath = get("data", "UNITY_PERSISTENT_DATA_PATH"),
                Language = get("language", "DEVICE_LANGUAGE"),
                Country = get("country", "DEVICE_COUNTRY"),
                NewsUrl = get("news-url", "PLAYER_NEWS_URL")
            };
            var apps = get("installed-apps", "DEVICE_INSTALLED_APPS");
            if (apps != null)
            {
                settings.InstalledApps = apps.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
            }
            var screen = get("screen", "PLAYER_SCREEN");
            if (!string.IsNullOrEmpty(screen))
            {
                var parts = screen.ToLowerInvariant().Split('x');
                settings.Width = int.Parse(parts[0]);
                settings.Height = int.Parse(parts[1]);
            }
            return settings;
        }
    }
}
