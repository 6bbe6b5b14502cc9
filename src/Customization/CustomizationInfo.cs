/*
 * Central customization asset holding the color palette, the default colors and the resource path
 * of all customization sets. The sets are loaded lazily from Resources on first access and each is
 * initialized with the palette. Lookups, such as finding a bike frame's upgrade list, then search
 * these sets. Default colors are resolved against the same palette when the asset is enabled in
 * play mode.
 */
namespace Fenrivel.Customization
{
    using Fenrivel.BikePlayer;
    using System;
    using UnityEngine;
    public class CustomizationInfo : ScriptableObject
    {
        /// <summary>
        /// Not serialized, so it starts null on each load and is filled by LoadCustomizationSetInfo
        /// on first access.
        /// </summary>
        [NonSerialized]
        private CustomizationSetInfo[] _customizationSetInfoes;

        /// <summary>
        /// <para>只有應用程式啟動時可用，取得所有由ResourcePath下路徑所載入之 CustomizationSetInfo物件，此路徑下所有檔案會於啟動時期載入記憶體中。</para>
        /// <para>換句話說，資料分析時期是無效的，所以允許載入記憶體的路徑下不要塞有其他胃非CustomizationSetInfo物件。</para>
        /// </summary>
        public CustomizationSetInfo[] m_customizationSetInfoes
        {
            get
            {
                if(this._customizationSetInfoes == null)
                {
                    this.LoadCustomizationSetInfo();
                }
                return this._customizationSetInfoes;
            }
        }

        [SerializeField]
        private String m_customizationSetResourcePath;
        
        public CustomizationColorInfo[] m_availableCustomColors;

        [HideInInspector]
        public DefaultColorInfo[] m_defaultColorInfo;

        /// <summary>
        /// 取得指定框架的升級資訊。
        /// </summary>
        /// <param name="frameName">指定的框架名稱。</param>
        public ObjectUpgradeInfo[] GetObjectUpgradeInfoListByFrame(string frameName)
        {
            // Reads through the m_customizationSetInfoes property, which loads the sets when
            // needed.
            for (int index = 0; index < this.m_customizationSetInfoes.Length; ++index)
            {
                // Only bike sets are searched, and within them only BIKE_FRAME part infos. The
                // first set holding a frame whose id equals frameName wins, and null is returned
                // when none does.
                CustomizationSetInfo singleSetInfo = this.m_customizationSetInfoes[index];
                if (singleSetInfo.m_modelCategory == EModelCategory.BIKE)
                {
                    for (int index2 = 0; index2 < singleSetInfo.m_newPartInfoes.Count; ++index2)
                    {
                        NewPartInfo partInfo = singleSetInfo.m_newPartInfoes[index2];
                        if (partInfo.m_part == EPart.BIKE_FRAME)
                        {
                            if (partInfo.m_id == frameName)
                            {
                                return singleSetInfo.m_objectUpgradeInfoList;
                            }
                        }
                    }
                }
            }
            return null;
        }
        
        private void OnEnable()
        {
            // Skipped in the editor outside play mode, so default colors stay unresolved there.
            // DefaultColorInfo ignores repeat calls.
            if ((m_defaultColorInfo != null) && Application.isPlaying)
            {
                for (int index = 0; index < m_defaultColorInfo.Length; index++)
                {
                    m_defaultColorInfo[index].Initialize(this.m_availableCustomColors);
                }
            }
        }

        private void LoadCustomizationSetInfo()
        {
            // LoadAll filters by type, so each returned object is a CustomizationSetInfo. The
            // whole folder is loaded at once, and an empty result gives an empty array, not null.
            UnityEngine.Object[] objs = Resources.LoadAll(this.m_customizationSetResourcePath, typeof(CustomizationSetInfo));
            this._customizationSetInfoes = new CustomizationSetInfo[objs.Length];
            for (int index = 0; index < objs.Length; ++index)
            {
                this._customizationSetInfoes[index] = objs[index] as CustomizationSetInfo;
                // Each set builds its lookup dictionaries here, so sets read through
                // m_customizationSetInfoes are ready to use.
                this._customizationSetInfoes[index].Initialize(this.m_availableCustomColors);
            }
            objs = null;
        }
    }
}
