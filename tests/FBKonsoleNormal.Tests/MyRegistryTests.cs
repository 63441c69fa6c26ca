using Microsoft.Win32;
using Xunit;

namespace FBKonsoleNormal.Tests
{
    public class MyRegistryTests
    {
        // the font size chosen is there at the next start, a normal one when none is stored yet
        [Fact]
        public void FontsizeIsKeptInTheRegistry()
        {
            // CreateSubKey opens the key or creates it; false lets DeleteValue pass when no value
            // is stored.
            Registry.CurrentUser.CreateSubKey(MyRegistry.C_REG_ADR).DeleteValue("Fontsize", false);
            Assert.Equal(12, MyRegistry.Fontsize);

            MyRegistry.Fontsize = 20;
            Assert.Equal(20, MyRegistry.Fontsize);
            Registry.CurrentUser.CreateSubKey(MyRegistry.C_REG_ADR).DeleteValue("Fontsize", false);
        }
    }
}
