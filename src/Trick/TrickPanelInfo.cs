/*
 * Inspector-set pairing of a trick with its difficulty score for one trick panel entry.
 */
using UnityEngine;
using Fenrivel.BikePlayer;
namespace Fenrivel.Trick
{
    /// <summary>
    /// Trick panel的資訊單元
    /// </summary>
    public class TrickPanelInfo : MonoBehaviour
    {
        public ETrick m_trick;
        public EDifficultyScore m_score;
    }
}
