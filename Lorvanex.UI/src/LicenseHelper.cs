/*
 * Verifies XML-signed license files against an embedded RSA public key, reads their fields into a
 * License handed to the main window, and keeps a current and an archived license file beside the
 * assembly. CheckLicenceFile is the main path: it checks that the file exists, verifies the
 * signature (deleting the file on failure), parses the fields, then runs CheckSystemTime.
 * CheckSystemTime compares encrypted dates stored under a current-user registry key with the clock
 * and shuts the application down if they are missing or lie in the future. Archiving and restoring
 * move the file between two fixed names, replacing any existing target.
 */
using Lorvanex.Utils;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using Lorvanex.UI.Properties;
using Microsoft.Win32;

namespace Lorvanex.UI
{
    public class LicenseHelper
    {
        #region PublicKey

        /// <summary>
        /// RSA public key in the XML form that RSA.FromXmlString reads; only signatures made with
        /// the matching private key pass VerifyXmlDocument.
        /// </summary>
        private string publicKey =
            "<RSAKeyValue><Modulus>7ruvjOau9VfArRBo3KhH4akG/dfHWoB9hejc6nOQXMSJDQ1gnQj4iMma5uIwdr9TwQD8PrXWNq8OBupks09VSoJhgvdJooAtQ4ZwyaoZ38qa1xnZywKi9k3CYAoSgZ+NJI+7pxRNoF9M6kIBhJPjgpZWOOoUoe8iX8Mc710y6UOfhMNGryfnaHKTndN0A/GseAtB8QcD3Zm3btDqgAbzjQb6pam2CGO0+vOmzCb4NgBIM1N66H3LiMOFfu82ASLfmPeAd3OjX6Fk+tkoMzUG83g/EM4ZrsHtyix6eiCRhZVYSpTMO3p4PZ10SQi6AQ3mqApXldAIxYZhjM+Xt4Y4yQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        #endregion

        /// <summary>
        /// Ends with a backslash so file names can be appended directly; it is computed once, when
        /// the class is first used.
        /// </summary>
        static string Directory = FileHelper.AssemblyDirectory + "\\";

        /// <summary>
        /// Decodes Base64 to UTF-8 text and checks only the signature, parsing and storing nothing;
        /// text that is not valid Base64 throws from Convert, since decoding happens outside the
        /// try block.
        /// </summary>
        public bool CheckLicenceString(string licence)
        {
            string licenseContent = Base64Decode(licence);
            return VerifyXmlDocument(licenseContent);
        }
        public bool CheckLicenceFile(CultureInfo systemCultureInfo, string file = null)
        {
            // A null argument falls back to the current license file beside the assembly.
            file = file ?? Directory + "currentLicense.lic";

            if (!System.IO.File.Exists(file))
                return false;

            LicenseHelper decoder = new LicenseHelper();

            string licenseContent = System.IO.File.ReadAllText(file, Encoding.UTF8);
            if (!decoder.VerifyXmlDocument(licenseContent))
            {
                // The file deleted here is always the one at the fixed current path, even when a
                // different file argument was verified.
                DeleteTheLicence();

                return false;
            }

            License License = new License();
            using (var reader = new StringReader(licenseContent))
            {
                var doc = XDocument.Load(reader);
                doc.Descendants(XName.Get("Signature", SignedXml.XmlDsigNamespaceUrl)).Remove();

                License.Customer = doc.Descendants("customer").FirstOrDefault()?.Value;
                // Dates use the invariant culture; a missing startdate or enddate element yields
                // null, which DateTime.Parse rejects with an exception.
                License.StartDate = DateTime.Parse(doc.Descendants("startdate").FirstOrDefault()?.Value, CultureInfo.InvariantCulture);
                License.EndDate = DateTime.Parse(doc.Descendants("enddate").FirstOrDefault()?.Value,CultureInfo.InvariantCulture);
                // A missing or unknown access level leaves the out value at its default, Basic
                // (0); numeric text such as "2" also parses, here to Service.
                Enum.TryParse(doc.Descendants("accesslevel").FirstOrDefault()?.Value, true, out License.AccessLevels AccessLevel);
                License.AccessLevel = AccessLevel;


                // A mode that is absent or not recognised falls back to No, and the same applies
                // to the health-check mode below.
                if (Enum.TryParse(doc.Descendants("calboxmode").FirstOrDefault()?.Value, true, out License.CalboxModes CalBoxMode))
                {                    
                    License.CalboxMode = CalBoxMode;
                }
                else
                {
                    License.CalboxMode = License.CalboxModes.No;
                }

                if (Enum.TryParse(doc.Descendants("healthcheckmode").FirstOrDefault()?.Value, true, out License.HealthCheckModes HealthCheckMode))
                {
                    License.HealthCheckMode = HealthCheckMode;
                }
                else
                {
                    License.HealthCheckMode = License.HealthCheckModes.No;
                }

                string serialNumbers = doc.Descendants("serialnumbers").FirstOrDefault()?.Value;

                if (serialNumbers != null)
                {
                    // Removes every space, so "A1, B2 ,C3" becomes "A1,B2,C3" and splits into
                    // three serial numbers; without the element, SerialNumbers stays null.
                    while (serialNumbers.Contains(" "))
                        serialNumbers = serialNumbers.Replace(" ", "");
                    License.SerialNumbers = serialNumbers.Split(',');
                }
            }

            // The License is published before the clock check, so it is already set if that check
            // shuts the application down.
            MainWindow._MainWindow.arc.License = License;

            CheckSystemTime(systemCultureInfo);

            return License.IsValid;
        }

