/*
 * The first time the page is shown, it adds the application's more-games prefab as a child,
 * initialises it and repositions its item list, then runs the base navigation.
 */
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.MoreGames;
using Assets.FenvilorLib.Unity3D.Pages;

namespace Assets.Scripts.Pages
{
    public class MoreGamesPage : PageBase
    {
        private UIMoreGames _moreGames;

        public override void OnNavigatedTo(object arg)
        {
            if (_moreGames == null)
            {
                _moreGames = NGUITools.AddChild (gameObject, ApplicationBase.Current.MoreGamesPrefab).GetComponent<UIMoreGames>();
                _moreGames.Init(true);
                _moreGames.ItemsList.OnReposition ();
            }

            base.OnNavigatedTo(arg);
        }
    }
}
