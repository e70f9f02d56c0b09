/*
 * Whether a queued pop-up source is required or optional; NotifyManager shows at most one optional
 * pop-up per sequence. Required comes first, so a helper that sets no Status is required.
 */
namespace Assets.FenvilorLib.Unity3D.Popup {
  public enum NotifyStatus {
    Required,
    Optional
  }
}
