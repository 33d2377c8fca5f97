using System.IO;
using BepInEx;
using BepInEx.Configuration;

namespace JJBAMod.Survivors.Kira
{
    public static class KiraConfig
    {
        // Kira's own config file in the loader's config folder; it must run before KiraAssets.Init reads the value.
        public static void Init()
        {
            var config = new ConfigFile(Path.Combine(Paths.ConfigPath, "com.teltelix.JJBAKira.cfg"), true);
            KiraAssets.bitesTheDustMinFov = config.Bind("Bites the Dust", "Minimum FOV", 32f,
                "Lowest field of view of the Bites the Dust camera track, in degrees; read at load.").Value;
        }
    }
}
