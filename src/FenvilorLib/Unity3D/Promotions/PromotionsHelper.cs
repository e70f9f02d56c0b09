/*
 * Picks one of the current app's promoted apps that has neither version installed and has not been
 * marked as shown, and shows it as an image pop-up on the given page. When nothing qualifies, it
 * navigates back instead. Every button of the promotion pop-up ends by quitting the application.
 * Only Yes and Cancel mark the promo as shown, so after Later the same promo stays eligible.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.MoreGames;
using Assets.FenvilorLib.Unity3D.NativePlugins;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.Popup;
using UnityEngine;
using Application = UnityEngine.Application;

namespace Assets.FenvilorLib.Unity3D.Promotions
{
    public class PromotionsHelper
    {
        private const string PromosImagesPath = "Promotion/";

        public PromotionsHelper()
        {

        }

        public void PreparePromotion(PageBase pageBase)
        {
            // The order of Promos decides which promotion is shown: the first eligible one wins.
            var shortNames = ApplicationBase.Current.Promos;

            
			var builds = BuildsRelation.AllBuilds[ApplicationBase.Current.BuildName];
			var fullBuildName = builds.Full;
			var liteBuildName = builds.Free;

            var fullIds = GetIds(shortNames, fullBuildName);
            var liteIds = GetIds(shortNames, liteBuildName);

            var promosIds = new List<string>(fullIds.Values);
            promosIds.AddRange(liteIds.Values);

            var native = new NativePluginFactory().GetNativePlugin();

            // A promo is kept only when the native plugin counts zero installed apps among its
            // free and full version ids.
            var promos = shortNames.Where(promo =>
            {
                var fullId = AppData.GetFullVersionId(promo);
                var freeId = AppData.GetFreeVersionId(promo);
                return native.CountInstalledApps(new List<string> { freeId, fullId }) == 0;
            }).ToList();

            foreach (var promo in promos)
            {
				// Promos already marked as shown are skipped. The method returns after showing the
				// first remaining one, so at most one pop-up opens per call.
				if(ApplicationBase.Options.IsPromoShown(promo)) continue;
                
				ShowPromotion(pageBase, promo, fullBuildName, liteBuildName);
                return;
			}

            // Reached only when every promo is installed or already marked as shown.
            ApplicationBase.NavigationController.GoBack();
        }

        private void ShowPromotion(PageBase pageBase, string promo, string fullBuildName, string liteBuildName)
        {
            // The free build's store data is preferred, with the full build's used when the free
            // build has none. A non-empty RedirectId replaces the store id of the app to open.
            var data = AppData.GetAppBuildData(promo, liteBuildName) ?? AppData.GetAppBuildData(promo, fullBuildName);
            var promoId = !string.IsNullOrEmpty(data.RedirectId) ? data.RedirectId : data.Id;

            var popUp = pageBase.CreateImagePopUp();
            popUp.MarginPercent = 5;
            var resourcePath = PromosImagesPath + promo;
            // The image is loaded from Resources under "Promotion/" plus the promo's short name,
            // for example "Promotion/abc" for a promo named abc.
            var texture = (Texture2D)Resources.Load(resourcePath);
            popUp.Init(texture, 3);
            var yesButton = popUp.YesButton.AddComponent<UIButtonLockable>();
            yesButton.UseChildLock = true;
            yesButton.ShowBanner = true;
            yesButton.Click += (sender, args) =>
            {
				// Marked before the other app is opened, so PreparePromotion skips this promo on
				// later calls even though the app quits right after.
				ApplicationBase.Options.MarkPromoAsShown(promo);
                new NativePluginFactory().GetNativePlugin().ShowOtherApp(promoId);
                Debug.Log("quit");
//       When download is started - Quit
//       Close everything            
UnityEngine.Application.Quit();
            };
            var laterButton = popUp.LaterButton.AddComponent<UIButtonSimple>();
            // Later quits without marking, so this promo remains eligible.
            laterButton.Click += (sender, args) => 
            {
                Debug.Log("quit");
                UnityEngine.Application.Quit();
            };
            var cancelButton = popUp.CancelButton.AddComponent<UIButtonSimple>();
            cancelButton.Click += (sender, args) =>
            {
				ApplicationBase.Options.MarkPromoAsShown(promo);
                Debug.Log("quit");
                UnityEngine.Application.Quit();
            };
        }



        private static Dictionary<string, string> GetIds(IEnumerable<string> shortNames, string buildName)
        {
            // Maps each short name to its store id for buildName. Names with no matching game, or
            // whose game has no entry for that build, are left out, and a short name listed twice
            // makes Add throw.
            var allGames = AppData.GetAllApps();

            var res = new Dictionary<string, string>();

            foreach (var shortName in shortNames)
            {
                var game = allGames.FirstOrDefault(a => a.ShortName == shortName);
                if (game != null && game.StoreDatas.ContainsKey(buildName))
                {
                    res.Add(shortName, game.StoreDatas[buildName].Id);
                }
            }

            return res;
        }
    }   
}
