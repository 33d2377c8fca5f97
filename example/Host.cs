/*
 * Runs a scripted game session in one process and prints what it observes as text lines. Load
 * comes first: it loads plugins and content once, then lists survivors and Kira's skills. StartRun
 * then builds a run, HUD, camera rig and player master, spawns Kira and steps until Kira's body
 * machine reaches its main state. Only after that may Run take commands, since they use Kira, User
 * and Rig. Every engine step goes through Step, which reports new bodies, camera takeovers and
 * overlay titles. The handlers hooked in the constructor print damage, deaths and unlocks until
 * Dispose unhooks them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using JJBAMod.Modules.Stands;
using RoR2;
using RoR2.ContentManagement;
using RoR2.UI;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
using static RoR2.RoR2Content.GameEndings;
namespace Example;

// The game's part: loads the plugins, starts a run as Kira and plays commands on it.
public class Host : IDisposable
{
    public const string KiraBody = "TeltelixKiraBody";
    /// <summary>
    /// Static, so plugins and content load at most once per process, even across several Host
    /// objects; a later Load only prints the catalogs again.
    /// </summary>
    static bool loaded;
    readonly TextWriter output;
    readonly string folder;
    /// <summary>
    /// Maps each body to its number, filled by Label. Step treats any body not yet here as new, so
    /// a body labelled before the next step is never reported as appearing. This covers Kira and a
    /// spawn command's body. Entries are never removed.
    /// </summary>
    readonly Dictionary<CharacterBody, int> ids = new();
    /// <summary>
    /// Overlay titles already printed during the current camera takeover; cleared on every camera
    /// change so the next takeover prints them again.
    /// </summary>
    readonly HashSet<string> overlays = new();
    bool cameraTaken;
    /// <summary>
    /// When set, Run prints each command after "&gt; "; blank lines and lines starting with # are
    /// not echoed.
    /// </summary>
    public bool Echo;
    public LocalUser User;
    public CharacterBody Kira;
    public CameraRigController Rig;

    public Host(TextWriter output, string folder = null)
    {
        (this.output, this.folder) = (output, folder ?? AppContext.BaseDirectory);
        // These are static events, so the handlers stay hooked, and keep printing, until Dispose.
        GlobalEventManager.onServerDamageDealt += OnDamage; GlobalEventManager.onCharacterDeathGlobal += OnDeath;
        AchievementManager.onAchievementGranted += OnAchievement; UserProfile.onUnlockableGranted += OnUnlockable;
    }
    public void Dispose()
    {
        GlobalEventManager.onServerDamageDealt -= OnDamage; GlobalEventManager.onCharacterDeathGlobal -= OnDeath;
        AchievementManager.onAchievementGranted -= OnAchievement; UserProfile.onUnlockableGranted -= OnUnlockable;
    }
    void Say(string text) => output.WriteLine(text);
    /// <summary>
    /// At most two decimals in invariant culture: 3.14159 gives "3.14" and 2 gives "2".
    /// </summary>
    static string F(float f) => f.ToString("0.##", CultureInfo.InvariantCulture);
    static string V(Vector3 v) => $"({F(v.x)} {F(v.y)} {F(v.z)})";
    static string T(string token) => Language.GetString(token) ?? "-";
    /// <summary>
    /// Invariant parsing, so "1.5" reads the same in any locale; bad text throws FormatException,
    /// which Run reports as unreadable input.
    /// </summary>
    static float N(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    /// <summary>
    /// Three numbers from index i on; too few tokens throw IndexOutOfRangeException, also reported
    /// as unreadable.
    /// </summary>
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
        // A missing Kira body throws InvalidOperationException, which Program prints before
        // exiting with code 1.
        var kira = BodyCatalog.FindBodyPrefab(KiraBody) ?? throw new InvalidOperationException("Kira is not loaded");
        Say($"Kira's loadout: passive {T(kira.GetComponent<SkillLocator>().passiveSkill.skillNameToken)}");
        foreach (var s in kira.GetComponents<GenericSkill>()) Say($"  {Slot(s)}: {SkillName(s)}");
    }

    // The mod loader: the folder's BepInPlugin types, hard dependencies first.
    void LoadPlugins()
    {
        // Set before any plugin starts, since a plugin's Config and KiraConfig build their file
        // paths from it.
        Paths.ConfigPath = Path.Combine(folder, "config");
        // Keyed by GUID, so plugins start in GUID order unless a dependency pulls one earlier. A
        // later DLL declaring the same GUID replaces an earlier one.
        var plugins = new SortedDictionary<string, (Type type, BepInPlugin meta, string path)>();
        foreach (string path in Directory.GetFiles(folder, "*.dll"))
            try
            {
                Type[] types;
                // When some types fail to load, the ones that did load are kept and the failed
                // entries are null, hence the null check on t.
                try { types = Assembly.LoadFrom(path).GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var t in types)
                    if (t?.GetCustomAttribute<BepInPlugin>() is BepInPlugin meta && t.IsSubclassOf(typeof(BaseUnityPlugin))) plugins[meta.GUID] = (t, meta, path);
            }
            catch (Exception) { }
        // GUID to outcome: false while a plugin is starting or after it was skipped, true once it
        // has loaded.
        var started = new Dictionary<string, bool>();
        // Starts a plugin after its dependencies, recursively, and returns whether it loaded. An
        // absent or failed dependency skips the plugin unless the attribute's last argument is an
        // int other than 1: flags 1 or a non-int value skips it, flags 2 does not. In a cycle
        // where A needs B and B needs A, the second visit to A finds false, so both are skipped.
        bool Start(string guid)
        {
            if (started.TryGetValue(guid, out bool done)) return done;
            started[guid] = false;
            var (type, meta, path) = plugins[guid];
            // BepInDependency(guid, flags) keeps only its arguments; flags 1 is hard
            foreach (var d in type.GetCustomAttributesData().Where(d => d.AttributeType == typeof(BepInDependency)).Select(d => d.ConstructorArguments))
                if (!(plugins.ContainsKey((string)d[0].Value) && Start((string)d[0].Value)) && d[^1].Value is not (int and not 1))
                { Say($"plugin {guid} skipped: missing dependency {d[0].Value}"); return false; }
            // Info is set before Awake, which runs when the object turns active
            var go = new GameObject(guid);
            // Inactive, so AddComponent does not run Awake before Info is set; Config and Logger
            // both read Info.
            go.SetActive(false);
            ((BaseUnityPlugin)go.AddComponent(type)).Info = new PluginInfo { Location = path, Metadata = meta };
            // Turning the object active runs the plugin's Awake.
            go.SetActive(true);
            Say($"plugin {meta.Name} {meta.Version} loaded from {Path.GetFileName(path)}");
            return started[guid] = true;
        }
        foreach (string guid in plugins.Keys) Start(guid);
    }

    public void StartRun()
    {
        // A fixed seed, so the same commands give the same Unity random values on every run of the
        // program.
        UnityEngine.Random.InitState(0);
        User = LocalUserManager.GetFirstLocalUser();
        AchievementManager.Install(User);
        NewRun(DifficultyIndex.Normal);
        var hud = new GameObject("HUD").AddComponent<HUD>();
        (hud.mainContainer = new GameObject("MainContainer")).transform.SetParent(hud.transform, false);
        Rig = User.cameraRigController = new GameObject("CameraRig").AddComponent<CameraRigController>();
        (Rig.hud, Rig.localUserViewer) = (hud, User);
        var master = User.cachedMaster = new GameObject("PlayerMaster", typeof(Inventory), typeof(PlayerCharacterMasterController)).AddComponent<CharacterMaster>();
        (master.bodyPrefab, master.teamIndex) = (BodyCatalog.FindBodyPrefab(KiraBody), TeamIndex.Player);
        // Labelled at once, so Kira is #1 on a fresh host and is never reported by Step; the body
        // is also the camera target and the user's cached body.
        Label(Rig.targetBody = User.cachedBody = Kira = master.SpawnBody(Vector3.zero, Quaternion.identity));
        // the spawn state runs out before the player acts
        var machine = EntityStateMachine.FindByCustomName(Kira.gameObject, "Body");
        // Up to 250 steps; if the machine is still not in its main state by then, the run starts
        // anyway.
        for (int i = 0; i < 250 && !machine.IsInMainState(); i++) Step();
        Say($"run started: {Label(Kira)} at {V(Kira.transform.position)}, camera on {Label(Rig.targetBody)}");
    }
    static RoR2.Run NewRun(DifficultyIndex difficulty)
    {
        // Destroyed immediately rather than at the end of the frame, so the old run object is gone
        // before the new one is added.
        if (RoR2.Run.instance) Object.DestroyImmediate(RoR2.Run.instance.gameObject);
        var run = new GameObject("Run").AddComponent<RoR2.Run>();
        run.selectedDifficulty = difficulty;
        return run;
    }

    // One command; false on quit.
    public bool Run(string line)
    {
        // A null separator splits on whitespace and empty entries are dropped, so "aim   1 2  3"
        // gives four tokens.
        var a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0 || a[0][0] == '#') return true;
        if (Echo) Say("> " + line);
        try
        {
            switch (a[0])
            {
                case "quit": return false;
                case "spawn": Spawn(a); break;
                case "aim":
                    // "aim nearest" takes the living enemy with the smallest squared distance to
                    // Kira's core, throwing when there is none; otherwise the command reads three
                    // coordinates. Kira then aims from its aim origin toward that point.
                    var at = a[1] == "nearest" ? Enemies().OrderBy(b => (b.corePosition - Kira.corePosition).sqrMagnitude).First().corePosition : Spot(a, 1);
                    Kira.inputBank.aimDirection = (at - Kira.aimOrigin).normalized;
                    break;
                case "move": Kira.inputBank.moveVector = new Vector3(N(a[1]), 0f, N(a[2])); break;
                case "press" or "hold" or "release": Button(a[0], a[1]); break;
                // Steps while more than 0.0001 s remain, so a partial step rounds up and float
                // error cannot add an extra step. With 0.02 s steps, wait 0.05 runs at 0.05, 0.03
                // and 0.01: three steps.
                case "wait": for (float t = N(a[1]); t > 0.0001f; t -= Time.fixedDeltaTime) Step(); break;
                case "hit":
                    // The first living enemy is named as both attacker and inflictor.
                    var enemy = Enemies().FirstOrDefault()?.gameObject ?? throw new InvalidOperationException("no living enemy to hit Kira");
                    Kira.healthComponent.TakeDamage(new DamageInfo { damage = N(a[1]), attacker = enemy, inflictor = enemy, position = Kira.corePosition });
                    break;
                case "give":
                    var (item, count, items) = (ItemCatalog.FindItemIndex(a[1]), a.Length > 2 ? int.Parse(a[2]) : 1, User.cachedMaster.inventory);
                    if (item == ItemIndex.None) throw new FormatException("no item " + a[1]);
                    items.GiveItem(item, count);
                    Say($"given {count} {a[1]} (now {items.GetItemCount(item)})");
                    break;
                case "status": Status(); break;
                case "end": // win|obliterate|lose DIFFICULTY: a run at the difficulty ends now
                    var ending = a[1] switch
                    {
                        "win" => MainEnding, "obliterate" => ObliterationEnding, "lose" => StandardLoss,
                        _ => throw new FormatException("end win|obliterate|lose DIFFICULTY")
                    };
                    // drizzle, rainstorm and monsoon map to indexes 0, 1 and 2; any other word is
                    // parsed case-insensitively as a DifficultyIndex name.
                    int i = Array.IndexOf(new[] { "drizzle", "rainstorm", "monsoon" }, a[2]);
                    var run = NewRun(i >= 0 ? (DifficultyIndex)i : Enum.Parse<DifficultyIndex>(a[2], true));
                    Say($"run ends: {ending.cachedName}, {run.selectedDifficulty} (coefficient {F(run.difficultyCoefficient)})");
                    run.BeginGameOver(ending);
                    break;
                default: throw new FormatException("unknown command");
            }
        }
        catch (Exception e)
        {
            // Malformed input, such as bad numbers, missing tokens or unknown names or commands,
            // prints "cannot read"; any other exception prints its type. Either way the command
            // loop goes on.
            Say(e is FormatException or IndexOutOfRangeException or OverflowException or ArgumentException
                ? $"cannot read \"{line}\": {e.Message}" : $"error in \"{line}\": {e.GetType().Name}: {e.Message}");
        }
        // True even after an error, so only quit stops the loop.
        return true;
    }

    // One engine step, then what it brought: new bodies, the camera, the overlay's title.
    void Step()
    {
        World.Step(Time.fixedDeltaTime);
        // A body missing from ids is new, and Label adds it while printing, so each body is
        // reported once. A body whose master has an owner is reported as a summon by the owner's
        // body.
        foreach (var b in Bodies().Where(b => !ids.ContainsKey(b)))
        {
            var owner = b.master && b.master.minionOwnership ? b.master.minionOwnership.ownerMaster : null;
            Say($"{(owner ? "summon" : "appears")}: {Label(b)}{(owner ? " by " + Label(owner.GetBody()) : "")} at {V(b.transform.position)}");
        }
        // A missing rig counts as not taken; the flag flips once per change and prints one line.
        if (cameraTaken != (Rig && Rig.overrideCam != null))
        {
            cameraTaken = !cameraTaken;
            overlays.Clear();
            Say(cameraTaken ? $"camera taken over by {Rig.overrideCam.GetType().Name}" : "camera given back");
        }
        // While the camera is taken, each non-empty TextMeshPro text other than the StandGauge
        // object is printed once per takeover.
        if (cameraTaken)
            foreach (var go in World.Objects)
                if (go.name != "StandGauge" && go.GetComponent<TextMeshProUGUI>()?.text is { Length: > 0 } title && overlays.Add(title))
                    Say("overlay title: " + title);
    }
    /// <summary>
    /// A copy, so callers may spawn or destroy bodies while going through it.
    /// </summary>
    static List<CharacterBody> Bodies() => CharacterBody.readOnlyInstancesList.ToList();
    static IEnumerable<CharacterBody> Enemies() => Bodies().Where(b => b.teamComponent.teamIndex != TeamIndex.Player && b.healthComponent.alive);
    /// <summary>
    /// The name without "(Clone)", plus a number handed out on first sight: the third distinct body
    /// gets #3. A null or destroyed body prints "nobody".
    /// </summary>
    string Label(CharacterBody b) => !b ? "nobody" : b.name.Replace("(Clone)", "") + "#" + (ids.TryGetValue(b, out int id) ? id : ids[b] = ids.Count + 1);
    string Who(GameObject go) => !go ? "world" : go.GetComponent<CharacterBody>() is CharacterBody b && b ? Label(b) : go.name;

    // spawn NAME [TEAM] [X Y Z]: a body, or a master with its AI
    void Spawn(string[] a)
    {
        // Team defaults to Monster and is parsed case-insensitively. Coordinates count only with
        // six or more tokens, so "spawn Beetle Monster 1 2" uses the default spot 10 units along
        // Kira's aim.
        var team = a.Length > 2 ? Enum.Parse<TeamIndex>(a[2], true) : TeamIndex.Monster;
        var at = a.Length > 5 ? Spot(a, 3) : Kira.transform.position + Kira.inputBank.aimDirection * 10f;
        // NAME is tried as given, then with "Body" appended; failing both, it is tried as a master
        // with "Master" appended, which spawns that master's body.
        var prefab = BodyCatalog.FindBodyPrefab(a[1]) ?? BodyCatalog.FindBodyPrefab(a[1] + "Body");
        CharacterBody body;
        if (prefab) (body = Object.Instantiate(prefab, at, Quaternion.identity).GetComponent<CharacterBody>()).teamComponent.teamIndex = team;
        else
        {
            // A name that matches no body and no master throws FormatException, reported as
            // unreadable.
            var master = Object.Instantiate(MasterCatalog.FindMasterPrefab(a[1]) ?? MasterCatalog.FindMasterPrefab(a[1] + "Master")
                ?? throw new FormatException("no body or master " + a[1])).GetComponent<CharacterMaster>();
            master.teamIndex = team;
            body = master.SpawnBody(at, Quaternion.identity);
        }
        Say($"spawned {Label(body)} ({team}) at {V(at)}");
    }

    // The skills: four input buttons, then the extra slots' keys. A press is down for one step.
    static readonly string[] Slots = { "primary", "secondary", "utility", "special", "standspecial", "ultimate" };
    void Button(string how, string skill)
    {
        var (b, i, down) = (Kira.inputBank, Array.IndexOf(Slots, skill), how != "release");
        // Slot 4 reads the stand special key and every other slot the ultimate key; only slots 4
        // and 5 use it.
        var key = (i == 4 ? JJBAMod.JJBAPlugin.standSpecialKey : JJBAMod.JJBAPlugin.ultimateKey).Value;
        if (i < 0) throw new FormatException("no skill " + skill);
        // One of the four input-bank buttons, selected by reference so that the chosen one
        // receives the new state.
        if (i < 4) (i == 0 ? ref b.skill1 : ref i == 1 ? ref b.skill2 : ref i == 2 ? ref b.skill3 : ref b.skill4).PushState(down);
        else if (down) Input.Press(key);
        else Input.Release(key);
        // A press is held down for exactly one step, then released without a further step.
        if (how == "press") { Step(); Button("release", skill); }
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
        // The gauge text is found by object name, inactive objects included; "-" if there is none.
        var gauge = Rig.hud.GetComponentsInChildren<TextMeshProUGUI>(true).FirstOrDefault(t => t.name == "StandGauge");
        Say("hud: " + (gauge ? gauge.text : "-"));
    }
    /// <summary>
    /// With no assigned skill def, the family's first variant names the slot.
    /// </summary>
    static string SkillName(GenericSkill s) => T((s.skillDef ? s.skillDef : s.skillFamily.variants[0].skillDef).skillNameToken);
    static string Slot(GenericSkill s)
    {
        var (l, x) = (s.GetComponent<SkillLocator>(), s.GetComponent<ExtraSkillSlot>());
        // The order matches Slots, so the index gives the slot name; a skill in none of these six
        // places is named by its skillName. Both components must be on the body.
        int i = Array.IndexOf(new[] { l.primary, l.secondary, l.utility, l.special, x.standSpecial, x.skill }, s);
        return i < 0 ? s.skillName : Slots[i];
    }
    void OnDamage(DamageReport r) => Say($"damage: {Who(r.attacker)} -> {Label(r.victimBody)} {F(r.damageDealt)} (health {F(r.victim.health)}, shield {F(r.victim.shield)})");
    void OnDeath(DamageReport r) => Say($"death: {Label(r.victimBody)} by {Who(r.attacker)}");
    void OnAchievement(string id) => Say("achievement granted: " + id);
    void OnUnlockable(UserProfile profile, UnlockableDef def) => Say("unlockable unlocked: " + def.cachedName);
}
