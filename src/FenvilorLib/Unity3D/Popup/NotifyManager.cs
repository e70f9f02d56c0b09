/*
 * Shows queued pop-ups one at a time, highest Priority first, and drops each source from Notifies
 * once it has been tried. Init must run first: it resets the counter and hooks every source's
 * close to show the next.
 */
using System.Collections.Generic;
using System.Linq;

namespace Assets.FenvilorLib.Unity3D.Popup {
  public class NotifyManager {
    public List<NotifyHelperBase> Notifies = new List<NotifyHelperBase>();
    private int _showedOptionalSequentallyCount = MaxOptionalSequentCount;
    private const int MaxOptionalSequentCount = 1;

    public static bool PopUpIsShowing { get; private set; }

    public void ResetShowsCounter() {
      _showedOptionalSequentallyCount = MaxOptionalSequentCount;
    }

    public void Init() {
      ResetShowsCounter();
      foreach (var notify in Notifies) {
        notify.Init();
        notify.PopUpClosedEvent += () => {
                                     PopUpIsShowing = false;
                                     ShowPopUps();
                                   };
      }
    }

    public void ShowPopUps() {
      // OrderBy is ascending and stable, so LastOrDefault takes the highest Priority and, among
      // equal ones, the last in list order.
      var notifyInQueue = Notifies.Where(notify => notify.NeedShowPopUp).OrderBy(notify => notify.Priority).LastOrDefault();
      // The counter starts at the maximum of 1, so the first optional show raises it to 2 and
      // blocks further pop-ups until ResetShowsCounter.
      if (notifyInQueue != null && _showedOptionalSequentallyCount <= MaxOptionalSequentCount) {
        Notifies.Remove(notifyInQueue);
        if (notifyInQueue.ShowPopUp()) {
          PopUpIsShowing = true;
          if (notifyInQueue.Status == NotifyStatus.Optional) {
            _showedOptionalSequentallyCount++;
          }
        } else {
          PopUpIsShowing = false;
          ShowPopUps();
        }
      } else {
        UnloadUnshowedResources();
      }
    }

    private void UnloadUnshowedResources() {
      foreach (var notify in Notifies) {
        notify.UnloadResoursesIfNotShowed();
      }
    }
  }
}
