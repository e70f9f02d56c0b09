/*
 * Checks the start-up popups across repeated starts that share one temporary data folder, so
 * counters and the saved first-launch date carry from one start to the next. Start opens a Play on
 * that folder with a comma-separated list of installed apps and returns the start-up output
 * together with the output of the commands, while Starts repeats bare starts. Queue builds a
 * NotifyManager from chosen sources so that activation, subscription and news can be shown
 * directly. Dispose resets the news singleton and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.CreditMessage;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.Popup;
using Assets.FenvilorLib.Unity3D.PromoCode;
using Boomlagoon.JSON;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The start-up queue, promotions and news through the player's scene; activation, subscription and the queue's
    // rules through a NotifyManager, as a caller would.
    public class PopupsTests : IDisposable
    {
        /// <summary>
        /// Package names used as installed apps and as expected store targets.
        /// </summary>
        private const string Reading = "com.example.reading", Letters = "com.example.letters", AllInOne = "com.example.allinone";
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own folder.
        /// </summary>
        private readonly string _data = Directory.CreateTempSubdirectory("program-test").FullName;

        public void Dispose()
        {
            // The news singleton outlives the Play sessions, so it is reset before the next test.
            ResetNews();
            Directory.Delete(_data, true);
        }

        // The news singleton as a new process has it.
        private static void ResetNews()
        {
            NewsHelper.Instance.Notification = null;
            NewsHelper.Instance.IsFetched = NewsHelper.Instance.IsShowed = false;
        }

        private static string TestData([CallerFilePath] string file = "")
        {
            // CallerFilePath supplies this source file's path, so test data is read from the Data
            // folder beside it.
            return Path.Combine(Path.GetDirectoryName(file), "Data");
        }

        // One start on the shared data folder, apps installed (comma list): runs the commands, returns the output.
        private string Start(string build, string apps, params string[] commands)
        {
            // A null apps list stays null, which means no installed apps.
            using (var play = new Play(build, _data, apps == null ? null : apps.Split(',').ToList()))
            {
                // Output() comes first so that popups opened during start-up are included.
                return play.Output() + play.Run(commands);
            }
        }

        private void Starts(string build, int count)
        {
            for (var i = 0; i < count; i++)
            {
                Start(build, null);
            }
        }

        private static NotifyManager Queue(params NotifyHelperBase[] sources)
        {
            var queue = new NotifyManager();
            queue.Notifies.AddRange(sources);
            // Init runs only after the sources have been added.
            queue.Init();
            return queue;
        }

        private static JSONObject Json(string text)
        {
            // Single quotes become double quotes so JSON can be written inside C# strings; any
            // apostrophe in the text is converted too.
            return JSONObject.Parse(text.Replace('\'', '"'));
        }

        // Moves the saved first launch two days back, as a user editing options.json would.
        private void AgeFirstLaunch()
        {
            // options.json exists only after at least one start, so each test calls Start before
            // this.
            var path = Path.Combine(_data, "options.json");
            var options = JsonNode.Parse(File.ReadAllText(path));
            // Sets the "value" of FirstLaunch to two days ago; ToJsonString writes the DateTime as
            // an ISO string.
            options["FirstLaunch"]["value"] = DateTime.Now.AddDays(-2);
            File.WriteAllText(path, options.ToJsonString());
        }

        [Fact]
        public void RatePromptOpensFromTheFourthStartAndYesRatesForGood()
        {
            // The first three starts show no popup.
            for (var i = 0; i < 3; i++)
            {
                Assert.DoesNotContain("popup:", Start(null, null, "wait 1"));
            }
            using (var play = new Play(data: _data))
            {
                // A plain click on the child-locked Yes does not rate; only the 3-second hold
                // does.
                var output = play.Output() + play.Run("wait 1", "click YesButton");
                Assert.Contains("popup: RateUsPopUp", output);
                Assert.DoesNotContain("device:", output);
                Assert.Contains("device: RateThisApp", play.Run("hold YesButton 3"));
            }
            // After rating, the next start asks nothing.
            Assert.DoesNotContain("popup:", Start(null, null, "wait 1"));
        }

        [Fact]
        public void RatePromptLaterAsksAgainNextStartCancelStopsIt()
        {
            Starts(null, 3);
            // Later on the fourth start asks again on the fifth, and Cancel on the fifth leaves
            // the sixth start without a prompt.
            Assert.Contains("popup: RateUsPopUp", Start(null, null, "wait 1", "click LaterButton", "wait 1"));
            Assert.Contains("popup: RateUsPopUp", Start(null, null, "wait 1", "click CancelButton", "wait 1"));
            Assert.DoesNotContain("popup:", Start(null, null, "wait 1"));
        }

        [Fact]
        public void CreditOfferADayAfterFirstLaunchYesOpensAllInOneStorePage()
        {
            // On the first day the credit offer is not shown; after the first launch is moved two
            // days back it is.
            Assert.DoesNotContain("popup:", Start(null, Reading, "wait 1"));
            AgeFirstLaunch();
            var output = Start(null, Reading, "wait 1", "show Foreground", "hold YesButton 3", "wait 1");
            Assert.Contains("popup: CreditPopUp", output);
            Assert.Contains("Foreground: sprite 299_this", output);
            Assert.Contains("flurry: aio_credit_promo_shown_2", output);
            Assert.Contains("flurry: AIO_credit_popup_go_tapped", output);
            Assert.Contains("device: ShowOtherApp " + AllInOne, output);
        }

        [Fact]
        public void CreditSpriteByBuildAndAppCountStopsAfterTwoInFullNoneWithAllInOne()
        {
            Start("lite", null);
            AgeFirstLaunch();
            // Lite with two of the other apps installed uses the 599_other sprite.
            Assert.Contains("sprite 599_other", Start("lite", Reading + ",com.example.numbers", "wait 1", "show Foreground", "click CancelButton"));
            Assert.Contains("popup: CreditPopUp", Start(null, Reading, "wait 1", "click CancelButton", "wait 1"));
            // In the full build the offer is not shown while AllInOne is installed, and it stops
            // after being shown twice.
            Assert.DoesNotContain("CreditPopUp", Start(null, Reading + "," + AllInOne, "wait 1"));
            Assert.Contains("popup: CreditPopUp", Start(null, Reading, "wait 1", "click CancelButton", "wait 1"));
            Assert.DoesNotContain("CreditPopUp", Start(null, Reading, "wait 1"));
        }

        [Fact]
        public void LiteWithFullInstalledWarnsOkRunsFullCancelCloses()
        {
            // Lite with the full letters app installed shows a warning whose OK runs that app;
            // Cancel closes it.
            var output = Start("lite", Letters, "wait 1", "show Title", "click OkButton", "click CancelButton", "wait 1", "show TextPopUp");
            Assert.Contains("text \"Warning\"", output);
            Assert.Contains("device: RunOtherApp " + Letters, output);
            Assert.Contains("error: no object TextPopUp", output);
        }

        [Fact]
        public void AppQueueShowsTheWarningThenOnlyTheHighestOptionalOffer()
        {
            Starts("lite", 3);
            AgeFirstLaunch();
            var output = Start("lite", Letters, "wait 1", "click CancelButton", "wait 2", "click CancelButton", "wait 2");
            // Only the popup lines are kept: the warning comes first and the credit popup last,
            // and the rate prompt, although due on this fourth start, is not among them.
            Assert.Matches("popup: TextPopUp\\s+popup: CreditPopUp\\s*$", string.Join("\n", output.Split('\n').Where(l => l.StartsWith("popup:"))));
        }

        [Fact]
        public void EscapeAtStartPageOffersAPromotionYesOpensItsStorePage()
        {
            // Escape on the start page offers the reading promotion; after Yes opens its lite
            // store page, the output ends with quit.
            var output = Start(null, null, "wait 1", "key escape", "wait 1", "show Message", "hold YesButton 3");
            Assert.Contains("Message: texture Promotion/reading", output);
            Assert.Contains("device: ShowOtherApp com.example.reading.lite", output);
            Assert.EndsWith("quit\n", output);
        }

        [Fact]
        public void PromotionSkipsInstalledLaterKeepsCancelMarksNoneLeftQuits()
        {
            // Reading and the lite AllInOne are installed, so the promotion starts at numbers.
            var apps = Reading + "," + AllInOne + ".lite";
            Assert.Contains("texture Promotion/numbers", Start(null, apps, "wait 1", "key escape", "wait 1", "show Message", "click LaterButton"));
            // Later keeps numbers for the next escape, Cancel marks it, and the third escape has
            // no promotion left and quits at once.
            Assert.Contains("texture Promotion/numbers", Start(null, apps, "wait 1", "key escape", "wait 1", "show Message", "click CancelButton"));
            var output = Start(null, apps, "wait 1", "key escape", "wait 1");
            Assert.DoesNotContain("popup:", output);
            Assert.EndsWith("quit\n", output);
        }

        [Fact]
        public void TextNewsFromItsAddressShowsOnceThroughTheStartUpQueueAndOkOpensItsUrl()
        {
            var path = Path.Combine(_data, "news.json");
            File.WriteAllText(path, ("{'id':'n1','type':'text','data':{'title':'News','text':'New game',"
                + "'ok_button':{'text':'Open','action':'https://example.com/news'},'cancel_button':{'text':'Close'}}}").Replace('\'', '"'));
            // The news file is passed to the scene as a file URI.
            var url = new Uri(path).AbsoluteUri;
            using (var play = new Play(data: _data, newsUrl: url))
            {
                // The touch at 512 434 lands on the play button under the popup, as the rate
                // prompt test shows, and must not open the select-game page.
                var output = play.Run("wait 1", "show Title", "touch down 512 434", "touch up 512 434", "hold OkButton 3", "wait 1");
                Assert.Contains("popup: TextPopUp", output);
                Assert.DoesNotContain("page: SelectGamePage", output);
                Assert.Contains("text \"News\"", output);
                Assert.Contains("url: https://example.com/news", output);
            }
            // With the singleton reset as in a new process, the second start on the same folder no
            // longer shows this news.
            ResetNews();
            using (var play = new Play(data: _data, newsUrl: url))
            {
                Assert.DoesNotContain("popup:", play.Run("wait 1"));
            }
        }

        [Fact]
        public void RatePromptKeepsATouchOnThePlayButtonUnderItOffThePage()
        {
            Starts(null, 3);
            var output = Start(null, null, "wait 1", "touch down 512 434", "touch up 512 434", "wait 1");
            Assert.Contains("popup: RateUsPopUp", output);
            Assert.DoesNotContain("page: SelectGamePage", output);
        }

        [Fact]
        public void ImageNewsIsFetchedFromItsUrlAndItsButtonsLogAndClose()
        {
            using (var play = new Play(data: _data))
            {
                var url = new Uri(Path.Combine(TestData(), "news.png")).AbsoluteUri;
                var news = new ImageNotification(Json("{'id':'n2','type':'image','data':{'prefix':'promo',"
                    + "'free_package':'com.example.numbers.lite','paid_package':'com.example.numbers','background':'" + url + "'}}"));
                NewsHelper.Instance.Notification = news;
                NewsHelper.Instance.FetchBackgroundImage(news, ApplicationBase.Current);
                var queue = Queue(NewsHelper.Instance);
                // Polls up to 500 times, sleeping 10 ms and advancing the game 0.1 seconds each
                // time, until the background image is fetched.
                for (var i = 0; i < 500 && !NewsHelper.Instance.IsFetched; i++)
                {
                    System.Threading.Thread.Sleep(10);
                    play.Run("wait 0.1");
                }
                queue.ShowPopUps();
                var output = play.Run("wait 1", "show Message", "click LaterButton", "wait 1");
                Assert.Contains("Message: texture " + url, output);
                Assert.Contains("flurry: promo 'Remind Later' button was tapped", output);
                // The same notification is shown again on the active page for each of its buttons.
                news.Show(ApplicationBase.NavigationController.ActivPage());
                output = play.Run("wait 1", "click CancelButton", "wait 1");
                Assert.Contains("flurry: promo 'No, Thanks' button was tapped", output);
                news.Show(ApplicationBase.NavigationController.ActivPage());
                output = play.Run("wait 1", "hold YesButton 3", "wait 1", "show ImagePopUp");
                Assert.Contains("device: ShowOtherApp com.example.numbers.lite", output);
                Assert.Contains("error: no object ImagePopUp", output);
            }
        }

        [Fact]
        public void ActivationPromptRefusesAWrongCodeAndAnExpiredOne()
        {
            using (var play = new Play(data: _data))
            {
                var resources = Engine.ResourcesPath;
                // The resources path points to test data only while the helper is built, and is
                // then restored for the rest of the scene.
                Engine.ResourcesPath = TestData();
                var helper = new ActivationHelper();
                Engine.ResourcesPath = resources;
                Queue(helper).ShowPopUps();
                play.Run("wait 1", "key escape", "wait 1");
                // Escape under the activation prompt is ignored, and escape navigation stays off.
                Assert.False(ApplicationBase.Current.BackNavigationByEscape);
                var prompt = play.Commands.Find("InputPopUp").GetComponent<InputPopUp>();
                // OK stays disabled while the input is empty.
                Assert.False(prompt.OkButton.GetComponent<BoxCollider>().enabled);
                prompt.Input.value = "WRONG-CODE";
                Assert.Contains("text \"Invalid activation code\"", play.Run("wait 1", "click OkButton", "wait 1", "show Title"));
                play.Run("click OkButton", "wait 1");
                // OK on the error popup closes it, leaving the prompt for a second code.
                Assert.Null(play.Commands.Find("TextPopUp"));
                prompt.Input.value = "expired-test-code";
                Assert.Contains("text \"Activation code has expired\"", play.Run("click OkButton", "wait 1", "show Title"));
                // Neither code activates the app.
                Assert.False(ApplicationBase.Options.IsActivated);
            }
        }

        [Fact]
        public void SubscriptionCheckAsksTheDevice()
        {
            using (var play = new Play(data: _data))
            {
                Queue(new SubscriptionHelper()).ShowPopUps();
                // ShowPopUps asks the device at once, so the call appears in the output without
                // running any command.
                Assert.Contains("device: CheckSubscriptionStatus", play.Output());
            }
        }
    }
}
