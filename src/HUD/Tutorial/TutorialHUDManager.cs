/*
 * Shows tutorial HUDs one at a time from the list matching the playing tutorial type: HUD uses the
 * gamepad list and TILT the tilt list. Each finished HUD is hidden and replaced by the next. When
 * none is left, or the type matches neither list, the manager destroys itself.
 */
using UnityEngine;
using Fenrivel.BikePlayer;
using Fenrivel.Factory;

namespace Fenrivel.HUD.Tutorial
{
    public class TutorialHUDManager : MonoBehaviour
    {
        [SerializeField]
        private TutorialHUDBase[] _tiltHUDList;
        [SerializeField]
        private TutorialHUDBase[] _gamePadHUDList;

        private int _index;
		private TutorialHUDBase _currentTutorialHUDBase;
        private void Start()
        {
            _index = 0;
            _currentTutorialHUDBase = CreateNextTutorialHUD();
        }

        private TutorialHUDBase CreateNextTutorialHUD()
        {
            TutorialManager tutorialManager = GameSceneFactory.GetTutorialManager();
            GameObject createGO = null;
            if (tutorialManager.m_playingTutorialType == ETutorialType.HUD)
            {
                if (_gamePadHUDList.Length > _index)
                {
                    createGO = Instantiate(_gamePadHUDList[_index].gameObject) as GameObject;
                }
            }
            else if (tutorialManager.m_playingTutorialType == ETutorialType.TILT)
            {
                if (_tiltHUDList.Length > _index)
                {
                    createGO = Instantiate(_tiltHUDList[_index].gameObject) as GameObject;
                }
            }

            if (createGO != null)
            {
                // The index advances only when something was instantiated; a prefab without a
                // TutorialHUDBase still uses up its slot and ends the run with null.
                ++_index;
                TutorialHUDBase tutorialHUDBase = createGO.GetComponent(typeof(TutorialHUDBase)) as TutorialHUDBase;
                if (tutorialHUDBase != null)
                {
                    return tutorialHUDBase;
                }
            }
            return null;
        }


        private void Update()
        {
            // Hiding the old HUD and creating the next in the same frame lets the new HUD's Start
            // delay its fade-in until the old animation ends.
            if (_currentTutorialHUDBase != null &&
                _currentTutorialHUDBase.m_done)
            {
                _currentTutorialHUDBase.HideAndDestroy();
                _currentTutorialHUDBase = CreateNextTutorialHUD();
            }

            if (_currentTutorialHUDBase == null)
            {
                this.enabled = false;
                Destroy(gameObject);
            }
        }
    }
}
