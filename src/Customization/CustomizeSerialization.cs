/*
 * Keeps the character and bike customizations in step with the local player profile. Initialize
 * runs once, from Awake or from an earlier explicit call. It initializes both customizations,
 * caches the profile and the economy manager, and subscribes to the profile's load and unload
 * events so that the stored look is reapplied whenever the profile changes. Reading goes from the
 * profile's per-category serialize info, through economy and per-customization validation, into
 * each customization, falling back to the default skin. Saving goes the other way: the two
 * customizations write their info, which is validated and then stored in the profile. OnDestroy
 * removes the event handlers.
 */
using UnityEngine;
using System.Collections.Generic;

using Fenrivel.Factory;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.IGP.VirtualEconomic;

namespace Fenrivel.Customization
{
    public class CustomizeSerialization : MonoBehaviour
    {
        private const int FILE_VERSION = 2;

        public CharacterCustomization m_characterCustomization;
        public BikeCustomization m_bikeCustomization;

        /// <summary>
        /// When true, Initialize applies the skin stored in the local profile right away instead of
        /// waiting for a profile event.
        /// </summary>
        public bool m_usedOwnerProfile = true;

        private int _fileVersion;

        /// <summary>
        /// Guards against a second initialization and double event subscription. The public Set and
        /// Save methods return early until it is set.
        /// </summary>
        private bool _isInitialize;

        private PlayerProfile _profile;
        private VirtualEconomicManager _vm;

        // -------------------------------------------
        private void Awake()
        {
            Initialize();
        }

        /// <summary>
        /// Call order matters: both customizations are initialized before any skin is applied, and
        /// the cached _profile and _vm must exist before the event handlers or
        /// SetSkinToCurrentCharacterInPlayerProfile can run.
        /// </summary>
        public void Initialize()
        {
            if (!_isInitialize)
            {
                _isInitialize = true;
                m_characterCustomization.Initialize();
                m_bikeCustomization.Initialize();

                _profile = ApplicationFactory.GetLocalPlayerProfile();
                _vm = ApplicationFactory.GetVirtualEconomicManager();

                _profile.me_onFinishLoadProfileAWS += OnFinishLoadProfile;
                _profile.me_onUnloadedProfileAWS += OnUnloadProfile;

                if (m_usedOwnerProfile)
                {
                    SetSkinToCurrentCharacterInPlayerProfile(_profile);
                }
            }
        }

        private void OnFinishLoadProfile(string err, EProfileAWSDataFlag awsDataStatus, EProfileLoadingFlag loadingStatus, PlayerProfile playerProfile)
        {
            // The flags are a bit mask, so each flag is tested on its own. The look is reapplied
            // only after loading has ended with both the character and the game-play data.
            if( loadingStatus == EProfileLoadingFlag.NO_LOADING && (awsDataStatus & EProfileAWSDataFlag.CHARACTER_INFO) == EProfileAWSDataFlag.CHARACTER_INFO
                && (awsDataStatus & EProfileAWSDataFlag.GAMEPLAY_INFO) == EProfileAWSDataFlag.GAMEPLAY_INFO)
            {
                 SetSkinToCurrentCharacterInPlayerProfile(_profile);
            }
        }

        /// <summary>
        /// Uses the profile passed by the event, not the cached one, so the look follows the
        /// profile that was just unloaded.
        /// </summary>
        private void OnUnloadProfile(PlayerProfile playerProfile)
        {
            SetSkinToCurrentCharacterInPlayerProfile(playerProfile);
        }

        /// <summary>
        /// Both customizations receive the economy manager, so each can pick its default pieces
        /// with it.
        /// </summary>
        public void SetToDefaultSkin()
        {
            m_bikeCustomization.SetDefaultSkin( _vm);
            m_characterCustomization.SetDefaultSkin(_vm);
        }

        private void SetCharacterNameToCurrent(PlayerProfile playerProfile)
        {
            m_bikeCustomization.SetCharacterNameToCurrentCharacter(playerProfile);
            m_characterCustomization.SetCharacterNameToCurrentCharacter(playerProfile);
        }

        /// <summary>
        /// With no stored info, the name is reset and the default skin applied. When the cached
        /// local profile has no user ID, or the given profile has the same ID, each stored entry
        /// must also pass the economy manager's check. One failing entry resets the whole look to
        /// defaults and skips every other entry. Profiles with another user ID skip that check and
        /// go straight to SetSkin.
        /// </summary>
        public void SetSkinToCurrentCharacterInPlayerProfile(PlayerProfile playerProfile)
        {
            if (!_isInitialize) return;

            if (playerProfile.m_currentSerializeInfo != null)
            {
                if (_profile.m_userID == null || _profile.m_userID == playerProfile.m_userID)
                {
                    Dictionary<EModelCategory, CustomSerializeInfo>.ValueCollection valueCollectiion = playerProfile.m_currentSerializeInfo.Values;
                   
                    foreach (CustomSerializeInfo info in valueCollectiion)
                    {
                        if (!_vm.ValidateCustomSerializeInfo(info))
                        {
                            this.SetCharacterNameToCurrent(playerProfile);
                            this.SetToDefaultSkin();
                            return;
                        }
                    }
                }
                this.SetSkin(playerProfile.m_currentSerializeInfo);
            }
            else
            {
                this.SetCharacterNameToCurrent(playerProfile);
                this.SetToDefaultSkin();
            }
        }

