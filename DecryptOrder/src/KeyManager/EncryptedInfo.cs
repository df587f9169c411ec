/*
 * Holds one encrypted element from the order document together with its parsed EncryptedData and
 * EncryptedKey. The decrypt loop can then record everything it needs before any element is
 * replaced. All three values are set once in the constructor and exposed through read-only
 * properties.
 */
using System.Security.Cryptography.Xml;
using System.Xml;
namespace KeyManager
{
    public sealed class EncryptedInfo
    {
        private EncryptedData encryptedData;
        private XmlElement original;
        /// <summary>
        /// Null when the EncryptedData's KeyInfo had no KeyInfoEncryptedKey clause.
        /// </summary>
        private EncryptedKey encryptedKey;

        public EncryptedInfo(EncryptedData ed, XmlElement originalElement, EncryptedKey key)
        {
            this.encryptedData = ed;
            this.original = originalElement;
            this.encryptedKey = key;
        }

        public EncryptedData EncryptedData
        {
            get
            {
                return encryptedData;
            }
        }

        public XmlElement Original
        {
            get
            {
                return original;
            }
        }

        public EncryptedKey EncryptedKey
        {
            get
            {
                return encryptedKey;
            }
        }

    }
}
