/*
 * Gives the native plugin of the device the app runs on.
 */
namespace Assets.FenvilorLib.Unity3D.NativePlugins {
  public class NativePluginFactory {
    public INativePlugin GetNativePlugin() {
      return new Device.Phone();
    }
  }
}
