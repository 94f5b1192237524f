using Lorvanex.UI.Properties;
using Xunit;

namespace Lorvanex.Tests
{
    public class ResourcesTests
    {
        // Resources.Designer.cs looks the strings up as "Lorvanex.UI.Properties.Resources"; the .resx
        // under src\Properties must be embedded under that name, or every lookup throws.
        [Fact]
        public void LoginScreenStringsAreFound()
        {
            Assert.False(string.IsNullOrEmpty(Resources.LogIn));
            Assert.False(string.IsNullOrEmpty(Resources.LoginFormMessage5));
        }
    }
}
