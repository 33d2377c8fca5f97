/*
 * Death state for the summon. The server triggers the controller's final explosion, every peer
 * destroys the model, and only the server destroys the body object.
 */
using EntityStates;
using EntityStates.Loader;
using JJBAMod.Survivors.Kira.Components;
using JJBAMod.Modules.Stands;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Survivors.Kira.SkillStates
{
    public class SheerHeartAttackDeath : BaseState
    {
        public override void OnEnter()
        {
            base.OnEnter();
            if (NetworkServer.active)
            {
                var controller = this.GetComponent<SheerHeartAttackController>();
                if (controller)
                {
                    controller.FinalExplosion();
                }
            }

            // Unlike the explosion and the body removal, removing the model is not limited to the
            // server.
            if (this.modelLocator && this.modelLocator.modelTransform)
            {
                EntityState.Destroy(this.modelLocator.modelTransform.gameObject);
            }

            if (NetworkServer.active)
            {
                EntityState.Destroy(this.gameObject);
            }
        }
    }
}
