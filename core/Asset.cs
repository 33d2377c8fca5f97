using System;
using System.Collections.Generic;
using System.IO;
using R2API;
using RoR2;
using UnityEngine;

namespace JJBAMod.Modules
{
    public static class Asset
    {
        private static readonly List<string> bundleFolders = new List<string>();
        private static Shader hopooShader;

        // The game's standard shader, which every model of the mod is put on.
        internal static Shader HopooShader => hopooShader ? hopooShader : hopooShader = LegacyResourcesAPI.Load<Shader>("Shaders/Deferred/HGStandard");

        // Each plugin adds the folder its bundles sit in; a bundle is looked up in all of them.
        public static void AddBundleFolder(string folder)
        {
            if (!bundleFolders.Contains(folder)) bundleFolders.Add(folder);
        }

        // A missing bundle throws, since nothing of the survivor can be built without it.
        internal static AssetBundle LoadAssetBundle(string name)
        {
            foreach (string folder in bundleFolders)
            {
                string path = Path.Combine(folder, name);
                if (!File.Exists(path)) continue;
                AssetBundle bundle = AssetBundle.LoadFromFile(path);
                if (bundle) return bundle;
            }
            throw new FileNotFoundException("Asset bundle " + name + " is in none of: " + string.Join(", ", bundleFolders));
        }

        // A game asset the core cannot do without.
        internal static T Game<T>(string path) where T : UnityEngine.Object
        {
            T asset = LegacyResourcesAPI.Load<T>(path);
            if (!asset) throw new InvalidOperationException("The game has no " + path);
            return asset;
        }

        public static GameObject LoadCrosshair(string name)
        {
            return LegacyResourcesAPI.Load<GameObject>("Prefabs/Crosshair/" + name + "Crosshair");
        }

        // Null when the bundle lacks the effect, so callers can fall back.
        public static GameObject LoadEffect(AssetBundle bundle, string name, string soundName, bool parentToTransform)
        {
            GameObject effect = bundle ? bundle.LoadAsset<GameObject>(name) : null;
            if (!effect)
            {
                Log.Warning("Effect " + name + " is not in the bundle");
                return null;
            }
            return AddEffect(effect, soundName, parentToTransform, false);
        }

        // Gives the prefab the game's effect component and registers it; a null sound keeps the prefab's own.
        internal static GameObject AddEffect(GameObject effect, string soundName, bool parentToTransform, bool applyScale)
        {
            EffectComponent component = effect.GetComponent<EffectComponent>();
            if (!component) component = effect.AddComponent<EffectComponent>();
            if (soundName != null) component.soundName = soundName;
            component.parentToReferencedTransform = parentToTransform;
            component.applyScale = applyScale;
            Content.AddEffectDef(new EffectDef(effect));
            return effect;
        }

        // A networked copy of the game's projectile; the caller adjusts and registers it.
        public static GameObject CloneProjectilePrefab(string gameName, string newName)
        {
            return PrefabAPI.InstantiateClone(Game<GameObject>("Prefabs/Projectiles/" + gameName), newName, true);
        }

        public static void ConvertAllRenderersToHopooShader(GameObject objectToConvert)
        {
            if (!objectToConvert) return;
            foreach (Renderer renderer in objectToConvert.GetComponentsInChildren<Renderer>(true))
            {
                if (renderer.sharedMaterial) renderer.sharedMaterial.shader = HopooShader;
            }
        }
    }

    public static class Materials
    {
        public static Material LoadMaterial(AssetBundle bundle, string name)
        {
            Material material = bundle ? bundle.LoadAsset<Material>(name) : null;
            if (!material)
            {
                Log.Warning("Material " + name + " is not in the bundle");
                return null;
            }
            material.shader = Asset.HopooShader;
            return material;
        }
    }

    public static class SoundBanks
    {
        // A missing bank only costs the sounds, so it is logged rather than thrown.
        public static void Add(string folder, string bankFile)
        {
            string path = Path.Combine(folder, bankFile);
            if (File.Exists(path)) AkSoundEngine.LoadBank(path);
            else Log.Warning("Sound bank " + path + " not found");
        }
    }
}
