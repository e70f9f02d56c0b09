/*
 * Shows a downloaded background image in an ImagePopUp with three buttons and logs each display
 * and tap to Flurry. The constructor reads its fields from the JSON data member. Background is
 * assigned separately, and Show opens no pop-up while it is null. 'No, Thanks' and 'Remind Later'
 * close the pop-up. 'Get Now' is a child-locked hold button that closes it and opens the store
 * page for FreePackage.
 */
using Boomlagoon.JSON;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Popup {
  public class ImageNotification : NotificationBase {

    public string FreePackage { get; set; }

    public string PaidPackage { get; set; }

    public string Prefix { get; set; }

    public string BackgroundUrl { get; set; }

    public Texture Background { get; set; }

    public ImageNotification(JSONObject jsonData) : base(jsonData) {
      Debug.Log("News: Creating image notification id = " + Id);
      var data = jsonData.GetObject("data");
      // Prefix names the Flurry events and falls back to the notification id when data has no
      // prefix key.
      Prefix = data.ContainsKey("prefix") ? data.GetString("prefix") : Id;
      FreePackage = data.GetString("free_package");
      PaidPackage = data.GetString("paid_package");
      BackgroundUrl = data.GetString("background");
    }

    public override void Show(Pages.PageBase page) {
      Debug.Log("News: Is showing");

      // Logged before the Background check, so the event is sent even when no pop-up appears.
      FlurryAgent.Instance.logEvent(string.Format("{0} was shown", Prefix));
      if (Background == null) {
        return;
      }

      // Recorded as shown only once a pop-up is actually going to be created.
      this.MarkAsShown();
      var imagePopUp = page.CreateImagePopUp();

      // On close, OnPopUpClosed raises PopUpClosed, which NewsHelper relays to its own close
      // event.
      imagePopUp.ClosedEvent += OnPopUpClosed;
      imagePopUp.MarginPercent = 5;
      imagePopUp.Init(Background, 3);

      var cancelButton = imagePopUp.CancelButton.AddComponent<Pages.UIButtonSimple>();
      cancelButton.Click += (sender, args) => {
                              FlurryAgent.Instance.logEvent(string.Format("{0} 'No, Thanks' button was tapped", Prefix));
                              Application.ApplicationBase.NavigationController.GoBack();
                              DoNotShowLater();
                            };
      var laterButton = imagePopUp.LaterButton.AddComponent<Pages.UIButtonSimple>();
      laterButton.Click += (sender, args) => {
                            FlurryAgent.Instance.logEvent(string.Format("{0} 'Remind Later' button was tapped", Prefix));
                            Application.ApplicationBase.NavigationController.GoBack();
                            NeedShowLater();
                          };
      var yesButton = imagePopUp.YesButton.AddComponent<Pages.UIButtonLockable>();
      yesButton.UseChildLock = true;
      yesButton.ShowBanner = true;
      yesButton.Click += (sender, args) => {
                           FlurryAgent.Instance.logEvent(string.Format("{0} 'Get Now' button was tapped", Prefix));
                           Application.ApplicationBase.NavigationController.GoBack();
                           DoNotShowLater();
                           var nativePlugin = new Unity3D.NativePlugins.NativePluginFactory().GetNativePlugin();
                           nativePlugin.ShowOtherApp(FreePackage);
                         };
    }
  }
}
