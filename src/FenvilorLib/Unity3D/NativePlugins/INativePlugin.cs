/*
 * What the app asks of the device: installed apps, store pages, rating, vibration, locale and the
 * subscription check.
 */
using System.Collections.Generic;

namespace Assets.FenvilorLib.Unity3D.NativePlugins {
  public interface INativePlugin {
    uint CountInstalledApps(List<string> ids);
    bool IsAppInstalled(string id);
    void ShowOtherApp(string id);
    void RunOtherApp(string id);
    void RateThisApp();
    void Vibrate(int milliseconds);
    string Language();
    string Country();
    void CheckSubscriptionStatus();
  }
}