        /// <summary>
        /// Moves the current license to the archived name, replacing any earlier archive; does
        /// nothing when there is no current license.
        /// </summary>
        public void ArchiveLicence()
        {
            string file = Directory + "currentLicense.lic";
            string archivedFile = Directory + "archivedLicense.lic";
            if (!System.IO.File.Exists(file))
            {
                return;
            }

            if (System.IO.File.Exists(archivedFile))
                System.IO.File.Delete(archivedFile);

            System.IO.File.Move(file, archivedFile);
        }

        /// <summary>
        /// Reverses ArchiveLicence by restoring the archived file as the current license,
        /// overwriting any current file and leaving no archive behind.
        /// </summary>
        public void CheckForArchivedLicence()
        {
            string file = Directory + "currentLicense.lic";
            string archivedFile = Directory + "archivedLicense.lic";
            if (!File.Exists(archivedFile))
            {
                return;
            }

            if (File.Exists(file))
                File.Delete(file);

            File.Move(archivedFile, file);
        }

        /// <summary>
        /// Returns true only when the text loads as XML, its first Signature element parses, it has
        /// at least one reference, every reference has an empty URI, and the signature checks
        /// against the public key; any exception counts as false.
        /// </summary>
        private bool VerifyXmlDocument(string licenseContent)
        {
            try
            {
                RSA rsa = RSA.Create();
                rsa.FromXmlString(publicKey);

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(licenseContent);
                SignedXml signedXml = new SignedXml(xmlDoc);

                // Matches by tag name without a namespace; if no Signature element exists, the
                // indexer gives null, LoadXml throws, and the catch turns that into false.
                XmlNode nodeList = xmlDoc.GetElementsByTagName("Signature")[0];
                signedXml.LoadXml((XmlElement)nodeList);

                if (signedXml.SignedInfo.References.Count == 0)
                    return false;

                foreach (Reference reference in signedXml.SignedInfo.References)
                {
                    // An empty URI means the reference signs the whole document that contains it,
                    // so any other URI could leave the rest of the license outside what the
                    // signature covers.
                    if (reference.Uri != "")
                        return false;
                }

                return signedXml.CheckSignature((AsymmetricAlgorithm)rsa);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }

        /// <summary>
        /// Reads the first Expires element, matched ignoring case; the result is "Expires: n/a"
        /// when that element is absent or empty.
        /// </summary>
        public string GetExpires(string licenseContent)
        {
            string Expires = ReadXMLValue("Expires", licenseContent);
            if (String.IsNullOrEmpty(Expires))
                Expires = "n/a";

            return "Expires: " + Expires;
        }

        /// <summary>
        /// Moves forward to the first start element whose name matches field ignoring case, reads
        /// one more node and takes its value, so &lt;Expires&gt;soon&lt;/Expires&gt; gives "soon";
        /// returns "" when there is no match.
        /// </summary>
        private string ReadXMLValue(string field, string licenseContent)
        {
            string Value = "";
            using (XmlReader Reader = XmlReader.Create(new StringReader(licenseContent)))
            {
                while (Reader.Read())
                {
                    if (Reader.IsStartElement() && Reader.Name.Equals(field, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (Reader.Read())
                        {
                            Value += Reader.Value;
                            break;
                        }
                    }
                }
            }
            return Value;
        }

        private void CheckSystemTime(CultureInfo systemCultureInfo)
        {
            // Fixes the thread culture to en-GB so that the dates written and parsed below with
            // the current culture use one day-month format whatever the machine's settings; every
            // return path restores the caller's culture.
            SetCulture(new CultureInfo("en-GB", true));

            string AuditDateSerialised = "";
            string OpenedDateSerialised = "";

            using (RegistryKey Key = Registry.CurrentUser.OpenSubKey("Software\\Lorvanex Solutions Ltd\\", true))
            {
                if (Key != null)
                {
                    AuditDateSerialised = Key.GetValue("AuditDate")?.ToString();
                    OpenedDateSerialised = Key.GetValue("OpenedDate")?.ToString();
                    Key.Close();
                }
            }

            // If either registry value is missing, the license is removed and the application
            // shuts down with code 1.
            if (String.IsNullOrEmpty(AuditDateSerialised) || String.IsNullOrEmpty(OpenedDateSerialised))
            {
                SetCulture(systemCultureInfo);
                CloseSystemDown(1);
                return;
            }

            // When AuditDate holds this fixed marker, both entries are replaced with the encrypted
            // current time, which seeds them before the checks below.
            if (AuditDateSerialised.Equals("5#XgQu%i^0PwzNd5RLAPHj7Q&S1xf^RC^cGMhzr@"))
            {
                using (RegistryKey Key = Registry.CurrentUser.OpenSubKey("Software\\Lorvanex Solutions Ltd\\", true))
                {
                    if (Key != null)
                    {
                        AuditDateSerialised = Encryption.Encrypt(DateTime.UtcNow.ToString(CultureInfo.CurrentCulture), "ENCRYPTION_KEY_PLACEHOLDER");
                        OpenedDateSerialised = Encryption.Encrypt(DateTime.UtcNow.ToString(CultureInfo.CurrentCulture), "ENCRYPTION_KEY_PLACEHOLDER");
                        Key.SetValue("AuditDate", AuditDateSerialised.ToString(CultureInfo.InvariantCulture));
                        Key.SetValue("OpenedDate", OpenedDateSerialised.ToString(CultureInfo.InvariantCulture));
                        Key.Close();
                    }
                }
            }

            AuditDateSerialised = Encryption.Decrypt(AuditDateSerialised, "ENCRYPTION_KEY_PLACEHOLDER");
            OpenedDateSerialised = Encryption.Decrypt(OpenedDateSerialised, "ENCRYPTION_KEY_PLACEHOLDER");

            // Text that does not parse leaves DateTime.MinValue, which is never later than now and
            // so passes both checks below.
            DateTime.TryParse(AuditDateSerialised, out DateTime AuditDate);
            DateTime.TryParse(OpenedDateSerialised, out DateTime OpenedDate);

            // A stored date later than the current time shuts the application down; code 2 is for
            // AuditDate and code 3 for OpenedDate, so the message shows which one failed.
            if (AuditDate > DateTime.UtcNow)
            {
                SetCulture(systemCultureInfo);
                CloseSystemDown(2);
                return;
            }

            if (OpenedDate > DateTime.UtcNow)
            {
                SetCulture(systemCultureInfo);
                CloseSystemDown(3);
                return;
            }

            using (RegistryKey Key = Registry.CurrentUser.OpenSubKey("Software\\Lorvanex Solutions Ltd\\", true))
            {
                if (Key == null)
                {
                    SetCulture(systemCultureInfo);
                    return;
                }

                // Only OpenedDate is refreshed to now; AuditDate keeps its stored value, so every
                // later start is checked against it.
                OpenedDateSerialised = Encryption.Encrypt(DateTime.UtcNow.ToString(CultureInfo.CurrentCulture), "ENCRYPTION_KEY_PLACEHOLDER");
                Key.SetValue("OpenedDate", OpenedDateSerialised);
                Key.Close();
            }

            SetCulture(systemCultureInfo);
        }

        private void SetCulture(CultureInfo cultureInfo)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
            System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
        }

        /// <summary>
        /// Deletes the current license, shows the numeric code between two resource strings, and
        /// asks the WPF application to shut down.
        /// </summary>
        private void CloseSystemDown(int code)
        {
            DeleteTheLicence();
            MessageBox.Show(string.Format("{0} {1}. {2}", Resources.LicenseHelper1, code, Resources.LicenseHelper2));
            Application.Current.Shutdown();
        }

        private void DeleteTheLicence()
        {
            var file = Directory + "currentLicense.lic";

            if (System.IO.File.Exists(file))
                System.IO.File.Delete(file);
        }
    }
}
