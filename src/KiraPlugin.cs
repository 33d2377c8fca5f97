/*
 * Loads the survivor when the plugin wakes: takes the folder holding the plugin file, registers it
 * for asset bundles and a sound bank, then builds and initializes the survivor through
 * JJBAPlugin.Safely.
 */
using BepInEx;
using R2API.Utils;
using System.IO;
using UnityEngine;
using JJBAMod.Modules.Characters;
using JJBAMod.Modules;

namespace JJBAMod.Survivors.Kira
{
    [BepInDependency("com.teltelix.JJBACore", BepInDependency.DependencyFlags.HardDependency)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.EveryoneNeedSameModVersion)]
    [BepInPlugin("com.teltelix.JJBAKira", "JJBAKira", "1.2.11")]
    public class KiraPlugin : BaseUnityPlugin
    {
		private void Awake()
		{
			string assetBundlePath = Path.GetDirectoryName(Info.Location);

			JJBAMod.Modules.Asset.AddBundleFolder(assetBundlePath);

			JJBAMod.Modules.SoundBanks.Add(assetBundlePath, "JJBAKira.bnk");

			JJBAPlugin.Safely(() =>
			{
				new KiraSurvivor().Initialize();
			});
		}
	}
}
