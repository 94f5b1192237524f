using System.IO;
using Lorvanex.UI;
using Xunit;

namespace Lorvanex.Tests
{
    [Collection("Database")]
    public class AddNewUserTests
    {
        private static void FreshDatabase()
        {
            if (File.Exists(DataLayer.databaseFile))
                File.Delete(DataLayer.databaseFile);
            new DataLayer().CheckTheDatabaseExists();
        }

        [Fact]
        public void UserCreatedByTheDialogIsStoredAndLogsIn()
        {
            FreshDatabase();

            Assert.Null(Users.CheckAndCreateUser("service1", "pa55word", "pa55word", License.AccessLevels.Service));

            Assert.True(UserStoreTests.CredentialsCorrect("service1", "pa55word"));
        }
    }
}
