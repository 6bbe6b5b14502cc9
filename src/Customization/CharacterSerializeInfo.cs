/*
 * Serialized customization for a male or female character, adding a gender switch that rewrites
 * the stored element keys. ChangeGender swaps the model type and maps each stored element to its
 * counterpart for the new type through the asset collection's part info. It then fills in default
 * colors only for masks that the new element supports and that have no stored color yet.
 */
namespace Fenrivel.Customization
{
    using System;
    using UnityEngine;
    /// <summary>
    /// 角色客製化序列化資訊
    /// </summary>
    public class CharacterSerializeInfo : CustomSerializeInfo
    {
        #region Constructor

        /// <summary>
        /// 建構一個角色客製化序列化的資訊。
        /// </summary>
        /// <param name="character">角色名稱。</param>
        /// <param name="modelType">使用的類型。</param>
        public CharacterSerializeInfo(string character, EModelType modelType)
            : base(character, modelType)
        {
        }
        #endregion

        #region Unique Methods
        public void ChangeGender(EModelGender gender, CustomizeAssetCollection ca)
        {
            // Asking for the gender already held, or for a value other than MALE or FEMALE,
            // returns without changing anything.
            if (gender == EModelGender.FEMALE)
            {
                if (this._modelType == EModelType.FEMALE)
                {
                    return;
                }
                else
                {
                    this._modelType = EModelType.FEMALE;
                }
            }
            else if (gender == EModelGender.MALE)
            {
                if (this._modelType == EModelType.MALE)
                {
                    return;
                }
                else
                {
                    this._modelType = EModelType.MALE;
                }
            }
            else
            {
                return;
            }

            EPart[] parts = Enum.GetValues(typeof(EPart)) as EPart[];
            EColorMask[] colors = Enum.GetValues(typeof(EColorMask)) as EColorMask[];

            for (int index = 0; index < parts.Length; ++index)
            {
                EPart part = parts[index];
                if (this._elementDict.ContainsKey(part))
                {
                    // The chain runs from key to element asset, then to its owning part info, then
                    // to the counterpart for the new type. Every stored key and part id must be
                    // present in the collection, because the dictionary indexers throw otherwise.
                    string key = this._elementDict[part];
                    var elementAsset = ca.m_customElementDict[key];
                    var newPartInfoForAsset = ca.m_newPartInfoDict[elementAsset.m_partId];
                    var substitueElement = newPartInfoForAsset.GetPartCustomElement(this._modelType);
                    this._elementDict[part] = substitueElement.m_id;

                    for (int index2 = 0; index2 < colors.Length; ++index2)
                    {
                        if (colors[index2] != EColorMask.NONE)
                        {
                            // Colors already stored for the part are kept. For example, a red set
                            // earlier survives, while a green mask the new element supports gets
                            // the default free green.
                            if (substitueElement.HasColorMask(colors[index2]) && !this.HasMask(part, colors[index2]))
                            {
                                this.SetColor(part, colors[index2], ca.m_defaultFreeColorInfo[colors[index2]].m_color);
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
