/*
 * Serialized asset holding per-platform app versions, the app identifier and one zone description,
 * from which it derives the zone ID list.
 */
using UnityEngine;

namespace Fenrivel.Adcolony
{
    public class AdcolonyConfig : ScriptableObject
    {
        [SerializeField]
        private string _androidAppVersion;
        [SerializeField]
        private string _iosAppVersion;
        [SerializeField]
        private string _appID;
        [SerializeField]
        private AdZoneInfo _broosterZone;

        /// <summary>
        /// This field has no SerializeField attribute, so it is not stored with the asset and is
        /// rebuilt on first read.
        /// </summary>
        private string[] _adZoneIDs; 
        
        public string m_androidAppVersion
        {
            get { return _androidAppVersion; }
        }

        public string m_iosAppVersion
        {
            get { return _iosAppVersion; }
        }

        public string m_appID
        {
            get { return _appID; }
        }

        public AdZoneInfo m_broosterZone
        {
            get { return _broosterZone; }
        }

        public string[] m_adZoneIDs
        {
			get {
				// The array is built once, as one element holding the zone's ID, and then cached.
				// Later changes to that zone's ID are not reflected.
				if(_adZoneIDs == null)
				{
					_adZoneIDs = new string[1];
					_adZoneIDs[0] = _broosterZone.m_zoneID;
				}
				return _adZoneIDs;
			}
        }

    }
}
