using System.IO;
using BepInEx.Configuration;

namespace JJBAMod.Survivors.Kira
{
    public static class KiraConfig
    {
        // Kira's own config file sits beside the plugin DLL; it must run before KiraAssets.Init reads the value.
        public static void Init()
        {
            var config = new ConfigFile(Path.Combine(Path.GetDirectoryName(typeof(KiraConfig).Assembly.Location), "com.teltelix.JJBAKira.cfg"), true);
            KiraAssets.bitesTheDustMinFov = config.Bind("Bites the Dust", "Minimum FOV", 32f,
                "Lowest field of view of the Bites the Dust camera track, in degrees; read at load.").Value;
        }
    }
}
