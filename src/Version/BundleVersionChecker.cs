/*
 * On Awake, loads the local bundle version asset, tags its GameObject, and asks the server's
 * /getVersion endpoint through an object from the application factory. A successful reply stores
 * the server version in m_lastestVersion. CheckNewVersion compares that with the local version and
 * reports CANNOT_DETERMINE until a reply has arrived. The object can optionally survive scene
 * loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrivel.Version
{
    public class BundleVersionChecker : MonoBehaviour
    {
        #region Private Variables

        private BundleVersion               _bundleVersion;

        /// <summary>
        /// When set in the inspector, Awake keeps this GameObject alive across scene loads.
        /// </summary>
        [SerializeField]
        private bool                        _dontDestroyOnLoad = false;

        private Fenrivel.AWS.AWSElasticBeanStalk        _elasticBeanStalk;
        
        #endregion

        #region Public Methods

        /// <summary>
        /// Assigned to gameObject.tag in Awake; Unity requires this tag to exist in the project's
        /// tag list.
        /// </summary>
        public static readonly string TAG = "BundleVersionChecker";

        public string   m_currentVersion {
            get {
                return _bundleVersion.m_version;                
            }
        }

        /// <summary>
        /// Null until a successful server reply supplies a string Version value.
        /// </summary>
        public string m_lastestVersion { get; private set; }

        public EVersionCheck CheckNewVersion()
        {
            EVersionCheck eVersionCheck = EVersionCheck.CANNOT_DETERMINE;

            // System.Version compares each component as a number, so 1.2.10 counts as newer than
            // 1.2.9, and it throws on strings it cannot parse. Server 1.3 against current 1.2.5
            // reports NEW_VERSION_IS_AVAILABLE. An equal or older server version reports
            // CURRENT_VERSION_IS_LASTEST.
            if ( m_lastestVersion != null )
            {
                var version = new System.Version( m_lastestVersion );
                var v = version.CompareTo( new System.Version(m_currentVersion) );
                if ( v > 0 )
                {
                    eVersionCheck = EVersionCheck.NEW_VERSION_IS_AVAILABLE;
                }
                else
                {
                    eVersionCheck = EVersionCheck.CURRENT_VERSION_IS_LASTEST;    
                }                
            }

            return eVersionCheck;
        } 

        #endregion
        
        #region MonoBehaviour Methods
        
        void Awake()
        {
            // m_currentVersion reads through this reference, so it is set first.
            _bundleVersion = BundleVersion.LoadBundleVersionFromResources();
            gameObject.tag = TAG;
            
            _elasticBeanStalk = Factory.ApplicationFactory.GetAWSElasticBeanStalk();
            // OnGetServerVersion receives the reply and fills m_lastestVersion.
            _elasticBeanStalk.API("/getVersion", OnGetServerVersion);
            
            // prevent from scene destroy.
            if(_dontDestroyOnLoad)
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        private void OnGetServerVersion( Fenrivel.AWS.AWSElasticReponse res ) {

            // Only replies with no error text are parsed. The body must be a JSON object with a
            // Version key; a non-string value there sets m_lastestVersion to null through the as
            // cast.
            if ( string.IsNullOrEmpty(res.m_error) ) {
                var aws = JsonFx.Json.JsonReader.Deserialize(res.m_text) as Dictionary<string, object>;
                    
                if ( aws.ContainsKey("Version") ) {
                    m_lastestVersion = aws["Version"] as string;
                }
            }
        }



        #endregion
    }
}
