/*
 * Returns to the start page on click, passing the application's LoadTypeBase when LoadTypyDefault
 * is set and this button's own LoadTypy otherwise.
 */
using Assets.FenvilorLib.Unity3D.Application;

namespace Assets.FenvilorLib.Unity3D.Pages {
  public class UIButtonGoHome : UIButtonNavigationBase {
    protected virtual void Update() {
    }

    protected override void OnClick() {
      if (LoadTypyDefault) {
        ApplicationBase.NavigationController.GoToStartPage(ApplicationBase.Current.LoadTypeBase);
      } else {
        ApplicationBase.NavigationController.GoToStartPage(LoadTypy);
      }
    }
  }
}
