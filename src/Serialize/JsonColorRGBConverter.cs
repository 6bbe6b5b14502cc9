/*
 * Serializes Unity Color and Color32 values for JsonFx as a dictionary of byte R, G and B
 * components, dropping alpha. A float Color is first converted to Color32, so 0..1 channels become
 * 0..255. Reading accepts byte or int values and always yields an opaque Color32.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrivel.Serialize
{
    public class JsonColorRGBConverter: JsonFx.Json.JsonConverter
    {
        public override bool CanConvert(Type t)
        {
            return (t == typeof(Color) || t == typeof(Color32));
        }

        public override Dictionary<string, object> WriteJson(Type type, object value)
        {
            Color32 color = value is Color ? (Color32)(Color)value : (Color32)value;

            var result = new Dictionary<string, object>();
            result.Add("R", color.r);
            result.Add("G", color.g);
            result.Add("B", color.b);
            return result;
        }

        public override object ReadJson(Type type, Dictionary<string, object> value)
        {
            Color32 color = new Color32(0, 0, 0, 255);

            // Only the type of R is checked, and G and B are cast the same way; if R is neither
            // byte nor int, the colour stays opaque black.
            if (value["R"] is byte)
            {
                color.r = (byte)value["R"];
                color.g = (byte)value["G"];
                color.b = (byte)value["B"];
            }
            else if (value["R"] is int)
            {
                // An int above 255 wraps when cast to byte in an unchecked context, so 300 becomes
                // 44.
                color.r = (byte)(int)value["R"];
                color.g = (byte)(int)value["G"];
                color.b = (byte)(int)value["B"];
            }

            return color;
        }
    }
}
