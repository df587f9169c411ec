/*
 * Loads the XML order file named on the command line, decrypts every xenc:EncryptedData element
 * until none remain, and writes the result back over the same file. Each pass first records every
 * encrypted element, its parsed EncryptedData and its EncryptedKey in EncryptedInfo objects, and
 * only then decrypts them. GetKey picks a key from the KeyStore key manager by the EncryptedKey's
 * KeyName. Decrypt unwraps the 256-bit session key, decrypts the data and passes the plaintext XML
 * to ReplaceXml, which puts it in place of the encrypted element.
 */
extern alias KeyStore;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using KeyManager;
abstract public class DecryptOrder
    {
        public static void Main(string[] args)
        {
            // The single argument is the order file path, which is both read and later
            // overwritten.
            if (args.Length != 1)
                Console.WriteLine("Usage: DecryptOrder ordername");
            else
            {
                Console.WriteLine("Loading order from {0}...", args[0]);
                XmlDocument doc = new XmlDocument();
                doc.Load(args[0]);
                XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
                // Registers the xenc prefix so the XPath query below can match elements in the XML
                // Encryption namespace.
                ns.AddNamespace("xenc", EncryptedXml.XmlEncNamespaceUrl);
                Console.WriteLine("Decrypting...");
                XmlNodeList found;
                // The company layer comes off first; the billing and shipping layers it held are
                // found on the next pass.
                while ((found = doc.SelectNodes("//xenc:EncryptedData", ns)).Count > 0)
                {
                    // Collected first, because each Decrypt changes the document.
                    List<EncryptedInfo> infos = new List<EncryptedInfo>();
                    foreach (XmlElement element in found)
                    {
                        EncryptedData ed = new EncryptedData();
                        ed.LoadXml(element);
                        EncryptedKey ek = null;
                        // If several KeyInfoEncryptedKey clauses appear, the last one is kept;
                        // with none, ek stays null.
                        foreach (KeyInfoClause clause in ed.KeyInfo)
                            if (clause is KeyInfoEncryptedKey)
                                ek = (clause as KeyInfoEncryptedKey).EncryptedKey;
                        infos.Add(new EncryptedInfo(ed, element, ek));
                    }
                    // Each element's key is looked up separately, so elements in one pass may use
                    // different keys.
                    foreach (EncryptedInfo info in infos)
                        Decrypt(info.EncryptedData, info.Original, info.EncryptedKey,
                            GetKey(info.EncryptedKey));
                }
                Console.WriteLine("Saving decrypted order...");
                // Saves over the input path, so the encrypted form of the order is not kept.
                doc.Save(args[0]);
            }
        }

        /// <summary>
        /// Returns the key that the EncryptedKey's KeyName names, as EncryptOrder named them.
        /// </summary>
        static object GetKey(EncryptedKey encryptedKey)
        {
            // The last KeyInfoName clause wins; with no match among the three cases below, the
            // method returns null.
            string name = null;
            foreach (KeyInfoClause clause in encryptedKey.KeyInfo)
                if (clause is KeyInfoName)
                    name = (clause as KeyInfoName).Value;
            switch (name)
            {
                case "company":
                    return KeyStore::KeyManager.GetKey(KeyStore::KeyManager.Keys.Company);
                case "billing":
                    return KeyStore::KeyManager.GetKey(KeyStore::KeyManager.Keys.BillingPrivate);
                case "shipping":
                    return KeyStore::KeyManager.GetKey(KeyStore::KeyManager.Keys.Shipping);
            }
            return null;
        }

        static private void Decrypt(EncryptedData encryptedData, XmlElement original,
            EncryptedKey encryptedKey, object key)
        {
            RijndaelManaged rm = new RijndaelManaged();
            rm.KeySize = 256;
            // An RSA key unwraps the session key with PKCS#1 v1.5 padding, because false turns
            // OAEP off; any other key is cast to a symmetric key-wrapping algorithm.
            if (key is RSA)
            rm.Key=EncryptedXml.DecryptKey(encryptedKey.CipherData.CipherValue, key as RSA, false);
            else
            rm.Key = EncryptedXml.DecryptKey(encryptedKey.CipherData.CipherValue, key as SymmetricAlgorithm);
            EncryptedXml exml = new EncryptedXml(original.OwnerDocument);
            byte[] outBuffer = exml.DecryptData(encryptedData, rm);
		string strout = System.Text.Encoding.UTF8.GetString(outBuffer);
            // The decrypted UTF-8 text is an XML fragment that takes the encrypted element's place
            // in the document.
            ReplaceXml(original, strout);
        }

        private static void ReplaceXml(XmlElement replace, string newXml)
        {
            // When the encrypted element is the document root, the whole document content is
            // replaced by the decrypted XML.
            if (replace.ParentNode.NodeType == XmlNodeType.Document)
            {
                replace.ParentNode.InnerXml = newXml;
            }
            else
            {
                XmlNode temp = replace.OwnerDocument.CreateElement(replace.ParentNode.Prefix,
                    replace.ParentNode.Name, replace.ParentNode.NamespaceURI);
                // The scratch element is attached before InnerXml is set, so the fragment can use
                // namespace prefixes declared on its ancestors.
                replace.ParentNode.AppendChild(temp);
                temp.InnerXml = newXml;
                XmlNode fromNode = temp.FirstChild;
                // Moved nodes go before the element's old next sibling, which keeps their order: A
                // then B lands exactly where the encrypted element was.
                XmlNode nNode = replace.NextSibling;
                while (fromNode != null)
                {
                    // The next sibling is read before the move, because InsertBefore takes
                    // fromNode out of temp.
                    XmlNode next = fromNode.NextSibling;
                    replace.ParentNode.InsertBefore(fromNode, nNode);
                    fromNode = next;
                }
                // The emptied scratch element is removed first, then the encrypted element itself.
                replace.ParentNode.RemoveChild(temp);
                replace.ParentNode.RemoveChild(replace);
            }
        }
    }
