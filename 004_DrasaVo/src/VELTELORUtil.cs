/*
 * Maps a device name to display data for a headset. The first row of a fixed table whose key
 * occurs in the name supplies an image path, a description and a SKU. An unmatched name gets the
 * no-image picture and empty text.
 */
using DrasaVo.Models;
using System;
using System.Linq;

namespace DrasaVo
{
    public static class VELTELORUtil
    {
        /// <summary>
        /// devicename must not be null, since Contains is called on it. Example: for "VELTELOR
        /// BL-056 Headset", the rows from NOUSB through BL-055 fail and BL-056 matches, giving
        /// BL-056.png with empty data and SKU.
        /// </summary>
        public static VELTELORHeadsetDisplayItem getDisplayItems(string devicename)
        {
            VELTELORHeadsetDisplayItem velteLorHeadsetDisplayItem = new VELTELORHeadsetDisplayItem();
            string imagePath = "";
            string data = "";
            string sku = "";

            // Length of a two-dimensional array counts every cell, so dividing by the four columns
            // gives the number of rows.
            for (int n = 0; n < arrDisplayItems.Length / 4; n++)
            {
                string tmpItem = arrDisplayItems[n, 0];
                // string.Contains is ordinal and case-sensitive, and the loop stops at the first
                // hit. So a name containing BL-053C+P takes that row, even though BL-053 and BL-05
                // also occur in it.
                if (devicename.Contains(tmpItem) == true)
                {
                    imagePath = arrDisplayItems[n, 1];
                    data = arrDisplayItems[n, 2];
                    sku = arrDisplayItems[n, 3];
                    break;
                }
            }

            // Only the image path gets a fallback; data and sku stay empty when nothing matched.
            if (imagePath.Length == 0)
            {
                imagePath = "/Resources/Device/No_Image.png";
            }

            velteLorHeadsetDisplayItem.ImagePath = imagePath;
            velteLorHeadsetDisplayItem.Data = data;
            velteLorHeadsetDisplayItem.Sku = sku;


            return velteLorHeadsetDisplayItem;
        }



        /// <summary>
        /// Columns are the key to find in the device name, the image resource path, the description
        /// and the SKU; an empty string means none. Rows are searched top to bottom, so a longer
        /// key placed above a shorter key it contains, as BL-053 above BL-05, wins for names
        /// containing both.
        /// </summary>
        public static string[,] arrDisplayItems =
        {
            { "NOUSB", "/Resources/Device/No_Image.png", "", "" },
            { "BL-11", "/Resources/Device/BL-11-USBP-2018-1-1.png", "", "" },
            { "BL-052", "/Resources/Device/DSU-08M.png", "", "" },
            { "BL-054", "/Resources/Device/DSU-11MBL-054MS.png", "", "" },
            { "BL-053C+P", "/Resources/Device/VELTELOR-611-IB.png", "", "" },
            { "BL-05MS", "/Resources/Device/BL-05.png", "", "" },
            { "BL-053", "/Resources/Device/BL-053.png", "", "" },
            { "BL-055", "/Resources/Device/BL-055.png", "", "" },
            { "BL-056", "/Resources/Device/BL-056.png", "", "" },
            { "BL-05", "/Resources/Device/VELTELOR-611-IB.png", "", "" },
            { "VELTELOR-400M", "/Resources/Device/VELTELOR400M.png", "", "" },
            { "VELTELOR-400B", "/Resources/Device/VELTELOR400B.png", "", "" },
            { "VELTELOR-400-USB", "/Resources/Device/VELTELOR-400-USB.png", "", "" },
            { "VELTELOR-Connect-2", "/Resources/Device/VELTELOR-Connect-2.png", "", "" },
            { "VELTELOR X450", "/Resources/Device/X450.png", "", "" },
            { "VELTELOR-Explore", "/Resources/Device/VELTELOR-Explore.png", "DECT Wireless Headset", "575-385-005" },
            { "VELTELOR Companion", "/Resources/Device/VoicePro-575.png", "", "" },
            { "X-400", "/Resources/Device/Lync_new.png", "", "" },
            { "X-450", "/Resources/Device/DW780.png", "DECT Wireless Headset", "" },
            { "X-500U", "/Resources/Device/X500_Base_with_USB_Module.png", "DECT Wireless Headset", "" },
            { "X-500U-Jabber", "/Resources/Device/X500_Base_with_USB_Module.png", "DECT Wireless Headset", "" },
            { "EHS-CI-01", "/Resources/Device/EHS-USB.png", "", "" },
            { "EHS-SN-00", "/Resources/Device/EHS-USB.png", "", "" },
            { "EHS", "/Resources/Device/EHS-USB.png", "", "" },
            { "BT-200U", "/Resources/Device/BT200.png", "Bluetooth USB Dongle", "" },
            { "BT-220", "/Resources/Device/BT-220.png", "Bluetooth USB Dongle", "575-341-001" },
            { "ALCATEL ALE", "/Resources/Device/BT-220.png", "ALCATEL ALE-xx", "" },
            { "BT-500D", "/Resources/Device/BT500D.png", "Bluetooth Wireless Headset", "575-342-001" },
            { "BL-PTT-USB", "/Resources/Device/BT500D.png", "USB PTT", "" },
            { "Scout", "/Resources/Device/VELTELOR-Scout.png", "USB PTT", "575-406-200" },


            { "COMMANDER", "/Resources/Device/Commander.png", "Professional Office / Contact Centre Headset","575-344-004" },

            { "iPECS HS-D2-PC", "/Resources/Device/iPECSHSD2PC.png", "", "" },
            { "TT3 USB", "/Resources/Device/zTT3.png", "", "" },
            { "Avalle USB", "/Resources/Device/zTT3_Avalle.png", "", "" },
            { "Ice Cream Usb", "/Resources/Device/zICECREAM.png", "", "" },
            { "DND Dongle", "/Resources/Device/DNDDONGLE.png", "", "" },
            { "DND Disc", "/Resources/Device/DNDDISK04.png", "", "" },
            { "VELTELOR-Icon 100", "/Resources/Device/ICON100.png", "", "" },
         };





    }
}
