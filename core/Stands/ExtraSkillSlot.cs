using RoR2;
using UnityEngine;

namespace JJBAMod.Modules.Stands
{
    // Fires the extra skills of the local player's body on the keys bound in the core's config.
    public class ExtraSkillSlot : MonoBehaviour
    {
        public GenericSkill standSpecial;
        public GenericSkill skill;   // the ultimate

        private CharacterBody body;

        private void Awake()
        {
            body = GetComponent<CharacterBody>();
        }

        private void Update()
        {
            LocalUser user = LocalUserManager.GetFirstLocalUser();
            if (user == null || !body || user.cachedBody != body)
                return;
            Fire(standSpecial, JJBAPlugin.standSpecialKey != null ? JJBAPlugin.standSpecialKey.Value : KeyCode.F);
            Fire(skill, JJBAPlugin.ultimateKey != null ? JJBAPlugin.ultimateKey.Value : KeyCode.V);
        }

        private static void Fire(GenericSkill slot, KeyCode key)
        {
            if (!slot || !slot.skillDef)
                return;
            // Like the game's own slots: a must-press skill fires once per press, the others while held.
            if (slot.skillDef.mustKeyPress ? Input.GetKeyDown(key) : Input.GetKey(key))
                slot.ExecuteIfReady();
        }
    }
}
