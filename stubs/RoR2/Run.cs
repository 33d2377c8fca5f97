// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RoR2.Achievements;
using UnityEngine;
namespace RoR2;
public enum DifficultyIndex { Easy, Normal, Hard }
public class DifficultyDef { public float scalingValue; }
// Drizzle, Rainstorm, Monsoon: the coefficient is the index plus one.
public static class DifficultyCatalog
{
    public static DifficultyDef GetDifficultyDef(DifficultyIndex index) => index >= 0 && index <= DifficultyIndex.Hard ? new DifficultyDef { scalingValue = (int)index + 1f } : null;
}
public class GameEndingDef : ScriptableObject { public string cachedName; public bool isWin; }
public static partial class RoR2Content
{
    public static class GameEndings
    {
        public static readonly GameEndingDef MainEnding = Ending("MainEnding", true), ObliterationEnding = Ending("ObliterationEnding", false), StandardLoss = Ending("StandardLoss", false);
        static GameEndingDef Ending(string name, bool isWin)
        {
            var def = ScriptableObject.CreateInstance<GameEndingDef>();
            (def.name, def.cachedName, def.isWin) = (name, name, isWin);
            return def;
        }
    }
}
public class RunReport { public GameEndingDef gameEnding; }
// Stand-in: a run is a Run component on a scene object; its difficulty fixes the coefficient.
public class Run : MonoBehaviour
{
    public static Run instance { get; private set; }
    public static event Action<Run, RunReport> onClientGameOverGlobal;
    public DifficultyIndex selectedDifficulty = DifficultyIndex.Normal;
    bool gameOver;
    public float difficultyCoefficient => DifficultyCatalog.GetDifficultyDef(selectedDifficulty)?.scalingValue ?? 1f;
    void Awake() => instance = this;
    void OnDestroy() { if (instance == this) instance = null; }
    public void BeginGameOver(GameEndingDef gameEndingDef)
    {
        if (!gameOver) onClientGameOverGlobal?.Invoke(this, new RunReport { gameEnding = gameEndingDef });
        gameOver = true;
    }
}
[AttributeUsage(AttributeTargets.Class)]
public class RegisterAchievementAttribute : Attribute
{
    public readonly string identifier, unlockableRewardIdentifier;
    /// <summary>
    /// Only the identifier and the reward are kept. The prerequisite, lunar coin reward and server
    /// tracker type are dropped, so Install never waits on a prerequisite achievement as the game
    /// does.
    /// </summary>
    public RegisterAchievementAttribute(string identifier, string unlockableRewardIdentifier, string prerequisiteAchievementIdentifier, uint lunarCoinReward, Type serverTrackerType)
        => (this.identifier, this.unlockableRewardIdentifier) = (identifier, unlockableRewardIdentifier);
}
public static class AchievementManager
{
    public static event Action<string> onAchievementGranted;
    static readonly Dictionary<LocalUser, List<BaseAchievement>> installed = new();
    internal static List<UnlockableDef> unlockables = new();
    // Every loaded class marked [RegisterAchievement] that the user has not earned yet starts tracking.
    public static void Install(LocalUser user)
    {
        if (installed.Remove(user, out var old)) foreach (var a in old) a.OnUninstall();
        var list = installed[user] = new();
        foreach (var type in AppDomain.CurrentDomain.GetAssemblies().SelectMany(LoadableTypes))
        {
            var attribute = type.GetCustomAttribute<RegisterAchievementAttribute>();
            if (attribute == null || type.IsAbstract || !typeof(BaseAchievement).IsAssignableFrom(type) || user.userProfile.achievementsList.Contains(attribute.identifier)) continue;
            var achievement = (BaseAchievement)Activator.CreateInstance(type);
            (achievement.localUser, achievement.userProfile, achievement.registration) = (user, user.userProfile, attribute);
            list.Add(achievement);
            achievement.OnInstall();
        }
    }
    static IEnumerable<Type> LoadableTypes(Assembly assembly)
    {
        try { return assembly.GetTypes(); }
        catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
    }
    internal static void Grant(BaseAchievement achievement)
    {
        var id = achievement.registration.identifier;
        if (achievement.userProfile.achievementsList.Contains(id)) return;
        achievement.userProfile.achievementsList.Add(id);
        var reward = unlockables.Find(u => u.cachedName == achievement.registration.unlockableRewardIdentifier);
        if (reward) achievement.userProfile.GrantUnlockable(reward);
        if (installed.TryGetValue(achievement.localUser, out var list) && list.Remove(achievement)) achievement.OnUninstall();
        onAchievementGranted?.Invoke(id);
    }
}
