/*
 * A ScriptableObject asset carrying a version string set in the inspector.
 * LoadBundleVersionFromResources loads it from Resources on the first call and keeps it in a
 * static field, so later calls return the same instance. If loading finds nothing, the field stays
 * null and the next call tries again.
 */
using System;
using System.IO;
using UnityEngine;

namespace Fenrivel.Version
{
    public class BundleVersion : ScriptableObject
    {
        #region Serialize Fields
        
        [SerializeField]
        private string _version;
        
        #endregion

        #region Asset I/O

        public static BundleVersion LoadBundleVersionFromResources()
        {
            if( _bundleVersion == null)
            {
                // The as cast yields null when the asset at that path is not a BundleVersion.
                _bundleVersion = Resources.Load(GetSavePathForUseWithResourceLoad(), typeof(BundleVersion)) as BundleVersion;
            }

            return _bundleVersion;
        }

        private static string GetSavePathForUseWithResourceLoad() {
            // The path is relative to a Resources folder and has no file extension, as
            // Resources.Load expects.
            return "Version" + Path.AltDirectorySeparatorChar + "BundleVersion";
        }

        #endregion

        #region Public interface

        
        public string m_version
        {
            get
            {
                return _version;
            }
        }

        #endregion

        #region Private Variables

        private static BundleVersion _bundleVersion = null;

        #endregion

    } 
}
