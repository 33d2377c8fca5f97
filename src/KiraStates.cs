/*
 * Registers eleven Kira entity state types with the content module in one Init call. These cover
 * the punch, Stray Cat, the three First Bomb stages, the dash, Sheer Heart Attack, and the three
 * Bites the Dust states.
 */
using JJBAMod.Modules;
using JJBAMod.Survivors.Kira.SkillStates;

namespace JJBAMod.Survivors.Kira
{
    public static class KiraStates
    {
        public static void Init()
        {
            Content.AddEntityState(typeof(KillerQueenPunch));
            Content.AddEntityState(typeof(StrayCat));
            Content.AddEntityState(typeof(FirstBomb));
            Content.AddEntityState(typeof(FirstBombTouch));
            Content.AddEntityState(typeof(FirstBombDetonate));
            Content.AddEntityState(typeof(BombDash));
            Content.AddEntityState(typeof(SheerHeartAttack));
            // This state is set as the ally body's death state in KiraAssets rather than used as a
            // skill.
            Content.AddEntityState(typeof(SheerHeartAttackDeath));
            Content.AddEntityState(typeof(BitesTheDust));
            Content.AddEntityState(typeof(BitesTheDustSave));
            Content.AddEntityState(typeof(BitesTheDustCutscene));
        }
    }
}
