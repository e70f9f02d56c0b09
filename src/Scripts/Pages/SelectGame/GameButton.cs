/*
 * Drives a game-selection strip button: when the activity is available (full version or
 * EnableInLite) a click opens its target page, otherwise it shows the locked icon and a click
 * opens the full-version promo over the active page.
 */
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.Strip;

using UnityEngine;

namespace Assets.Scripts.Pages.SelectGame
{
    public class GameButton : StripItem
    {
        public PageBase TargetPage;
        public bool EnableInLite;

        public Texture LockedIcon;

        private void Start()
        {
            var activityEnabled = Application.Current.IsFullVersion || EnableInLite;
            if (!activityEnabled)
            { 
                // The texture not being shown is unloaded in either branch, so only the visible
                // icon stays loaded.
                Resources.UnloadAsset(GetComponent<UITexture>().mainTexture);
                GetComponent<UITexture>().mainTexture = LockedIcon;
            }
            else 
                Resources.UnloadAsset(LockedIcon);

            UIEventListener.Get(BoxCollider.gameObject).onClick += go =>
                                                                   {
                                                                       // activityEnabled is captured once at Start, so a
                                                                       // later change to IsFullVersion does not affect this
                                                                       // button's click.
                                                                       if (activityEnabled)
                                                                       {
                                                                           ApplicationBase.NavigationController.NavitageTo(TargetPage);
                                                                       }
                                                                       else
                                                                       {
                                                                           ((Application)ApplicationBase.Current).ShowFullVersionPromo(ApplicationBase.NavigationController.ActivPage());
                                                                       }
                                                                   };
        }
    }
}
