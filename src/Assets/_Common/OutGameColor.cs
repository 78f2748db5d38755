/*
 * Shared palette of named Color32 values, each fully opaque with alpha 0xff. The fields are public
 * static and not readonly, so any code can reassign them for every later reader.
 */
using UnityEngine;

namespace Assets._Common
{
    public static class OutGameColor
    {
        public static Color32 redColor = new Color32(0xa2, 0x02, 0x02, 0xff);
        public static Color32 greenColor = new Color32(0x0a, 0x6c, 0x22, 0xff);
        public static Color32 yellowColor = new Color32(0xdc, 0xcc, 0x00, 0xff);
        public static Color32 blueColor = new Color32(0x25, 0x23, 0xab, 0xff);
        public static Color32 purpleColor = new Color32(0x63, 0x14, 0xb9, 0xff);
        public static Color32 blackColor = new Color32(0x00, 0x00, 0x00, 0xff);
        public static Color32 grayColor = new Color32(0x61, 0x61, 0x61, 0xff);
        public static Color32 orangeColor = new Color32(0xe4, 0x5e, 0x00, 0xff);
    }
}
