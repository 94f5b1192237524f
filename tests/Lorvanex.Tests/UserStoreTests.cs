using System.Data.SQLite;
using System.IO;
using Lorvanex.UI;
using Lorvanex.Utils;
using Xunit;

namespace Lorvanex.Tests
{
    // The user store lives in Lorvanex.sqlite in the working directory (DataLayer.databaseFile).
    [Collection("Database")]
    public class UserStoreTests
    {
        internal static void FreshDatabase()
        {
            if (File.Exists(DataLayer.databaseFile))
                File.Delete(DataLayer.databaseFile);
            new DataLayer().CheckTheDatabaseExists();
        }

        private static SQLiteDataReader StoredUsers(SQLiteConnection conn)
        {
            conn.Open();
            var cmd = conn.CreateCommand();
            cmd.CommandText = "SELECT Username, Password, AccessLevel FROM Users;";
            return cmd.ExecuteReader();
        }

        // The login reads the users through Users.ListOfUsers, which names MessageBox and cannot
        // run here: the row the AddNewUser dialog's check stores is read as it is stored, and holds
        // what the login compares, the name and Users.PasswordHash of the typed password.
        [Fact]
        public void UserCreatedByTheDialogIsStoredAsTheLoginComparesIt()
        {
            FreshDatabase();

            Assert.Null(Users.CheckAndCreateUser("service1", "pa55word", "pa55word", License.AccessLevels.Service));

            using (var conn = new SQLiteConnection("Data Source=" + DataLayer.databaseFile + ";Version=3;"))
            using (var read = StoredUsers(conn))
            {
                Assert.True(read.Read());
                Assert.Equal("service1", Encryption.Decrypt(read["Username"].ToString(), "ENCRYPTION_KEY_PLACEHOLDER"));
                Assert.Equal(Users.PasswordHash("pa55word"), Encryption.Decrypt(read["Password"].ToString(), "ENCRYPTION_KEY_PLACEHOLDER"));
                Assert.Equal(((int)License.AccessLevels.Service).ToString(), Encryption.Decrypt(read["AccessLevel"].ToString(), "ENCRYPTION_KEY_PLACEHOLDER"));
                Assert.False(read.Read());
            }
        }

        [Theory]
        [InlineData("", "pa55word", "pa55word")]
        [InlineData("operator1", "", "")]
        [InlineData("operator1", "pa55word", "pa55wort")]
        public void EmptyNameOrPasswordOrAMismatchIsRefusedAndNothingStored(string name, string password, string confirmation)
        {
            FreshDatabase();

            Assert.False(string.IsNullOrEmpty(Users.CheckAndCreateUser(name, password, confirmation, License.AccessLevels.Operator)));

            using (var conn = new SQLiteConnection("Data Source=" + DataLayer.databaseFile + ";Version=3;"))
            using (var read = StoredUsers(conn))
                Assert.False(read.Read());
        }
    }
}
