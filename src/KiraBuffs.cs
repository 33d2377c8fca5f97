/*
 * Creates and registers Kira's buffs in one Init call and stores them in public static fields.
 * Icons are taken from stock buffs loaded by path; the Bites the Dust mark prefers a sprite from
 * the given bundle.
 */
using JJBAMod.Modules;
using RoR2;
using UnityEngine;

namespace JJBAMod.Survivors.Kira
{
    public static class KiraBuffs
    {
        public static BuffDef armorBuff;
        public static BuffDef bombMarkDebuff;
        public static BuffDef bitesTheDustSaveBuff;
        public static BuffDef bitesTheDustMarkDebuff;

        public static void Init(AssetBundle assetBundle)
        {
            // The HiddenInvincibility icon is read without a null check, so that stock buff must
            // load.
            armorBuff = Content.CreateAndAddBuff("KiraArmorBuff", LegacyResourcesAPI.Load<BuffDef>("BuffDefs/HiddenInvincibility").iconSprite, Color.white, false, false);

            BuffDef deathMarkBuffDef = LegacyResourcesAPI.Load<BuffDef>("BuffDefs/DeathMark");

            // If Death Mark fails to load, the bomb mark is created with a null icon rather than
            // failing.
            bombMarkDebuff = Content.CreateAndAddBuff("KiraBombMarkDebuff", deathMarkBuffDef ? deathMarkBuffDef.iconSprite : null, new Color(0.9f, 0.45f, 0.75f), false, true);

            // Falls back to the Death Mark icon when the bundle sprite is missing.
            Sprite bitesTheDustMarkSprite = assetBundle.LoadAsset<Sprite>("texKiraUltimate");
            bitesTheDustMarkDebuff = Content.CreateAndAddBuff(
                "KiraBitesTheDustMarkDebuff",
                bitesTheDustMarkSprite ? bitesTheDustMarkSprite : deathMarkBuffDef ? deathMarkBuffDef.iconSprite : null,
                new Color(1f, 0.55f, 0.9f),
                false,
                true);

            BuffDef cloakBuffDef = LegacyResourcesAPI.Load<BuffDef>("BuffDefs/Cloak");
            // A missing Cloak buff likewise gives the save buff a null icon.
            bitesTheDustSaveBuff = Content.CreateAndAddBuff("KiraBitesTheDustSaveBuff", cloakBuffDef ? cloakBuffDef.iconSprite : null, new Color(0.95f, 0.55f, 0.85f), false, false);
        }
    }
}
