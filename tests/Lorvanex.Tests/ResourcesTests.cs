using System.Globalization;
using System.Threading;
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

        // MainWindow.CheckForPreferredLanguage sets the UI culture from currentCulture.info; the
        // login title then comes from that culture's satellite assembly.
        [Theory]
        [InlineData("es", "Iniciar sesión")]
        [InlineData("fr-FR", "Connexion")]
        [InlineData("ru-RU", "Вход")]
        public void LoginTitleComesInTheChosenLanguage(string culture, string expected)
        {
            var before = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
                Assert.Equal(expected, Resources.LogIn);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = before;
            }
        }
    }
}
