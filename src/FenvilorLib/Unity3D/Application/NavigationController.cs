/*
 * Keeps the stack of shown pages; the last one is active, the first is the root. GoBack closes the
 * active page's topmost pop-up if it has one, else returns to the previous page; at the root it
 * hands over to ApplicationBase. Only the active page's GameObject is active.
 */
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.Pages;

namespace Assets.FenvilorLib.Unity3D.Application {
  public class NavigationController {
    private readonly List<PageBase> _pages = new List<PageBase>();

    public PageBase ActivPage() {
      return _pages.Count > 0 ? _pages[_pages.Count - 1] : null;
    }

    public void NavitageTo(PageBase page) {
      NavitageTo(page, ApplicationBase.LoadPage.Default);
    }

    public void NavitageTo(PageBase page, ApplicationBase.LoadPage loadType) {
      var activePage = ActivPage();
      if (page == activePage) {
        return;
      }
      if (activePage != null) {
        activePage.Leave();
      }
      _pages.Add(page);
      page.Enter();
    }

    public void GoBack() {
      GoBack(ApplicationBase.LoadPage.Default);
    }

    public void GoBack(ApplicationBase.LoadPage loadType) {
      var activePage = ActivPage();
      var popUp = activePage.PopPopUp();
      if (popUp != null) {
        popUp.Close(popUp.OnClosed);
        return;
      }
      if (_pages.Count == 1) {
        ApplicationBase.Current.GoBackFromRoot();
        return;
      }
      _pages.RemoveAt(_pages.Count - 1);
      activePage.Leave();
      ActivPage().Enter();
    }

    public void GoToStartPage(ApplicationBase.LoadPage loadType) {
      var startPage = ApplicationBase.Current.StartPage.GetComponent<PageBase>();
      var activePage = ActivPage();
      if (startPage == activePage) {
        return;
      }
      if (activePage != null) {
        activePage.Leave();
      }
      _pages.Clear();
      _pages.Add(startPage);
      startPage.Enter();
    }
  }
}
