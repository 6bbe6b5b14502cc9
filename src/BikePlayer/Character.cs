/*
 * Holds no state; its constructor ignores the player and Update does nothing.
 */
using UnityEngine;

namespace Fenrivel.BikePlayer
{
    public class Character
    {
        public Character(Player player)
        {
        }

        public void Update()
        {
        }
    }
}
