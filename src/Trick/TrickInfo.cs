/*
 * Holds, as serialized inspector data, each trick paired with the tricks allowed to follow it;
 * TrickManager copies this table into a dictionary.
 */
using UnityEngine;

namespace Fenrivel.Trick
{
    /// <summary>
    /// =================
    /// Trick Table 說明:
    /// 
    /// 主要作用在找出目前trick的下一個可行的trick
    /// key : 目前的trick
    /// value : 下一個可行的trick
    ///  
    /// =================
    /// </summary>
    public class TrickInfo : MonoBehaviour
    {

        [System.Serializable]
        public class KeyArrayETrickPair
        {
            public ETrick m_Key;
            public ETrick[] m_NextAvailableTricks;
        }
        
        public KeyArrayETrickPair[] m_trickTable;
    }
}
