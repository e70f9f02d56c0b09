/*
 * Sends the navigation controller back a page on click, passing the application's LoadTypeBase
 * when LoadTypyDefault is set and this button's LoadTypy otherwise.
 */
using Assets.FenvilorLib.Unity3D.Application;
namespace Assets.FenvilorLib.Unity3D.Pages {
  public class UIButtonGoBack : UIButtonNavigationBase {
    protected virtual void Update() {
    }

    protected override void OnClick() {
      if (LoadTypyDefault) {
        ApplicationBase.NavigationController.GoBack(ApplicationBase.Current.LoadTypeBase);
      } else {
        ApplicationBase.NavigationController.GoBack(LoadTypy);
      }
    }
  }
}
