/*
 * Loads cryptographic keys stored as embedded resources of the executing assembly and turns them
 * into ready-to-use algorithm objects. GetKey reads the whole resource that GetRawKey opens as
 * text, then builds a Rijndael or Triple DES object from Base64 key bytes, or an RSA object from
 * its XML form. Both methods switch on the same enum, so a new key needs a case in each.
 */
using System;
using System.Security.Cryptography;
using System.Diagnostics;

using System.IO;
using System.Reflection;


/// <summary>
/// Utility class for retrieving keys from the embedded resources.
/// </summary>
public abstract class KeyManager 
{
	#region KEY TYPES

	/// <summary>
	/// Each member selects one resource name in GetRawKey and one construction path in GetKey.
	/// </summary>
	public enum Keys
    {
        Company,            // AES: A company's 256-bit key.
        Shipping,           // Triple DES: A shipping company's key.
        BillingPublic,      // RSA public-only key.
        BillingPrivate      // RSA private key.
    };

	#endregion

	#region KEY RETRIEVAL

	/// <summary>
	/// Returns object, so callers cast to SymmetricAlgorithm or RSA according to which; an unknown
	/// value asserts in debug builds and yields null.
	/// </summary>
	public static object GetKey(Keys which)
    {
        string str;
        using (StreamReader rdr = new StreamReader(GetRawKey(which)))
            str = rdr.ReadToEnd();

        switch(which)
        {
            case Keys.Company: 
                {
                    SymmetricAlgorithm alg = new RijndaelManaged();
                    // KeySize is set before Key, and the Base64 text must decode to 32 bytes to
                    // match it.
                    alg.KeySize = 256;
                    alg.Key = Convert.FromBase64String(str);
                    return alg;
                }
            case Keys.Shipping: 
                {
                    SymmetricAlgorithm alg = new TripleDESCryptoServiceProvider();
                    alg.Key = Convert.FromBase64String(str);
                    return alg;
                }
            case Keys.BillingPrivate:
            // Both billing keys share this path; whether the RSA object holds private parameters
            // depends only on the XML read.
            case Keys.BillingPublic: 
                {
                    RSA key = RSA.Create();
                    key.FromXmlString(str);
                    return key;
                }
            default:
                Debug.Assert(false, "Unknown key type");
                break;
        }

        return null;
    }

    private static Stream GetRawKey(Keys which)
    {
        // Resource names are this prefix plus a file name, e.g. Keys.Shipping gives
        // "KeyManager.keys.shipping.3des".
        string resource = "KeyManager.keys.";
        
        switch(which)
        {
            case Keys.Company:
                resource += "company.aes256";
                break;
            case Keys.Shipping:
                resource += "shipping.3des";
                break;
            case Keys.BillingPrivate:
                resource += "billing-private.xml";
                break;
            case Keys.BillingPublic:
                resource += "billing-public.xml";
                break;
            default:
                Debug.Assert(false, "Unknown key type");
                return null;
        }

        // GetManifestResourceStream returns null when no resource has this name.
        return Assembly.GetExecutingAssembly().GetManifestResourceStream(resource);
    }

	#endregion
}
