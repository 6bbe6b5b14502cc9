/*
 * Fills a fixed set of objective tabs from the data manager's active saved objectives and drives
 * their game-over fill animation. UpdateObjectiveInfo activates one tab per objective, in order,
 * and hides the rest. OnGameOver refreshes first, so only the tabs shown for current objectives
 * animate. IsStillAnimating lets a caller poll until every visible tab has finished.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenrivel.Objectives;

namespace Fenrivel.HUD{
    public class ObjectiveTabManager : MonoBehaviour
    {
        public ObjectiveTab[] m_objectiveTabList;
        public ObjectiveInfo[] m_objectiveList;
        public ObjectiveDataManager m_objectiveDataManager;
        public bool m_playAnimationOnOpened = false;
        
        public void OnInGameMenuOpened()
        {
            UpdateObjectiveInfo();
        }
        
        public void OnGameOver(){
			UpdateObjectiveInfo();
        	DoGameOverAnimation();
        }

        public void UpdateObjectiveInfo()
        {
            // Without a data manager the tabs keep their current content and visibility.
            if (m_objectiveDataManager != null)
            {
                List<ObjectiveBase> objectives = new List<ObjectiveBase>();
                m_objectiveDataManager.GetActiveSavedObjectives(objectives);

                for (int i = 0; i < m_objectiveTabList.Length; i++)
                {
                    ObjectiveTab objectiveTab = m_objectiveTabList[i];
                    // Objectives beyond the number of tabs are not shown.
                    if (i < objectives.Count)
                    {
                        objectiveTab.gameObject.SetActive(true);
                        ObjectiveBase objective = objectives[i];
                        objectiveTab.SetObjective(objective);
                    }
                    else
                    {
                        objectiveTab.gameObject.SetActive(false);
                    }
                }
            }
        }

        public void DoGameOverAnimation()
        {
            for (int i = 0; i < m_objectiveTabList.Length; i++)
            {
                // activeInHierarchy also requires active parents, so tabs under a hidden parent
                // are skipped.
                if (m_objectiveTabList[i].gameObject.activeInHierarchy)
                {
                    m_objectiveTabList[i].DoGameOverAnimation();
                }
            }
        }

        public bool IsStillAnimating()
        {
            for (int i = 0; i < m_objectiveTabList.Length; i++)
            {
                ObjectiveTab objectiveTab = m_objectiveTabList[i];
                // Only EAS_ACTIVE counts; idle and finished tabs do not.
                if (objectiveTab.gameObject.activeInHierarchy && objectiveTab.GetCurrentAnimatedState() == ObjectiveTab.EAnimatedState.EAS_ACTIVE)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
