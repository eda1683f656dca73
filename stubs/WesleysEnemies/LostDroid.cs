/*
 * Stand-in for the Wesleys Enemies mod's Lost Droid enemy: the two RPCs the plug-in patches, and
 * the body renderers the host fills.
 */
using Photon.Pun;
using UnityEngine;

namespace WesleysEnemies.AI
{
    public class LostDroid : MonoBehaviour
    {
        public Renderer[] renderers;
        public int variant;
        public bool transformed;

        [PunRPC]
        private void PickRandomVariantRPC(int variant)
        {
            this.variant = variant;
        }

        [PunRPC]
        private void TransformImpulseRPC()
        {
            transformed = true;
        }
    }
}
