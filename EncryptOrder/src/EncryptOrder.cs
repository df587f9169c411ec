using System;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography;
using System.Xml;

public abstract class EncryptOrder
{
    public static void Main(string[] args)
    {
        // Expects exactly one argument, the path of the order XML file; any other count prints
        // usage and does nothing.
        if (args.Length != 1)
            Console.WriteLine("Usage: EncryptOrder ordername");
        else
        {
            Console.WriteLine("Loading order from {0}...", args[0]);
            XmlDocument doc = new XmlDocument();
            doc.Load(args[0]);
            EncryptedXml xml = new EncryptedXml(doc);
            Console.WriteLine("Loading keys...");
            // The `as` casts yield null when KeyManager returns an object of a different type.
            SymmetricAlgorithm company_key = KeyManager.GetKey(KeyManager.Keys.Company)
                as SymmetricAlgorithm;
            RSA bill_key = KeyManager.GetKey(KeyManager.Keys.BillingPublic) as RSA;
            SymmetricAlgorithm ship_key = KeyManager.GetKey(KeyManager.Keys.Shipping)
                as SymmetricAlgorithm;
            // The root is encrypted last. Billing and shipping are first replaced by their own
            // EncryptedData, and the company layer then wraps those. Encrypting the root first
            // would replace it, so there would be no /order/billing left to select.
            Console.WriteLine("Encrypting...");
            // Encrypt billing
            Encrypt(xml, doc.SelectSingleNode("/order/billing") as XmlElement,
                bill_key, "billing");
            // Encrypt shipping
            Encrypt(xml, doc.SelectSingleNode("/order/shipping") as XmlElement,
                ship_key, "shipping");
            // Encrypt order
            Encrypt(xml, doc.DocumentElement, company_key, "company");
            Console.WriteLine("Saving encrypted order...");
            // Overwrites the input file with the encrypted order.
            doc.Save(args[0]);
        }
    }

    static void Encrypt(EncryptedXml exml, XmlElement element, object key, string name)
    {
        // Each call creates a fresh 256-bit session key to encrypt the element. Only a wrapped
        // copy of this key is stored.
        RijndaelManaged aes = new RijndaelManaged();
        aes.KeySize = 256;
        
        // Passing false encrypts the whole element, tags included, which is why Type is the
        // element URI.
        byte[] ciphertext = exml.EncryptData(element, aes, false);
        EncryptedData ed = new EncryptedData();
        ed.CipherData = new CipherData(ciphertext);
        ed.Type = "http://www.w3.org/2001/04/xmlenc#element";
        ed.EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncAES256Url);

        EncryptedKey ek = new EncryptedKey();

        byte[] keytext = null;
        // For RSA, false selects PKCS#1 v1.5 padding rather than OAEP, matching the RSA15 method
        // set below.
        if (key is RSA)
            keytext = EncryptedXml.EncryptKey(aes.Key, key as RSA, false);
        else
            keytext = EncryptedXml.EncryptKey(aes.Key, key as SymmetricAlgorithm);
        
        ek.CipherData = new CipherData(keytext);
        if (key is RSA) // billing
            ek.EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncRSA15Url);
        else if (key is TripleDES) // shipping
            ek.EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncTripleDESKeyWrapUrl);
        else if (key is Rijndael) // order
            ek.EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncAES256KeyWrapUrl);

        // The key name lets a decryptor match the EncryptedKey to its key.
        KeyInfoName ken = new KeyInfoName();
        ken.Value = name;
        ek.KeyInfo.AddClause(ken);
        ed.KeyInfo.AddClause(new KeyInfoEncryptedKey(ek));
        // Passing false replaces the element itself, not just its content, with the EncryptedData.
        EncryptedXml.ReplaceElement(element, ed, false);
    }
}
