/*
 * Tracks five skill upgrade levels and the owned tricks, saves them as JSON in the persistent data
 * path, and turns each level into gameplay numbers. Awake collects the free tricks, sets every
 * level to ESL_0 and loads saved values over them; OnDestroy writes them back. Each level property
 * returns its public debug field when that is not ESL_INVALID, otherwise the stored level. The
 * Get...SkillInfo methods translate the level through cumulative thresholds, where each higher
 * block overwrites values set by lower ones.
 */
using Fenrivel.BikePlayer.Profile;
using Fenrivel.Factory;
using Fenrivel.HUD.IGP.IAP;
using Fenrivel.Items;
using JsonFx.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
namespace Fenrivel
{
    public class SkillManager : MonoBehaviour, ISkillManager
    {
        /// <sumary>
        /// From lower to higher. Just starts from 1(0 means invalid skill level).
        /// i.e: 1 -> 2 -> 3 ...
        /// </sumary>
        public enum ESkillLevel
        {
            /// <summary>
            /// Values are shifted by one: ESL_INVALID is 0, ESL_0 is 1 and ESL_5 is 6. The save
            /// file holds these raw values, and ConvertSkillLevelToInt subtracts one.
            /// </summary>
            ESL_INVALID,
            ESL_0,
            ESL_1,
            ESL_2,
            ESL_3,
            ESL_4,
            ESL_5,
        }

        public enum ESkillTypes
        {
            EST_INVALID,
            EST_TRICK,
            EST_COIN,
            EST_INVINCIBLE,
            EST_MAGNET,
            EST_FAST_FORWARD
        }

        public ESkillLevel m_trickSkillLevel
        {
            // The same pattern holds for all five properties. The private setter writes only the
            // stored field, so assigning through a property never touches the debug override.
            get { return m_debugTrickSkillLevel == ESkillLevel.ESL_INVALID ? _trickSkillLevel : m_debugTrickSkillLevel; }
            private set { _trickSkillLevel = value; }
        }

        public ESkillLevel m_coinSkillLevel
        {
            get { return m_debugCoinSkillLevel == ESkillLevel.ESL_INVALID ? _coinSkillLevel : m_debugCoinSkillLevel; }
            private set { _coinSkillLevel = value; }
        }

        public ESkillLevel m_magnetSkillLevel
        {
            get { return m_debugMagnetSkillLevel == ESkillLevel.ESL_INVALID ? _magnetSkillLevel : m_debugMagnetSkillLevel; }
            private set { _magnetSkillLevel = value; }
        }

        public ESkillLevel m_invincibleSkillLevel
        {
            get { return m_debugInvincibleSkillLevel == ESkillLevel.ESL_INVALID ? _invincibleSkillLevel : m_debugInvincibleSkillLevel; }
            private set { _invincibleSkillLevel = value; }
        }


        public ESkillLevel m_fastForwardSkillLevel
        {
            get { return m_debugFastForwardSkillLevel == ESkillLevel.ESL_INVALID ? _fastForwardSkillLevel : m_debugFastForwardSkillLevel; }
            private set { _fastForwardSkillLevel = value; }
        }
        /// <summary>
        /// The default ESL_INVALID means no override. Any other value masks the stored level in the
        /// getters, in GetSkillLevel, in the Get...SkillInfo methods and in what Serialize writes.
        /// </summary>
        public ESkillLevel m_debugTrickSkillLevel = ESkillLevel.ESL_INVALID;
        private ESkillLevel _trickSkillLevel;
        public ESkillLevel m_debugCoinSkillLevel = ESkillLevel.ESL_INVALID;
        private ESkillLevel _coinSkillLevel;
        public ESkillLevel m_debugMagnetSkillLevel = ESkillLevel.ESL_INVALID;
        private ESkillLevel _magnetSkillLevel;
        public ESkillLevel m_debugInvincibleSkillLevel = ESkillLevel.ESL_INVALID;
        private ESkillLevel _invincibleSkillLevel;
        public ESkillLevel m_debugFastForwardSkillLevel = ESkillLevel.ESL_INVALID;
        private ESkillLevel _fastForwardSkillLevel;

