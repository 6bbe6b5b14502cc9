/*
 * Switches ambient particle effects to match the block the player is on. Start finds the level and
 * game information components by object name; each Update, when the current block category
 * changes, it stops the previous system, picks the one for the new category's group and activates
 * its GameObject. A chosen system starts playing only once the game speed reaches 5.
 */
using Fenrivel.Level;
using UnityEngine;

namespace Fenrivel.Environment
{
    public class EnvironmentParticleManager : MonoBehaviour
    {
        #region Members
        public ParticleSystem m_forestParticleSystem;
        public ParticleSystem m_caveParticleSystem;
        public ParticleSystem m_openFieldParticleSystem;
        public ParticleSystem m_castleParticleSystem;

        ILevelInfo _levelInfo;
        IGameInformation _gameInfo;
        ParticleSystem _currentParticleSystem;

        BlockInfo.EBlockCategory _currentCategory;
        #endregion

        #region Engine
        void Start()
        {
            // GameObject.Find returns null when no object has this exact name, so the scene must
            // contain LevelConstructor and GameManager carrying these interfaces.
            GameObject levelConstructorObject = GameObject.Find("LevelConstructor");
            _levelInfo = (levelConstructorObject.GetComponent(typeof(ILevelInfo)) as ILevelInfo);

            GameObject gameManagerObject = GameObject.Find("GameManager");
            _gameInfo = (gameManagerObject.GetComponent(typeof(IGameInformation)) as IGameInformation);

            // INVALID differs from any real block category, so the first Update always runs the
            // selection.
            _currentCategory = BlockInfo.EBlockCategory.INVALID;
        }

        void Update()
        {
            if (_currentCategory != _levelInfo.m_currentInstantBlockInfo.m_blockCategory)
            {
                BlockInfo.EBlockCategory newCategory = _levelInfo.m_currentInstantBlockInfo.m_blockCategory;

                if (_currentParticleSystem != null)
                {
                    // Stop leaves the old system's GameObject active.
                    _currentParticleSystem.Stop();
                    _currentParticleSystem = null;
                }

                switch (newCategory)
                {
                    case BlockInfo.EBlockCategory.FOREST_FLAT:
                    case BlockInfo.EBlockCategory.FOREST_UPHILL:
                    case BlockInfo.EBlockCategory.FOREST_DOWNHILL:
                        _currentParticleSystem = m_forestParticleSystem;
                        
                        break;
                    case BlockInfo.EBlockCategory.CAVE:
                        _currentParticleSystem = m_caveParticleSystem;

                        break;
                    case BlockInfo.EBlockCategory.CASTLE:
                        _currentParticleSystem = m_castleParticleSystem;

                        break;

                    case BlockInfo.EBlockCategory.GRASS_FIELD_ELEPHANT:
                        _currentParticleSystem = m_openFieldParticleSystem;
                        break;

                    // Other categories, such as CASTLE_INDOOR, get no particle system.
                    default:
                        break;
                }

                if (_currentParticleSystem != null && _currentParticleSystem.gameObject.activeSelf == false)
                {
                    _currentParticleSystem.gameObject.SetActive(true);
                }

                _currentCategory = _levelInfo.m_currentInstantBlockInfo.m_blockCategory;
            }

            // Checked only while the system is not playing: it starts once speed is at least 5,
            // and if speed later drops below 5 it keeps playing.
            if (_currentParticleSystem != null && _currentParticleSystem.isPlaying == false)
            {
                if (_gameInfo.m_speed >= 5.0f)
                {
                    _currentParticleSystem.Play();
                }
            }
        }



        #endregion
    }

}
