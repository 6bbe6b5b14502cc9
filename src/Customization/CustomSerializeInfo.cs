/*
 * Stores a model's customization as plain data: a name, a model type, one element key per part and
 * up to one color per mask for each part. ReadJsonDict and WriteJsonDict convert it to and from a
 * JSON-style dictionary with CharName, ModelType and Custom entries. Custom maps each part's
 * integer value, as a string, to an object with an E key and optional R, G and B colors. Cloning
 * goes through CustomSerializeInfoFactory, so male and female data come back as
 * CharacterSerializeInfo, and then copies the element keys and builds new per-part color
 * dictionaries.
 */
namespace Fenrivel.Customization
{
    using System;
    using System.Collections.Generic;
    using Fenrivel.Serialize;
    using UnityEngine;

    using JsonDict = System.Collections.Generic.Dictionary<string, object>;
    using EPartColorInfo = System.Collections.Generic.Dictionary<EColorMask, UnityEngine.Color32>;
    using EPartIDInfo = System.Collections.Generic.Dictionary<EPart, string>;

    public class CustomSerializeInfo
    {
        /// <summary>
        /// 角色也用名稱。
        /// </summary>
        protected string _characterName;

        /// <summary>
        /// 角色所使用的類型。
        /// </summary>
        protected EModelType _modelType;

        /// <summary>
        /// Maps each part to its element key. A part counts as present only when it has an entry
        /// here, which HasPart and m_isSerializeInfoEmpty rely on.
        /// </summary>
        protected EPartIDInfo _elementDict;
        /// <summary>
        /// Maps each part to its per-mask colors. A part may have colors without an element key,
        /// but WriteJsonDict only writes colors of parts that also have an element.
        /// </summary>
        protected Dictionary<EPart, EPartColorInfo> _colorDict;

        public CustomSerializeInfo(string characterName, EModelType modelType)
        {
            this._modelType = modelType;
            this._characterName = characterName;
            this._elementDict = new EPartIDInfo();
            this._colorDict = new Dictionary<EPart, EPartColorInfo>();
        }

        public string m_characterName
        {
            get
            {
                return this._characterName;
            }
        }

        public EModelType m_modelType
        {
            get
            {
                return this._modelType;
            }
        }


        /// <summary>
        /// True when no part has an element key, even if colors are stored.
        /// </summary>
        public bool m_isSerializeInfoEmpty
        {
            get
            {
                return this._elementDict.Count == 0;
            }
        }

        public EPartIDInfo m_elementDict
        {
            get
            {
                return this._elementDict;
            }
        }

        public Dictionary<EPart, EPartColorInfo> m_colorDict
        {
            get
            {
                return this._colorDict;
            }
        }

        public bool HasPart(EPart part)
        {
            return this._elementDict.ContainsKey(part);
        }

        public void SetElementKey(EPart part, string elementKey)
        {
            // Overwrites any earlier key for the part and leaves its colors as they were.
            this._elementDict[part] = elementKey;
        }

        public bool TryGetElementKey(EPart part, out string toReturn)
        {
            return this._elementDict.TryGetValue(part, out toReturn);
        }


        public bool HasMask(EPart part, EColorMask colorMask)
        {
            return this._colorDict.ContainsKey(part) && this._colorDict[part].ContainsKey(colorMask);
        }

        public void SetColor(EPart part, EColorMask colorMask, Color32 color)
        {
            EPartColorInfo colorInfo;
            // The part's color dictionary is created on first use, so SetColor does not need an
            // element key to be set first.
            if (!this._colorDict.TryGetValue(part, out colorInfo))
            {
                colorInfo = new EPartColorInfo();
                this._colorDict[part] = colorInfo;
            }
            colorInfo[colorMask] = color;
        }

        public bool TryGetColor(EPart part, EColorMask colorMask, out Color32 toReturn)
        {
            // When nothing is stored, the out value is the default Color32 and false is returned,
            // so callers must check the result.
            toReturn = new Color32();
            if (this._colorDict.ContainsKey(part) && this._colorDict[part].ContainsKey(colorMask))
            {
                toReturn = this._colorDict[part][colorMask];
                return true;
            }
            return false;
        }


