/*
 * Singleton helper for one news notification shown on the start page. FetchNotification loads one
 * JSON notification ("type" text or image) from a URL and keeps it unless already shown; it sets
 * IsFetched once the load ends, but for an image notification FetchBackgroundImage sets it once the
 * background load finishes, even if it failed. NeedShowPopUp holds only after that, before any
 * show, and while a Notification is set. ShowNotification shows it and relays its close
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
      Debug.Log("News: Fetching notification from " + url);
      var www = new WWW(url);
      yield return www;
      var json = string.IsNullOrEmpty(www.error) ? Boomlagoon.JSON.JSONObject.Parse(www.text) : null;
      if (json != null) {
        var type = json.GetString("type");
        var notification = type == "text" ? new TextNotification(json) : type == "image" ? (NotificationBase)new ImageNotification(json) : null;
        if (notification != null && !notification.IsShown()) {
          Notification = notification;
          var image = notification as ImageNotification;
          if (image != null) {
            FetchBackgroundImage(image, applicationBase);
            yield break;
          }
        }
      }
      IsFetched = true;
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
