/*
 * Refreshes the inherited real-time delta every frame through UpdateRealTimeDelta and exposes both
 * inherited values through IRealTimeData. It destroys its own GameObject immediately on
 * application quit.
 */
using System;
using UnityEngine;
namespace Fenrivel
{
    public class IgnoreTimeScaleDecorator : IgnoreTimeScale, IRealTimeData
    {
        private void Update()
        {
            this.UpdateRealTimeDelta();
        }
        private void OnApplicationQuit()
        {
            if (this.gameObject != null)
            {
                UnityEngine.Object.DestroyImmediate(this.gameObject);
            }
        }
        #region IRealTimeData
        public float m_realTime { get { return this.realTime; } }
        public float m_realTimeDelta { get { return this.realTimeDelta; } }
        #endregion
    }
}
