/*
 * Builds the app-wide media player and options store in Awake and publishes them both through this
 * class's statics and through the static slots of ApplicationBase and NotificationBase. Start
 * logs, only on the full version's first counted launch, an analytics event saying whether the
 * free edition is installed on the device. The rest drives two visible features: reward fireworks
 * and a full-version promo popup. The promo popup's buttons log analytics events, open the store
 * page or navigate back, and may chain into the all-in-one banner.
 */
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.Media;
using Assets.FenvilorLib.Unity3D.MoreGames;
using Assets.FenvilorLib.Unity3D.NativePlugins;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.Popup;
using Assets.Scripts.Pages.Rewards;
using UnityEngine;

namespace Assets.Scripts
{
    public class Application : Assets.FenvilorLib.Unity3D.Application.ApplicationBase
    {
        public static OptionsProvider AppOptions;
        public static MediaPlayer AppMediaPlayer;

        public GameObject FullVersionImagePopUpPrefab;
        public FireworksManager FireworksManager;

        /// <summary>
        /// Current and the shared player and options are assigned before base.Awake runs, so
        /// anything base.Awake does can already reach them. NotificationBase gets the same options
        /// instance that ApplicationBase holds.
        /// </summary>
        protected override void Awake()
        {
            Current = this;
            AppMediaPlayer = new MediaPlayer(gameObject, "Sounds/", "Sounds/Sound effects/");

            FenvilorLib.Unity3D.Application.ApplicationBase.MediaPlayer = AppMediaPlayer;

            AppOptions = new OptionsProvider();
            FenvilorLib.Unity3D.Application.ApplicationBase.Options = AppOptions;

            FenvilorLib.Unity3D.Popup.NotificationBase.Options = FenvilorLib.Unity3D.Application.ApplicationBase.Options;

            base.Awake();
        }

        protected override void Start()
        {
            base.Start();

            // The check runs only when the stored launch count equals exactly 1, so later launches
            // and the free edition skip it.
            if (IsFullVersion && FenvilorLib.Unity3D.Application.ApplicationBase.Options.LaunchCount == 1)
            {
                INativePlugin nativePlugin = new NativePluginFactory().GetNativePlugin();

                // The list holds a single id, so a count above zero means that free edition is
                // installed.
                var freeVersionLaunched =
                    nativePlugin.CountInstalledApps(new List<string>
                    {
                        AppData.GetFreeVersionId(FenvilorLib.Unity3D.Application.ApplicationBase.Current.ShortName)
                    });
                if (freeVersionLaunched > 0)
                {
                    FlurryAgent.Instance.logEvent("paid_version_from_lite");
                }
                else
                {
                    FlurryAgent.Instance.logEvent("paid_version_not_from_lite");
                }
            }
        }

        public void ShowRewards(bool leaveActivity)
        {
            FireworksManager.PlayFireworks(leaveActivity);
        }

        public void ShowFullVersionPromo(PageBase targetPage)
        {
            FlurryAgent.Instance.logEvent("paid_promo_shown");

            // The popup is built on the target page from the prefab field, which must be assigned
            // for this to work.
            SimpleImagePopUp fullScreenImagePopUp = targetPage.CreateSimpleImagePopUp(FullVersionImagePopUpPrefab);

            TuneYesButtonFullVersionPromo(fullScreenImagePopUp);

            TuneCancelButtonFullVersionPromo(fullScreenImagePopUp);

            // Taking UIPanel.nextUnusedDepth makes the popup draw over panels already in use, and
            // alpha 1 makes it fully visible.
            var panel = fullScreenImagePopUp.GetComponent<UIPanel>();
            panel.depth = UIPanel.nextUnusedDepth;
            panel.alpha = 1f;
        }

        private void TuneYesButtonFullVersionPromo(SimpleImagePopUp fullScreenImagePopUp)
        {
            var yesButton = (fullScreenImagePopUp.YesButton as UIButtonLockable);
            yesButton.UseChildLock = true;
            yesButton.Click += (o, eventArgs) =>
            {
                FlurryAgent.Instance.logEvent("paid_promo_yes_clicked");

                INativePlugin nativePlugin = new NativePluginFactory().GetNativePlugin();
                nativePlugin.ShowOtherApp(AppData.GetFullVersionId());
                // This action is not run now but stored on the base class for later: it goes back
                // one page and then, if ShowGetFullVersionAllInOnePopup is set, shows the
                // all-in-one banner.
                ReturnFromStoreAction = () =>
                {
                    NavigationController.GoBack();

                    if (ShowGetFullVersionAllInOnePopup)
                    {
                        ShowGetFullVersionAllInOneBanner();
                    }
                };
            };
        }

        private void TuneCancelButtonFullVersionPromo(SimpleImagePopUp fullScreenImagePopUp)
        {
            fullScreenImagePopUp.CancelButton.Click += (o, eventArgs) =>
            {
                FlurryAgent.Instance.logEvent("paid_promo_cancel_clicked");
                
                // With the flag set, going back is passed to the banner as its callback rather
                // than done at once. Without it, the popup is left by going back directly.
                if (ShowGetFullVersionAllInOnePopup)
                {
                    ShowGetFullVersionAllInOneBanner(NavigationController.GoBack, true);
                }
                else
                {
                    NavigationController.GoBack();
                }
            };
        }
    }
}
