using System;
using UnityEngine;

namespace JJBAMod.Modules.Stands
{
    // What a stand is, set once by its survivor; every copy of the body carries its own copy.
    [Serializable]
    public class StandDefinition
    {
        public string standNameToken;
        public Color color = Color.white;
        public GameObject standModelPrefab;
        public float modelScale = 1f;
        public float actionModelScale = 1f;
        public Vector3 standOffset;        // hover spot beside the user, in the user's facing
        public float standoffFromTarget = 1f;
        public Vector3 hitboxCenter;       // in the stand's own space, which faces where it acts
        public Vector3 hitboxSize = Vector3.one;
        public float maxGauge = 100f;
    }
}
