/*
 * Base of the game's Application component: the shared statics (options, media player, navigation),
 * the build settings and the prefabs the player wires. Awake counts the launch; Start shows the start
 * page, starts fetching the news from NewsUrl when set, and queues the start-up pop-ups, which are
 * shown on the first Update once that fetch has ended (at once without NewsUrl). Escape goes back
 * while BackNavigationByEscape is on; back at the root offers a promotion, else quits.
 * ReturnFromStoreAction runs once when the app resumes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.FenvilorLib.Unity3D.CheckForFull;
using Assets.FenvilorLib.Unity3D.CreditMessage;
using Assets.FenvilorLib.Unity3D.LocalStorage;
using Assets.FenvilorLib.Unity3D.Media;
using Assets.FenvilorLib.Unity3D.MoreGames;
using Assets.FenvilorLib.Unity3D.NativePlugins;
using Assets.FenvilorLib.Unity3D.Pages;
using Assets.FenvilorLib.Unity3D.Popup;
using Assets.FenvilorLib.Unity3D.Promotions;
using Assets.FenvilorLib.Unity3D.RateApplication;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.Application {
  public class ApplicationBase : MonoBehaviour {
    public enum LoadPage {
      Default
    }

    private const string AllInOneBannerPath = "Promotion/allInOne";

    public static ApplicationBase Current;
    public static MediaPlayerBase MediaPlayer;
    public static OptionsProviderBase Options;
    public static NavigationController NavigationController;

    public GameObject StartPage;
    public GameObject TextPopUpPrefab;
    public GameObject InputPopUpPrefab;
    public GameObject ImagePopUpPrefab;
    public GameObject ChildLockPrefab;
    public GameObject CreditPopupPrefab;
    public GameObject RateUsPrefab;
    public GameObject MoreGamesPrefab;
    public string ShortName;
    public string BuildName;
    public bool ShowExternalLinks = true;
    public bool ShowGetFullVersionAllInOnePopup;
    public List<string> Promos;
    public LoadPage LoadTypeBase;
    public bool BackNavigationByEscape = true;
    public string NewsUrl;
    public Action ReturnFromStoreAction;

    private readonly NotifyManager _notifyManager = new NotifyManager();
    private bool _popUpsShown;
    private bool _promotionAsked;

    public bool IsFullVersion {
      get { return BuildsRelation.AllBuilds[BuildName].Full == BuildName; }
    }

    protected virtual void Awake() {
      NavigationController = new NavigationController();
      Options.CountLaunch();
    }

    protected virtual void Start() {
      NavigationController.NavitageTo(StartPage.GetComponent<PageBase>());

      // The lite-with-full warning is required and goes first; of the optional offers (news, credit,
      // rate) NotifyManager shows only the highest one per start.
      _notifyManager.Notifies.Add(new RateThisAppHelper { Priority = 1, Status = NotifyStatus.Optional });
      _notifyManager.Notifies.Add(new CreditPopupHelper { Priority = 2, Status = NotifyStatus.Optional });
      NewsHelper.Instance.Priority = 3;
      NewsHelper.Instance.Status = NotifyStatus.Optional;
      _notifyManager.Notifies.Add(NewsHelper.Instance);
      if (!IsFullVersion) {
        _notifyManager.Notifies.Add(new CheckForFullHelper { Priority = 4, Status = NotifyStatus.Required });
      }
      _notifyManager.Init();
      if (!string.IsNullOrEmpty(NewsUrl)) {
        StartCoroutine(NewsHelper.Instance.FetchNotification(NewsUrl, this));
      }
    }

    private void Update() {
      if (!_popUpsShown && (string.IsNullOrEmpty(NewsUrl) || NewsHelper.Instance.IsFetched)) {
        _popUpsShown = true;
        _notifyManager.ShowPopUps();
      }
      if (BackNavigationByEscape && UnityEngine.Input.GetKeyDown(KeyCode.Escape)) {
        NavigationController.GoBack();
      }
    }

    private void OnApplicationPause(bool paused) {
      if (paused || ReturnFromStoreAction == null) {
        return;
      }
      var action = ReturnFromStoreAction;
      ReturnFromStoreAction = null;
      action();
    }

    // Back with no pop-up on the root page: offer a promotion. PreparePromotion goes back again when
    // it has none to show, and that second back quits.
    internal void GoBackFromRoot() {
      if (_promotionAsked) {
        UnityEngine.Application.Quit();
        return;
      }
      _promotionAsked = true;
      new PromotionsHelper().PreparePromotion(NavigationController.ActivPage());
      _promotionAsked = false;
    }

    public void ShowGetFullVersionAllInOneBanner() {
      ShowGetFullVersionAllInOneBanner(null, true);
    }

    // Offers the all-in-one app in an image pop-up; onClose runs once the pop-up has closed.
    public void ShowGetFullVersionAllInOneBanner(Action onClose, bool useChildLock) {
      var popUp = NavigationController.ActivPage().CreateImagePopUp();
      popUp.Init(Resources.Load<Texture2D>(AllInOneBannerPath), 2);
      popUp.LaterButton.SetActive(false);
      if (onClose != null) {
        popUp.ClosedEvent += onClose;
      }
      var yesButton = popUp.YesButton.AddComponent<UIButtonLockable>();
      yesButton.UseChildLock = useChildLock;
      yesButton.Click += (sender, args) => {
        new NativePluginFactory().GetNativePlugin().ShowOtherApp(AppData.GetFullVersionId("allInOne"));
        NavigationController.GoBack();
      };
      popUp.CancelButton.AddComponent<UIButtonSimple>().Click += (sender, args) => NavigationController.GoBack();
    }

    public void BackgroundLoadImage(string url, Action<Texture2D> onLoaded) {
      StartCoroutine(LoadImage(url, onLoaded));
    }

    private static IEnumerator LoadImage(string url, Action<Texture2D> onLoaded) {
      var www = new WWW(url);
      yield return www;
      onLoaded(string.IsNullOrEmpty(www.error) ? www.texture : null);
    }
  }
}
