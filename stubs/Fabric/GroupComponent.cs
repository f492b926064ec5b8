// Stands in for Fabric's GroupComponent: a group of sounds (such as the music) set up together. Nothing
// plays, so its pitch is accepted and has nothing to change.
using UnityEngine;

namespace Fabric
{
    public class GroupComponent : MonoBehaviour
    {
        public void SetPitch(float pitch)
        {
        }
    }
}
