/*
 * Checks that LicenseHelper.CheckLicenceString refuses licence XML that has the expected fields
 * but either no signature or a signature element whose values were not produced by signing it.
 */
using System;
using System.Text;
using Lorvanex.UI;
using Xunit;

namespace Lorvanex.Tests
{
    public class LicenceTests
    {
        /// <summary>
        /// Both cases share these fields, so the two licence texts differ only in the signature
        /// element.
        /// </summary>
        private const string Fields =
            "<customer>Test</customer><startdate>2020-01-01</startdate><enddate>2099-01-01</enddate>" +
            "<accesslevel>Internal</accesslevel><serialnumbers>9999-9999</serialnumbers>";

        /// <summary>
        /// Encodes the XML as both cases pass it to CheckLicenceString: UTF-8 bytes, then base64.
        /// </summary>
        private static string Base64(string xml) => Convert.ToBase64String(Encoding.UTF8.GetBytes(xml));

        // The pasted-licence route of LoginProvideLicense: the text is refused unless its XML
        // signature verifies against the program's public key.
        [Fact]
        public void UnsignedOrFalselySignedLicenceIsRefused()
        {
            var helper = new LicenseHelper();
            Assert.False(helper.CheckLicenceString(Base64("<license>" + Fields + "</license>")));

            // An enveloped XML-DSig element (RSA-SHA256, SHA-256 digest) shaped like a real one,
            // placed inside the root as the enveloped transform expects, but whose digest and
            // signature bytes are not computed from the licence.
            string signature =
                "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><SignedInfo>" +
                "<CanonicalizationMethod Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n-20010315\" />" +
                "<SignatureMethod Algorithm=\"http://www.w3.org/2001/04/xmldsig-more#rsa-sha256\" />" +
                "<Reference URI=\"\"><Transforms><Transform Algorithm=\"http://www.w3.org/2000/09/xmldsig#enveloped-signature\" /></Transforms>" +
                "<DigestMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#sha256\" />" +
                "<DigestValue>" + Convert.ToBase64String(new byte[32]) + "</DigestValue></Reference></SignedInfo>" +
                "<SignatureValue>" + Convert.ToBase64String(new byte[256]) + "</SignatureValue></Signature>";
            Assert.False(helper.CheckLicenceString(Base64("<license>" + Fields + signature + "</license>")));
        }
    }
}
