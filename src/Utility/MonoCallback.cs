/*
 * Exposes Unity's per-frame Update and application-quit callbacks as C# events that code outside
 * MonoBehaviours can subscribe to. On quit it raises the quit event and then destroys its own
 * GameObject immediately. OnDestroy clears both events, dropping every subscriber.
 */
using UnityEngine;
using System;

namespace Fenrivel.Utility
{
    public class MonoCallback : MonoBehaviour
    {
        public event Action me_onUpdate;

        public event Action me_onApplicationQuit;

        void Awake()
        {
        }

        void OnApplicationQuit()
        {
            // An event with no subscribers is null, hence this check and the one in Update.
            if(me_onApplicationQuit != null)
            {
                me_onApplicationQuit();
            }

            // DestroyImmediate runs OnDestroy right away, so subscribers are cleared just after
            // the quit event has been raised.
            DestroyImmediate(gameObject);
        }

        void OnDestroy()
        {
            me_onApplicationQuit = null;
            me_onUpdate = null;
        }

        // Update is called once per frame
        void Update()
        {
            if(me_onUpdate != null)
            {
                me_onUpdate();
            }
        }
    }
}
