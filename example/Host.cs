using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using EntityStates;
using JJBAMod.Modules.Stands;
using RoR2;
using RoR2.ContentManagement;
using RoR2.UI;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
namespace Example;

// The game's part: loads the plugins, starts a run as Kira and plays commands on it.
public class Host : IDisposable
{
    public const string KiraBody = "TeltelixKiraBody";
    static bool loaded;
    readonly TextWriter output;
    readonly string folder;
    readonly Dictionary<CharacterBody, int> ids = new();
    readonly HashSet<string> overlays = new();
    bool cameraTaken;
    int errors;
    public bool Echo;
    public LocalUser User;
    public CharacterBody Kira;
    public CameraRigController Rig;

    public Host(TextWriter output, string folder = null)
    {
        (this.output, this.folder) = (output, folder ?? AppContext.BaseDirectory);
        GlobalEventManager.onServerDamageDealt += OnDamage; GlobalEventManager.onCharacterDeathGlobal += OnDeath;
        AchievementManager.onAchievementGranted += OnAchievement; UserProfile.onUnlockableGranted += OnUnlockable;
    }
    public void Dispose()
    {
        GlobalEventManager.onServerDamageDealt -= OnDamage; GlobalEventManager.onCharacterDeathGlobal -= OnDeath;
        AchievementManager.onAchievementGranted -= OnAchievement; UserProfile.onUnlockableGranted -= OnUnlockable;
    }
    void Say(string text) => output.WriteLine(text);
    static string F(float f) => f.ToString("0.##", CultureInfo.InvariantCulture);
    static string V(Vector3 v) => $"({F(v.x)} {F(v.y)} {F(v.z)})";
    static string T(string token) => token == null ? "-" : RoR2.Language.GetString(token);
    static float N(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    static Vector3 Spot(string[] a, int i) => new(N(a[i]), N(a[i + 1]), N(a[i + 2]));

    // Plugins and content load once per process, as in the game.
    public void Load()
    {
        if (!loaded) { loaded = true; LoadPlugins(); ContentManager.LoadContent(); }
        foreach (var s in SurvivorCatalog.orderedSurvivorDefs)
        {
            var b = s.bodyPrefab.GetComponent<CharacterBody>();
            Say($"survivor {s.desiredSortPosition}: {T(s.displayNameToken)}, {T(b.subtitleNameToken)}, portrait {(b.portraitIcon ? b.portraitIcon.name : "-")}, colour {s.primaryColor}");
        }
        var kira = BodyCatalog.FindBodyPrefab(KiraBody);
        if (!kira) throw new InvalidOperationException("Kira is not loaded");
        Say($"Kira's loadout: passive {T(kira.GetComponent<SkillLocator>().passiveSkill.skillNameToken)}");
        foreach (var s in kira.GetComponents<GenericSkill>()) Say($"  {Slot(s)}: {SkillName(s)}");
    }

    // The mod loader: each BaseUnityPlugin with BepInPlugin in the folder's assemblies, dependencies first.
    void LoadPlugins()
    {
        Paths.ConfigPath = Path.Combine(folder, "config");
        var pending = new List<(Type type, BepInPlugin meta, string path)>();
        string stubs = typeof(BaseUnityPlugin).Assembly.GetName().Name;
        foreach (string path in Directory.GetFiles(folder, "*.dll").OrderBy(p => p))
            try
            {
                string name = AssemblyName.GetAssemblyName(path).Name;
                var asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => x.GetName().Name == name) ?? Assembly.LoadFrom(path);
                if (!asm.GetReferencedAssemblies().Any(r => r.Name == stubs)) continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var t in types)
                    if (t != null && t.GetCustomAttribute<BepInPlugin>() is BepInPlugin meta && typeof(BaseUnityPlugin).IsAssignableFrom(t)) pending.Add((t, meta, path));
            }
            catch (Exception) { }
        pending = pending.OrderBy(p => p.meta.GUID).ToList();
        var started = new HashSet<string>();
        for (bool progress = true; progress;)
        {
            progress = false;
            foreach (var p in pending.ToList())
            {
                // (guid, hard) from the attribute's arguments
                var deps = p.type.GetCustomAttributesData().Where(d => d.AttributeType == typeof(BepInDependency))
                    .Select(d => ((string)d.ConstructorArguments[0].Value, d.ConstructorArguments.Count < 2 || (int)d.ConstructorArguments[1].Value == 1)).ToList();
                bool Waiting(string guid) => pending.Any(q => q.type != p.type && q.meta.GUID == guid);
                string missing = deps.FirstOrDefault(d => d.Item2 && !started.Contains(d.Item1) && !Waiting(d.Item1)).Item1;
                if (missing == null && deps.Any(d => Waiting(d.Item1))) continue;
                pending.Remove(p);
                progress = true;
                if (missing != null) { Say($"plugin {p.meta.GUID} skipped: missing dependency {missing}"); continue; }
                try
                {
                    // Info is set before Awake, which runs when the object turns active
                    var go = new GameObject(p.meta.GUID);
                    go.SetActive(false);
                    ((BaseUnityPlugin)go.AddComponent(p.type)).Info = new PluginInfo { Location = p.path, Metadata = p.meta };
                    go.SetActive(true);
                    started.Add(p.meta.GUID);
                    Say($"plugin {p.meta.Name} {p.meta.Version} loaded from {Path.GetFileName(p.path)}");
                }
                catch (Exception e) { Say($"plugin {p.meta.GUID} failed: {(e.InnerException ?? e).Message}"); }
            }
        }
        foreach (var p in pending) Say($"plugin {p.meta.GUID} skipped: dependency cycle");
    }

    public void StartRun()
    {
        UnityEngine.Random.InitState(0);
        User = LocalUserManager.GetFirstLocalUser();
        AchievementManager.Install(User);
        NewRun(DifficultyIndex.Normal);
        var hud = new GameObject("HUD").AddComponent<HUD>();
        hud.mainContainer = new GameObject("MainContainer");
        hud.mainContainer.transform.SetParent(hud.transform, false);
        Rig = new GameObject("CameraRig").AddComponent<CameraRigController>();
        (Rig.hud, Rig.localUserViewer, User.cameraRigController) = (hud, User, Rig);
        var master = User.cachedMaster = new GameObject("PlayerMaster", typeof(Inventory), typeof(PlayerCharacterMasterController)).AddComponent<CharacterMaster>();
        (master.bodyPrefab, master.teamIndex) = (BodyCatalog.FindBodyPrefab(KiraBody), TeamIndex.Player);
        Rig.targetBody = User.cachedBody = Kira = master.SpawnBody(Vector3.zero, Quaternion.identity);
        Label(Kira);
        // the spawn state runs out before the player acts
        var machine = EntityStateMachine.FindByCustomName(Kira.gameObject, "Body");
        for (int i = 0; i < 250 && !machine.IsInMainState(); i++) Step();
        Say($"run started: {Label(Kira)} at {V(Kira.transform.position)}, camera on {Label(Rig.targetBody)}");
    }
    static RoR2.Run NewRun(DifficultyIndex difficulty)
    {
        if (RoR2.Run.instance) Object.DestroyImmediate(RoR2.Run.instance.gameObject);
        var run = new GameObject("Run").AddComponent<RoR2.Run>();
        run.selectedDifficulty = difficulty;
        return run;
    }

    // One command; false on quit.
    public bool Run(string line)
    {
        var a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0 || a[0].StartsWith("#")) return true;
        if (Echo) Say("> " + line);
        try
        {
            switch (a[0].ToLowerInvariant())
            {
                case "quit": return false;
                case "spawn": Spawn(a); break;
                case "aim":
                    var at = a[1] == "nearest" ? Enemies().OrderBy(b => (b.corePosition - Kira.corePosition).sqrMagnitude).First().corePosition : Spot(a, 1);
                    Kira.inputBank.aimDirection = (at - Kira.aimOrigin).normalized;
                    break;
                case "move": Kira.inputBank.moveVector = new Vector3(N(a[1]), 0f, N(a[2])); break;
                case "press": case "hold": case "release": Button(a[0], a[1].ToLowerInvariant()); break;
                case "wait": for (float t = N(a[1]); t > 0.0001f; t -= Time.fixedDeltaTime) Step(); break;
                case "hit": // the first living enemy hits Kira
                    var enemy = Enemies().FirstOrDefault()?.gameObject ?? throw new InvalidOperationException("no living enemy to hit Kira");
                    Kira.healthComponent.TakeDamage(new DamageInfo { damage = N(a[1]), attacker = enemy, inflictor = enemy, position = Kira.corePosition, procCoefficient = 1f });
                    break;
                case "give": Give(a[1], a.Length > 2 ? int.Parse(a[2]) : 1); break;
                case "status": Status(); break;
                case "end": End(a[1].ToLowerInvariant(), a[2].ToLowerInvariant()); break;
                default: throw new FormatException("unknown command");
            }
        }
        catch (Exception e)
        {
            Say(e is FormatException || e is IndexOutOfRangeException || e is OverflowException || e is ArgumentException
                ? $"cannot read \"{line}\": {e.Message}" : $"error in \"{line}\": {e.GetType().Name}: {e.Message}");
        }
        return true;
    }

    // One engine step, then what it brought: new bodies, the camera taken or given back, the overlay's text, errors.
    void Step()
    {
        World.Step(Time.fixedDeltaTime);
        foreach (var b in Bodies().Where(b => !ids.ContainsKey(b)))
        {
            var owner = b.master && b.master.minionOwnership ? b.master.minionOwnership.ownerMaster : null;
            Say($"{(owner ? "summon" : "appears")}: {Label(b)}{(owner ? " by " + Label(owner.GetBody()) : "")} at {V(b.transform.position)}");
        }
        for (errors = Math.Min(errors, World.errors.Count); errors < World.errors.Count; errors++) Say("error: " + World.errors[errors].Message);
        if (cameraTaken != (Rig && Rig.overrideCam != null))
        {
            cameraTaken = !cameraTaken;
            overlays.Clear();
            Say(cameraTaken ? $"camera taken over by {Rig.overrideCam.GetType().Name}" : "camera given back");
        }
        if (cameraTaken)
            foreach (var go in World.Objects)
                if (go.GetComponent<TextMeshProUGUI>() is TextMeshProUGUI text && text && go.name != "StandGauge" && !string.IsNullOrEmpty(text.text) && overlays.Add(text.text))
                    Say("overlay title: " + text.text);
    }
    static List<CharacterBody> Bodies() => CharacterBody.readOnlyInstancesList.ToList();
    static IEnumerable<CharacterBody> Enemies() => Bodies().Where(b => b.teamComponent.teamIndex != TeamIndex.Player && b.healthComponent.alive);
    string Label(CharacterBody b)
    {
        if (!b) return "nobody";
        if (!ids.TryGetValue(b, out int id)) ids[b] = id = ids.Count + 1;
        return b.name.Replace("(Clone)", "") + "#" + id;
    }
    string Who(GameObject go) => !go ? "world" : go.GetComponent<CharacterBody>() is CharacterBody b && b ? Label(b) : go.name;

    // spawn NAME [TEAM] [X Y Z]: a body (no AI) or a master (its body, with AI)
    void Spawn(string[] a)
    {
        string name = char.ToUpperInvariant(a[1][0]) + a[1].Substring(1);
        var team = a.Length > 2 ? (TeamIndex)Enum.Parse(typeof(TeamIndex), a[2], true) : TeamIndex.Monster;
        var at = a.Length > 5 ? Spot(a, 3) : Kira.transform.position + Kira.inputBank.aimDirection * 10f;
        var prefab = BodyCatalog.FindBodyPrefab(name) ?? BodyCatalog.FindBodyPrefab(name + "Body");
        CharacterBody body;
        if (prefab) (body = Object.Instantiate(prefab, at, Quaternion.identity).GetComponent<CharacterBody>()).teamComponent.teamIndex = team;
        else
        {
            prefab = MasterCatalog.FindMasterPrefab(name) ?? MasterCatalog.FindMasterPrefab(name + "Master") ?? throw new FormatException("no body or master " + a[1]);
            var master = Object.Instantiate(prefab).GetComponent<CharacterMaster>();
            master.teamIndex = team;
            body = master.SpawnBody(at, Quaternion.identity);
        }
        Say($"spawned {Label(body)} ({team}) at {V(at)}");
    }

    // The four input buttons, and the keys of the two extra slots; a press is down for one step.
    void Button(string how, string skill)
    {
        var key = skill == "standspecial" ? JJBAMod.JJBAPlugin.standSpecialKey.Value : skill == "ultimate" ? JJBAMod.JJBAPlugin.ultimateKey.Value : KeyCode.None;
        if (key == KeyCode.None) ButtonOf(Kira.inputBank, skill).PushState(how != "release");
        else if (how == "release") Input.Release(key);
        else Input.Press(key);
        if (how == "press") { Step(); Button("release", skill); }
    }
    static ref InputBankTest.ButtonState ButtonOf(InputBankTest bank, string skill)
    {
        switch (skill)
        {
            case "primary": return ref bank.skill1;
            case "secondary": return ref bank.skill2;
            case "utility": return ref bank.skill3;
            case "special": return ref bank.skill4;
        }
        throw new FormatException("no skill " + skill);
    }
    void Give(string item, int count)
    {
        var index = ItemCatalog.FindItemIndex(item);
        if (index == ItemIndex.None) throw new FormatException("no item " + item);
        User.cachedMaster.inventory.GiveItem(index, count);
        Say($"given {count} {item} (now {User.cachedMaster.inventory.GetItemCount(index)})");
    }

    // A run at the difficulty ends now.
    void End(string how, string difficulty)
    {
        int i = Array.IndexOf(new[] { "drizzle", "rainstorm", "monsoon" }, difficulty);
        var index = i >= 0 ? (DifficultyIndex)i : (DifficultyIndex)Enum.Parse(typeof(DifficultyIndex), difficulty, true);
        var ending = how == "win" ? RoR2Content.GameEndings.MainEnding : how == "obliterate" ? RoR2Content.GameEndings.ObliterationEnding
            : how == "lose" ? RoR2Content.GameEndings.StandardLoss : throw new FormatException("end win|obliterate|lose DIFFICULTY");
        var run = NewRun(index);
        Say($"run ends: {ending.cachedName}, {index} (coefficient {F(run.difficultyCoefficient)})");
        run.BeginGameOver(ending);
    }

    void Status()
    {
        Say($"time {F(Time.fixedTime)}");
        foreach (var b in Bodies())
        {
            var h = b.healthComponent;
            Say($"  {Label(b)} {b.teamComponent.teamIndex} at {V(b.transform.position)} health {F(h.health)}/{F(h.fullHealth)} shield {F(h.shield)} buffs [{string.Join(", ", b.Buffs.Select(d => $"{d.name} x{b.GetBuffCount(d)}"))}]");
        }
        if (!Kira) { Say("Kira is gone"); return; }
        var stand = Kira.GetComponent<StandUser>();
        Say($"gauge {F(stand.Gauge)}/{F(stand.MaxGauge)}{(stand.IsBroken ? " broken" : "")}{(stand.IsSealed ? " sealed" : "")}");
        foreach (var s in Kira.GetComponents<GenericSkill>()) Say($"  {Slot(s)} {SkillName(s)}: stock {s.stock}/{s.maxStock}, cooldown {F(s.cooldownRemaining)}");
        var gauge = Rig.hud.GetComponentsInChildren<TextMeshProUGUI>(true).FirstOrDefault(t => t.name == "StandGauge");
        Say("hud: " + (gauge ? gauge.text : "-"));
    }
    static string SkillName(GenericSkill s) => T((s.skillDef ? s.skillDef : s.skillFamily.variants[0].skillDef).skillNameToken);
    static string Slot(GenericSkill s)
    {
        var l = s.GetComponent<SkillLocator>();
        var extra = s.GetComponent<ExtraSkillSlot>();
        return s == l.primary ? "primary" : s == l.secondary ? "secondary" : s == l.utility ? "utility" : s == l.special ? "special"
            : s == extra.standSpecial ? "standspecial" : s == extra.skill ? "ultimate" : s.skillName;
    }
    void OnDamage(DamageReport r) => Say($"damage: {Who(r.attacker)} -> {Label(r.victimBody)} {F(r.damageDealt)} (health {F(r.victim.health)}, shield {F(r.victim.shield)})");
    void OnDeath(DamageReport r) => Say($"death: {Label(r.victimBody)} by {Who(r.attacker)}");
    void OnAchievement(string id) => Say("achievement granted: " + id);
    void OnUnlockable(UserProfile profile, UnlockableDef def) => Say("unlockable unlocked: " + def.cachedName);
}
