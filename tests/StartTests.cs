/*
 * Starts the program twice on one temporary data folder and checks each time that the start menu
 * page with its music button appears. It also checks that the saved launch count equals the launch
 * number, so the count carries over between runs.
 */
using System.IO;
using Assets.FenvilorLib.Unity3D.Application;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void EachStartShowsTheStartPageAndCountsTheLaunch()
        {
            var data = Directory.CreateTempSubdirectory("program-test").FullName;
            try
            {
                for (var launch = 1; launch <= 2; launch++)
                {
                    using (var play = new Play(data: data))
                    {
                        var output = play.Output() + play.Run("wait 2", "show StartMenuPage");
                        Assert.Contains("page: StartMenuPage", output);
                        Assert.Contains("MusicButton", output);
                        Assert.Equal(launch, ApplicationBase.Options.LaunchCount);
                    }
                }
            }
            finally
            {
                // Recursive delete runs even when an assert above fails.
                Directory.Delete(data, true);
            }
        }
    }
}
