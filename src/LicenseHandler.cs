/*
 * Loads a license file, decrypts it with an RSA key stored in the class, and parses the result as
 * XML whose child elements become a name-to-text dictionary. ReadLicense must succeed first; until
 * then IsValid returns false and GetAllData returns null. IsValid looks only at the expiryDate
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Telviro
{
    public class LicenseHandler
    {
        private string path = "lic.dat";
        private static string privKey = "RSA_PRIVATE_KEY_XML_BASE64_PLACEHOLDER";
        Dictionary<string, string> decryptedDictionary;

        public LicenseHandler()
        {

        }


        public void SetPath(string Path)
        {
            path = Path;
        }

        public bool ReadLicense()
        {
            if (!File.Exists(path))
            {
                return false;
            }

            string encrypted;
            try
            {
                encrypted = File.ReadAllText(path);
            }
            catch
            {
                return false;
            }

            // Only a missing or unreadable file yields false. A Base64, decryption or XML failure
            // throws to the caller, and a repeated element name makes Dictionary.Add throw.
            encrypted = Decrypt(encrypted);
            XElement licDoc = XElement.Parse(encrypted);
            Dictionary<string, string> dic = new Dictionary<string, string>();

            foreach (XElement item in licDoc.Elements())
            {
                dic.Add(item.Name.LocalName, item.Value);
            }
            decryptedDictionary = dic;
            return true;
        }

        public bool IsValid()
        {
            if (decryptedDictionary == null)
                return false;
            if (!decryptedDictionary.ContainsKey("expiryDate"))
            {
                return false;
            }

            string expiryDate = decryptedDictionary["expiryDate"];

            DateTime myDate;

            // The text must match dd-MM-yyyy exactly, with two-digit day and month; anything else
            // counts as invalid.
            if (!DateTime.TryParseExact(expiryDate, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out myDate))
            {
                return false;
            }
            // Moves the deadline to 23:59:59 of that day, compared with local time, so the license
            // still holds on its last day.
            myDate = myDate.AddHours(23);
            myDate = myDate.AddMinutes(59);
            myDate = myDate.AddSeconds(59);

            if (myDate > DateTime.Now)
            {
                return true;
            }
            return false;
        }

        public Dictionary<string, string> GetAllData()
        {
            return decryptedDictionary;
        }

        private string Decrypt(string textToDecrypt)
        {
            byte[] encryptedText = Encoding.UTF8.GetBytes(textToDecrypt);

            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(2048))
            {
                try
                {
                    rsa.FromXmlString(getKey());

                    // The whole file must be one Base64 block that decrypts with OAEP padding in a
                    // single RSA operation. The 2048 passed to the constructor is replaced by the
                    // imported key.
                    byte[] decryptedData = Convert.FromBase64String(textToDecrypt);
                    byte[] decrypted = rsa.Decrypt(decryptedData, true);
                    string decryptedString = Encoding.UTF8.GetString(decrypted);
                    return decryptedString.ToString();
                }

                finally
                {
                    // Keeps the imported key out of the machine's key container when the provider
                    // is disposed.
                    rsa.PersistKeyInCsp = false;
                }
            }
        }
        string getKey()
        {
            return System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(privKey));
        }
    }
}
