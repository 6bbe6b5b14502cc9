/*
 * Sets up a bike model for the customization system and answers frame-based queries about it.
 * During InternalInitialization the frame renderers are either used as they are or, when there are
 * several, replaced by one new skinned renderer under the same parent. The frame and the wheels
 * are then registered as parts. The frame's element key, with "FRAMEBIKE" replaced by "FRAME", is
 * the lookup key for upgrade data and also the bike level key. SetDefaultSkin fills every part
 * from the default free bike set.
 */
namespace Fenrivel.Customization
{
    using System;
    using UnityEngine;
    public class BikeCustomization : BaseCustomization
    {
        public Material m_bikeFrameMat;

        /// <summary>
        /// 自行車車架，數量為1或2，2代表根骨架和自行車車架要分開，需要做Skin
        /// </summary>
        public SkinnedMeshRenderer[] m_bikeFrame;

        public MeshRenderer[] m_bikeWheels;
        #region Implement Overrides

        public override EModelType m_currentModelType
        {
            get
            {
                return EModelType.BIKE;
            }
        }

        public override EModelCategory m_modelCategory
        {
            get
            {
                return EModelCategory.BIKE;
            }
        }

        protected override void InternalInitialization()
        {
            SkinnedMeshRenderer bikeFrame = null;
            // With two or more frame renderers, the originals are destroyed and one empty
            // SkinnedMeshRenderer named MergedSkin takes their place, keeping the first renderer's
            // parent and layer. Its mesh and textures come later, when an element is applied to
            // the part.
            if (m_bikeFrame.Length > 1)
            {
                Transform parentTransform = m_bikeFrame[0].transform.parent;
                Transform rootBone = m_bikeFrame[0].rootBone;
                int layer = m_bikeFrame[0].gameObject.layer;
                for (int i = 0; i < m_bikeFrame.Length; i++)
                {
                    // IsChildOf is also true for the same transform, so the root only moves when a
                    // renderer's root bone is an ancestor of the current one. For example, roots
                    // Hip and then Root, with Hip under Root, end as Root.
                    if (rootBone.IsChildOf(m_bikeFrame[i].rootBone))
                    {
                        rootBone = m_bikeFrame[i].rootBone;
                    }

                    GameObject.Destroy(m_bikeFrame[i].gameObject);
                }

                GameObject go = new GameObject("MergedSkin");
                go.layer = layer;
                go.transform.parent = parentTransform;

                bikeFrame = go.AddComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
                bikeFrame.rootBone = rootBone;
                bikeFrame.sharedMaterial = m_bikeFrameMat;
            }
            else
            {
                // A single frame renderer is registered directly, so the array must hold at least
                // one entry.
                bikeFrame = m_bikeFrame[0];
            }

            this.AddPart(EPart.BIKE_FRAME, bikeFrame, m_rootBone);
            this.AddPart(EPart.BIKE_WHEELS, m_bikeWheels, m_rootBone);
        }

        #endregion
        public Fenrivel.BikePlayer.ObjectUpgradeInfo[] GetObjectUpgradeInfoList()
        {
            string frameName = null;
            this.GetElementKey(EPart.BIKE_FRAME , out frameName);
            // Example: a frame key "X_FRAMEBIKE_2" becomes "X_FRAME_2". That key is matched
            // against NewPartInfo ids by CustomizationInfo.GetObjectUpgradeInfoListByFrame, which
            // returns null when no bike set holds that frame id.
            frameName = frameName.Replace("FRAMEBIKE", "FRAME");
            CustomizeAssetCollection cac = Fenrivel.Factory.ApplicationFactory.GetCustomizeAssetCollection();
            return cac.m_customizationInfo.GetObjectUpgradeInfoListByFrame(frameName);
        }

        public string GetBikeLevelKey()
        {
            string frameName = null;
            this.GetElementKey(EPart.BIKE_FRAME, out frameName);
            frameName = frameName.Replace("FRAMEBIKE", "FRAME");
            return frameName;
        }

        public override void SetDefaultSkin(Fenrivel.IGP.VirtualEconomic.VirtualEconomicManager vem)
        {
            // Each part listed in the default free bike set gets its element for the current model
            // type and the same default red, green and blue colors. The dictionary lookups need
            // the BIKE set entry and all three mask colors to exist.
            Fenrivel.IGP.VirtualEconomic.VirtualGoodSetInfo defaultGoodSetInfo = vem.m_defaultFreeGoodSet[EModelCategory.BIKE];
            var defaultColorSchem = vem.m_defaultFreeGoodColor;

            var virtualGoodParts = defaultGoodSetInfo.m_virtualGoodParts;
            for (int index = 0; index < virtualGoodParts.Length; ++index)
            {
                SetElement(virtualGoodParts[index].m_part, virtualGoodParts[index].GetElementKey(m_currentModelType));
                SetColor(virtualGoodParts[index].m_part, EColorMask.RED, defaultColorSchem[EColorMask.RED].m_color);
                SetColor(virtualGoodParts[index].m_part, EColorMask.GREEN, defaultColorSchem[EColorMask.GREEN].m_color);
                SetColor(virtualGoodParts[index].m_part, EColorMask.BLUE, defaultColorSchem[EColorMask.BLUE].m_color);
            }
        }


    }
}
