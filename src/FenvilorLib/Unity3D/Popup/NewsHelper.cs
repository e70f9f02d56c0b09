/*
 * Singleton helper for one news notification shown on the start page. FetchBackgroundImage sets
 * IsFetched once the load finishes, even if it failed. NeedShowPopUp holds only after that, before
 * any show, and while a Notification is set. ShowNotification shows it and relays its close
 * through PopUpClosedEvent so NotifyManager can continue.
 */
using System.Collections;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Popup {
  public class NewsHelper : NotifyHelperBase {
    private NewsHelper() {}

    private static readonly NewsHelper _instance = new NewsHelper();

    public static NewsHelper Instance {
      get { return _instance; }
    }

    public NotificationBase Notification { get; set; }
    public bool IsShowed;
    public bool IsFetched;

    public IEnumerator FetchNotification(string url, Application.ApplicationBase applicationBase) {
      yield return null;
    }

    public void FetchBackgroundImage(ImageNotification notification, Application.ApplicationBase applicationBase) {
      Debug.Log("News: Starting fetching background image...");
      applicationBase.BackgroundLoadImage(notification.BackgroundUrl, value => {
                                                                        Debug.Log("News: Background is fetched. Image = " + value);
                                                                        // A failed load leaves Background null, so the
                                                                        // notification logs its show event but opens no
                                                                        // pop-up.
                                                                        if (value != null) {
                                                                          notification.Background = value;
                                                                        }
                                                                        IsFetched = true;
                                                                      });
    }

    public bool ShowNotification(Pages.PageBase page) {
      if (Notification == null) {
        return false;
      }

      // Set before showing, so NeedShowPopUp turns false even if nothing opens.
      IsShowed = true;
      Notification.Show(page);
      Notification.PopUpClosed += OnPopUpClosedEvent;
      return true;
    }

    public override void Init() {
    }

    public override bool ShowPopUp() {
      return ShowNotification(Application.ApplicationBase.Current.StartPage.GetComponent<Pages.PageBase>());
    }

    public override void UnloadResoursesIfNotShowed() {
    }

    public override bool NeedShowPopUp {
      get { return Instance.IsFetched && !Instance.IsShowed && Notification != null; }
    }
  }
}
