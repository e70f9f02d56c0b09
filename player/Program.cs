using System;

namespace Player
{
    // The Unity player's part: reads the settings, builds the scene, runs the commands read from stdin until EOF.
    public static class Program
    {
        public static int Main(string[] args)
        {
            Scene scene;
            try
            {
                scene = Scene.Build(Settings.Read(args));
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                Console.Error.WriteLine("error: " + e.Message);
                return 2;
            }
            var commands = new Commands(scene);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                commands.Run(line);
            }
            return 0;
        }
    }
}
