using System;
using System.Collections.Generic;
using System.IO;
using Player;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Starts the player's scene as its start command does, on a data folder of its own unless one is given,
    // and runs player commands, returning what the game printed.
    public class Play : IDisposable
    {
        public readonly string Data;
        public readonly Commands Commands;
        private readonly bool _ownData;
        private readonly TextWriter _console = Console.Out;
        private readonly StringWriter _out = new StringWriter();

        public Play(string build = null, string data = null, List<string> installedApps = null, string language = null, string country = null, string newsUrl = null)
        {
            _ownData = data == null;
            Data = data ?? Directory.CreateTempSubdirectory("program-test").FullName;
            Console.SetOut(_out);
            Commands = new Commands(Scene.Build(new Settings { Build = build, DataPath = Data, InstalledApps = installedApps, Language = language, Country = country, NewsUrl = newsUrl }));
        }

        public Scene Scene
        {
            get { return Commands.Scene; }
        }

        // Output printed since the last call.
        public string Output()
        {
            var text = _out.ToString();
            _out.GetStringBuilder().Clear();
            return text;
        }

        public string Run(params string[] lines)
        {
            foreach (var line in lines)
            {
                Commands.Run(line);
            }
            return Output();
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            if (_ownData)
            {
                Directory.Delete(Data, true);
            }
        }
    }
}
