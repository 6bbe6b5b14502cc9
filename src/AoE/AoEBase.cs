/*
 * Moves its GameObject onto the "AoE" layer on Awake. Overrides must call the base method to keep
 * this.
 */
using UnityEngine;

namespace Fenrivel.AoE
{
    public class AoEBase : MonoBehaviour
    {
        protected virtual void Awake()
        {
            gameObject.layer = LayerMask.NameToLayer("AoE");
        }
    }
}
