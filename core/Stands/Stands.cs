using R2API;
using UnityEngine;

namespace JJBAMod.Modules.Stands
{
    public static class Stands
    {
        private static bool hooked;

        // Makes the body prefab a stand user; every body spawned from it gets the stand.
        public static void AddStandUser(GameObject bodyPrefab, string bodyName, StandDefinition definition)
        {
            // The broken-stand penalty goes through the game's stat hook, once for all stand users.
            if (!hooked)
            {
                hooked = true;
                RecalculateStatsAPI.GetStatCoefficients += StandUser.ApplyBrokenPenalty;
            }
            StandUser user = bodyPrefab.GetComponent<StandUser>();
            if (!user) user = bodyPrefab.AddComponent<StandUser>();
            user.bodyName = bodyName;
            user.definition = definition;
        }
    }
}
