using R2API;
using RoR2;
using TMPro;
using UnityEngine;

namespace JJBAMod.Modules.Stands
{
    // The stand of one body: its gauge, its state (out, broken, sealed), the stand object that
    // hovers beside the user and acts, and the user's gauge on the local HUD.
    public class StandUser : MonoBehaviour, IOnIncomingDamageServerReceiver
    {
        // Every figure of the stand rule, in one place.
        public const float RestDelay = 1.5f;            // seconds after the last use before the stand rests
        public const float RefillPerSecond = 0.1f;      // share of the full gauge refilled each second at rest
        public const float DamageShare = 0.5f;          // share of each hit taken from the gauge while out
        public const float BrokenSpeedReduction = 0.5f; // broken: move speed divided by 1.5
        public const float BrokenArmorLoss = 30f;       // broken: -30 armor, about 23% more damage taken
        public const float ActionTravelShare = 0.2f;    // share of an untargeted action spent getting there
        public const float ReturnSpeed = 15f;           // how fast the stand comes back to its hover spot

        public StandDefinition definition;
        public string bodyName;

        public GameObject StandObject { get; private set; }
        public HitBoxGroup hitBoxGroup { get; private set; }
        public float Gauge { get; private set; }
        public float MaxGauge => definition.maxGauge;
        public bool IsBroken { get; private set; }
        public bool IsSealed => sealToken != null && Time.fixedTime < sealEnd;
        public float GaugeFraction => Gauge / MaxGauge;
        public Vector3 StandPosition => StandObject ? StandObject.transform.position : transform.position;
        public Vector3 ActionPoint => acting ? actionPoint : StandPosition;

        private CharacterBody body;
        private CharacterDirection characterDirection;
        private Transform model;
        private Vector3 modelBaseScale;
        private Animator animator;
        private TextMeshProUGUI gaugeText;
        private bool isOut, statsDirty;
        private float restAt;
        private string sealToken;
        private float sealEnd;

        private bool acting;
        private bool targeted;
        private HurtBox actionTarget;
        private Vector3 actionDirection;
        private float actionReach;
        private float actionStart, arriveTime, actionEnd;
        private Vector3 startOffset;   // where the action started, from the hover spot
        private Vector3 actionPoint;

        private void Awake()
        {
            if (definition == null) definition = new StandDefinition();
            body = GetComponent<CharacterBody>();
            characterDirection = GetComponent<CharacterDirection>();
            Gauge = MaxGauge;

            // The stand is its own scene object: the model, and beside it the hitbox, unscaled by the model.
            StandObject = new GameObject(bodyName + "Stand");
            if (definition.standModelPrefab)
            {
                model = Instantiate(definition.standModelPrefab, StandObject.transform).transform;
                modelBaseScale = model.localScale;
                animator = model.GetComponentInChildren<Animator>(true);
            }
            GameObject box = new GameObject("StandHitbox");
            box.transform.SetParent(StandObject.transform, false);
            box.transform.localPosition = definition.hitboxCenter;
            box.transform.localScale = definition.hitboxSize;
            hitBoxGroup = StandObject.AddComponent<HitBoxGroup>();
            hitBoxGroup.groupName = "Stand";
            hitBoxGroup.hitBoxes = new[] { box.AddComponent<HitBox>() };
            StandObject.SetActive(false);
        }

        public bool CanUseStand(float cost)
        {
            return !IsBroken && !IsSealed && Gauge >= cost;
        }

        // Never refuses: the skill defs decide who may use the stand.
        public void UseStand(float cost)
        {
            ComeOut();
            SetGauge(Gauge - cost);
        }

        public float DrainAll()
        {
            float fraction = GaugeFraction;
            SetGauge(0f);
            return fraction;
        }

        public void Seal(float duration, string token)
        {
            sealToken = token;
            sealEnd = Time.fixedTime + duration;
            UpdateHud();
        }

        public void Unseal()
        {
            sealToken = null;
            UpdateHud();
        }

        public void BeginAction(Vector3 direction, float reach, float duration)
        {
            StartAction(duration, duration * ActionTravelShare);
            targeted = false;
            actionDirection = direction.normalized;
            actionReach = reach;
            Place();
        }

        // Reaches the target one step before contactTime, so the hit that opens then finds it there
        // whatever order the step runs the components in.
        public void BeginTargetedAction(HurtBox target, float duration, float contactTime)
        {
            StartAction(duration, Mathf.Max(contactTime - Time.fixedDeltaTime, 0f));
            targeted = true;
            actionTarget = target;
            actionPoint = StandPosition;
            Place();
        }

        public void EndAction()
        {
            acting = false;
            actionTarget = null;
        }

        // The stand comes out to play it, as it does when used.
        public void PlayStandAnimation(string state, float crossfade = 0.1f)
        {
            ComeOut();
            if (animator) animator.CrossFadeInFixedTime(state, crossfade);
        }

        public void OnIncomingDamageServer(DamageInfo damageInfo)
        {
            // Only hits from others, and only while the stand is out and free to take them.
            if (!isOut || IsBroken || IsSealed || damageInfo.rejected || !damageInfo.attacker || damageInfo.attacker == gameObject)
                return;
            float taken = Mathf.Min(damageInfo.damage * DamageShare, Gauge);
            damageInfo.damage -= taken;
            SetGauge(Gauge - taken);
        }

        internal static void ApplyBrokenPenalty(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            StandUser standUser = sender ? sender.GetComponent<StandUser>() : null;
            if (!standUser || !standUser.IsBroken)
                return;
            args.moveSpeedReductionMultAdd += BrokenSpeedReduction;
            args.armorAdd -= BrokenArmorLoss;
        }

