/*
 * Offers a rate-this-app prompt once the app has been launched more than three times, using the
 * RateUsPrefab image pop-up. Each of its three buttons closes the prompt and records whether it
 * may be shown again. Closing always releases the prefab and unused assets before notifying the
 * base helper.
 */
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.LocalStorage;
using Assets.FenvilorLib.Unity3D.NativePlugins;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.Popup;
using Resources = UnityEngine.Resources;

namespace Assets.FenvilorLib.Unity3D.RateApplication
{
    public class RateThisAppHelper : NotifyHelperBase
    {
        private INativePlugin _nativePlugin;
        /// <summary>
        /// Read once, when the helper is constructed.
        /// </summary>
        private OptionsProviderBase _options = ApplicationBase.Options;
        public override void Init()
        {
            // Init must run before the OK button is pressed, since that handler uses this plugin.
            _nativePlugin = new NativePluginFactory().GetNativePlugin();
        }

        public override bool NeedShowPopUp
        {
            // True from the fourth launch on, for example LaunchCount 4 with the flag unset. Once
            // the flag is true, the prompt is not offered.
            get { return !_options.MbRateWasShowed && _options.LaunchCount > 3; }
        }

        public override bool ShowPopUp()
        {
            // Set before the prompt appears, so a prompt closed without any button press also
            // counts as shown.
            _options.MbRateWasShowed = true;
               var popUp = ApplicationBase.NavigationController.ActivPage()
                .CreateSimpleImagePopUp(ApplicationBase.Current.RateUsPrefab);


            popUp.ClosedEvent += () =>
            {
                
                UnloadResources();
                OnPopUpClosedEvent();
                
            };
            var okButton = (UIButtonLockable)popUp.YesButton;
            okButton.Click +=
                (sender, args) =>
                {
                    _nativePlugin.RateThisApp();
                    ApplicationBase.NavigationController.GoBack();
                    _options.MbRateWasShowed = true;
                };
            // Later clears the flag, so NeedShowPopUp becomes true again on a later check while
            // the launch count stays above three.
            popUp.LaterButton.Click +=
                (sender, args) =>
                {
                    ApplicationBase.NavigationController.GoBack();
                    _options.MbRateWasShowed= false;
                };

           
	        popUp.CancelButton.Click+=(sender, args) =>
	        {
                ApplicationBase.NavigationController.GoBack();
                _options.MbRateWasShowed = true;

            };
            return true;
        }

        public override void UnloadResoursesIfNotShowed()
        {
            UnloadResources();
        }

        private static void UnloadResources()
        {
           // The prefab reference is dropped before UnloadUnusedAssets so that the prefab can be
           // released. This runs both after the prompt closes and when the prompt was never shown.
           ApplicationBase.Current.RateUsPrefab = null;
			Resources.UnloadUnusedAssets();
        }
    }
}
