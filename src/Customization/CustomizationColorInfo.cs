/*
 * Holds serializable customization data: a list of bone names, a palette entry pairing a color
 * with two price tiers, and a default color that names a palette entry by index. DefaultColorInfo
 * resolves that index into a CustomizationColorInfo on its first Initialize call and keeps that
 * result from then on.
 */
namespace Fenrivel.Customization
{
    using System;
    using UnityEngine;

    public class BoneNameInfo : ScriptableObject
    {
        /// <summary>
        /// Contains model bone names
        /// </summary>
        public String[] m_boneName;
    }

    /// <summary>
    /// 預設色彩RGB對應十六進位色碼資訊。
    /// </summary>
    [System.Serializable]
    public class CustomizationColorInfo
    {
        /// <summary>
        /// RGB色碼
        /// </summary>
        public Color32 m_color;

        /// <summary>
        /// <para>Nut單價，作用於虛擬物品系統對應RGB在轉化Store Amount，</para>
        /// <para>會套用於IGP VirtualEconomicHandler的CaculateOriginPrice或是CaculateDiscoutPrice。</para>
        /// </summary>
        public int m_nutPriceTier;

        /// <summary>
        /// <para>Wrench單價，作用於虛擬物品系統對應RGB在轉化Store Amount。</para>
        /// <para>，會套用於IGP VirtualEconomicHandler的CaculateOriginPrice或是CaculateDiscoutPrice。</para>
        /// </summary>
        public int m_wrenchPriceTier;

        /// <summary>
        /// Derived from the color's text form, so two entries with equal RGBA values share an id
        /// whatever their price tiers.
        /// </summary>
        public string m_id
        {
            get
            {
                return this.m_color.ToString();
            }
        }
    }

    [System.Serializable]
    public class DefaultColorInfo
    {
        public EColorMask m_colorMask;

        /// <summary>
        /// Index into the palette passed to Initialize; an index outside that array makes
        /// Initialize throw.
        /// </summary>
        [SerializeField]
        private int _colorIndex;

        private bool _initilize;

        /// <summary>
        /// Null until Initialize has run.
        /// </summary>
        private CustomizationColorInfo _customizationColorInfo;

        public CustomizationColorInfo m_customizationColorInfo
        {
            get
            {
                return this._customizationColorInfo;
            }
        }


        public void Initialize(CustomizationColorInfo[] availableCustomColors)
        {
            // Only the first call resolves the index. Later calls, even with a different palette,
            // keep the first result.
            if (!this._initilize)
            {
                this._initilize = true;
                this._customizationColorInfo = availableCustomColors[this._colorIndex];
            }
        }
    }
}
