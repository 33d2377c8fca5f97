using RoR2;
using RoR2.Achievements;
using UnityEngine;

namespace JJBAMod.Modules.Achievements
{
    // Granted when a run ends in a win or an obliteration while the local player is the required
    // body, on a difficulty whose coefficient is at least the required one.
    public abstract class BaseMasteryAchievement : BaseAchievement
    {
        public abstract string RequiredCharacterBody { get; }
        public abstract float RequiredDifficultyCoefficient { get; }

        public override void OnInstall()
        {
            base.OnInstall();
            Run.onClientGameOverGlobal += OnClientGameOverGlobal;
        }

        public override void OnUninstall()
        {
            Run.onClientGameOverGlobal -= OnClientGameOverGlobal;
            base.OnUninstall();
        }

        private void OnClientGameOverGlobal(Run run, RunReport runReport)
        {
            GameEndingDef ending = runReport.gameEnding;
            if (!ending || !(ending.isWin || ending == RoR2Content.GameEndings.ObliterationEnding)) return;
            if (LocalBodyName() != RequiredCharacterBody) return;
            DifficultyDef difficulty = DifficultyCatalog.GetDifficultyDef(run.selectedDifficulty);
            if (difficulty != null && difficulty.scalingValue >= RequiredDifficultyCoefficient) Grant();
        }

        // The living body if there is one, else the body the player's master spawns.
        private string LocalBodyName()
        {
            CharacterBody body = localUser != null ? localUser.cachedBody : null;
            if (body) return BodyCatalog.GetBodyName(body.bodyIndex);
            CharacterMaster master = localUser != null ? localUser.cachedMaster : null;
            GameObject bodyPrefab = master ? master.bodyPrefab : null;
            return bodyPrefab ? bodyPrefab.name : null;
        }
    }
}