        /// <summary>
        /// Rebuilt from resources in every Awake and never saved; only _trickPurchasedList goes to
        /// the file.
        /// </summary>
        private List<Trick.ETrick> _freeTricks;
        private List<Trick.ETrick> _trickPurchasedList;

        public ESkillLevel GetSkillLevel(ESkillTypes skillType)
        {
            // Types not listed, including EST_INVALID, return ESL_0.
            ESkillLevel result = ESkillLevel.ESL_0;
            switch (skillType)
            {
                case ESkillTypes.EST_COIN:
                    result = m_coinSkillLevel;
                    break;
                case ESkillTypes.EST_INVINCIBLE:
                    result = m_invincibleSkillLevel;
                    break;
                case ESkillTypes.EST_MAGNET:
                    result = m_magnetSkillLevel;
                    break;
                case ESkillTypes.EST_TRICK:
                    result = m_trickSkillLevel;
                    break;
                case ESkillTypes.EST_FAST_FORWARD:
                    result = m_fastForwardSkillLevel;
                    break;
            }
            return result;
        }

        private void Awake()
        {
            // Free tricks.
            _freeTricks = new List<Trick.ETrick>();
            {
                // Every asset in this Resources folder is cast to IAPTrick, so the folder must
                // contain only IAPTrick assets or the cast throws. A trick counts as free only
                // when both prices are zero.
                var iapTricks = Resources.LoadAll("IAPItems/Tricks");
                foreach (var item in iapTricks)
                {
                    var iapItem = (IAPTrick)item;
                    if (iapItem.m_nutPrice == 0 && iapItem.m_wrenchPrice == 0)
                    {
                        _freeTricks.Add(iapItem.m_trick);
                    }
                }
            }

            _trickPurchasedList = new List<Trick.ETrick>();

            // Defaults come first so that any key missing from the save keeps ESL_0 rather than
            // the enum default ESL_INVALID.
            SetDefaultSkillLevels();
            Deserialize();
        }

        /// <summary>
        /// Every skill starts at ESL_0; Deserialize then loads the saved levels over these.
        /// </summary>
        private void SetDefaultSkillLevels()
        {
            m_trickSkillLevel = ESkillLevel.ESL_0;
            m_coinSkillLevel = ESkillLevel.ESL_0;
            m_magnetSkillLevel = ESkillLevel.ESL_0;
            m_invincibleSkillLevel = ESkillLevel.ESL_0;
            m_fastForwardSkillLevel = ESkillLevel.ESL_0;
        }

        /// <summary>
        /// There is no cap: ESL_5 (6) becomes 7, which has no named member. The &gt;= checks in the
        /// Get...SkillInfo methods give such a value the same numbers as ESL_5.
        /// </summary>
        private ESkillLevel IncreaseSkill(ESkillLevel level)
        {
            int skillLevelInt = (int)level;
            ++skillLevelInt;
            return (ESkillLevel)skillLevelInt;
        }

        public void UpgradeSkill(ESkillTypes skillType)
        {
            switch (skillType)
            {
                case ESkillTypes.EST_COIN:
                    // The coin case reads the stored field, while the other cases read the
                    // property, which returns the debug level when one is set. Without an
                    // override, both give the same result.
                    m_coinSkillLevel = IncreaseSkill(_coinSkillLevel);
                    break;
                case ESkillTypes.EST_INVINCIBLE:
                    m_invincibleSkillLevel = IncreaseSkill(m_invincibleSkillLevel);
                    break;
                case ESkillTypes.EST_MAGNET:
                    m_magnetSkillLevel = IncreaseSkill(m_magnetSkillLevel);
                    break;
                case ESkillTypes.EST_TRICK:
                    m_trickSkillLevel = IncreaseSkill(m_trickSkillLevel);
                    break;
                case ESkillTypes.EST_FAST_FORWARD:
                    m_fastForwardSkillLevel = IncreaseSkill(m_fastForwardSkillLevel);
                    break;
            }
        }

