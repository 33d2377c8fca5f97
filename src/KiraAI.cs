/*
 * Builds the Kira AI master from a blank master prefab, speeds up its aim and adds five skill
 * drivers. The drivers are evaluated in the order their components are added, not the order in
 * which they are configured. That order is First Bomb, primary swing, utility dash, special, then
 * a skill-less chase driver. Each driver claims a distance band, so the enemy's range together
 * with skill readiness decides which one is chosen.
 */
using JJBAMod.Modules.Stands;
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;

namespace JJBAMod.Survivors.Kira
{
    public static class KiraAI
    {
        public static void Init(GameObject bodyPrefab, string masterName)
        {
            GameObject master = JJBAMod.Modules.Prefabs.CreateBlankMasterPrefab(bodyPrefab, masterName);

            // The BaseAI is used without a null check, so the blank master prefab must carry one.
            BaseAI baseAI = master.GetComponent<BaseAI>();
            // A short damp time and a high maximum speed make the aim settle onto a target
            // quickly.
            baseAI.aimVectorDampTime = 0.1f;
            baseAI.aimVectorMaxSpeed = 360f;

            // First Bomb's driver is added ahead of the primary's, which needs no ready skill and
            // would otherwise take every enemy within 8 m.
            AISkillDriver bombDriver = master.AddComponent<AISkillDriver>();
            AISkillDriver primaryDriver = master.AddComponent<AISkillDriver>();
            primaryDriver.customName = "Use Primary Swing";
            primaryDriver.skillSlot = SkillSlot.Primary;
            primaryDriver.requiredSkill = null;
            primaryDriver.requireSkillReady = false;
            primaryDriver.requireEquipmentReady = false;
            // Infinite health bounds mean neither Kira's health nor the target's can rule the
            // primary out.
            primaryDriver.minUserHealthFraction = float.NegativeInfinity;
            primaryDriver.maxUserHealthFraction = float.PositiveInfinity;
            primaryDriver.minTargetHealthFraction = float.NegativeInfinity;
            primaryDriver.maxTargetHealthFraction = float.PositiveInfinity;
            primaryDriver.minDistance = 0f;
            // Primary does not wait for a ready skill, so any enemy within 8 m selects it while
            // First Bomb is not ready, before the drivers below are tried.
            primaryDriver.maxDistance = 8f;
            primaryDriver.selectionRequiresTargetLoS = false;
            primaryDriver.selectionRequiresOnGround = false;
            primaryDriver.selectionRequiresAimTarget = false;
            // -1 removes any cap on how many times this driver may be chosen.
            primaryDriver.maxTimesSelected = -1;
            primaryDriver.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            primaryDriver.activationRequiresTargetLoS = false;
            primaryDriver.activationRequiresAimTargetLoS = false;
            primaryDriver.activationRequiresAimConfirmation = false;
            primaryDriver.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            primaryDriver.moveInputScale = 1f;
            primaryDriver.aimType = AISkillDriver.AimType.AtMoveTarget;
            primaryDriver.ignoreNodeGraph = false;
            primaryDriver.shouldSprint = false;
            primaryDriver.shouldFireEquipment = false;
            // Hold keeps the button down for as long as the driver stays active.
            primaryDriver.buttonPressType = AISkillDriver.ButtonPressType.Hold;
            // A negative value leaves the AI's normal driver update timing in place.
            primaryDriver.driverUpdateTimerOverride = -1f;
            primaryDriver.resetCurrentEnemyOnNextDriverSelection = false;
            primaryDriver.noRepeat = false;
            // No follow-up driver is forced after this one.
            primaryDriver.nextHighPriorityOverride = null;

            bombDriver.customName = "Use Secondary First Bomb";
            bombDriver.skillSlot = SkillSlot.Secondary;
            // This driver waits for a ready skill, unlike the primary that shares its 0 to 8 m
            // band.
            bombDriver.requireSkillReady = true;
            bombDriver.minDistance = 0f;
            bombDriver.maxDistance = 8f;
            bombDriver.selectionRequiresTargetLoS = false;
            bombDriver.selectionRequiresOnGround = false;
            bombDriver.selectionRequiresAimTarget = false;
            bombDriver.maxTimesSelected = -1;
            bombDriver.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            bombDriver.activationRequiresTargetLoS = false;
            bombDriver.activationRequiresAimTargetLoS = false;
            // This is the only driver here that waits for aim confirmation, so the touch is
            // pressed only once the aim is on the target.
            bombDriver.activationRequiresAimConfirmation = true;
            bombDriver.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            bombDriver.moveInputScale = 1f;
            bombDriver.aimType = AISkillDriver.AimType.AtMoveTarget;
            bombDriver.buttonPressType = AISkillDriver.ButtonPressType.Hold;

            AISkillDriver utilityDriver = master.AddComponent<AISkillDriver>();
            utilityDriver.customName = "Use Utility Bomb Dash";
            utilityDriver.skillSlot = SkillSlot.Utility;
            utilityDriver.requireSkillReady = true;
            // The utility covers 8 to 20 m, just beyond the bomb and primary band, and needs line
            // of sight to be selected. Example: an enemy at 12 m in sight with the dash ready
            // selects this driver.
            utilityDriver.minDistance = 8f;
            utilityDriver.maxDistance = 20f;
            utilityDriver.selectionRequiresTargetLoS = true;
            utilityDriver.selectionRequiresOnGround = false;
            utilityDriver.selectionRequiresAimTarget = false;
            utilityDriver.maxTimesSelected = -1;
            utilityDriver.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            utilityDriver.activationRequiresTargetLoS = false;
            utilityDriver.activationRequiresAimTargetLoS = false;
            utilityDriver.activationRequiresAimConfirmation = false;
            // The body strafes around the target instead of running straight at it while the dash
            // is pressed.
            utilityDriver.movementType = AISkillDriver.MovementType.StrafeMovetarget;
            utilityDriver.moveInputScale = 1f;
            utilityDriver.aimType = AISkillDriver.AimType.AtMoveTarget;
            utilityDriver.buttonPressType = AISkillDriver.ButtonPressType.Hold;

            AISkillDriver specialDriver = master.AddComponent<AISkillDriver>();
            specialDriver.customName = "Use Special Sheer Heart Attack";
            specialDriver.skillSlot = SkillSlot.Special;
            specialDriver.requireSkillReady = true;
            // The 0 m lower bound overlaps the primary, which is tried earlier. Example: an enemy
            // at 15 m with the dash on cooldown selects this driver if the special is ready.
            specialDriver.minDistance = 0f;
            specialDriver.maxDistance = 20f;
            specialDriver.selectionRequiresTargetLoS = false;
            specialDriver.selectionRequiresOnGround = false;
            specialDriver.selectionRequiresAimTarget = false;
            specialDriver.maxTimesSelected = -1;
            specialDriver.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            specialDriver.activationRequiresTargetLoS = false;
            specialDriver.activationRequiresAimTargetLoS = false;
            specialDriver.activationRequiresAimConfirmation = false;
            specialDriver.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            specialDriver.moveInputScale = 1f;
            specialDriver.aimType = AISkillDriver.AimType.AtMoveTarget;
            specialDriver.buttonPressType = AISkillDriver.ButtonPressType.Hold;

            AISkillDriver chaseDriver = master.AddComponent<AISkillDriver>();
            chaseDriver.customName = "Chase";
            chaseDriver.skillSlot = SkillSlot.None;
            chaseDriver.requireSkillReady = false;
            chaseDriver.minDistance = 0f;
            // With no skill, no readiness check and no upper distance, this driver catches any
            // enemy the drivers above did not, and simply chases it.
            chaseDriver.maxDistance = float.PositiveInfinity;
            chaseDriver.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            chaseDriver.activationRequiresTargetLoS = false;
            chaseDriver.activationRequiresAimTargetLoS = false;
            chaseDriver.activationRequiresAimConfirmation = false;
            chaseDriver.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            chaseDriver.moveInputScale = 1f;
            chaseDriver.aimType = AISkillDriver.AimType.AtMoveTarget;
            chaseDriver.buttonPressType = AISkillDriver.ButtonPressType.Hold;
        }
    }
}
