using System;
using System.Collections.Generic;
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
        // Users.ListOfUsers shows a MessageBox on failure, so it cannot run without WPF; the login
        // check of LoginForm.AreCredentialsCorrect is repeated here over the stored, encrypted rows.
        internal static bool CredentialsCorrect(string userName, string password)
        {
            using (var conn = new SQLiteConnection("Data Source=" + DataLayer.databaseFile + ";Version=3;"))
            {
                conn.Open();
                var cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT Username, Password FROM Users;";
                using (var read = cmd.ExecuteReader())
                {
                    while (read.Read())
                    {
                        if (Encryption.Decrypt(read["Username"].ToString(), "ENCRYPTION_KEY_PLACEHOLDER") == userName
                            && Encryption.Decrypt(read["Password"].ToString(), "ENCRYPTION_KEY_PLACEHOLDER") == Users.PasswordHash(password))
                            return true;
                    }
                }
            }
            return false;
        }

        [Fact]
        public void NewUserLogsInAndAWrongPasswordIsRefused()
        {
            if (File.Exists(DataLayer.databaseFile))
                File.Delete(DataLayer.databaseFile);
            new DataLayer().CheckTheDatabaseExists();
            Assert.True(File.Exists(DataLayer.databaseFile));

            Assert.True(Users.CreateUser("operator1", "s3cret!", License.AccessLevels.Operator));

            Assert.True(CredentialsCorrect("operator1", "s3cret!"));
            Assert.False(CredentialsCorrect("operator1", "S3cret!"));
            Assert.False(CredentialsCorrect("operator2", "s3cret!"));
        }
    }
}
