using System;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using JJBAMod.Modules;
using RoR2.ContentManagement;
using UnityEngine;

namespace JJBAMod
{
    // The core every JJBA survivor plugin depends on: shared effects, the stand keyword, the keys
    // of the extra skill slots, and the content pack the survivors fill.
    [BepInPlugin(GUID, "JJBACore", "1.0.0")]
    public class JJBAPlugin : BaseUnityPlugin
    {
        public const string GUID = "com.teltelix.JJBACore";

        public static ConfigEntry<KeyCode> standSpecialKey;
        public static ConfigEntry<KeyCode> ultimateKey;

        private void Awake()
        {
            Log.logger = Logger;
            standSpecialKey = Config.Bind("Keys", "StandSpecial", KeyCode.F, "Key of the stand special skill.");
            ultimateKey = Config.Bind("Keys", "Ultimate", KeyCode.V, "Key of the ultimate skill.");

            Safely(SharedEffects.Init);
            Language.Add("KEYWORD_JJBA_STAND", "<style=cKeywordName>Stand</style><style=cSub>Stand skills spend the <style=cIsUtility>stand meter</style>, which refills while the stand rests. An empty meter <style=cDeath>breaks</style> the stand until it is full again.</style>");

            // The game asks for the pack when it loads content; every survivor has filled it by then.
            ContentManager.collectContentPackProviders += add => add(Content.pack);
        }

        // Runs a set-up step; a failure is logged instead of stopping the caller.
        public static void Safely(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }
    }

    public static class Log
    {
        internal static ManualLogSource logger;

        public static void Warning(string message)
        {
            if (logger != null) logger.LogWarning(message);
            else Console.WriteLine("[Warning:JJBACore] " + message);
        }

        public static void Error(object message)
        {
            if (logger != null) logger.LogError(message);
            else Console.WriteLine("[Error:JJBACore] " + message);
        }
    }
}
