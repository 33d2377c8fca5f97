/*
 * Keeps one bomb target per tracker, replicated with a single dirty bit. The server sets or clears
 * the target and marks the bit. OnSerialize writes the GameObject, and OnDeserialize resolves it
 * through SetTargetLocal, which also restamps the mark time on the receiving machine.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Survivors.Kira.Components
{
    // Tracks the enemy marked by the stand's bomb. The target's GameObject is synced by hand and
    // resolved to its HealthComponent locally; the mark lapses after 15 s.
    public class KiraBombTracker : NetworkBehaviour
    {
        private const uint targetDirtyBit = 1u << 0;

        private GameObject targetObject;

        private HealthComponent target;
        private float markTime;

        public HealthComponent Target => HasTarget ? target : null;

        public bool HasTarget
        {
            get
            {
                // Reading this clears target once it has died or 15 s have passed, so Target then
                // returns null; targetObject is left as it was.
                if (target && target.alive && Time.fixedTime - markTime < 15f)
                    return true;

                target = null;
                return false;
            }
        }

        [Server]
        public void ServerSetTarget(HealthComponent newTarget)
        {
            SetTargetLocal(newTarget ? newTarget.gameObject : null);
            SetDirtyBit(targetDirtyBit);
        }

        [Server]
        public void ServerClearTarget()
        {
            // Nothing is sent when no target is set.
            if (!targetObject)
                return;

            SetTargetLocal(null);
            SetDirtyBit(targetDirtyBit);
        }

        public void ClearTarget()
        {
            if (NetworkServer.active)
            {
                ServerClearTarget();
                return;
            }

            // On a client, clearing is local only and holds until the server sends a new value.
            SetTargetLocal(null);
        }

        private void SetTargetLocal(GameObject newTargetObject)
        {
            targetObject = newTargetObject;
            target = newTargetObject ? newTargetObject.GetComponent<HealthComponent>() : null;
            // Because each machine stamps its own time here, a client's 15 s window counts from
            // when it received the target.
            markTime = Time.fixedTime;
        }

        public override bool OnSerialize(NetworkWriter writer, bool initialState)
        {
            if (initialState)
            {
                // The initial state always carries the target, even if it is null.
                writer.Write(targetObject);
                return true;
            }

            // The packed dirty bits are written first, matching the read order in OnDeserialize.
            writer.WritePackedUInt32(syncVarDirtyBits);
            if ((syncVarDirtyBits & targetDirtyBit) != 0u)
            {
                writer.Write(targetObject);
                return true;
            }

            // Returning false tells the networking layer that nothing changed.
            return false;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            if (initialState)
            {
                SetTargetLocal(reader.ReadGameObject());
                return;
            }

            uint dirtyBits = reader.ReadPackedUInt32();
            if ((dirtyBits & targetDirtyBit) != 0u)
                SetTargetLocal(reader.ReadGameObject());
        }
    }
}
