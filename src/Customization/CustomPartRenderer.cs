/*
 * Drives the look of one customization part across one or more renderers. It holds the key of the
 * current element from the asset collection's element dictionary. Applying an element writes its
 * base and mask textures, bones and mesh to every wrapped renderer. Mask colors go to the _COLOR1,
 * _COLOR2 and _COLOR3 shader properties for red, green and blue and are mirrored in a cache, which
 * GetColor falls back on when a renderer is no longer alive. The model type is read live from the
 * owning BaseCustomization, so element checks follow its current type.
 */
namespace Fenrivel.Customization
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// 配件的Rendgerer元件。
    /// </summary>
    public class CustomPartRenderer
    {
        /// <summary>
        /// 控制如何渲染一個模型。
        /// </summary>
        private MeshRendererWarper[] _meshRendererWarpers;

        private Transform _rootTransform;

        /// <summary>
        /// Last known color for each mask. It is refilled for every mask on each UpdateSkinned, so
        /// GetColor can still answer after the renderer is gone.
        /// </summary>
        private Dictionary<EColorMask, Color32> _cachMaskColorsMapping;

        private Dictionary<string, PartCustomElement> _customElementDict;

        private string _currentElementKey;

        private BaseCustomization _baseCustomization;

        /// <summary>
        /// 設置該mesh是屬於哪一個part
        /// </summary>
        public EPart m_part { get; private set; }

        public EModelType m_modelType
        {
            get
            {
                return _baseCustomization.m_currentModelType;
            }
        }

        public PartCustomElement m_currentCustomElement
        {
            get
            {
                // Null when no element has been chosen or the key is missing from the dictionary.
                // HasColorMask, SetColor and GetColor use it without a check, so they need an
                // element to be set.
                if (_currentElementKey != null && _customElementDict.ContainsKey(_currentElementKey))
                {
                    return _customElementDict[_currentElementKey];
                }
                else
                {
                    return null;
                }
            }
        }

        public string m_currentElementKey
        {
            get
            {
                return _currentElementKey;
            }
        }

        public string m_setID
        {
            get
            {
                PartCustomElement element = this.m_currentCustomElement;
                if (element != null)
                {
                    return element.m_setId;
                }
                return null;
            }
        }
        #region

        /// <summary>
        /// 將此變數紅色Mask，類型轉換為 HASH，此部分為加速覆寫Shader屬性。
        /// </summary>
        private static readonly int RED_COLOR_MASK_HASH = Shader.PropertyToID("_COLOR1");

        /// <summary>
        /// 將此變數綠色Mask，類型轉換為 HASH，此部份為加速覆寫Shader屬性。
        /// </summary>
        private static readonly int GREEN_COLOR_MASK_HASH = Shader.PropertyToID("_COLOR2");

        /// <summary>
        /// 將此變數藍色Mask，類型轉換為 HASH，此部份為加速覆寫Shader屬性。
        /// </summary>
        private static readonly int BLUE_COLOR_MASK_HASH = Shader.PropertyToID("_COLOR3");
        #endregion

        /// <summary>
        /// Convenience form for a single renderer, wrapped in a one-element array.
        /// </summary>
        public CustomPartRenderer(
            BaseCustomization baseCustomization,
            EPart part, Renderer renderer,
            CustomizeAssetCollection customizeAssetCollection, Transform root) : this(baseCustomization, part, new Renderer[] { renderer }, customizeAssetCollection, root)
        {
        }


        /// <summary>
        /// 建構一個可以被客製化元件的建構子，需要傳入該配件的角色父物件做索引。
        /// </summary>
        public CustomPartRenderer(BaseCustomization baseCustomization,  EPart part, Renderer[] renderers, CustomizeAssetCollection customizeAssetCollection, Transform root)
        {
            this._rootTransform = root;
            this._meshRendererWarpers = new MeshRendererWarper[renderers.Length];
            this._baseCustomization = baseCustomization;

            int index = 0;
            foreach (Renderer renderer in renderers)
            {
                this._meshRendererWarpers[index] = new MeshRendererWarper(renderer);
                index++;
            }
            this.m_part = part;

            this._customElementDict = customizeAssetCollection.m_customElementDict;
            this._cachMaskColorsMapping = new Dictionary<EColorMask, Color32>();

            // Picks a starting element right away, so the model type of baseCustomization must
            // already be readable here.
            this.SetToFirstElement();
        }


        private void UpdateCachMaskColorsMapping()
        {
            // Covers every mask value, including NONE, so the cache has an entry for each key
            // GetColor might be asked for.
            EColorMask[] masks = Enum.GetValues(typeof(EColorMask)) as EColorMask[];
            for (int index = 0; index < masks.Length; ++index)
            {
                this._cachMaskColorsMapping[masks[index]] = this.GetColor(masks[index]);
            }
        }


        public void SetToFirstElement()
        {
            // Takes the first match in the dictionary's enumeration order, which Dictionary does
            // not define. With no match the key is left unchanged, null at construction, and
            // UpdateSkinned then does nothing.
            foreach (PartCustomElement element in this._customElementDict.Values)
            {
                if (element.m_part == this.m_part && element.m_modelType == this.m_modelType)
                {
                    this._currentElementKey = element.m_id;
                    break;
                }
            }
            this.UpdateSkinned();
        }


        /// <summary>
        /// 以目前Element Key做更新。
        /// </summary>
        public void UpdateSkinned()
        {
            // No element for this part and model type: there is nothing to apply.
            if (this.m_currentCustomElement == null)
                return;
            // The cache is refreshed first, from the live materials, but against the new element's
            // masks. A mask the new element lacks is cached as the red fallback from GetColor.
            this.UpdateCachMaskColorsMapping();
            foreach (MeshRendererWarper renderWraper in this._meshRendererWarpers)
            {
                // A dead wrapper ends the whole update, and any wrappers after it stay unchanged.
                if (!renderWraper.m_isAlive)
                    return;

                Material material = renderWraper.m_shareMaterial;
                material.SetTexture("_MainTex", this.m_currentCustomElement.m_baseTexture);
                material.SetTexture("_MaskTex", this.m_currentCustomElement.m_maskTexture);

                renderWraper.SetBone(this._rootTransform, this.m_currentCustomElement.m_boneInfo);
                renderWraper.m_shareMesh = this.m_currentCustomElement.m_mesh;
            }
        }


        /// <summary>
        /// 是否擁有該色階
        /// </summary>
        /// <param name="mask">色階</param>
        /// <returns>結果</returns>
        public bool HasColorMask(EColorMask mask)
        {
            return this.m_currentCustomElement.HasColorMask(mask);
        }


        public void SetColor(EColorMask mask, Color32 color)
        {
            // Masks the current element does not use are ignored, so no color is cached or written
            // for them. NONE is cached but matches no shader property.
            if (this.m_currentCustomElement.HasColorMask(mask)) //如果有該色階才設置顏色
            {
                this._cachMaskColorsMapping[mask] = color;
                foreach (MeshRendererWarper renderWraper in this._meshRendererWarpers)
                {
                    Material material = renderWraper.m_shareMaterial;
                    if (!renderWraper.m_isAlive)
                    {
                        // Stops at the first dead wrapper. The cache is already updated by then,
                        // so GetColor still reports the new color.
                        return;
                    }
                    else if (mask == EColorMask.RED)
                    {
                        material.SetColor(RED_COLOR_MASK_HASH, color);
                    }
                    else if (mask == EColorMask.GREEN)
                    {
                        material.SetColor(GREEN_COLOR_MASK_HASH, color);
                    }
                    else if (mask == EColorMask.BLUE)
                    {
                        material.SetColor(BLUE_COLOR_MASK_HASH, color);
                    }
                }
            }
        }


        public Color32 GetColor(EColorMask mask)
        {
            // Normally the first wrapper decides. A dead one answers from the cache, and a live
            // one whose material has the mask's property answers from the material. Otherwise the
            // loop moves on to the next wrapper.
            if (this.m_currentCustomElement.HasColorMask(mask))
            {
                foreach (MeshRendererWarper renderWraper in this._meshRendererWarpers)
                {
                    Material material = renderWraper.m_shareMaterial;
                    if (!renderWraper.m_isAlive)
                    {
                        return this._cachMaskColorsMapping[mask];
                    }
                    else if (mask == EColorMask.RED && material.HasProperty(RED_COLOR_MASK_HASH))
                    {
                        return material.GetColor(RED_COLOR_MASK_HASH);
                    }
                    else if (mask == EColorMask.GREEN && material.HasProperty(GREEN_COLOR_MASK_HASH))
                    {
                        return material.GetColor(GREEN_COLOR_MASK_HASH);
                    }
                    else if (mask == EColorMask.BLUE && material.HasProperty(BLUE_COLOR_MASK_HASH))
                    {
                        return material.GetColor(BLUE_COLOR_MASK_HASH);
                    }
                }
            }
            // Fallback when the element lacks the mask or no material has the property: opaque red
            // (255, 0, 0, 255).
            return new Color32(255, 0, 0, 255);
        }


        /// <summary>
        /// 設置目前需要物件元素為傳入內容的物件元素。
        /// </summary>
        /// <param name="elementKey">物件元素。</param>
        public void SetElement(string elementKey)
        {
            // A key that is unknown, or that belongs to another part or model type, is ignored
            // with no change. For example, a female element key is ignored on a renderer whose
            // owner is male.
            if (this._customElementDict.ContainsKey(elementKey) 
            &&  this._customElementDict[elementKey].m_modelType == this.m_modelType 
            &&  this._customElementDict[elementKey].m_part == this.m_part)
            {
                this._currentElementKey = elementKey;
                this.UpdateSkinned();
            }
        }

    }
}
