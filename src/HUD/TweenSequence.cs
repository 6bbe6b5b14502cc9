/*
 * Plays groups of NGUI tweens in order: each group starts after its own delay, and the next group
 * starts when the current group's longest tween finishes. Play cancels any pending delayed group,
 * rewinds every tween and begins again from the first group.
 */
using UnityEngine;
using System.Collections;

namespace Fenrivel.HUD
{
    [System.Serializable]
    public class TweenGroup
    {
        /// <summary>
        /// Seconds to wait before the group starts; zero starts it in the same call.
        /// </summary>
        public float m_groupDelay;

        public UITweener[] m_tweens;
    }

    public class TweenSequence: MonoBehaviour
    {
        public TweenGroup[] m_tweenGroups;

        private int _groupIndex;

        private void Awake()
        {
            Reset();
        }

        private void Reset()
        {
            if (m_tweenGroups != null)
            {
                for (int i = m_tweenGroups.Length - 1; 0 <= i; --i)
                {
                    for (int j = m_tweenGroups[i].m_tweens.Length - 1; 0 <= j; --j)
                    {
                        UITweener tweener = m_tweenGroups[i].m_tweens[j];
                        tweener.enabled = false;
                        tweener.Reset();
                        // Removing the finish handler stops a tween hooked by an earlier run from
                        // advancing the new run.
                        tweener.onFinished -= OnFinishTweenGroup;
                    }
                }
            }
            
            _groupIndex = 0;
        }

        public void Play()
        {
            StopAllCoroutines();
            Reset();
            PlayGroup(_groupIndex);
        }

        private void PlayGroupImmediately(int index)
        {
            UITweener longestDurationTweener = null;

            UITweener[] tweeners = m_tweenGroups[index].m_tweens;
            bool isNotLastGroup = index < m_tweenGroups.Length - 1;
            for (int i = 0; i < tweeners.Length; ++i)
            {
                tweeners[i].Play(true);


                // For groups before the last, the Once tween with the largest duration plus delay
                // ends the group: with A at 1 s plus a 0.5 s delay and B at 2 s, B is chosen. Ties
                // keep the earlier tween.
                if (isNotLastGroup && tweeners[i].style == UITweener.Style.Once)
                {
                    if (longestDurationTweener == null ||
                        longestDurationTweener.duration + longestDurationTweener.delay <
                        tweeners[i].duration + tweeners[i].delay)
                    {
                        longestDurationTweener = tweeners[i];
                    }
                }
            }

            // If the group has no Once tween, the longest of all its tweens is used instead.
            if (longestDurationTweener == null && isNotLastGroup)
            {
                for (int i = 0; i < tweeners.Length; ++i)
                {
                    if (longestDurationTweener == null ||
                        longestDurationTweener.duration + longestDurationTweener.delay <
                        tweeners[i].duration + tweeners[i].delay)
                    {
                        longestDurationTweener = tweeners[i];
                    }
                }
            }
            // The last group gets no handler, so the sequence stops after it.
            if (longestDurationTweener != null)
            {
                longestDurationTweener.onFinished += OnFinishTweenGroup;
            }
        }

        private void PlayGroup(int index)
        {
            TweenGroup tweenGroup = m_tweenGroups[index];
            if (tweenGroup.m_groupDelay == 0)
            {
                PlayGroupImmediately(index);
            }
            else
            {
                StartCoroutine(DelayTweenGroup(tweenGroup.m_groupDelay, index));
            }
        }

        private IEnumerator DelayTweenGroup(float delay, int index)
        {
            yield return new WaitForSeconds(delay);
            PlayGroupImmediately(index);
        }

        private void OnFinishTweenGroup(UITweener tweener)
        {
            tweener.onFinished -= OnFinishTweenGroup;

            // Advances to the next group, which first waits out its own group delay.
            if (_groupIndex < m_tweenGroups.Length - 1)
            {
                ++_groupIndex;
                PlayGroup(_groupIndex);
            }
            else
            {
                _groupIndex = 0;
            }
        }
    }
}
