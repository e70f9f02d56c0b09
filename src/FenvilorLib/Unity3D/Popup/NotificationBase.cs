/*
 * Base for notifications read from JSON. It takes id and type, and keeps shown and show-later
 * flags in the static Options store under the id with NotificationPrefix in front. Options must be
 * assigned before any flag method runs. Subclasses raise PopUpClosed through OnPopUpClosed.
 */
using System;
using Assets.FenvilorLib.Unity3D.LocalStorage;

namespace Assets.FenvilorLib.Unity3D.Popup {
  public abstract class NotificationBase {
    public static OptionsProviderBase Options;

    public string Type { get; private set; }
    public string Id { get; private set; }

    public event Action PopUpClosed;

    protected NotificationBase(Boomlagoon.JSON.JSONObject jsonData) {
      Id = jsonData.GetString("id");
      Type = jsonData.GetString("type");
    }

    protected virtual void OnPopUpClosed() {
      Action handler = PopUpClosed;
      if (handler != null) {
        handler();
      }
    }

    public bool IsShown() {
      return Options.IsNotificationShown(NotificationId());
    }

    private string NotificationId() {
      return NotificationPrefix + Id;
    }

    public void MarkAsShown() {
      Options.MarkNotificationAsShown(NotificationId());
    }

    /// <summary>
    /// Only reads the stored show-later flag; nothing is written.
    /// </summary>
    public bool NeedShowLater() {
        return Options.IsShowNotificationLater(NotificationId());
    }

    public void DoNotShowLater() {
      Options.ShowNotificationLater(NotificationId(), false);
    }
    private const string NotificationPrefix = "notification_";

    public abstract void Show(Pages.PageBase page);
  }
}
