/*
 * Unity trigger component that calls the assigned parameterless callback, if one is set, whenever
 * a collider enters its trigger.
 */
using UnityEngine;

namespace Fenrivel.BikePlayer
{
    public class PlayerRagdollTrigger : MonoBehaviour
    {
        public delegate void OnTriggerCallBack();

        public OnTriggerCallBack m_CallBack;

        void OnTriggerEnter()
        {
            if (m_CallBack != null)
            {
                m_CallBack();
            }
        }
    } 
}
