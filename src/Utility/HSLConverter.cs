/*
 * Converts between RGB and HSL with every channel in 0..1, storing HSL in a Color as r = hue, g =
 * saturation and b = lightness. Alpha passes through unchanged in both directions. HSL2RGB gets
 * the fully saturated colour for the hue from HUE2RGB, then scales it by chroma and lifts it by an
 * offset. Hue is a fraction of a full turn of the colour wheel.
 */
using UnityEngine;

namespace Fenrivel.Utility
{
    public static class HSLConverter
    {
        //
        // Refference
        // Link : http://ja.wikipedia.org/wiki/HSL%E8%89%B2%E7%A9%BA%E9%96%93
        //
        // R = [0, 1]
        // G = [0, 1]
        // B = [0, 1]
        // Hue = [0, 1)
        // Saturate = [0, 1]
        // Lightness = [0, 1]
        //
        public static Color RGB2HSL(Color rgba)
        {
            // Max, min and their difference, chroma, drive every later value, and lightness is the
            // midpoint of max and min.
            float max_value = Mathf.Max(rgba.r, Mathf.Max(rgba.g, rgba.b));
            float min_value = Mathf.Min(rgba.r, Mathf.Min(rgba.g, rgba.b));
            float chroma = max_value - min_value;
            float hue_prime = 0.0f;
            float lightness = 0.5f * (max_value + min_value);
            float saturate = 0.0f;
            
            // ÇﬂÇ¡ÇƒÇÈÇ›ÇΩÇ¢Ç»Ç…©Ç±ÇÒÇ‘Ç¡ÇÃÇ⁄ÇÈÇ±Ç∆í«â¡ÇµÇƒÇÈÇØ‚ÇÇ
            if(chroma != 0.0f)
            {
                // Grey inputs have chroma 0 and skip this block, leaving hue and saturation at 0
                // and avoiding division by zero. Example (1, 0.5, 0): chroma 1, lightness 0.5,
                // saturation 1 / (1 - 0) = 1.
                saturate = chroma / (1 - Mathf.Abs(2 * lightness - 1));
                // The branch follows the largest channel. On a tie the earlier check wins, so red
                // beats green and green beats blue.
                if(max_value == rgba.r )
                {
                    hue_prime = (rgba.g - rgba.b) / chroma;
                    if(hue_prime > 0.0f)
                    {
                        hue_prime %= 6.0f;
                    }
                    else if(hue_prime < 0.0f)
                    {
                        // (g - b) / chroma lies in -1..1, so a negative value only needs 6 added:
                        // (1, 0, 0.5) gives -0.5, then 5.5, then hue 5.5 / 6 ≈ 0.917.
                        hue_prime = hue_prime % 6.0f + 6.0f;
                    }
                }
                else if(max_value == rgba.g )
                {
                    hue_prime = (rgba.b - rgba.r) / chroma + 2.0f;
                }
                else if(max_value == rgba.b )
                {
                    hue_prime = (rgba.r - rgba.g) / chroma + 4.0f;
                }
                // Scales the 0..6 sector value to a fraction of a turn: (1, 0.5, 0) gives 0.5 / 6
                // ≈ 0.083.
                hue_prime/=6.0f;
            }
            
            Color hsla = new Color(hue_prime, saturate, lightness, rgba.a);
            return hsla;
        }
        
        /// <summary>
        /// Returns the fully saturated colour for a hue, with alpha 1. The % 6 wraps hue 1.0 back
        /// to red, and second_component rises and falls across each sector. Hue 0.083 gives
        /// hue_prime 0.5 and second_component 1 - |0.5 - 1| = 0.5, so the result is (1, 0.5, 0). A
        /// negative hue keeps a negative remainder under C# %, matches no branch, and yields black.
        /// </summary>
        public static Color HUE2RGB(float hue)
        {
            float hue_prime = (hue * 6.0f) % 6.0f;
            Color col = new Color(0.0f, 0.0f, 0.0f, 1.0f);
            float second_component = 1 - Mathf.Abs((hue_prime % 2.0f) - 1.0f);
            if(hue_prime >= 0.0f && hue_prime < 1)
            {
                col.r = 1.0f;
                col.g = second_component;
                col.b = 0.0f;
            }
            else if(hue_prime >= 1.0f && hue_prime < 2)
            {
                col.r = second_component;
                col.g = 1.0f;
                col.b = 0.0f;
            }
            else if(hue_prime >= 2.0f && hue_prime < 3)
            {
                col.r = 0.0f;
                col.g = 1.0f;
                col.b = second_component;
            }
            else if(hue_prime >= 3.0f && hue_prime < 4)
            {
                col.r = 0.0f;
                col.g = second_component;
                col.b = 1.0f;
            }
            else if(hue_prime >= 4.0f && hue_prime < 5)
            {
                col.r = second_component;
                col.g = 0.0f;
                col.b = 1.0f;
            }
            else if(hue_prime >= 5.0f && hue_prime < 6)
            {
                col.r = 1.0f;
                col.g = 0.0f;
                col.b = second_component;
            }
            
            return col;
        }
        
        /// <summary>
        /// Expects the layout RGB2HSL returns. Chroma shrinks with saturation and with the distance
        /// of lightness from 0.5, and m lifts all channels so their midpoint equals lightness. HSL
        /// (0.083, 1, 0.5) gives chroma 1 and m 0, and so returns (1, 0.5, 0).
        /// </summary>
        public static Color HSL2RGB(Color rgba)
        {
            float chroma = (1.0f - Mathf.Abs(2.0f * rgba.b - 1.0f)) * rgba.g;
            float m = rgba.b - 0.5f * chroma;
            Color col = HUE2RGB(rgba.r);
            col.r = col.r * chroma + m;
            col.g = col.g * chroma + m;
            col.b = col.b * chroma + m;
            col.a = rgba.a;
            return col;
        }
    } 
}