        /// <summary>
        /// Each entry is passed to the customization for its category. An entry that fails that
        /// customization's own validation is skipped silently, so the other category can still be
        /// applied.
        /// </summary>
        public void SetSkin(Dictionary<EModelCategory, CustomSerializeInfo> customSerializeInfoDict)
        {
            if (!_isInitialize) return;

            foreach (KeyValuePair<EModelCategory, CustomSerializeInfo> keycustomSerializeInfoPair in customSerializeInfoDict)
            {
                BaseCustomization baseCustomization = this.GetBaseCustomization(keycustomSerializeInfoPair.Key);
                if (baseCustomization.ValidateSerializeInfo(keycustomSerializeInfoPair.Value))
                    baseCustomization.ReadCustomSerializeInfo(keycustomSerializeInfoPair.Value);
            }
        }

        /// <summary>
        /// Maps BIKE and HUMANOID to their customization and returns null for any other category.
        /// </summary>
        private BaseCustomization GetBaseCustomization(EModelCategory modelCategory)
        {
            if (modelCategory == EModelCategory.BIKE)
                return m_bikeCustomization;
            else if ( modelCategory == EModelCategory.HUMANOID)
                return m_characterCustomization;
            else 
                return null;
        }

        /// <summary>
        /// Builds a fresh snapshot from the current state of the matching customization. Other
        /// categories give null.
        /// </summary>
        public CustomSerializeInfo GetCustomSerializeInfo(EModelCategory modelCategory)
        {
            if (modelCategory == EModelCategory.HUMANOID)
                return m_characterCustomization.WriteCustomSerializeInfo();
            else if (modelCategory == EModelCategory.BIKE)
                return m_bikeCustomization.WriteCustomSerializeInfo();
            else
                return null;
        }

        /// <summary>
        /// The result always holds exactly the two keys BIKE and HUMANOID, which is the shape
        /// SaveCustomizeInfoToProfile accepts.
        /// </summary>
        public Dictionary<EModelCategory, CustomSerializeInfo> GetModelCharacterSerializeInfo()
        {
            Dictionary<EModelCategory, CustomSerializeInfo> characterSerializeInfo = new Dictionary<EModelCategory, CustomSerializeInfo>();
            characterSerializeInfo.Add(EModelCategory.BIKE, m_bikeCustomization.WriteCustomSerializeInfo());
            characterSerializeInfo.Add(EModelCategory.HUMANOID, m_characterCustomization.WriteCustomSerializeInfo());

            return characterSerializeInfo;
        }
        /// <summary>
        /// Saves nothing unless the dictionary has exactly the BIKE and HUMANOID keys and every
        /// entry passes both the customization's and the economy manager's validation. Any failure
        /// returns without a message. On success the info is stored under the given character name
        /// and the profile is saved.
        /// </summary>
        public void SaveCustomizeInfoToProfile(string character, Dictionary<EModelCategory, CustomSerializeInfo> characterSerializeInfo, PlayerProfile playerProfile)
        {
            if (!_isInitialize) return;

            if(characterSerializeInfo.Count != 2 )
                return;
            if( !characterSerializeInfo.ContainsKey(EModelCategory.BIKE) || !characterSerializeInfo.ContainsKey(EModelCategory.HUMANOID) )
                return;
            
            foreach (KeyValuePair<EModelCategory, CustomSerializeInfo> keycustomSerializeInfoPair in characterSerializeInfo)
            {
                BaseCustomization baseCustomization = this.GetBaseCustomization(keycustomSerializeInfoPair.Key);

                if (baseCustomization == null || !baseCustomization.ValidateSerializeInfo(keycustomSerializeInfoPair.Value) )
                    return;

                if( !_vm.ValidateCustomSerializeInfo(keycustomSerializeInfoPair.Value))
                    return;
            }

            Debug.Log("Save Customization in Profile");
                
            playerProfile.SetCustomSerializeInfoDict(character, characterSerializeInfo);
            playerProfile.SaveProfile();
        }

        /// <summary>
        /// Removes the handlers added in Initialize so the profile does not keep calling into a
        /// destroyed component.
        /// </summary>
        void OnDestroy()
        {
            _profile.me_onFinishLoadProfileAWS -= OnFinishLoadProfile;
            _profile.me_onUnloadedProfileAWS -= OnUnloadProfile;
        }
    }
}
