using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
abstract public class DecryptOrder
    {

        /// <summary>
        /// Unwraps the session key with the RSA or symmetric key, decrypts the data and splices the
        /// resulting XML in place of the original element.
        /// </summary>
        static private void Decrypt(EncryptedData encryptedData, XmlElement original,
            EncryptedKey encryptedKey, object key)
        {
            RijndaelManaged rm = new RijndaelManaged();
            rm.KeySize = 256;
            if (key is RSA)
            rm.Key=EncryptedXml.DecryptKey(encryptedKey.CipherData.CipherValue, key as RSA, false);
            else
            rm.Key = EncryptedXml.DecryptKey(encryptedKey.CipherData.CipherValue, key as SymmetricAlgorithm);
            EncryptedXml exml = new EncryptedXml(original.OwnerDocument);
            byte[] outBuffer = exml.DecryptData(encryptedData, rm);
		string strout = System.Text.Encoding.UTF8.GetString(outBuffer);
            ReplaceXml(original, strout);
        }

        private static void ReplaceXml(XmlElement replace, string newXml)
        {
            // If the encrypted element is the document root, the whole document content is
            // replaced.
            if (replace.ParentNode.NodeType == XmlNodeType.Document)
            {
                replace.ParentNode.InnerXml = newXml;
            }
            else
            {
                // The fragment is parsed inside a temporary copy of the parent so it shares the
                // parent's namespace context.
                XmlNode temp = replace.OwnerDocument.CreateElement(replace.ParentNode.Prefix,
                    replace.ParentNode.Name, replace.ParentNode.NamespaceURI);
                replace.ParentNode.AppendChild(temp);
                temp.InnerXml = newXml;
                XmlNode fromNode = temp.FirstChild;
                // The insertion point is taken before moving nodes so the fragment keeps its
                // order; null appends at the end.
                XmlNode nNode = replace.NextSibling;
                while (fromNode != null)
                {
                    // Saved first because InsertBefore detaches fromNode from temp.
                    XmlNode next = fromNode.NextSibling;
                    replace.ParentNode.InsertBefore(fromNode, nNode);
                    fromNode = next;
                }
                replace.ParentNode.RemoveChild(temp);
                replace.ParentNode.RemoveChild(replace);
            }
        }
    }
