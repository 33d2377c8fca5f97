using RoR2;
using UnityEngine;

namespace JJBAMod.Modules.Stands
{
    // Picks the enemy the stand locks on to: the one nearest the aim, in range and in front.
    public class StandTracker : MonoBehaviour
    {
        private const float MinAimDot = 0.7f; // about 45 degrees either side of the aim

        public float maxTrackingDistance = 20f;

        private CharacterBody body;
        private InputBankTest inputBank;

        public static StandTracker Of(GameObject gameObject)
        {
            return gameObject ? gameObject.GetComponent<StandTracker>() : null;
        }

        private void Awake()
        {
            body = GetComponent<CharacterBody>();
            inputBank = GetComponent<InputBankTest>();
        }

        // Searched at each call, so it follows the enemies and the aim as they move.
        public HurtBox GetTrackingTarget()
        {
            Vector3 origin = inputBank ? inputBank.aimOrigin : transform.position;
            Vector3 aim = (inputBank ? inputBank.aimDirection : transform.forward).normalized;
            TeamIndex team = body && body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.None;

            SphereSearch search = new SphereSearch { origin = origin, radius = maxTrackingDistance, mask = LayerIndex.entityPrecise.mask, queryTriggerInteraction = QueryTriggerInteraction.UseGlobal };
            HurtBox best = null;
            float bestDot = MinAimDot;
            foreach (HurtBox hurtBox in search.RefreshCandidates().FilterCandidatesByHurtBoxTeam(TeamMask.GetEnemyTeams(team)).FilterCandidatesByDistinctHurtBoxEntities().GetHurtBoxes())
            {
                if (!hurtBox.healthComponent || !hurtBox.healthComponent.alive || hurtBox.healthComponent.gameObject == gameObject)
                    continue;
                float dot = Vector3.Dot(aim, (hurtBox.transform.position - origin).normalized);
                if (dot >= bestDot)
                {
                    best = hurtBox;
                    bestDot = dot;
                }
            }
            return best;
        }
    }
}
