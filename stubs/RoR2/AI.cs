// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using UnityEngine;
namespace RoR2.CharacterAI;
public class AISkillDriver : MonoBehaviour
{
    public enum TargetType { CurrentEnemy, CurrentLeader }
    public enum MovementType { Stop, ChaseMoveTarget, StrafeMovetarget }
    public enum AimType { None, AtMoveTarget, MoveDirection }
    public enum ButtonPressType { Hold }
    public string customName;
    public SkillSlot skillSlot = SkillSlot.None;
    public RoR2.Skills.SkillDef requiredSkill;
    public bool requireSkillReady, requireEquipmentReady, selectionRequiresTargetLoS, selectionRequiresOnGround, selectionRequiresAimTarget,
        activationRequiresTargetLoS, activationRequiresAimTargetLoS, activationRequiresAimConfirmation, ignoreNodeGraph, shouldSprint,
        shouldFireEquipment, resetCurrentEnemyOnNextDriverSelection, noRepeat;
    public float minDistance, maxDistance = float.PositiveInfinity, moveInputScale = 1f, driverUpdateTimerOverride = -1f,
        minUserHealthFraction = float.NegativeInfinity, maxUserHealthFraction = float.PositiveInfinity,
        minTargetHealthFraction = float.NegativeInfinity, maxTargetHealthFraction = float.PositiveInfinity;
    public int maxTimesSelected = -1;
    public TargetType moveTargetType;
    public MovementType movementType = MovementType.ChaseMoveTarget;
    public AimType aimType = AimType.AtMoveTarget;
    public ButtonPressType buttonPressType;
    public AISkillDriver nextHighPriorityOverride;
}
// Runs on the master: picks the first driver whose conditions hold and drives the body's input bank.
public class BaseAI : MonoBehaviour
{
    public bool fullVision;
    public float aimVectorDampTime, aimVectorMaxSpeed;
    static float Fraction(CharacterBody b) => b.healthComponent ? (b.healthComponent.health + b.healthComponent.shield) / Mathf.Max(1f, b.healthComponent.fullHealth) : 1f;
    void FixedUpdate()
    {
        var master = GetComponent<CharacterMaster>();
        var body = master ? master.GetBody() : null;
        var bank = body ? body.inputBank : null;
        if (!bank || !body.healthComponent.alive) return;
        var team = TeamComponent.GetObjectTeam(body.gameObject);
        // Takes the nearest living body of another team at any distance, and fullVision is never
        // read; the game's BaseAI finds targets through its vision rules.
        CharacterBody enemy = null, target = null;
        float best = float.PositiveInfinity;
        foreach (var b in CharacterBody.readOnlyInstancesList)
        {
            if (b == body || !b.healthComponent || !b.healthComponent.alive || TeamComponent.GetObjectTeam(b.gameObject) == team) continue;
            float d = (b.corePosition - body.corePosition).sqrMagnitude;
            if (d < best) (best, enemy) = (d, b);
        }
        var owner = master.minionOwnership ? master.minionOwnership.ownerMaster : null;
        var leader = owner ? owner.GetBody() : null;
        var locator = body.skillLocator;
        GenericSkill[] skills = locator ? new[] { locator.primary, locator.secondary, locator.utility, locator.special } : null;
        AISkillDriver sd = null;
        // Only distances, health fractions and requireSkillReady are checked, on every step;
        // BaseAI also applies line-of-sight, equipment, repeat and selection-count conditions and
        // reselects on a timer.
        foreach (var d in GetComponents<AISkillDriver>())
        {
            if (!(target = d.moveTargetType == AISkillDriver.TargetType.CurrentEnemy ? enemy : leader)) continue;
            float dist = (target.corePosition - body.corePosition).magnitude, user = Fraction(body), other = Fraction(target);
            if (dist < d.minDistance || dist > d.maxDistance || user < d.minUserHealthFraction || user > d.maxUserHealthFraction
                || other < d.minTargetHealthFraction || other > d.maxTargetHealthFraction) continue;
            var skill = skills != null && d.skillSlot >= 0 ? skills[(int)d.skillSlot] : null;
            if (d.requireSkillReady && (!skill || !skill.IsReady())) continue;
            sd = d;
            break;
        }
        var move = Vector3.zero;
        if (sd)
        {
            var to = target.corePosition - body.corePosition;
            to.y = 0f;
            // A chase stops at arm's length (1.5 m), since bodies do not push each other apart.
            bool near = to.sqrMagnitude < 1.5f * 1.5f;
            to = to.normalized;
            // Movement goes straight at or around the target and aim snaps at once; BaseAI paths
            // along its node graph and damps aim by aimVectorDampTime.
            move = sd.moveInputScale * (sd.movementType == AISkillDriver.MovementType.ChaseMoveTarget ? (near ? Vector3.zero : to)
                : sd.movementType == AISkillDriver.MovementType.StrafeMovetarget ? Vector3.Cross(Vector3.up, to) : Vector3.zero);
            if (sd.aimType == AISkillDriver.AimType.AtMoveTarget) bank.aimDirection = (target.corePosition - body.aimOrigin).normalized;
            else if (sd.aimType == AISkillDriver.AimType.MoveDirection && move != Vector3.zero) bank.aimDirection = move.normalized;
        }
        bank.moveVector = move;
        var pressed = sd && sd.buttonPressType == AISkillDriver.ButtonPressType.Hold ? sd.skillSlot : SkillSlot.None;
        // A skill that fires once a key press is let go while its state machine is busy, so a driver that stays selected
        // presses it again once the machine is back in its main state.
        var held = pressed != SkillSlot.None ? skills?[(int)pressed] : null;
        if (held && held.skillDef.mustKeyPress && !held.stateMachine.IsInMainState()) pressed = SkillSlot.None;
        bank.skill1.PushState(pressed == SkillSlot.Primary);
        bank.skill2.PushState(pressed == SkillSlot.Secondary);
        bank.skill3.PushState(pressed == SkillSlot.Utility);
        bank.skill4.PushState(pressed == SkillSlot.Special);
    }
}