        private void FixedUpdate()
        {
            // Stats follow a break or a repair from the next step on, so the hit that breaks the stand is not itself made worse.
            if (statsDirty && body) body.RecalculateStats();
            statsDirty = false;
            if (acting && Time.fixedTime >= actionEnd) EndAction();
            if (isOut && !acting && Time.fixedTime >= restAt) SetOut(false);
            if (!isOut) SetGauge(Gauge + MaxGauge * RefillPerSecond * Time.fixedDeltaTime);
            if (isOut) Place();
        }

        private void Update()
        {
            UpdateHud();
        }

        private void OnDestroy()
        {
            if (StandObject) Destroy(StandObject);
            if (gaugeText) Destroy(gaugeText.gameObject);
        }

        // Empty breaks the stand, full again repairs it; both change the user's stats.
        private void SetGauge(float value)
        {
            Gauge = Mathf.Clamp(value, 0f, MaxGauge);
            UpdateHud();
            bool broken = IsBroken ? Gauge < MaxGauge : Gauge <= 0f;
            if (broken == IsBroken)
                return;
            IsBroken = broken;
            statsDirty = true;
        }

        private void ComeOut()
        {
            SetOut(true);
            restAt = Mathf.Max(restAt, Time.fixedTime + RestDelay);
        }

        private void SetOut(bool value)
        {
            // Coming out, it appears at its hover spot.
            if (value && !isOut && StandObject)
            {
                StandObject.transform.position = Hover();
                StandObject.transform.rotation = Facing();
            }
            isOut = value;
            if (StandObject) StandObject.SetActive(value);
        }

        private void StartAction(float duration, float travelTime)
        {
            SetOut(true);
            acting = true;
            actionStart = Time.fixedTime;
            arriveTime = actionStart + travelTime;
            actionEnd = actionStart + duration;
            restAt = Mathf.Max(restAt, actionEnd + RestDelay);
            startOffset = StandPosition - Hover();
        }

        private Quaternion Facing()
        {
            return Look(characterDirection ? characterDirection.forward : transform.forward, Quaternion.identity);
        }

        private Vector3 Hover()
        {
            return (body ? body.corePosition : transform.position) + Facing() * definition.standOffset;
        }

        private static Quaternion Look(Vector3 forward, Quaternion otherwise)
        {
            forward.y = 0f;
            return forward.sqrMagnitude > 0.0001f ? Quaternion.LookRotation(forward) : otherwise;
        }

        // Hovers beside the user, or moves out to act and stays at the action point until the action ends.
        private void Place()
        {
            if (!StandObject)
                return;
            Transform stand = StandObject.transform;
            Vector3 hover = Hover();
            if (!acting)
            {
                stand.position = Vector3.Lerp(stand.position, hover, Mathf.Min(1f, ReturnSpeed * Time.fixedDeltaTime));
                stand.rotation = Facing();
            }
            else
            {
                Vector3 from = hover + startOffset;
                // A target that is gone leaves the stand where it last aimed.
                if (targeted && actionTarget)
                {
                    Vector3 target = actionTarget.transform.position;
                    actionPoint = target - (target - from).normalized * definition.standoffFromTarget;
                    actionDirection = target - from;
                }
                else if (!targeted)
                    actionPoint = hover + actionDirection * actionReach;
                float t = arriveTime > actionStart ? Mathf.Clamp01((Time.fixedTime - actionStart) / (arriveTime - actionStart)) : 1f;
                stand.position = Vector3.Lerp(from, actionPoint, t);
                stand.rotation = Look(actionDirection, Facing());
            }
            if (model) model.localScale = modelBaseScale * (acting ? definition.actionModelScale : definition.modelScale);
        }

        // Only the local player's own body shows its gauge, as "<name> <gauge>/<max>" in the stand's colour.
        private void UpdateHud()
        {
            LocalUser user = LocalUserManager.GetFirstLocalUser();
            CameraRigController rig = user != null && body && user.cachedBody == body ? user.cameraRigController : null;
            RoR2.UI.HUD hud = rig ? rig.hud : null;
            if (!hud)
                return;
            if (!gaugeText)
                gaugeText = CreateGaugeText(hud);
            string label = RoR2.Language.GetString(IsSealed ? sealToken : definition.standNameToken);
            gaugeText.text = label + " " + Mathf.RoundToInt(Gauge) + "/" + Mathf.RoundToInt(MaxGauge);
            gaugeText.color = definition.color;
        }

        private static TextMeshProUGUI CreateGaugeText(RoR2.UI.HUD hud)
        {
            // Borrows the font of the HUD's own text, since a new text has none in the game.
            TextMeshProUGUI source = hud.GetComponentInChildren<TextMeshProUGUI>(true);
            GameObject holder = new GameObject("StandGauge", typeof(RectTransform));
            holder.transform.SetParent(hud.transform, false);
            RectTransform rect = holder.transform as RectTransform;
            if (rect)
            {
                // A strip above the skill bar, centred.
                rect.anchorMin = new Vector2(0.35f, 0.14f);
                rect.anchorMax = new Vector2(0.65f, 0.19f);
                rect.offsetMin = Vector2.zero;
                rect.offsetMax = Vector2.zero;
            }
            TextMeshProUGUI text = holder.AddComponent<TextMeshProUGUI>();
            if (source)
            {
                text.font = source.font;
                text.fontSharedMaterial = source.fontSharedMaterial;
            }
            text.alignment = TextAlignmentOptions.Center;
            text.enableAutoSizing = true;
            text.fontSizeMin = 12f;
            text.fontSizeMax = 28f;
            return text;
        }
    }
}
