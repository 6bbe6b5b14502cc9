/*
 * A UITweener that rotates its transform by lerping Euler angles, so from and to may differ by
 * more than a full turn: from (0,0,0) to (0,0,720) spins twice.
 */
using UnityEngine;

namespace Fenrivel.HUD
{
    public class TweenEuler : UITweener
    {
        public Vector3 from;
        public Vector3 to;

        Transform mTrans;

        protected override void OnUpdate(float factor, bool isFinished)
        {
            // The rotation each frame is set straight from the interpolated target angle.
            cachedTransform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor));
        }

        public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
        {
            TweenRotation comp = UITweener.Begin<TweenRotation>(go, duration);
            comp.from = comp.rotation.eulerAngles;
            comp.to = rot.eulerAngles;

            // A zero or negative duration applies the end rotation at once and leaves the tween
            // disabled.
            if (duration <= 0f)
            {
                comp.Sample(1f, true);
                comp.enabled = false;
            }
            return comp;
        }

        /// <summary>
        /// Caches the transform on first use.
        /// </summary>
        public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

        /// <summary>
        /// Tween's current value.
        /// </summary>
        public Quaternion rotation { get { return cachedTransform.localRotation; } set { cachedTransform.localRotation = value; } }

    }
}
