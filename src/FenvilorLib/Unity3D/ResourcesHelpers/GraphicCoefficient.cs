/*
 * Factor of the loaded art's resolution to the base resolution it was laid out for; the art
 * shipped here is the base-resolution set.
 */
namespace Assets.FenvilorLib.Unity3D.ResourcesHelpers {
  public static class GraphicCoefficient {
    public static float GetCoefficient() {
      return 1f;
    }
  }
}
