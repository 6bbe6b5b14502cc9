using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace Fenrivel.Utility
{
    public class Logger
    {
        [Conditional("DEBUG")]
        public static void Assert(object message = null)
        {
        }

        [Conditional("DEBUG")]
        public static void Assert(bool condition, object message = null)
        {
            #if DEBUG
            if(!condition)
            {
                if(message != null)
                {
                    Debug.LogError(string.Format("Assert : {0}", message));
                }
                else
                {
                    Debug.LogError(string.Format("Assert"));
                }
            }
            #endif
        }

        [Conditional("DEBUG")]
        public static void Warning(bool condition, object message = null)
        {
            #if DEBUG
            if(!condition)
            {
                if(message != null)
                {
                    Debug.LogWarning(string.Format("Warning : {0}", message));
                }
                else
                {
                    Debug.LogWarning(string.Format("Warning"));
                }
            }
            #endif
        }
    }
}
