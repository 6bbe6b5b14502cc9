/*
 * Serializable pair of a zone identifier and its currency name, embedded in AdcolonyConfig. The
 * fields are public and serialized, and the properties give read-only access.
 */
using System;

namespace Fenrivel.Adcolony
{
    [Serializable]
    public class AdZoneInfo
    {
        [UnityEngine.SerializeField]
        public string _currencyName;
        [UnityEngine.SerializeField]
        public string _zoneID;

        public string m_currencyName
        {
            get { return _currencyName; }
        }

        public string m_zoneID
        {
            get { return _zoneID; }
        }
    }
}
