using System;
using DrasaVo;
using DrasaVo.Common;
using DrasaVo.Models;
using Xunit;

namespace DrasaVo.Tests
{
    /// <summary>The gateway's rules that run without WPF.</summary>
    public class GatewayRulesTests
    {
        [Fact]
        public void DisplayItemsComeFromTheFirstKeyInTheName()
        {
            VELTELORHeadsetDisplayItem headset = VELTELORUtil.getDisplayItems("VELTELOR BT-500D Headset");
            Assert.Equal("/Resources/Device/BT500D.png", headset.ImagePath);
            Assert.Equal("575-342-001", headset.Sku);

            // "BL-053C+P" also contains "BL-053" but must get the 611-IB image, so the longer key
            // has to be matched before the shorter one.
            Assert.Equal("/Resources/Device/VELTELOR-611-IB.png", VELTELORUtil.getDisplayItems("BL-053C+P").ImagePath);
            Assert.Equal("/Resources/Device/BL-053.png", VELTELORUtil.getDisplayItems("BL-053").ImagePath);
            Assert.Equal("/Resources/Device/BL-055.png", VELTELORUtil.getDisplayItems("BL-055").ImagePath);

            VELTELORHeadsetDisplayItem unknown = VELTELORUtil.getDisplayItems("Some Mouse");
            // An unknown name gets the fallback image and empty strings, not nulls.
            Assert.Equal("/Resources/Device/No_Image.png", unknown.ImagePath);
            Assert.Equal("", unknown.Data);
            Assert.Equal("", unknown.Sku);
        }

        [Fact]
        public void AppConfigurationReadsWhatItSaved()
        {
            // A fresh key per run, so no value saved by an earlier run makes the first read
            // non-empty.
            string key = "Test_" + Guid.NewGuid().ToString("N");
            Assert.Equal("", AppConfiguration.GetAppConfig(key));
            AppConfiguration.SetAppConfig(key, "1");
            AppConfiguration.SetAppConfig(key, "2");
            Assert.Equal("2", AppConfiguration.GetAppConfig(key));
        }

        [Fact]
        public void RegistryValuesAreAddedReadAndModified()
        {
            string key = "Test_" + Guid.NewGuid().ToString("N");
            // Unlike AppConfiguration, a missing registry value reads as null, not "".
            Assert.Null(DndRegisterMgr.ReadRegistryKey(key));
            DndRegisterMgr.CreateNModifyRegistryKey(key, "0");
            Assert.Equal("0", DndRegisterMgr.ReadRegistryKey(key));
            DndRegisterMgr.CreateNModifyRegistryKey(key, "1");
            Assert.Equal("1", DndRegisterMgr.ReadRegistryKey(key));
            // AddRegistryKey overwrites an existing value too.
            DndRegisterMgr.AddRegistryKey(key, "");
            Assert.Equal("", DndRegisterMgr.ReadRegistryKey(key));
            Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\LorvaTec", true).DeleteValue(key);
        }
    }
}