        private string GetSavePath()
        {
            // The file name is joined with the '/' alternate separator.
            return Application.persistentDataPath + Path.AltDirectorySeparatorChar + "skills.json";
        }

        public static int ConvertSkillLevelToInt(ESkillLevel skillLevel)
        {
            // ESL_0 (1) gives 0, ESL_3 (4) gives 3 and ESL_INVALID gives -1.
            return (int)skillLevel - 1;
        }

        /// <summary>
        /// Only for initialization. Should deserialize from a json file.
        /// </summary>
        private void Deserialize()
        {
            string path = GetSavePath();
            // OpenOrCreate makes an empty file on first run, so EndOfStream is true at once and
            // the defaults stay.
            using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate))
            using (StreamReader reader = new StreamReader(fs))
            {
                if (!reader.EndOfStream)
                {
                    // Only the first line is parsed, matching the single WriteLine in Serialize.
                    var rootDictionary = JsonReader.Deserialize(reader.ReadLine()) as Dictionary<string, object>;
                    // Skill.
                    {
                        if (rootDictionary.ContainsKey("SkillTrick"))
                        {
                            // The entry is unboxed straight to int, so the reader must return a
                            // boxed int here. The enum cast does not check range, so any stored
                            // number becomes a level.
                            int skillTrickInt = (int)rootDictionary["SkillTrick"];
                            m_trickSkillLevel = (ESkillLevel)skillTrickInt;
                        }
                        if (rootDictionary.ContainsKey("SkillCoin"))
                        {
                            int skillCoinInt = (int)rootDictionary["SkillCoin"];
                            m_coinSkillLevel = (ESkillLevel)skillCoinInt;
                        }
                        if (rootDictionary.ContainsKey("SkillMagnet"))
                        {
                            int skillMagnetInt = (int)rootDictionary["SkillMagnet"];
                            m_magnetSkillLevel = (ESkillLevel)skillMagnetInt;
                        }
                        if (rootDictionary.ContainsKey("SkillInvincible"))
                        {
                            int skillInvincibleInt = (int)rootDictionary["SkillInvincible"];
                            m_invincibleSkillLevel = (ESkillLevel)skillInvincibleInt;
                        }
                        if (rootDictionary.ContainsKey("SkillFastForward"))
                        {
                            int skillFastForwardInt = (int)rootDictionary["SkillFastForward"];
                            m_fastForwardSkillLevel = (ESkillLevel)skillFastForwardInt;
                        }
                    }
                    // Purchased tricks.
                    if (rootDictionary.ContainsKey("PurchasedTricks"))
                    {
                        // Only an int[] is accepted; any other array type leaves the purchased
                        // list empty.
                        int[] purchasedTricksIntArray = rootDictionary["PurchasedTricks"] as int[];
                        if (purchasedTricksIntArray != null)
                        {
                            foreach (var int1 in purchasedTricksIntArray)
                            {
                                // Entries are added without a duplicate check, unlike
                                // PurchaseTrick.
                                _trickPurchasedList.Add((Trick.ETrick)int1);
                            }
                        }
                    }
                }
            }
        }

        private void OnDestroy()
        {
            // Skills and purchases reach the file only here; changes made during the session exist
            // only in memory until destroy.
            Serialize();
        }

        private void Serialize()
        {
            string path = GetSavePath();
            // OpenOrCreate does not truncate. The written JSON ends with a newline and Deserialize
            // reads only the first line, so any longer older content past it is never parsed.
            using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate))
            using (StreamWriter writer = new StreamWriter(fs))
            {
                var rootDictionary = new Dictionary<string, object>();
                // Skill.
                {
                    // The raw enum values are written through the property getters, so ESL_0 is
                    // saved as 1 and an active debug override is what gets stored.
                    rootDictionary.Add("SkillTrick", (int)m_trickSkillLevel);
                    rootDictionary.Add("SkillCoin", (int)m_coinSkillLevel);
                    rootDictionary.Add("SkillMagnet", (int)m_magnetSkillLevel);
                    rootDictionary.Add("SkillInvincible", (int)m_invincibleSkillLevel);
                    rootDictionary.Add("SkillFastForward", (int)m_fastForwardSkillLevel);
                }
                // Purchased tricks.
                {
                    var trickPurchasedIntList = new List<int>();
                    foreach (var item in _trickPurchasedList)
                    {
                        trickPurchasedIntList.Add((int)item);
                    }
                    rootDictionary.Add("PurchasedTricks", trickPurchasedIntList);
                }
                writer.WriteLine(JsonWriter.Serialize(rootDictionary));
            }
        }

        #region Call from outside   
        /// <summary>
        /// Free tricks count as owned without being stored in the purchased list.
        /// </summary>
        public bool OwnThisTrick(Trick.ETrick trick)
        {
            return _freeTricks.Contains(trick) || _trickPurchasedList.Contains(trick);
        }

        /// <summary>
        /// Duplicates are ignored, and the purchase is saved only at the next Serialize.
        /// </summary>
        public void PurchaseTrick(Trick.ETrick trick)
        {
            if (!_trickPurchasedList.Contains(trick))
                _trickPurchasedList.Add(trick);
        }

        /// <summary>
        /// Duration is 5 at ESL_0, 7.5 at ESL_1 and 10 from ESL_2 up.
        /// </summary>
        public void GetFastForwardSkillInfo(out float duration)
        {
            duration = 5f;

            if (m_fastForwardSkillLevel >= ESkillLevel.ESL_1)
            {
                duration = 7.5f;
            }
            if (m_fastForwardSkillLevel >= ESkillLevel.ESL_2)
            {
                duration = 10f;
            }
        }

        /// <summary>
        /// The caller's dictionary is overwritten in place and must not be null. Duration goes 5,
        /// 5.25, 5.5 through ESL_2 and then stays at 5.5. The coin type set to 100 moves from
        /// ENCT_1 to ENCT_2 at ESL_3 and to ENCT_3 at ESL_4. At ESL_4, for example, the result is
        /// 5.5 seconds, ENCT_3 at 100 and the others at 0, with the wrench flag turned on only at
        /// ESL_5.
        /// </summary>
        public void GetInvincibleSkillInfo(out float duration, out bool enableSmashedWrench, Dictionary<ItemCoin.ENutCoinType, int> smashedCoinsRatio)
        {
            duration = 5f;
            enableSmashedWrench = false;
            smashedCoinsRatio[ItemCoin.ENutCoinType.ENCT_3] = 0;
            smashedCoinsRatio[ItemCoin.ENutCoinType.ENCT_2] = 0;
            smashedCoinsRatio[ItemCoin.ENutCoinType.ENCT_1] = 100;

            if (m_invincibleSkillLevel >= ESkillLevel.ESL_1)
            {
                duration = 5.25f;
            }
            if (m_invincibleSkillLevel >= ESkillLevel.ESL_2)
            {
                duration = 5.5f;
            }
            if (m_invincibleSkillLevel >= ESkillLevel.ESL_3)
            {
                smashedCoinsRatio[ItemCoin.ENutCoinType.ENCT_3] = 0;
                smashedCoinsRatio[ItemCoin.ENutCoinType.ENCT_2] = 100;
                smashedCoinsRatio[ItemCoin.ENutCoinType.ENCT_1] = 0;
            }
            if (m_invincibleSkillLevel >= ESkillLevel.ESL_4)
            {
                smashedCoinsRatio[ItemCoin.ENutCoinType.ENCT_3] = 100;
                smashedCoinsRatio[ItemCoin.ENutCoinType.ENCT_2] = 0;
                smashedCoinsRatio[ItemCoin.ENutCoinType.ENCT_1] = 0;
            }
            if (m_invincibleSkillLevel >= ESkillLevel.ESL_5)
            {
                enableSmashedWrench = true;
            }
        }

        /// <summary>
        /// At ESL_3 the result is 5.5 seconds and multiplier 2, at ESL_4 it is 6 and 2, and at
        /// ESL_5 it is 6 and 3; ESL_0 gives 5 and 1.
        /// </summary>
        public void GetMagnetSkillInfo(out float duration, out int coinMultiply)
        {
            duration = 5f;
            coinMultiply = 1;

            if (m_magnetSkillLevel >= ESkillLevel.ESL_1)
            {
                duration = 5.25f;
            }
            if (m_magnetSkillLevel >= ESkillLevel.ESL_2)
            {
                duration = 5.5f;
            }
            if (m_magnetSkillLevel >= ESkillLevel.ESL_3)
            {
                coinMultiply = 2;
            }
            if (m_magnetSkillLevel >= ESkillLevel.ESL_4)
            {
                duration = 6f;
            }
            if (m_magnetSkillLevel >= ESkillLevel.ESL_5)
            {
                coinMultiply = 3;
            }
        }

        /// <summary>
        /// ENCT_1 stays 100 at every level while the others rise, so the values do not sum to 100.
        /// For example, ESL_2 gives 100, 100 and 0, and ESL_4 gives 100 for all three; only ESL_5
        /// doubles the multiplier. The dictionary must not be null.
        /// </summary>
        public void GetCoinSkillInfo(out int coinMultiply, Dictionary<ItemCoin.ENutCoinType, int> coinsRatio)
        {
            coinMultiply = 1;

            coinsRatio[ItemCoin.ENutCoinType.ENCT_1] = 100;
            coinsRatio[ItemCoin.ENutCoinType.ENCT_2] = 0;
            coinsRatio[ItemCoin.ENutCoinType.ENCT_3] = 0;

            if (m_coinSkillLevel >= ESkillLevel.ESL_1)
            {
                coinsRatio[ItemCoin.ENutCoinType.ENCT_2] = 50;
            }
            if (m_coinSkillLevel >= ESkillLevel.ESL_2)
            {
                coinsRatio[ItemCoin.ENutCoinType.ENCT_2] = 100;
            }
            if (m_coinSkillLevel >= ESkillLevel.ESL_3)
            {
                coinsRatio[ItemCoin.ENutCoinType.ENCT_3] = 50;
            }
            if (m_coinSkillLevel >= ESkillLevel.ESL_4)
            {
                coinsRatio[ItemCoin.ENutCoinType.ENCT_3] = 100;
            }
            if (m_coinSkillLevel >= ESkillLevel.ESL_5)
            {
                coinMultiply = 2;
            }
        }

        /// <summary>
        /// At ESL_2 the result is 7.5 seconds and 1 failure, at ESL_3 it is 10 and 1, and at ESL_4
        /// it is 10 and 2. ESL_5 adds score multiplier 2 on top.
        /// </summary>
        public void GetTrickSkillInfo(out float duration, out int failedTimes, out float scoreMultiply)
        {
            scoreMultiply = 1f;
            duration = 5f;
            failedTimes = 0;

            if (m_trickSkillLevel >= ESkillLevel.ESL_1)
            {
                duration = 7.5f;
            }
            if (m_trickSkillLevel >= ESkillLevel.ESL_2)
            {
                failedTimes = 1;
            }
            if (m_trickSkillLevel >= ESkillLevel.ESL_3)
            {
                duration = 10f;
            }
            if (m_trickSkillLevel >= ESkillLevel.ESL_4)
            {
                failedTimes = 2;
            }
            if (m_trickSkillLevel >= ESkillLevel.ESL_5)
            {
                scoreMultiply = 2;
            }
        }
        #endregion
        public void PrintAllTricks()
        {
            // Logs the instance ID so separate SkillManager instances can be told apart, then the
            // purchased and the free tricks.
            print("SkillManager ID = " + GetInstanceID());
            foreach (var item in _trickPurchasedList)
            {
                print("Purchased = " + item);
            }
            foreach (var item in _freeTricks)
            {
                print("Free = " + item);
            }
        }
    }
}
