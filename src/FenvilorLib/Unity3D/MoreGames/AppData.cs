/*
 * The maker's apps by short name, with the store id of each build. The ids are made up. The
 * version ids are looked up for the current build's full and free build names.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D.Application;

namespace Assets.FenvilorLib.Unity3D.MoreGames {
  public class AppData {
    /// <summary>
    /// Four apps, each with a full and a lite id.
    /// </summary>
    private static readonly AppData[] AllApps = {
      new AppData("letters", "com.example.letters", "com.example.letters.lite"),
      new AppData("reading", "com.example.reading", "com.example.reading.lite"),
      new AppData("numbers", "com.example.numbers", "com.example.numbers.lite"),
      new AppData("allInOne", "com.example.allinone", "com.example.allinone.lite")
    };

    public string ShortName;
    public Dictionary<string, StoreData> StoreDatas;

    private AppData(string shortName, string fullId, string liteId) {
      ShortName = shortName;
      // The keys "full" and "lite" match the build names in BuildsRelation. RedirectId is left
      // unset here.
      StoreDatas = new Dictionary<string, StoreData> {
        { "full", new StoreData { Id = fullId } },
        { "lite", new StoreData { Id = liteId } }
      };
    }

    /// <summary>
    /// Returns the shared array itself, not a copy.
    /// </summary>
    public static AppData[] GetAllApps() {
      return AllApps;
    }

    /// <summary>
    /// Gives null for an unknown short name or build name.
    /// </summary>
    public static StoreData GetAppBuildData(string shortName, string buildName) {
      var app = AllApps.FirstOrDefault(a => a.ShortName == shortName);
      StoreData data;
      return app != null && app.StoreDatas.TryGetValue(buildName, out data) ? data : null;
    }

    public static string GetFullVersionId() {
      return GetFullVersionId(ApplicationBase.Current.ShortName);
    }

    /// <summary>
    /// Resolves the full build name from the current BuildName. For example, BuildName "lite" maps
    /// to "full", so GetFullVersionId("allInOne") gives "com.example.allinone". A BuildName missing
    /// from AllBuilds throws KeyNotFoundException.
    /// </summary>
    public static string GetFullVersionId(string shortName) {
      return GetId(shortName, BuildsRelation.AllBuilds[ApplicationBase.Current.BuildName].Full);
    }

    /// <summary>
    /// Same lookup as above, but through the Free build name, e.g. "lite".
    /// </summary>
    public static string GetFreeVersionId(string shortName) {
      return GetId(shortName, BuildsRelation.AllBuilds[ApplicationBase.Current.BuildName].Free);
    }

    private static string GetId(string shortName, string buildName) {
      var data = GetAppBuildData(shortName, buildName);
      return data != null ? data.Id : null;
    }
  }

  public class StoreData {
    public string Id;
    public string RedirectId;
  }
}
