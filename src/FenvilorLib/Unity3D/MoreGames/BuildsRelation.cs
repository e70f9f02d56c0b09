/*
 * Pairs each build name (ApplicationBase.BuildName) with the build names of the full and the free
 * (lite) version of the same store; those names key AppData.StoreDatas.
 */
using System.Collections.Generic;

namespace Assets.FenvilorLib.Unity3D.MoreGames {
  public class BuildsRelation {
    public string Full;
    public string Free;

    public static readonly Dictionary<string, BuildsRelation> AllBuilds = new Dictionary<string, BuildsRelation> {
      { "full", new BuildsRelation { Full = "full", Free = "lite" } },
      { "lite", new BuildsRelation { Full = "full", Free = "lite" } }
    };
  }
}
