/*
 * Warns a user who opened a lite build that the full version of the same app is installed, and
 * offers to launch it. The NeedShowPopUp getter asks the native plugin whether the full-version id
 * is installed and caches that id in _installedApp. ShowPopUp reads that cached id when the OK
 * button is clicked, so the getter must run and return true before the popup is shown. The popup
 * text comes from public static fields, so other code can replace it before ShowPopUp runs.
 */
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.MoreGames;
using Assets.FenvilorLib.Unity3D.NativePlugins;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.Popup;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.CheckForFull
{
    public class CheckForFullHelper: NotifyHelperBase
    {
        /// <summary>
        /// One native plugin per helper, used both for the install check and for launching the
        /// other app.
        /// </summary>
        private readonly INativePlugin _nativePlugin = new NativePluginFactory().GetNativePlugin();
        /// <summary>
        /// Static, so it is shared by every instance and survives between helpers.
        /// </summary>
        public static readonly List<string>  AppsId = new List<string>();
        /// <summary>
        /// Set only by NeedShowPopUp; it stays null until that getter has found the app installed.
        /// </summary>
        private          string              _installedApp;

        public static string TitleText   = "Warning";
        public static string MessageText = "Are you sure you want to open this lite version and not the full one?";
        public static string OkText      = "Oops, I meant to open the full version instead";
        /// <summary>
        /// The cancel button carries the "Yes" text: confirming that the lite version was meant
        /// leaves through GoBack instead of switching apps.
        /// </summary>
        public static string CanselText  = "Yes";

        public override bool NeedShowPopUp
        {
            get
            {
                // The id is recomputed on each read, and on a miss _installedApp keeps any earlier
                // value.
                var id = AppData.GetFullVersionId();
                if (_nativePlugin.IsAppInstalled(id))
                {
                    _installedApp = id;
                    return true;
                }

                return false;
            }
        }

        public override void Init()
        {
            // Adds the id only while the list is empty, so repeated Init calls never duplicate it.
            if (AppsId.Count == 0)
            {
                AppsId.Add(AppData.GetFullVersionId());
            }
        }

        public override bool ShowPopUp()
        {
            // The popup is created on the currently active page and reports closing through
            // OnPopUpClosedEvent.
            var popup = ApplicationBase.NavigationController.ActivPage().CreatePopUp();
            popup.ClosedEvent += OnPopUpClosedEvent;
            
            popup.SetButtonsCount(2, true);
            popup.Depth = 40;
            popup.SetTitle(TitleText);
            popup.SetMessage(MessageText);
            popup.SetOkButtonLable(OkText);
            popup.SetCancelButtonLable(CanselText);

            var cancelButton = popup.CancelButton.GetComponent<UIButtonSimple>();
            cancelButton.Click += (sender, args) =>
            {
                ApplicationBase.NavigationController.GoBack();
            };
            
            var okButton = popup.OkButton.GetComponent<UIButtonSimple>();
            okButton.Click += (sender, args) =>
            {
                // Empty when NeedShowPopUp was never called or never found the app, so the click
                // only logs.
                if (!string.IsNullOrEmpty(_installedApp))
                {
                    Debug.Log("Run other app:" + _installedApp);
                    _nativePlugin.RunOtherApp(_installedApp);
                }
                else
                {
                    Debug.Log("Can not find full version app.");
                }
            };
            
            // Always reports the popup as shown.
            return true;
        }

        public override void UnloadResoursesIfNotShowed()
        {
        }
    }
}
