/*
 * Promotes the all-in-one app to users who already own full versions of other apps in the catalog.
 * Init counts the installed full versions for the current build (skipping a fixed ignore list) and
 * checks whether the all-in-one app is installed. NeedShowPopUp gates the popup on those results,
 * an options flag and 24 hours since first launch. ShowPopUp picks an image sprite from the
 * owned-app count and the build type, and DrawPopUp wires the buttons. Each display updates the
 * options that decide whether the popup may appear again, and every close releases the popup
 * prefab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.MoreGames;
using Assets.FenvilorLib.Unity3D.NativePlugins;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.Popup;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.CreditMessage
{
    public class CreditPopupHelper: NotifyHelperBase
    {
        private readonly INativePlugin _nativePlugin = new NativePluginFactory().GetNativePlugin();
        private uint   _fullInstalledAppsCount;
        private bool   _allInOneInstalled;

        public override void Init()
        {
            AppData[] appsToCheck = AppData.GetAllApps();
            // Selects the store slot of the full build related to the running build, used to find
            // each app's full-version id.
            BuildsRelation currentBuildRelation = BuildsRelation.AllBuilds[ApplicationBase.Current.BuildName];
            
            List<string> ignoreApps = new List<string>
            {
                "shapesandcolors",
                "professions",
                "rescueroby",
                "allInOne"
            };
            
            // Only apps published in that full-build store are counted, and the ignore list is
            // matched on ShortName.
            List<AppData> appsNeedToCheck = appsToCheck.Where( app => app.StoreDatas.ContainsKey( currentBuildRelation.Full ) )
                .ToList();
            appsNeedToCheck.RemoveAll( app => ignoreApps.Contains( app.ShortName ) );
            
            List<string> checkAppsId = appsNeedToCheck.Select( app => app.StoreDatas[ currentBuildRelation.Full ].Id ).ToList();
            _fullInstalledAppsCount = _nativePlugin.CountInstalledApps( checkAppsId );

            _allInOneInstalled = _nativePlugin.IsAppInstalled( AppData.GetFullVersionId( "allInOne" ) );

            Debug.Log( string.Format( "CreditPopupHelper.Init: Application is installed already (count:{0})",
                                       _fullInstalledAppsCount ) );
        }

        public override bool ShowPopUp()
        {
            // With no owned full apps, the prefab is released and no popup is shown.
            if (_fullInstalledAppsCount <= 0)
            {
                UnloadResources();
                return false;
            }

            // The code names a foreground sprite: for example, 3 owned apps in a full build give
            // "599_this", and 1 owned app in a lite build gives "299_other".
            string textCode = string.Format("{0}_{1}", GetCreditCost(), GetAppFullFreeContex());
            DrawPopUp(textCode);

            // Tag "1" marks two or more owned apps and "2" marks exactly one.
            string analiticTag = _fullInstalledAppsCount >= 2 ? "1" : "2";
            FlurryAgent.Instance.logEvent("aio_credit_promo_shown_" + analiticTag);

            return true;
        }

        private string GetAppFullFreeContex()
        {
            return ApplicationBase.Current.IsFullVersion ? "this" : "other";
        }

        private string GetCreditCost()
        {
            return _fullInstalledAppsCount >= 2 ? "599" : "299";
        }

        public override bool NeedShowPopUp
        {
            get
            {
                // All four must hold: all-in-one not installed, at least one full app owned, the
                // show-next-time flag set, and more than 24 hours since first launch.
                return !_allInOneInstalled &&
                       _fullInstalledAppsCount >= 1 &&
                       ApplicationBase.Options.CreditPopupShowNextTime &&
                       (DateTime.Now - ApplicationBase.Options.FirstLaunch) > TimeSpan.FromHours( 24 );
            }
        }

        public override void UnloadResoursesIfNotShowed()
        {
            UnloadResources();
        }

        private static void UnloadResources()
        {
            // Drops the prefab reference so that UnloadUnusedAssets can free it.
            ApplicationBase.Current.CreditPopupPrefab = null;
            Resources.UnloadUnusedAssets();
        }

        
        private void DrawPopUp(string textCode)
        {
            FlurryAgent.Instance.logEvent("AIO_credit_popup_shown");

            // Runs when the popup is shown, not when it closes, so the show count rises on every
            // display; a later Yes tap then clears the flag.
            SetShowNextTimeForCloseOrBack();

            SimpleImagePopUp popup = ApplicationBase.NavigationController.ActivPage().CreateSimpleImagePopUp(ApplicationBase.Current.CreditPopupPrefab);
            (popup.Foreground as UISprite).spriteName = textCode;
            // The prefab is released on every close, whichever button caused it.
            popup.ClosedEvent += () =>
            {
                OnPopUpClosedEvent();
                UnloadResources();
            };

            UIButtonLockable yesButton = (UIButtonLockable)popup.YesButton;
            // The Yes button opens a store page, so it goes through the child lock.
            yesButton.UseChildLock = true;
            yesButton.Click += ( sender, args ) =>
            {
                FlurryAgent.Instance.logEvent("AIO_credit_popup_go_tapped");

                SetShowNextTimeForOk();

                var nativePlugin = new NativePluginFactory().GetNativePlugin();
                // Opens the all-in-one app's store entry, then leaves the popup.
                nativePlugin.ShowOtherApp( AppData.GetFullVersionId( "allInOne") );
                ApplicationBase.NavigationController.GoBack();
            };


            popup.CancelButton.Click += ( sender, args ) =>
            {
                ApplicationBase.NavigationController.GoBack();
            };
        }


        private void SetShowNextTimeForOk()
        {
            // After a Yes tap, the popup is not offered again.
            ApplicationBase.Options.CreditPopupShowNextTime = false;
        }

        private void SetShowNextTimeForCloseOrBack()
        {
            // Full builds show the popup at most twice: the count goes 0 to 1 (show again), then 1
            // to 2 (stop). Lite builds keep it enabled.
            if (ApplicationBase.Current.IsFullVersion)
            {
                ApplicationBase.Options.CreditPopupShowCount++;
                ApplicationBase.Options.CreditPopupShowNextTime = ApplicationBase.Options.CreditPopupShowCount < 2;
            }
            else
            {
                ApplicationBase.Options.CreditPopupShowNextTime = true;
            }
        }
    }
}