        public virtual void ReadJsonDict(Dictionary<string, object> jsonDict)
        {
            // 讀取CharacterName
            if (jsonDict.ContainsKey("CharName"))
            {
                _characterName = System.Convert.ToString(jsonDict["CharName"]);                
            }
            else
            {
                // A missing name or model type resets the field to null or NONE rather than
                // keeping the earlier value.
                _characterName = null; // Clear the name if there isn't one
                Debug.LogWarning("No model type in jsonDict");
            }

            // 讀取modeltype
            if (jsonDict.ContainsKey("ModelType"))
            {
                _modelType = (EModelType)System.Convert.ToInt32(jsonDict["ModelType"]);
            }
            else
            {
                _modelType = EModelType.NONE; // Clear the model if there isn't one
                Debug.LogWarning("No model type in jsonDict.");
            }

            // 讀取Custom
            if (jsonDict.ContainsKey("Custom"))
            {
                // Nothing is cleared first, so parts absent from the JSON keep their earlier keys
                // and colors. Each part read here gets a fresh color dictionary, which drops
                // colors not present in the JSON.
                var custom = jsonDict["Custom"] as Dictionary<string, object>;
                JsonColorRGBConverter converter = new JsonColorRGBConverter();
                // EPart遍歷
                foreach (var itemPart in custom)
                {
                    int iPart;
                    // Keys that are not integers are skipped, as is the NONE part and any part
                    // object without an E entry. For example, "3": {"E": "k", "R": {...}} sets
                    // part 3's key to "k" and only its red color.
                    if (int.TryParse(itemPart.Key, out iPart))
                    {
                        EPart ePart = (EPart)iPart;

                        if (ePart != EPart.NONE)
                        {
                            var cloPartDict = itemPart.Value as JsonDict;

                            if (cloPartDict.ContainsKey("E"))
                            {

                                _elementDict[ePart] = cloPartDict["E"] as string;
                                _colorDict[ePart] = new EPartColorInfo();
                                if (cloPartDict.ContainsKey("R"))
                                {
                                    Color32 color32R = (Color32)converter.ReadJson(typeof(Color32), cloPartDict["R"] as Dictionary<string, object>);
                                    _colorDict[ePart][EColorMask.RED] = color32R;
                                }
                                if (cloPartDict.ContainsKey("G"))
                                {
                                    Color32 color32G = (Color32)converter.ReadJson(typeof(Color32), cloPartDict["G"] as Dictionary<string, object>);
                                    _colorDict[ePart][EColorMask.GREEN] = color32G;
                                }
                                if (cloPartDict.ContainsKey("B"))
                                {
                                    Color32 color32B = (Color32)converter.ReadJson(typeof(Color32), cloPartDict["B"] as Dictionary<string, object>);
                                    _colorDict[ePart][EColorMask.BLUE] = color32B;
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 把Script的資料轉成Json Object
        /// </summary>
        /// <returns>Json Object</returns>
        public virtual JsonDict WriteJsonDict()
        {
            // The output mirrors ReadJsonDict, so a written dictionary reads back to the same keys
            // and colors for every part that has an element key.
            var dict = new JsonDict();

            dict["CharName"] = this._characterName;
            dict["ModelType"] = (int)this._modelType;

            JsonDict custom = new JsonDict();
            JsonColorRGBConverter converter = new JsonColorRGBConverter();

            foreach (var pair in this._elementDict)
            {
                var eleDict = new JsonDict();
                eleDict["E"] = pair.Value; // Element Key

                if (this._colorDict.ContainsKey(pair.Key)) // 該部位有客制化顏色
                {
                    // Only RED, GREEN and BLUE are written, so a color stored under any other
                    // mask, such as NONE, is left out.
                    foreach (var colorPair in this._colorDict[pair.Key])
                    {
                        if (colorPair.Key == EColorMask.RED)
                        {
                            eleDict["R"] = converter.WriteJson(typeof(Color32), colorPair.Value);
                        }
                        else if (colorPair.Key == EColorMask.GREEN)
                        {
                            eleDict["G"] = converter.WriteJson(typeof(Color32), colorPair.Value);
                        }
                        else if (colorPair.Key == EColorMask.BLUE)
                        {
                            eleDict["B"] = converter.WriteJson(typeof(Color32), colorPair.Value);
                        }

                    }
                }


                // The part's integer value as a string becomes the key, matching the int.TryParse
                // in ReadJsonDict.
                custom[((int)pair.Key).ToString()] = eleDict;
            }
            dict["Custom"] = custom;
            return dict;
        }


        /// <summary>
        /// Uses Dictionary.Add, so the target must not already hold any of these parts, or an
        /// ArgumentException is thrown. The empty infos from the factory used by the clone methods
        /// meet this. Color dictionaries are rebuilt per part, so later color changes on either
        /// side stay separate.
        /// </summary>
        public virtual void CopyElementAndColorTo(CustomSerializeInfo serializeInfo)
        {
            foreach (var ePartIDPair in this._elementDict)
            {
                serializeInfo._elementDict.Add(ePartIDPair.Key, ePartIDPair.Value);
            }
            foreach (var ePartColorPair in this._colorDict)
            {
                EPartColorInfo newColorMasks = new EPartColorInfo();
                foreach (var eMaskColorPair in ePartColorPair.Value)
                {
                    newColorMasks.Add(eMaskColorPair.Key, eMaskColorPair.Value);
                }
                serializeInfo._colorDict.Add(ePartColorPair.Key, newColorMasks);
            }
        }


        public CustomSerializeInfo Clone()
        {
            return this.CloneWithNewCharacterName(this._characterName);
        }


        public CustomSerializeInfo CloneWithNewCharacterName(string characterName)
        {
            // The factory chooses the subtype from the model type, so a male clone is again a
            // CharacterSerializeInfo.
            var newSerializeInfo = CustomSerializeInfoFactory.CreateEmptySerializeInfo(characterName, this._modelType);
            this.CopyElementAndColorTo(newSerializeInfo);
            return newSerializeInfo;
        }
    }
}
