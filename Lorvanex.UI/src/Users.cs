/*
 * Keeps user accounts in the SQLite Users table. The user name, password and access level are each
 * stored as text encrypted by Encryption.Encrypt with one fixed key. The password is first turned
 * into a SHA-256 hex digest by PasswordHash. ListOfUsers decrypts all three columns, so its
 * Password field holds that digest rather than the typed password. DoesUsernameAlreadyExists
 * compares decrypted names in memory on top of ListOfUsers, because a query on the plain name
 * would not match the stored ciphertext.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Data.SQLite;
using Lorvanex.Utils;

namespace Lorvanex.UI
{
    public class Users
    {
        /// <summary>
        /// Inserts one row and returns true once the insert has run. If Open or ExecuteNonQuery
        /// fails, the exception propagates, so false is never returned. Duplicate user names are
        /// not checked here.
        /// </summary>
        public static bool CreateUser(string username, string password, License.AccessLevels accessLevel)
        {
            // Connect to database
            var SQLconn = new SQLiteConnection("Data Source=" + DataLayer.databaseFile + ";Version=3;");
            SQLconn.Open();

            // SQL
            string SQLquery =
                "INSERT INTO 'Users' (\r\n" +
                "            'Username', \r\n" +
                "            'Password', \r\n" +
                "            'AccessLevel') \r\n" +
                "            VALUES (\r\n" +
                "            @Username, \r\n" +
                "            @Password, \r\n" +
                "            @AccessLevel\r\n" +
                "            );";

            SQLiteCommand cmd = new SQLiteCommand(SQLconn) { CommandText = SQLquery };
            cmd.Parameters.AddWithValue("@Username", Encryption.Encrypt(username, "ENCRYPTION_KEY_PLACEHOLDER"));
            cmd.Parameters.AddWithValue("@Password", Encryption.Encrypt(PasswordHash(password), "ENCRYPTION_KEY_PLACEHOLDER"));
            // The enum is stored as its numeric value in invariant-culture text before encryption;
            // for example, a level whose value is 2 becomes "2". ListOfUsers parses it back the
            // same way.
            cmd.Parameters.AddWithValue("@AccessLevel", Encryption.Encrypt(Convert.ToInt32(accessLevel, CultureInfo.InvariantCulture).ToString(), "ENCRYPTION_KEY_PLACEHOLDER"));
            cmd.ExecuteNonQuery();
            SQLconn.Close();
            return true;
        }

        /// <summary>
        /// Checks the entries of the AddNewUser dialog and stores the user. Returns null when the
        /// user was created, otherwise the text that tells why the entries were refused: no user
        /// name, no password, or a confirmation that differs from the password.
        /// </summary>
        public static string CheckAndCreateUser(string username, string password, string confirmPassword, License.AccessLevels accessLevel)
        {
            // The checks run in order and the first one that fails gives the message. A
            // whitespace-only name is refused, but the password test only rejects null or empty,
            // so a password of spaces passes.
            if (string.IsNullOrWhiteSpace(username))
                return Properties.Resources.AddNewUserMessage1;
            if (string.IsNullOrEmpty(password))
                return Properties.Resources.AddNewUserMessage2;
            if (password != confirmPassword)
                return Properties.Resources.AddNewUserMessage3;
            // The result of CreateUser is ignored, and this method does not test for an existing
            // name.
            CreateUser(username, password, accessLevel);
            return null;
        }

        /// <summary>
        /// Returns every stored user with decrypted fields. On any error it shows the full
        /// exception text in a message box and then rethrows, so callers still receive the
        /// exception.
        /// </summary>
        public static List<UserDetails> ListOfUsers()
        {
            var list = new List<UserDetails>();
            try
            {
                using var conn = new SQLiteConnection("Data Source=" + DataLayer.databaseFile + ";Version=3;");
                conn.Open();

                var cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT Id, Username, \r\n" +
                "                Password, \r\n" +
                "                AccessLevel FROM Users;";

                using var read = cmd.ExecuteReader();
                while (read.Read())
                {
                    var readUser = new UserDetails
                    {
                        Id = Convert.ToInt32(read["Id"], CultureInfo.InvariantCulture),
                        Username = Encryption.Decrypt(read["Username"].ToString(), "ENCRYPTION_KEY_PLACEHOLDER"),
                        Password = Encryption.Decrypt(read["Password"].ToString(), "ENCRYPTION_KEY_PLACEHOLDER"),
                        AccessLevel = (License.AccessLevels)Convert.ToInt32(Encryption.Decrypt(read["AccessLevel"].ToString(), "ENCRYPTION_KEY_PLACEHOLDER"), CultureInfo.InvariantCulture)
                    };
                    list.Add(readUser);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
                throw;
            }
            return list;
        }

        /// <summary>
        /// Only user.Id selects the row; the other fields of the passed object play no part.
        /// </summary>
        public static void DeleteUser(UserDetails user)
        {
            var conn = new SQLiteConnection("Data Source=" + DataLayer.databaseFile + ";Version=3;");
            conn.Open();
            var SQLquery = @"DELETE FROM 'Users' WHERE Id = @Id;";

            var cmd = new SQLiteCommand(conn) { CommandText = SQLquery };
            cmd.Parameters.AddWithValue("@Id", user.Id);
            cmd.ExecuteNonQuery();
            conn.Close();
        }

        /// <summary>
        /// Loads and decrypts the whole table on every call and compares with case-sensitive
        /// string.Equals, so "Admin" and "admin" count as different names. Errors from ListOfUsers
        /// propagate.
        /// </summary>
        public static bool DoesUsernameAlreadyExists(string userName)
        {
            List<UserDetails> userList = ListOfUsers();
            foreach (UserDetails user in userList)
            {
                if (user.Username.Equals(userName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes with SHA-256 and writes each of the 32 bytes as two lowercase hex
        /// digits, for 64 characters in total. For example, byte 0x0A becomes "0a". The same input
        /// always gives the same string.
        /// </summary>
        public static string PasswordHash(string password)
        {
            byte[] temp = Encoding.UTF8.GetBytes(password);
            var hashstring = new SHA256Managed();
            byte[] hash = hashstring.ComputeHash(temp);
            string hashedString = string.Empty;
            foreach (byte x in hash)
            {
                hashedString += x.ToString("x2");
            }
            return hashedString;
        }
    }
}
