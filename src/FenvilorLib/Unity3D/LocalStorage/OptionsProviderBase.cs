/*
 * Typed key-value options kept in options.json under the persistent data path. Every entry stores
 * its value with its type name, so an int reads back as an int, a DateTime as a DateTime. The file
 * is read on every access and rewritten on every save, so several providers share it safely.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Assets.FenvilorLib.Unity3D.LocalStorage {
  public class OptionsProviderBase {
    private const string FileName = "options.json";
    private const string LaunchCountName = "LaunchCount";
    private const string FirstLaunchName = "FirstLaunch";
    private const string CreditPopupShowNextTimeName = "CreditPopupShowNextTime";
    private const string CreditPopupShowCountName = "CreditPopupShowCount";
    private const string IsActivatedName = "IsActivated";
    private const string MbRateWasShowedName = "MbRateWasShowed";
    private const string PromoShownPrefix = "PromoShown_";
    private const string NotificationShownSuffix = "_shown";
    private const string NotificationLaterSuffix = "_later";

    /// <summary>
    /// Reads 0 until CountLaunch has saved a count.
    /// </summary>
    public int LaunchCount {
      get { return (int)GetValueOrDefault(LaunchCountName, 0); }
    }

    /// <summary>
    /// Before the first launch is saved, each read returns the current time, so it can differ
    /// between reads.
    /// </summary>
    public DateTime FirstLaunch {
      get { return (DateTime)GetValueOrDefault(FirstLaunchName, DateTime.Now); }
    }

    /// <summary>
    /// Defaults to true, so the credit pop-up is offered until this is set to false.
    /// </summary>
    public bool CreditPopupShowNextTime {
      get { return (bool)GetValueOrDefault(CreditPopupShowNextTimeName, true); }
      set { Save(CreditPopupShowNextTimeName, value); }
    }

    public int CreditPopupShowCount {
      get { return (int)GetValueOrDefault(CreditPopupShowCountName, 0); }
      set { Save(CreditPopupShowCountName, value); }
    }

    public bool IsActivated {
      get { return (bool)GetValueOrDefault(IsActivatedName, false); }
      set { Save(IsActivatedName, value); }
    }

    public bool MbRateWasShowed {
      get { return (bool)GetValueOrDefault(MbRateWasShowedName, false); }
      set { Save(MbRateWasShowedName, value); }
    }

    /// <summary>
    /// Keys are built as the prefix plus the app's short name, e.g. "PromoShown_letters".
    /// </summary>
    public bool IsPromoShown(string shortName) {
      return (bool)GetValueOrDefault(PromoShownPrefix + shortName, false);
    }

    public void MarkPromoAsShown(string shortName) {
      Save(PromoShownPrefix + shortName, true);
    }

    public bool IsNotificationShown(string id) {
      return (bool)GetValueOrDefault(id + NotificationShownSuffix, false);
    }

    public void MarkNotificationAsShown(string id) {
      Save(id + NotificationShownSuffix, true);
    }

    /// <summary>
    /// Defaults to true while nothing is saved for the id, unlike IsNotificationShown, which
    /// defaults to false.
    /// </summary>
    public bool IsShowNotificationLater(string id) {
      return (bool)GetValueOrDefault(id + NotificationLaterSuffix, true);
    }

    public void ShowNotificationLater(string id, bool showLater) {
      Save(id + NotificationLaterSuffix, showLater);
    }

    // Called once per app start by ApplicationBase: the first start counts 1 and records its time.
    internal void CountLaunch() {
      // Reads the file once and writes it twice on the first launch: once for the count, once for
      // the time.
      var launchCount = LaunchCount + 1;
      Save(LaunchCountName, launchCount);
      if (launchCount == 1) {
        Save(FirstLaunchName, DateTime.Now);
      }
    }

    /// <summary>
    /// A missing key gives defaultValue. The caller's cast needs the stored type to match exactly,
    /// so a key saved as an int must be read back as an int.
    /// </summary>
    protected object GetValueOrDefault(string key, object defaultValue) {
      var entry = Load()[key];
      if (entry == null) {
        return defaultValue;
      }
      // Rebuilds the value from its saved type name, e.g. {"type":"System.Int32","value":3} gives
      // a boxed 3. The name must resolve, because GetType throws otherwise.
      return entry["value"].Deserialize(Type.GetType((string)entry["type"], true));
    }

    /// <summary>
    /// Rewrites the whole file with one key replaced. Other keys keep the values that were on disk
    /// at that moment.
    /// </summary>
    protected void Save(string key, object value) {
      var values = Load();
      values[key] = new JsonObject {
        ["type"] = value.GetType().FullName,
        ["value"] = JsonSerializer.SerializeToNode(value, value.GetType())
      };
      // Makes sure the folder exists before the first write; it does nothing if the folder is
      // already there.
      Directory.CreateDirectory(UnityEngine.Application.persistentDataPath);
      File.WriteAllText(FilePath(), values.ToJsonString());
    }

    /// <summary>
    /// With no file, every getter returns its default.
    /// </summary>
    private static JsonObject Load() {
      var path = FilePath();
      return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)).AsObject() : new JsonObject();
    }

    private static string FilePath() {
      return Path.Combine(UnityEngine.Application.persistentDataPath, FileName);
    }
  }
}
