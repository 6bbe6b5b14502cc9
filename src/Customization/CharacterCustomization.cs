/*
 * Sets up a humanoid character whose model type is male or female and registers its six clothing
 * and body renderers as customization parts. The model type lives in pm_currentModelType and
 * changes through ChangeGender or through reading a valid serialize info, which stores the type
 * before the base class reads the rest. Optional override materials replace the renderers' shared
 * materials before the parts are registered. SetDefaultSkin dresses each part from the default
 * free humanoid set for the current model type.
 */
namespace Fenrivel.Customization
{
    using UnityEngine;

    public class CharacterCustomization : BaseCustomization
    {
        public SkinnedMeshRenderer m_helmet;
        public SkinnedMeshRenderer m_head;
        public SkinnedMeshRenderer m_shirt;
        public SkinnedMeshRenderer m_pant;
        public SkinnedMeshRenderer m_shoes;
        public SkinnedMeshRenderer m_gloves;

        /// <summary>
        /// 預設男性Helmet與Face的Materia
        /// </summary>
        public Material m_helmetCustomColor;

        public Material m_headCustomColor;
        public Material m_shirtCustomColor;
        public Material m_pantCustomColor;
        public Material m_shoeCustomColor;
        public Material m_gloveCustomColor;

        #region Implement Overrides

        /// <summary>
        /// Backing value for m_currentModelType. Only MALE or FEMALE are written to it here, and it
        /// keeps its default value until ChangeGender or ReadCustomSerializeInfo sets it.
        /// </summary>
        protected EModelType pm_currentModelType;
        public override EModelType m_currentModelType
        {
            get
            {
                return pm_currentModelType;
            }
        }

        public override EModelCategory m_modelCategory
        {
            get
            {
                return EModelCategory.HUMANOID;
            }
        }

        /// <summary>
        /// 目前該Characater的性別，會根據<see cref="m_currentModelType"/>做判斷。
        /// </summary>
        /// <returns>回傳目前該Characater的性別。</returns>
        public EModelGender m_currentGender
        {
            get
            {
                // Any model type other than FEMALE, including an unset one, reports MALE.
                if (m_currentModelType == EModelType.MALE)
                {
                    return EModelGender.MALE;
                }
                else if (m_currentModelType == EModelType.FEMALE)
                {
                    return EModelGender.FEMALE;
                }
                return EModelGender.MALE;
            }
        }

        /// <summary>
        /// Each override material is optional, and a null one leaves the renderer's own shared
        /// material in place. The swaps happen before AddPart, so the registered renderers already
        /// carry the replacement materials.
        /// </summary>
        protected override void InternalInitialization()
        {
            // 將男性和女性顏色Red Mask空缺的設定。
            if (this.m_helmetCustomColor != null)
                this.m_helmet.sharedMaterial = this.m_helmetCustomColor;

            if (this.m_headCustomColor != null)
                this.m_head.sharedMaterial = this.m_headCustomColor;

            if (this.m_shirtCustomColor != null)
                this.m_shirt.sharedMaterial = this.m_shirtCustomColor;

            if (this.m_pantCustomColor != null)
                this.m_pant.sharedMaterial = this.m_pantCustomColor;

            if (this.m_shoeCustomColor != null)
                this.m_shoes.sharedMaterial = this.m_shoeCustomColor;

            if (this.m_gloveCustomColor != null)
                this.m_gloves.sharedMaterial = this.m_gloveCustomColor;

            this.AddPart(EPart.SHIRT, this.m_shirt, m_rootBone);
            this.AddPart(EPart.HELMET, this.m_helmet, m_rootBone);
            this.AddPart(EPart.HEAD, this.m_head, m_rootBone);
            this.AddPart(EPart.PANT, this.m_pant, m_rootBone);
            this.AddPart(EPart.GLOVES, this.m_gloves, m_rootBone);
            this.AddPart(EPart.SHOES, this.m_shoes, m_rootBone);
        }

        /// <summary>
        /// 更新Character性別，要在改變性別後，需呼叫一次RefreshSkin。
        /// </summary>
        public void ChangeGender(EModelGender gender)
        {
            // Only the stored type changes here, and any other gender value leaves it as it is.
            // Nothing on the renderers is updated until the skin is refreshed.
            if (gender == EModelGender.MALE)
            {
                this.pm_currentModelType = EModelType.MALE;
            }
            else if (gender == EModelGender.FEMALE)
            {
                this.pm_currentModelType = EModelType.FEMALE;
            }
        }

        public override void ReadCustomSerializeInfo(CustomSerializeInfo customSerializeInfo)
        {
            // Invalid info is ignored entirely. The model type is stored before the base read so
            // that element keys for the new gender pass checks made against m_currentModelType,
            // such as the one in CustomPartRenderer.SetElement.
            if (this.ValidateSerializeInfo(customSerializeInfo))
            {
                this.pm_currentModelType = customSerializeInfo.m_modelType;
                base.ReadCustomSerializeInfo(customSerializeInfo);
            }
        }

        public override bool ValidateSerializeInfo(CustomSerializeInfo customSerializeInfo)
        {
            // Valid only when the info is the character subtype, its type is MALE or FEMALE, its
            // name is not null and the base element check passes. A bike info fails the first
            // test.
            return customSerializeInfo is CharacterSerializeInfo
                    && (customSerializeInfo.m_modelType == EModelType.MALE || customSerializeInfo.m_modelType == EModelType.FEMALE)
                    && customSerializeInfo.m_characterName != null && this.ValidateSerializeInfoElement(customSerializeInfo);
        }
        #endregion

        public override void SetDefaultSkin(Fenrivel.IGP.VirtualEconomic.VirtualEconomicManager vem)
        {
            Fenrivel.IGP.VirtualEconomic.VirtualGoodSetInfo defaultGoodSetInfo = vem.m_defaultFreeGoodSet[EModelCategory.HUMANOID];
            var virtualGoodParts = defaultGoodSetInfo.m_virtualGoodParts;
            var defaultColorSchem = vem.m_defaultFreeGoodColor;
            for (int index = 0; index < virtualGoodParts.Length; ++index)
            {
                // Element keys are chosen per model type, so male and female characters get
                // different elements for the same default part. The three default mask colors are
                // the same for every part.
                SetElement(virtualGoodParts[index].m_part, virtualGoodParts[index].GetElementKey(m_currentModelType));
                SetColor(virtualGoodParts[index].m_part, EColorMask.RED, defaultColorSchem[EColorMask.RED].m_color);
                SetColor(virtualGoodParts[index].m_part, EColorMask.GREEN, defaultColorSchem[EColorMask.GREEN].m_color);
                SetColor(virtualGoodParts[index].m_part, EColorMask.BLUE, defaultColorSchem[EColorMask.BLUE].m_color);
            }
        }
    }
}
