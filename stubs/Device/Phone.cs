// Stand-in for the phone behind the native plugin: installed apps, language and country come from settings
// (env DEVICE_INSTALLED_APPS, DEVICE_LANGUAGE, DEVICE_COUNTRY); store and phone actions are printed as "device: <Method> <arguments>".
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FenvilorLib.Unity3D.NativePlugins;

namespace Device
{
    public class Phone : INativePlugin
    {
        public static List<string> InstalledApps { get; set; } = ReadList("DEVICE_INSTALLED_APPS");
        public static string LanguageCode { get; set; } = Read("DEVICE_LANGUAGE", "en");
        public static string CountryCode { get; set; } = Read("DEVICE_COUNTRY", "US");

        private static string Read(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrWhiteSpace(value) ? fallback : value.Trim();
        }

        private static List<string> ReadList(string name)
        {
            string value = Environment.GetEnvironmentVariable(name) ?? "";
            return value.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
        }

        private static void Print(params string[] parts)
        {
            Console.WriteLine("device: " + string.Join(" ", parts));
        }

        public uint CountInstalledApps(List<string> ids)
        {
            return (uint)ids.Count(IsAppInstalled);
        }

        public bool IsAppInstalled(string id)
        {
            return InstalledApps.Contains(id);
        }

        public void ShowOtherApp(string id)
        {
            Print("ShowOtherApp", id);
        }

        public void RunOtherApp(string id)
        {
            Print("RunOtherApp", id);
        }

        public void RateThisApp()
        {
            Print("RateThisApp");
        }

        public void Vibrate(int ms)
        {
            Print("Vibrate", ms.ToString());
        }

        public string Language()
        {
            return LanguageCode;
        }

        public string Country()
        {
            return CountryCode;
        }

        public void CheckSubscriptionStatus()
        {
            Print("CheckSubscriptionStatus");
        }
    }
}
