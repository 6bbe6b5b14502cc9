/*
 * Loads every GesturePattern asset under the TrickPatterns resources folder into a map keyed by
 * its trick. It answers queries about which tricks are locked, unlocked, or unlocked at a given
 * level. Buy spends wrenches through the VirtualEconomicManager, unlocks the pattern and saves the
 * purchase. Initialize must run before Buy, since Buy uses the manager that Initialize stores.
 */
using UnityEngine;
using System.Collections.Generic;
using Fenrivel.HUD;
using Fenrivel.Factory;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.IGP.VirtualEconomic;

namespace Fenrivel.Trick
{
    public class TrickDataManager
    {
        //game data
        private Dictionary<ETrick, GesturePattern> _trickMap;

        private VirtualEconomicManager _vem;

        public TrickDataManager()
        {
            _trickMap = new Dictionary<ETrick, GesturePattern>();

            Object[] gesturePatternProfileObjs = Resources.LoadAll("TrickPatterns", typeof(GesturePattern));

            for(int i = 0 ; i < gesturePatternProfileObjs.Length ; ++i)
            {
                ScriptableObject gesturePatternProfileObj = gesturePatternProfileObjs[i] as ScriptableObject;
                if (gesturePatternProfileObj != null)
                {
                    GesturePattern gesturePattern = gesturePatternProfileObj as GesturePattern;
                    if(gesturePattern!=null)
                    {
                        // Two assets with the same m_trick make Dictionary.Add throw, and the
                        // constructor fails.
                        _trickMap.Add(gesturePattern.m_trick, gesturePattern);
                    }
                }
            }
        }

        public void Initialize(VirtualEconomicManager vem)
        {
            _vem = vem;
        }

        /// <summary>
        /// The result is built fresh and follows dictionary enumeration order, with no sorting.
        /// </summary>
        public void GetUnlockTricksAtLevel(int level, out List<GesturePattern> unlockedGesturePatterns)
        {
            unlockedGesturePatterns = new List<GesturePattern>();
            var iter = _trickMap.GetEnumerator();
            while (iter.MoveNext())
            {
                if (iter.Current.Value.isLockedAtLevel(level) == false)
                {
                    unlockedGesturePatterns.Add(iter.Current.Value);
                }
            }
        }

        /// <summary>
        /// Returns a struct enumerator over the live map; changing the map during enumeration
        /// invalidates it.
        /// </summary>
        public Dictionary<ETrick,GesturePattern>.Enumerator GesturePatternEumerator()
        {
            return _trickMap.GetEnumerator();
        }

        public int GetGesturePatternCount()
        {
            return _trickMap.Count;
        }
        
        public int GetOwnedTrickCount()
        {
            // Builds and sorts the complete unlocked list just to count it.
            List<GesturePattern> unlockedTricks = null;
            GetUnlockedTricks(out unlockedTricks);
            return unlockedTricks.Count;
        }
        
        public void GetLockedTricks(out List<GesturePattern> lockedTricks)
        {
            lockedTricks = new List<GesturePattern>();
            PlayerProfile playerProfile = ApplicationFactory.GetLocalPlayerProfile();
            var iter = _trickMap.GetEnumerator();
            while (iter.MoveNext())
            {
                if (iter.Current.Value.isLocked())
                {
                    lockedTricks.Add(iter.Current.Value);
                }
            }

            // Patterns with no lock info sort first; the rest are in ascending order of
            // m_unlockValue.
            lockedTricks.Sort(delegate(GesturePattern pattern1, GesturePattern pattern2)
            {
                if (pattern1.m_contentLockInfo == null)
                {
                    return -1;
                }
                if (pattern2.m_contentLockInfo == null)
                {
                    return 1;
                }
                return pattern1.m_contentLockInfo.m_unlockValue.CompareTo(pattern2.m_contentLockInfo.m_unlockValue);
            });
        }

        public void GetUnlockedTricks(out List<GesturePattern> unlockedTricks)
        {
            unlockedTricks = new List<GesturePattern>();
            var iter = _trickMap.GetEnumerator();
            while (iter.MoveNext())
            {
                if (iter.Current.Value.isLocked() == false)
                {
                    unlockedTricks.Add(iter.Current.Value);
                }
            }

            unlockedTricks.Sort(delegate(GesturePattern pattern1, GesturePattern pattern2)
            {
                if (pattern1.m_contentLockInfo == null)
                {
                    // Two patterns that both lack lock info compare equal here; otherwise the
                    // pattern with lock info sorts after the one without.
                    return pattern2.m_contentLockInfo == null ? 0 : -1;
                }
                if (pattern2.m_contentLockInfo == null)
                {
                    return 1;
                }
                return pattern1.m_contentLockInfo.m_unlockValue.CompareTo(pattern2.m_contentLockInfo.m_unlockValue);
            });
        }

        public GesturePattern GetGesturePattern(ETrick trick)
        {
            if (_trickMap.ContainsKey(trick))
            {
                return _trickMap[trick];
            }
            return null;
        }

        public bool Buy(ETrick trick)
        {
            GesturePattern pattern = GetGesturePattern(trick);
            // && short-circuits, so an unknown trick spends nothing. ConsumeNutsAndWrenches is
            // asked for 0 nuts and the pattern's wrench price, and nothing below runs if it
            // returns false.
            if (pattern!=null && _vem.ConsumeNutsAndWrenches(0, pattern.m_wrenchPrice))
            {
                // Records an analytics business event named after the trick, with the price
                // truncated to int.
                GA.API.Business.NewEvent("Purchase:Trick:" + trick.ToString(),
                        "Diamond",
                        (int)pattern.m_wrenchPrice
                );
                // The unlock happens before the save, so the saved purchase information includes
                // it.
                pattern.Unlock();
                _vem.SavePurchaseInfo();
                return true;
            }
            return false;
            
        }

    }
}
