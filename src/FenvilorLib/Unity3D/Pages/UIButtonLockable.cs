/*
 * Button that, with UseChildLock set, ignores clicks and acts only after being held for
 * UnlockHoldMilliseconds. Pressing starts a timer and shows a banner. Releasing or dragging off
 * stops the timer and finishes the banner. The timer tick runs the action and removes the banner.
 * All instances share one banner, and Start must run before any press because it creates the
 * timer.
 */
using System;
using Assets.FenvilorLib.Unity3D.Application;
using Assets.FenvilorLib.Unity3D.Timer;
using UnityEngine;
using Behaviour = UnityEngine.Behaviour;
using Object = UnityEngine.Object;

namespace Assets.FenvilorLib.Unity3D.Pages {
  public class UIButtonLockable : UIButtonSimple {
    public bool ShowBanner = true;
    public int UnlockHoldMilliseconds = 2000;
    public bool UseChildLock;
    public GameObject ChildLockPrefab;
    public GameObject ChildLockParentPanel;
    private DispatcherTimer _unlockTimer;
    /// <summary>
    /// Static, so at most one banner exists across all lockable buttons; _ownerOfBanner is the
    /// GameObject that pressed last.
    /// </summary>
    private static ChildLock.UIChildLockBannerBase _currentBanner;
    private static GameObject _ownerOfBanner;
    private bool _isPressedNow;

    /// <summary>
    /// With child lock off no timer is created, and every press handler returns before it would
    /// touch the timer.
    /// </summary>
    protected virtual void Start() {
      if (!UseChildLock) return;
      if (ChildLockPrefab == null) {
        ChildLockPrefab = ApplicationBase.Current.ChildLockPrefab;
      }
      if (ChildLockParentPanel == null) {
        GameObject gObj = gameObject;
        PageBase pageBase;
        // Walks up the parents to the nearest PageBase; reaching the root without finding one
        // puts the banner under the root.
        do {
          gObj = gObj.transform.parent != null ? gObj.transform.parent.gameObject : null;
          if (gObj == null) break;
          pageBase = gObj.GetComponent<PageBase>();
        } while (pageBase == null);
        ChildLockParentPanel = gObj ?? transform.root.gameObject;
      }
      _unlockTimer = gameObject.GetComponent<DispatcherTimer>() ?? gameObject.AddComponent<DispatcherTimer>();
      _unlockTimer.Interval = new TimeSpan(0, 0, 0, 0, UnlockHoldMilliseconds);
      // The timer is stopped inside its own tick, so one hold fires the action only once.
      _unlockTimer.Tick += (sender, e) => {
        HandleUsersAction();
        _unlockTimer.Stop();
        DestroyBanners();
      };
    }

    protected override void OnDisable() {
      DestroyBanners();
    }

    protected override void OnClick() {
      if (UseChildLock) return;
      HandleUsersAction();
    }

    protected void OnDragOut() {
      if (!UseChildLock) return;
      if (_isPressedNow) {
        Unpress();
      }
    }

    protected override void OnPress(bool isDown) {
      if (!UseChildLock) return;
      if (isDown) {
        Press();
      } else {
        if (_isPressedNow) {
          Unpress();
        }
      }
    }

    private void Press() {
      _isPressedNow = true;
      _unlockTimer.Begin();
      TuneBanner();
    }

    /// <summary>
    /// A banner owned by another button is replaced if its type differs from this prefab's banner
    /// and reattached otherwise. One already owned here is restarted. Ownership passes to this
    /// button at the end even when ShowBanner is false.
    /// </summary>
    private void TuneBanner() {
      if (_currentBanner == null && ShowBanner) {
        _currentBanner = NGUITools.AddChild(ChildLockParentPanel, ChildLockPrefab)
                                  .GetComponent<ChildLock.UIChildLockBannerBase>();
        _currentBanner.Show(this);
        _currentBanner.gameObject.layer = ChildLockPrefab.layer;
      } else {
        if (_currentBanner != null && _ownerOfBanner != gameObject && ShowBanner) {
          if (_currentBanner.GetType() != ChildLockPrefab.GetComponent<ChildLock.UIChildLockBannerBase>().GetType()) {
            DestroyBanners();
            _currentBanner = NGUITools.AddChild(ChildLockParentPanel, ChildLockPrefab)
                                      .GetComponent<ChildLock.UIChildLockBannerBase>();
            _currentBanner.Show(this);
          } else {
            _currentBanner.Reattach(this);
          }
        } else {
          if (_currentBanner != null && _ownerOfBanner == gameObject) {
            _currentBanner.Restart(this);
          }
        }
      }
      _ownerOfBanner = gameObject;
    }

    private void Unpress() {
      _isPressedNow = false;
      _unlockTimer.Stop();
      FinishBanner();
    }

    /// <summary>
    /// Only the owner finishes the banner, so releasing a button that lost ownership leaves the
    /// other button's banner alone.
    /// </summary>
    private void FinishBanner() {
      if (_currentBanner != null && _ownerOfBanner == gameObject) {
        if (GetComponent<UIStretch>() != null) {
          GetComponent<UIStretch>().enabled = true;
        }
        _currentBanner.Finish();
      }
    }

    /// <summary>
    /// Deactivated first because Destroy takes effect later in the frame; clearing both statics
    /// lets the next press build a fresh banner.
    /// </summary>
    private void DestroyBanners() {
      if (_currentBanner != null) {
        NGUITools.SetActive(_currentBanner.gameObject, false);
        Destroy(_currentBanner.gameObject);
        _currentBanner = null;
        _ownerOfBanner = null;
      }
    }
  }
}
