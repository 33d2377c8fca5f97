/*
 * Builds parts of a character on prefabs: it swaps a body's entity state machines, adds a hitbox
 * group to a model, and makes a master prefab for the body. A body's machines are first cleared,
 * then added one by one. Plain machines go through AddMainEntityStateMachine with Idle as both
 * states, so they wait until a skill puts a state on them. The blank master is registered through
 * Content as soon as it is made.
 */
using System;
using EntityStates;
using R2API;
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace JJBAMod.Modules
{
    public static class Prefabs
    {
        /// <summary>
        /// DestroyImmediate removes the machines at once, even on a prefab. Calling this after
        /// adding machines would remove those too, so it comes first.
        /// </summary>
        public static void ClearEntityStateMachines(GameObject bodyPrefab)
        {
            foreach (EntityStateMachine machine in bodyPrefab.GetComponents<EntityStateMachine>())
                Object.DestroyImmediate(machine);
        }

        /// <summary>
        /// The machine starts in initialState and returns to mainState whenever it is sent to its
        /// main state.
        /// </summary>
        public static void AddMainEntityStateMachine(GameObject bodyPrefab, string machineName, Type mainState, Type initialState)
        {
            EntityStateMachine machine = bodyPrefab.AddComponent<EntityStateMachine>();
            machine.customName = machineName;
            machine.mainStateType = new SerializableEntityStateType(mainState);
            machine.initialStateType = new SerializableEntityStateType(initialState);
        }

        // A machine that idles until a skill puts a state on it.
        public static void AddEntityStateMachine(GameObject bodyPrefab, string machineName)
        {
            AddMainEntityStateMachine(bodyPrefab, machineName, typeof(Idle), typeof(Idle));
        }

        // The hitbox is the model's child of that name, found through its ChildLocator.
        public static void SetupHitBoxGroup(GameObject modelPrefab, string groupName, string hitboxName)
        {
            ChildLocator childLocator = modelPrefab.GetComponent<ChildLocator>();
            // A missing ChildLocator or a missing child both lead to the warning, and then no
            // group is added.
            Transform child = childLocator ? childLocator.FindChild(hitboxName) : null;
            if (!child)
            {
                Log.Warning(modelPrefab.name + " has no hitbox " + hitboxName);
                return;
            }
            HitBoxGroup group = modelPrefab.AddComponent<HitBoxGroup>();
            group.groupName = groupName;
            // The HitBox sits on the child itself, so the child's transform sets where the box is
            // and how big it is. The group holds only this one box.
            group.hitBoxes = new[] { child.gameObject.AddComponent<HitBox>() };
        }

        // The game's monster master without its AI drivers, pointed at the body and registered;
        // the caller adds its own drivers.
        public static GameObject CreateBlankMasterPrefab(GameObject bodyPrefab, string masterName)
        {
            GameObject master = PrefabAPI.InstantiateClone(Asset.Game<GameObject>("Prefabs/CharacterMasters/CommandoMonsterMaster"), masterName, true);
            master.GetComponent<CharacterMaster>().bodyPrefab = bodyPrefab;
            // Every driver is removed, so the master has no AI behaviour until the caller adds
            // drivers.
            foreach (AISkillDriver driver in master.GetComponents<AISkillDriver>())
                Object.DestroyImmediate(driver);
            Content.AddMasterPrefab(master);
            return master;
        }
    }
}
