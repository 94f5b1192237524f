using System.Data.SQLite;
using System.IO;
using Lorvanex.UI;
using Xunit;

namespace Lorvanex.Tests
{
    [Collection("Database")]
    public class AddNewUserRefusalTests
    {
        [Theory]
        [InlineData("", "pa55word", "pa55word")]
        [InlineData("operator1", "", "")]
        [InlineData("operator1", "pa55word", "pa55wort")]
        public void EmptyNameOrPasswordOrAMismatchIsRefusedAndNothingStored(string name, string password, string confirmation)
        {
            if (File.Exists(DataLayer.databaseFile))
                File.Delete(DataLayer.databaseFile);
            new DataLayer().CheckTheDatabaseExists();

            Assert.False(string.IsNullOrEmpty(Users.CheckAndCreateUser(name, password, confirmation, License.AccessLevels.Operator)));

            using (var conn = new SQLiteConnection("Data Source=" + DataLayer.databaseFile + ";Version=3;"))
            {
                conn.Open();
                var cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT COUNT(*) FROM Users;";
                Assert.Equal(0L, (long)cmd.ExecuteScalar());
            }
        }
    }
}
