/*
 * Keeps the game's store: it builds a catalog of colours, model sets with their parts, and
 * resource-loaded goods, then decides whether and how an ID can be bought and carries out the
 * purchase. The constructor fills the catalog in a fixed order (colours, then sets, then other
 * goods), refreshes set lock status and loads saved amounts from the shared PurchaseSerializeInfo.
 * Purchases go through CanBuyVirtualGood, which picks nut, wrench or real-money payment. Virtual
 * purchases debit PlayerVirtualMoney, raise amounts on the goods, send analytics events and save.
 * Real-money purchases are handed to IAPManager and finish in OnPurchaseComplete. Saved amounts
 * are reread whenever the purchase info raises its deserialize event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Fenrivel.Factory;
using Fenrivel.Customization;
using Fenrivel.BikePlayer;
using Fenrivel.BikePlayer.Profile;
using Fenrivel.UI;
using Fenrivel.IGP.IAP;

namespace Fenrivel.IGP.VirtualEconomic
{
    /// <summary>
    /// Owns the shared catalog dictionaries; callers read them through the m_ properties, which
    /// return the live collections rather than copies made here.
    /// </summary>
    public class VirtualEconomicManager
    {
        //出厂預設的組合模型
        private Dictionary<string, VirtualGoodSetInfo> _modelSetGood;
        //出廠預設的組合模型, 以類別分類
        private Dictionary<EModelCategory, Dictionary<string, VirtualGoodSetInfo>> _modelSetGoodByCategory;
        //指定類目的預設免費組合
        private Dictionary<EModelCategory, VirtualGoodSetInfo> _defaultFreeGoodSet;
        //允許玩家使用的客製化服裝-顏色陣列
        private VirtualGoodColor[] _customizeVirtualGoodColor;
        //預設免費的顏色
        private Dictionary<EColorMask, VirtualGoodColor> _defaultFreeGoodColor;
        //以類型區分[道具罐頭, 模組零件]
        private Dictionary<EVirtualGoodType, VirtualGood[]> _allVirtualGoodByType;
        //包含零件、顏色
        private Dictionary<string, VirtualGood> _allVirtualGood;
        //IAP
        private IAPManager _iapManager;
        //玩家金錢
        private PlayerVirtualMoney _playerVirtualMoney;
        //客製化資料集
        private CustomizeAssetCollection _customizeAssetCollection;
        /// <summary>
        /// Profile used for bike levels, set lock status and saving; BuyBikeUpgrade reads its
        /// profile from ApplicationFactory instead.
        /// </summary>
        private PlayerProfile _localProfile;

        /// <summary>
        /// Serialized purchase state shared with the caller; WritePurchaseSerializeInfo overwrites
        /// its lists and ReadPurchaseSerializeInfo loads from them.
        /// </summary>
        private PurchaseSerializeInfo _purchaseSerializeInfo;

        private static readonly uint BASE_NUTS_PRICE = 100;   //基礎螺絲價格係數
        private static readonly uint BASE_WRENCH_PRICE = 1;   //基礎零件價格係數

        /// <summary>
        /// All arguments must be non-null, because each one is dereferenced or subscribed to here.
        /// </summary>
        public VirtualEconomicManager(IAPManager iapManager, PlayerVirtualMoney playerVirtualMoney, PurchaseSerializeInfo purchaseSerializeInfo, PlayerProfile localProfile, CustomizeAssetCollection customizeAssetCollection)
        {
            // Real-money purchases complete asynchronously through this callback, which raises the
            // bought good's amount.
            iapManager.m_onPurchaseComplete += OnPurchaseComplete;
            _iapManager = iapManager;
            _localProfile = localProfile;
            _purchaseSerializeInfo = purchaseSerializeInfo;
            // Lets a later deserialize, for example a reload of saved data, refresh every amount
            // without building a new manager.
            _purchaseSerializeInfo.me_onDeserialize += OnDeserializePurchaseInfo;

            _customizeAssetCollection = customizeAssetCollection;
            _allVirtualGood = new Dictionary<string, VirtualGood>();
            _allVirtualGoodByType = new Dictionary<EVirtualGoodType, VirtualGood[]>();

            _playerVirtualMoney = playerVirtualMoney;

            m_loadingAWS = false;

            // Colours must come first: the set constructors below receive the default free colours
            // and the full colour array, and GetVirtualGoodColor needs colours already in
            // _allVirtualGood.
            InitializeCustomizeVirtualGoodColor(_customizeAssetCollection, ref _allVirtualGood, ref _allVirtualGoodByType,
                out _defaultFreeGoodColor, out _customizeVirtualGoodColor);
            // Adds every set part to _allVirtualGood; Dictionary.Add throws if a part ID repeats a
            // colour ID or another part's ID.
            InitializeVirtualGoodSet(iapManager, m_defaultFreeGoodColor, _customizeVirtualGoodColor, _customizeAssetCollection);
            // Runs after the sets so that resource goods share one ID space with parts and
            // colours; duplicates throw here as well.
            InitializeOtherVirtualGood(ref _allVirtualGood, ref _allVirtualGoodByType);
            // Lock status must be known before any price check, since a locked set is paid in
            // wrenches and an unlocked set in nuts.
            UpdateGoodSetStatus(localProfile);

            // Amounts are loaded last, once every good they may refer to is registered; IDs that
            // are not in the catalog are skipped.
            ReadPurchaseSerializeInfo(_purchaseSerializeInfo);
        }

        /// <summary>
        /// Raised with the bought ID only after a virtual-currency purchase succeeds, not for bike
        /// upgrades or real-money purchases.
        /// </summary>
        public event Action<string> me_onBuyVirtualGoodByVirtualCurrency;

#region GameProperty

        public Dictionary<string, VirtualGoodSetInfo> m_modelSetGood
        {
            get { return _modelSetGood; }
        }

        public Dictionary<EModelCategory, Dictionary<string, VirtualGoodSetInfo>> m_modelSetGoodByCategory
        {
            get { return _modelSetGoodByCategory; }
        }

        public Dictionary<EModelCategory, VirtualGoodSetInfo> m_defaultFreeGoodSet
        {
            get { return _defaultFreeGoodSet; }
        }

        public VirtualGoodColor[] m_customizeVirtualGoodColor
        {
            get { return _customizeVirtualGoodColor; }
        }

        public Dictionary<EColorMask, VirtualGoodColor> m_defaultFreeGoodColor
        {
            get { return _defaultFreeGoodColor; }
        }

        public Dictionary<EVirtualGoodType, VirtualGood[]> m_allVirtualGoodByType
        {
            get { return _allVirtualGoodByType; }
        }

        public Dictionary<string, VirtualGood> m_allVirtualGood
        {
            get { return _allVirtualGood; }
        }

        /// <summary>
        /// Reads and writes PlayerVirtualMoney directly, so balance changes made here are visible
        /// to every holder of that object.
        /// </summary>
        public uint m_PlayerNutCoin
        {
            get { return _playerVirtualMoney.m_playerNutCoin; }
            private set { _playerVirtualMoney.m_playerNutCoin = value; }
        }

        public uint m_PlayerWrenchCoin
        {
            get { return _playerVirtualMoney.m_playerWrenchCoin; }
            private set { _playerVirtualMoney.m_playerWrenchCoin = value; }
        }

        /// <summary>
        /// 正在連線至AWS伺服器
        /// </summary>
        public bool m_loadingAWS { private set; get; }
#endregion

        /// <summary>
        /// A bike counts as fully upgraded when its frame's profile level is exactly 7. Each bike
        /// set must have a BIKE_FRAME part of type VirtualGoodBikePart; any other result is null
        /// and fails on m_id. With no BIKE category the count is 0.
        /// </summary>
        public int GetFullUpgradeBikeCount()
        {
            int _fullUpgradedBikeCount = 0;
            if (m_modelSetGoodByCategory.ContainsKey(EModelCategory.BIKE))
            {
                var vgBike = m_modelSetGoodByCategory[EModelCategory.BIKE];
                foreach(var singleBike in vgBike)
                {
                    VirtualGoodBikePart bikePart = singleBike.Value.GetVirtualGoodPart(EPart.BIKE_FRAME) as VirtualGoodBikePart;
                    if (_localProfile.GetBikeLevel(bikePart.m_id) == 7)
                        _fullUpgradedBikeCount++;

                }
            }

            return _fullUpgradedBikeCount;
        }

        //已購買的服裝數量
        public int GetOwnCostumeCount()
        {
            // A set counts when it is fully owned or is free, so default free outfits are included
            // in the count.
            int _count = 0;
            if (m_modelSetGoodByCategory.ContainsKey(EModelCategory.HUMANOID))
            {
                var costumeInfo = m_modelSetGoodByCategory[EModelCategory.HUMANOID];
                foreach (var singleCostume in costumeInfo)
                {
                    if (singleCostume.Value.m_canUseWholeSet || (singleCostume.Value.m_isThisSetFree))
                        _count++;
                }
            }
            return _count;
        }

        /// <summary>
        /// Uses the same rule as the costume count: a set counts when it is wholly owned or free.
        /// </summary>
        public int GetOwnBikeCount()
        {
            int _count = 0;
            if (m_modelSetGoodByCategory.ContainsKey(EModelCategory.BIKE))
            {
                var bikeInfo = m_modelSetGoodByCategory[EModelCategory.BIKE];
                foreach (var singleBike in bikeInfo)
                {
                    if (singleBike.Value.m_canUseWholeSet || (singleBike.Value.m_isThisSetFree))
                        _count++;
                }
            }
            return _count;
        }

        /// <summary>
        /// The lookup key is Color32.ToString(), so it only finds colours whose catalog ID equals
        /// that text; otherwise the result is null.
        /// </summary>
        public VirtualGoodColor GetVirtualGoodColor(Color32 color)
        {
            string id = color.ToString();
            if (_allVirtualGood.ContainsKey(id))
                return _allVirtualGood[id] as VirtualGoodColor;
            else
                return null;
        }

        /// <summary>
        /// Returns null both for unknown IDs and for IDs that belong to a colour or another
        /// non-part good.
        /// </summary>
        public VirtualGoodPart GetVirtualGoodPart(string partID)
        {
            if (_allVirtualGood.ContainsKey(partID))
                return _allVirtualGood[partID] as VirtualGoodPart;
            else
                return null;
        }

        /// <summary>
        /// Maps a customization element to its owning part. An unknown element gives null, but a
        /// known element whose part ID is not registered throws KeyNotFoundException.
        /// </summary>
        public VirtualGoodPart GetVirtualGoodPartByElementID(string elementID)
        {
            PartCustomElement partElement;
            if (_customizeAssetCollection.m_customElementDict.TryGetValue(elementID, out partElement))
                return _allVirtualGood[partElement.m_partId] as VirtualGoodPart;
            else
                return null;
        }

        /// <summary>
        /// Accepts a saved customization only when every element and every colour in it is usable
        /// (owned or free). It stops at the first failure, and empty dictionaries pass.
        /// </summary>
        public bool ValidateCustomSerializeInfo(CustomSerializeInfo customSerializeInfo)
        {
            var elementDict = customSerializeInfo.m_elementDict;
            var colorDict = customSerializeInfo.m_colorDict;

            foreach (var elementPair in elementDict)
            {
                VirtualGoodPart vgP = GetVirtualGoodPartByElementID(elementPair.Value);
                if (vgP == null || (!vgP.m_canUsed))
                    return false;
            }
            foreach (var colorPair in colorDict)
            {
                foreach (var colorMaskPair in colorPair.Value)
                {
                    VirtualGoodColor vgC = GetVirtualGoodColor(colorMaskPair.Value);
                    if (vgC == null || (!vgC.m_canUsed))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Recomputes each set's lock flag from the profile; prices and payment currency depend on
        /// this flag.
        /// </summary>
        private void UpdateGoodSetStatus(PlayerProfile playerProfile)
        {
            foreach (var mdPair in _modelSetGood)
                mdPair.Value.UpdateLockStatus(playerProfile);
        }

        #region 初始化相關

        /// <summary>
        /// 從CustomizeAssetCollection抓取組合模型資訊
        /// </summary>
        private void InitializeVirtualGoodSet(IAPManager iapManager, Dictionary<EColorMask, VirtualGoodColor> defaultFreeGoodColor, VirtualGoodColor[] allVirtualGoodColor, CustomizeAssetCollection cac)
        {
            // Builds three views of the same set objects: by ID, by category then ID, and the
            // first free set per category.
            var customSetDict = cac.m_customSetDict;

            _modelSetGood = new Dictionary<string, VirtualGoodSetInfo>();
            _modelSetGoodByCategory = new Dictionary<EModelCategory, Dictionary<string, VirtualGoodSetInfo>>();
            _defaultFreeGoodSet = new Dictionary<EModelCategory, VirtualGoodSetInfo>();
            int totalVirtualMaxAmount = 0;

            foreach (var pair in customSetDict)
            {
                CustomizationSetInfo cdInfo = pair.Value;
                // Each set creates its own part objects; those instances are what _allVirtualGood
                // and the MODEL array hold, so amounts changed on one view show in all of them.
                VirtualGoodSetInfo vgSI = new VirtualGoodSetInfo(cdInfo, defaultFreeGoodColor, allVirtualGoodColor, iapManager);

                //_modelSetGood
                _modelSetGood.Add(vgSI.m_setID, vgSI);
                //_modelSetGoodByCategory
                EModelCategory modelType = vgSI.m_modelCategory;
                // Creates the category dictionary lazily, the first time a set of that category
                // appears.
                if (_modelSetGoodByCategory.ContainsKey(vgSI.m_modelCategory) == false)
                    _modelSetGoodByCategory.Add(modelType, new Dictionary<string, VirtualGoodSetInfo>());
                _modelSetGoodByCategory[modelType].Add(vgSI.m_setID, vgSI);

                //_allVirtualGood
                for (int index = 0; index < vgSI.m_virtualGoodParts.Length; index++)
                {
                    VirtualGoodPart vgP = vgSI.m_virtualGoodParts[index];
                    // A duplicate part ID throws ArgumentException here and stops construction.
                    _allVirtualGood.Add(vgP.m_id, vgP);
                }
                //_allVirtualGoodByType
                totalVirtualMaxAmount += vgSI.m_virtualGoodParts.Length;

                //預設免費的服裝
                if (_defaultFreeGoodSet.ContainsKey(vgSI.m_modelCategory) == false && vgSI.m_isThisSetFree)
                    _defaultFreeGoodSet.Add(vgSI.m_modelCategory, vgSI);
            }

            // Sized from the running part total, so each slot is filled exactly once in the second
            // pass. For example, sets with 3 and 4 parts give an array of length 7.
            VirtualGood[] vgPList = new VirtualGood[totalVirtualMaxAmount];
            int vgPListIndex = 0;
            foreach(var modelVG in _modelSetGood.Values)
            {
                for (int index = 0; index < modelVG.m_virtualGoodParts.Length; index++)
                {
                    vgPList[vgPListIndex] = modelVG.m_virtualGoodParts[index];
                    vgPListIndex++;
                }
            }

            // Only MODEL is added here; COLOR was added earlier and the resource types are added
            // next, so each type key must be used once or Add throws.
            _allVirtualGoodByType.Add(EVirtualGoodType.MODEL, vgPList);
        }

        private void InitializeOtherVirtualGood(ref Dictionary<string, VirtualGood> allVirtualGood, ref Dictionary<EVirtualGoodType, VirtualGood[]> allVirtualGoodByType)
        {
            // Loads every VirtualGood asset under a Resources folder named VirtualGoods; these are
            // the goods that are neither set parts nor generated colours.
            var vgs = Resources.LoadAll("VirtualGoods", typeof(VirtualGood));
            //暫存物件, 處理字典內容value於加入陣列中
            var allCheks = new Dictionary<EVirtualGoodType, List<VirtualGood>>();

            for (int i = 0; i < vgs.Length; i++)
            {
                var vg = vgs[i] as VirtualGood;

                if (allCheks.ContainsKey(vg.m_type) == false)
                    allCheks.Add(vg.m_type, new List<VirtualGood>());

                // Each loaded asset needs a unique, non-null m_id, because Add throws on
                // duplicates and on a null key.
                allVirtualGood.Add(vg.m_id, vg);
                allCheks[vg.m_type].Add(vg);
            }

            // Freezes each type's list into an array. A type already present, such as MODEL or
            // COLOR, would make Add throw.
            foreach (var g in allCheks)
            {
                allVirtualGoodByType.Add(g.Key, g.Value.ToArray());
                g.Value.Clear();
            }
            allCheks.Clear();
        }

        /// <summary>
        /// Turns each available colour into a runtime VirtualGoodColor that can be bought once (max
        /// amount 1, non-consumable) and priced by its tiers.
        /// </summary>
        private void InitializeCustomizeVirtualGoodColor(CustomizeAssetCollection cac, ref Dictionary<string, VirtualGood> allVirtualGood, ref Dictionary<EVirtualGoodType, VirtualGood[]> allVirtualGoodByType,
            out Dictionary<EColorMask, VirtualGoodColor> defaultFreeGoodColor, out VirtualGoodColor[] customizeVirtualGoodColor)
        {
            var customColors = cac.m_availableColor;

            customizeVirtualGoodColor = new VirtualGoodColor[customColors.Count];
            for (int index = 0; index < customColors.Count; index++)
            {
                // Instances are created at runtime and not saved as assets, so their amounts exist
                // only in memory until written to the purchase info.
                VirtualGoodColor vgST = ScriptableObject.CreateInstance(typeof(VirtualGoodColor)) as VirtualGoodColor;
                CustomizationColorInfo ccI = customColors[index];
                vgST.m_color = ccI.m_color;
                vgST.m_wrenchPriceTier = ccI.m_wrenchPriceTier;
                vgST.m_nutPriceTier = ccI.m_nutPriceTier;
                vgST.m_icon = null;
                vgST.m_type = EVirtualGoodType.COLOR;
                vgST.m_usedType = EVirtualGoodUsedType.NONCONSUMEABLE;
                vgST.m_id = ccI.m_id;
                vgST.m_maxAmount = 1;
                customizeVirtualGoodColor[index] = vgST;

                allVirtualGood.Add(vgST.m_id, vgST);
            }
            // Writes through the field rather than the ref parameter; the constructor passes that
            // same field, so both name one dictionary.
            _allVirtualGoodByType.Add(EVirtualGoodType.COLOR, customizeVirtualGoodColor);

            var defaultFreeColorInfo = cac.m_defaultFreeColorInfo;
            defaultFreeGoodColor = new Dictionary<EColorMask, VirtualGoodColor>();
            foreach (var pair in defaultFreeColorInfo)
            {
                // Resolved by colour value through Color32.ToString(); if no catalog colour
                // matches, the mask is mapped to null.
                var vgC = GetVirtualGoodColor(pair.Value.m_color);
                defaultFreeGoodColor[pair.Key] = vgC;
            }
        }

        /// <summary>
        /// Only MODEL goods are searched, first among HUMANOID sets and then BIKE sets; both
        /// categories must exist, or the indexer throws. Any other type gives null.
        /// </summary>
        public VirtualGoodSetInfo GetVirtualGoodSetInfo(VirtualGood vg)
        {
            if (vg.m_type == EVirtualGoodType.MODEL)
            {
                var chara = m_modelSetGoodByCategory[EModelCategory.HUMANOID];
                foreach (var goodSet in chara)
                    if (goodSet.Value.ContainThisVirtualGoodPart(vg.m_id))
                        return goodSet.Value;

                var bike = m_modelSetGoodByCategory[EModelCategory.BIKE];
                foreach (var goodSet in bike)
                    if (goodSet.Value.ContainThisVirtualGoodPart(vg.m_id))
                        return goodSet.Value;
            }

            return null;
        }
        #endregion

        #region Public Api
        /// <summary>
        /// Price is the tier times 100, so tier 3 costs 300 nuts and tier 0 is free.
        /// </summary>
        public static uint GetNutsPrice(int tier)
        {
            return (uint)(BASE_NUTS_PRICE * tier);
        }

        /// <summary>
        /// Price equals the tier because the base is 1, so tier 5 costs 5 wrenches.
        /// </summary>
        public static uint GetWrenchPrice(int tier)
        {
            return (uint)(BASE_WRENCH_PRICE * tier);
        }

        /// <summary>結束遊戲時呼叫</summary>
        public void OnApplicationQuit()
        {
        }


        /// <summary>
        /// 確認是否可購買指定虛擬物品
        /// </summary>
        public EBuyVirtualGoodErrorCode CanBuyVirtualGood(string id)
        {
            VirtualGood virtualGood;
            // Single goods are checked first. A good paid with real money can only be bought after
            // IAP transactions are restored. Otherwise the checks run in order: at the limit, then
            // both coins short, then wrenches short, then nuts short. When both coins are short
            // the combined code is returned.
            if (_allVirtualGood.TryGetValue(id, out virtualGood))
            {
                if (virtualGood.m_canPurchaseMore && virtualGood.m_usedCurrency == EUsedCurrency.REAL_CURRENCY)
                {
                    // Blocks real-money purchases until restore finishes, so already bought
                    // non-consumables are not sold twice.
                    if (_iapManager.m_alreadyRestoreTransaction)
                        return EBuyVirtualGoodErrorCode.CAN_BUY_WITH_REAL_CURRENCY;
                    else
                        return EBuyVirtualGoodErrorCode.CANNOT_BUY_WAITING_RESTORE_TRANSACTION;
                }
                else if (virtualGood.m_canPurchaseMore && (m_PlayerNutCoin >= virtualGood.m_nutCoinPrice) && (m_PlayerWrenchCoin >= virtualGood.m_wrenchCoinPrice))
                    return EBuyVirtualGoodErrorCode.CAN_BUY_WITH_VIRTUAL_CURRENCY;
                else if (!virtualGood.m_canPurchaseMore)
                    return EBuyVirtualGoodErrorCode.REACH_MAXIMUM_LIMIT;
                else if (m_PlayerNutCoin < virtualGood.m_nutCoinPrice && m_PlayerWrenchCoin < virtualGood.m_wrenchCoinPrice)
                    return EBuyVirtualGoodErrorCode.NOT_ENOUGH_NUT_WRENCH_COIN;
                else if (m_PlayerWrenchCoin < virtualGood.m_wrenchCoinPrice)
                    return EBuyVirtualGoodErrorCode.NOT_ENOUGH_WRENCH_COIN;
                else if (m_PlayerNutCoin < virtualGood.m_nutCoinPrice)
                    return EBuyVirtualGoodErrorCode.NOT_ENOUGH_NUT_COIN;
            }
            else
            {
                VirtualGoodSetInfo setInfo;
                // A set ID is priced only on its parts that are not yet owned, and it is paid in
                // one currency: wrenches when locked, nuts when unlocked. For example, an unlocked
                // set with 500 nuts left unowned and a player holding 300 nuts gives
                // NOT_ENOUGH_NUT_COIN.
                if (_modelSetGood.TryGetValue(id, out setInfo))
                {
                    // Both totals are read up front, but only one of them applies, chosen by the
                    // lock flag.
                    uint nutPrice = setInfo.m_unownedTotalNutPrice, wrenchPrice = setInfo.m_unownedTotalWrenchPrice;
                    if (setInfo.m_canUseWholeSet)   //如果該套已購買
                        return EBuyVirtualGoodErrorCode.REACH_MAXIMUM_LIMIT;
                    else if ((!setInfo.m_lock && m_PlayerNutCoin >= nutPrice) || (setInfo.m_lock && m_PlayerWrenchCoin >= wrenchPrice))
                        return EBuyVirtualGoodErrorCode.CAN_BUY_WITH_VIRTUAL_CURRENCY;
                    else if (setInfo.m_lock && m_PlayerWrenchCoin < wrenchPrice)
                        return EBuyVirtualGoodErrorCode.NOT_ENOUGH_WRENCH_COIN;
                    else if (!setInfo.m_lock && m_PlayerNutCoin < nutPrice)
                        return EBuyVirtualGoodErrorCode.NOT_ENOUGH_NUT_COIN;
                }
            }

            // Each branch above returns for every known ID, so this code is only reached for an ID
            // that is neither a good nor a set.
            return EBuyVirtualGoodErrorCode.GOOD_ID_NOT_EXISTS;
        }

        /// <summary>
        /// The upgrade table is looked up by frame key. The next level is bought only if it is
        /// inside the table: with 8 entries, levels run from 0 to 7, and level 7 returns
        /// REACH_MAXIMUM_LIMIT. The bike's level is not changed when the player has too few nuts.
        /// </summary>
        public EBuyVirtualGoodErrorCode BuyBikeUpgrade(string bikeFrameKey)
        {
            var playerProfile = ApplicationFactory.GetLocalPlayerProfile();
            int bikeLevel = playerProfile.GetBikeLevel(bikeFrameKey);
            // A frame with no upgrade table returns NOT_ENOUGH_NUT_COIN before any level check.
            var objUpInfos = _customizeAssetCollection.GetObjectUpgradeInfoListByFrame(bikeFrameKey);
            if (objUpInfos==null)
                return EBuyVirtualGoodErrorCode.NOT_ENOUGH_NUT_COIN;

            // 玩家已經滿級, 無法繼續升級
            if (bikeLevel+1 >= objUpInfos.Length)
                return EBuyVirtualGoodErrorCode.REACH_MAXIMUM_LIMIT;
            else
            {
                // The price is for the target level bikeLevel+1; for example, a bike at level 2
                // pays the level 3 cost from the table.
                var nutPrice = PlayerProgressionInfo.GetCoinsRequiredForBikeUpgrade(bikeLevel+1, objUpInfos);

                // Only nuts are charged; the debit happens together with the balance check, so a
                // failed check changes nothing.
                if (!ConsumeNutsAndWrenches(nutPrice, 0))
                    return EBuyVirtualGoodErrorCode.NOT_ENOUGH_NUT_COIN;

                // order is important. we need update level after consume nuts / wrenches to keep score database consistency
                playerProfile.SetBikeLevel(bikeFrameKey, bikeLevel + 1);
                // Saves the new balance and the new level together.
                SavePurchaseInfo();

                return EBuyVirtualGoodErrorCode.SUCCESS;
            }
        }

        /// <summary>
        /// 購買虛擬物品
        /// </summary>
        public EBuyVirtualGoodErrorCode BuyVirtualGood(string id)
        {
            // All checks are done in CanBuyVirtualGood; the branches below assume the player can
            // pay and debit without checking again.
            EBuyVirtualGoodErrorCode buyErrorCode = CanBuyVirtualGood(id);
            if (buyErrorCode == EBuyVirtualGoodErrorCode.CAN_BUY_WITH_VIRTUAL_CURRENCY)
            {
                // Set IDs are tested before single goods; if the two ID spaces overlapped, the set
                // would be bought.
                if (_modelSetGood.ContainsKey(id)) // 組合模型
                {
                    VirtualGoodSetInfo setInfo = _modelSetGood[id];
                    // The purchase events carry the price paid, read before the parts are owned.
                    uint paidNutPrice = setInfo.m_unownedTotalNutPrice, paidWrenchPrice = setInfo.m_unownedTotalWrenchPrice;
                    // Each part not yet owned is charged at its own price in the set's currency,
                    // so the sum matches the unowned total checked earlier.
                    VirtualGoodPart[] vgP = setInfo.m_virtualGoodParts;
                    for (int vgpIndex = 0; vgpIndex < vgP.Length; vgpIndex++)
                    {
                        // Parts already at their limit are skipped, so owned parts are not charged
                        // again.
                        if (vgP[vgpIndex].m_canPurchaseMore)
                        {
                            if (setInfo.m_lock)
                                ConsumeNutsAndWrenches(0, vgP[vgpIndex].m_wrenchCoinPrice);
                            else
                                ConsumeNutsAndWrenches(vgP[vgpIndex].m_nutCoinPrice, 0);

                            vgP[vgpIndex].m_amount++;
                        }
                    }

                    // Analytics report the wrench price as Diamond and the nut price as Coin; only
                    // the currency that was actually paid is reported.
                    if (setInfo.m_modelCategory == EModelCategory.HUMANOID)
                    {
                        if (setInfo.m_lock)
                            GA.API.Business.NewEvent("Purchase:Outfit:" + setInfo.m_setID, "Diamond", (int)paidWrenchPrice);
                        else
                            GA.API.Business.NewEvent("Purchase:Outfit:" + setInfo.m_setID, "Coin", (int)paidNutPrice);

                        // Counted after the amounts were raised, so the total includes the set
                        // just bought.
                        GA.API.Design.NewEvent("OutfitCount:" + GetOwnCostumeCount());
                    }
                    else if (setInfo.m_modelCategory == EModelCategory.BIKE)
                    {
                        if (setInfo.m_lock)
                            GA.API.Business.NewEvent("Purchase:Bike:" + setInfo.m_setID, "Diamond", (int)paidWrenchPrice);
                        else
                            GA.API.Business.NewEvent("Purchase:Bike:" + setInfo.m_setID, "Coin", (int)paidNutPrice);

                        GA.API.Design.NewEvent("BikeCount:" + GetOwnBikeCount());
                    }

                    SavePurchaseInfo();
                }
                else if (_allVirtualGood.ContainsKey(id)) // 單獨零件或顏色
                {
                    // Parts pay in one currency chosen by their set's lock flag; other goods,
                    // colours included, pay both prices at once and report both.
                    VirtualGood _target = _allVirtualGood[id];
                    VirtualGoodPart _part = _target as VirtualGoodPart;
                    if (_part != null) // 單獨零件
                    {
                        // Every part is expected to have an m_setID that exists in _modelSetGood,
                        // or the indexer throws.
                        VirtualGoodSetInfo _vgSetInfo = _modelSetGood[_part.m_setID];
                        if (_vgSetInfo.m_lock)
                        {
                            ConsumeNutsAndWrenches(0, _part.m_wrenchCoinPrice);
                            GA.API.Business.NewEvent("Purchase:" + _part.m_id, "Diamond", (int)_part.m_wrenchCoinPrice);
                        }
                        else
                        {
                            ConsumeNutsAndWrenches(_part.m_nutCoinPrice, 0);
                            GA.API.Business.NewEvent("Purchase:" + _part.m_id, "Coin", (int)_part.m_nutCoinPrice);
                        }
                    }
                    else //顏色
                    {
                        // A colour with a zero price in one currency still sends a business event
                        // with amount 0 for that currency.
                        ConsumeNutsAndWrenches(_target.m_nutCoinPrice, _target.m_wrenchCoinPrice);
                        GA.API.Business.NewEvent("Purchase:" + _target.m_id, "Coin", (int)_target.m_nutCoinPrice);
                        GA.API.Business.NewEvent("Purchase:" + _target.m_id, "Diamond", (int)_target.m_wrenchCoinPrice);
                    }
                    // For non-consumable goods the amount setter only accepts increases within the
                    // limit, so this step stops at m_maxAmount.
                    _target.m_amount++;

                    SavePurchaseInfo();
                }

                // Fires after the save, so listeners see the saved state.
                if (me_onBuyVirtualGoodByVirtualCurrency != null)
                    me_onBuyVirtualGoodByVirtualCurrency.Invoke(id);

                return EBuyVirtualGoodErrorCode.SUCCESS;
            }
            else if (buyErrorCode == EBuyVirtualGoodErrorCode.CAN_BUY_WITH_REAL_CURRENCY)
            {
                // Money and amounts are not touched here; the amount changes later in
                // OnPurchaseComplete when the store confirms the purchase.
                _iapManager.InitialPurchase(id);
                return EBuyVirtualGoodErrorCode.WAITING_PURCHASE_FROM_IAP;
            }
            return buyErrorCode;
        }

        /// <summary>消耗金錢</summary>
        /// <returns>足夠金錢時執行成功, 不足時回傳false</returns>
        public bool ConsumeNutsAndWrenches(uint nutCount, uint wrenchCount)
        {
            // Debits both coins or neither. The values are unsigned, so this check keeps a balance
            // from wrapping below zero.
            if (m_PlayerNutCoin >= nutCount && m_PlayerWrenchCoin >= wrenchCount)
            {
                m_PlayerNutCoin -= nutCount;
                m_PlayerWrenchCoin -= wrenchCount;
                return true;
            }
            return false;
        }

        private void OnPurchaseComplete(PurchasableItem item)
        {
            VirtualGood vg;
            // Purchases for IDs that are not in the catalog are ignored.
            if (_allVirtualGood.TryGetValue(item.Id, out vg))
            {
                // The amount is capped at maxAmount, but only when maxAmount is nonzero; 0 means
                // unlimited.
                if (vg.m_maxAmount == 0 || vg.m_amount < vg.m_maxAmount)
                    vg.m_amount++;
            }
        }

        /// <summary>
        /// Credits both balances without saving; callers must call SavePurchaseInfo to keep the
        /// change.
        /// </summary>
        public void AddNutsAndWrenches(uint nuts, uint wrenches)
        {
            m_PlayerNutCoin += nuts;
            m_PlayerWrenchCoin += wrenches;
        }

        public void SavePurchaseInfo()
        {
            // Refreshes the serialized purchase lists before the profile is saved.
            WritePurchaseSerializeInfo(_purchaseSerializeInfo);
            _localProfile.SaveProfile();
        }
        #endregion

        private void ClearPurchase()
        {
            foreach (var vg in _allVirtualGood)
            {
                // Uses ResetAmount rather than the amount setter, because the setter refuses to
                // lower a non-consumable amount.
                vg.Value.ResetAmount();
            }
        }

        /// <summary>
        /// Handler for the purchase info's deserialize event; it rebuilds all amounts from the new
        /// data.
        /// </summary>
        private void OnDeserializePurchaseInfo(PurchaseSerializeInfo purchaseSerializeInfo)
        {
            ReadPurchaseSerializeInfo(purchaseSerializeInfo);
        }

        private void ReadPurchaseSerializeInfo(PurchaseSerializeInfo purchaseInfo)
        {
            // Clearing first makes the load absolute: goods missing from the saved data return to
            // their minimum.
            ClearPurchase();
            var buyModelSetKeys = purchaseInfo.m_buyModelSetKeys;
            var buyVirtualGoodInfo = purchaseInfo.m_buyVirtualGoodAmounts;

            // A saved set key marks each of its parts as owned once; keys of sets that no longer
            // exist are skipped.
            foreach (var modelSetKey in buyModelSetKeys)
            {
                if (m_modelSetGood.ContainsKey(modelSetKey))
                {
                    var modelSet = m_modelSetGood[modelSetKey];
                    VirtualGoodPart[] vgPS = modelSet.m_virtualGoodParts;
                    for (int index = 0; index < vgPS.Length; index++)
                        vgPS[index].m_amount = 1;
                }
            }

            // Amounts for single goods are applied after the sets, and only where the amount
            // setter accepts the value.
            foreach (var vgPair in buyVirtualGoodInfo)
            {
                if (m_allVirtualGood.ContainsKey(vgPair.Key))
                    m_allVirtualGood[vgPair.Key].m_amount = vgPair.Value;
            }
        }

        private void WritePurchaseSerializeInfo(PurchaseSerializeInfo purchaseInfo)
        {
            var buyModelSetKeys = purchaseInfo.m_buyModelSetKeys;
            // Both lists are rebuilt from scratch, so anything no longer owned is dropped from the
            // saved data.
            buyModelSetKeys.Clear();
            var buyVirtualGoodInfo = purchaseInfo.m_buyVirtualGoodAmounts;
            buyVirtualGoodInfo.Clear();

            foreach (var modelSet in m_modelSetGood.Values)
            {
                // Free sets are left out, because they are usable without any saved record.
                if (modelSet.m_canUseWholeSet && modelSet.m_isThisSetFree == false)
                {
                    buyModelSetKeys.Add(modelSet.m_setID);
                }
            }

            foreach (var virtualGood in m_allVirtualGood.Values)
            {
                VirtualGoodPart vgP = virtualGood as VirtualGoodPart;
                // Parts of a set saved above as a whole are not saved one by one. Colours, other
                // goods and all other parts are, and only when their amount is above the minimum.
                if (vgP == null || vgP.m_setID == null || !buyModelSetKeys.Contains(vgP.m_setID))
                {
                    if (virtualGood.m_amount > virtualGood.m_minAmount)
                        buyVirtualGoodInfo.Add(virtualGood.m_id, virtualGood.m_amount);
                }
            }
        }
    }
}
