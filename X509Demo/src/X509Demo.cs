using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

using System.Security.Cryptography.Xml;

public class X509Demo
{
	private static string storeName = "CoolStore";
	private static string  fileName = "signature.xml";

	public static void Main (string[] args)
	{
		if (args.Length == 0)
			Console.WriteLine ("Usage: X509Demo.exe <-add|-remove|-show|-sign|-verify>");
		else {
			// The second argument is the file for every command: the data to sign, the signature
			// to verify, or the certificates to import.
			if (args.Length > 1)
				fileName = args [1];
			switch (args [0]) {
			case "-add":
				AddCertificatesToStore ();
				break;
			case "-remove":
				RemoveCertificatesFromStore ();
				break;
			case "-sign":
				SignDocument ();
				break;
			case "-verify":
				VerifyDocument ();
				break;
			// Any unknown command, including -show, just opens the selection dialog.
			default:
				ShowCertificates ();
				break;
			}
		}
	}

	private static void SignDocument ()
	{
		// must select a certificate with private key available
		X509Certificate2Collection certs = ShowCertificates ();
		// Only the first selected certificate signs; with nothing selected there is nothing to sign.
		if (certs.Count == 0) {
			Console.WriteLine ("No certificate selected");
			return;
		}
		X509Certificate2 cert = certs [0];

		SignedXml signedXml = new SignedXml ();
		signedXml.SigningKey = cert.PrivateKey;
		
		Reference reference = new Reference ();
		// the basic signature is on the whole file
		reference.Uri = "file://" + Path.GetFullPath(fileName);
		Console.WriteLine ("Signing " + reference.Uri);

		signedXml.AddReference (reference);
		// include the public key (certicate) in the signature
		signedXml.KeyInfo = new KeyInfo ();
		// WholeChain embeds the signer's certificate chain so the verifier needs no local copy of
		// the certificate.
		signedXml.KeyInfo.AddClause (new KeyInfoX509Data (cert, X509IncludeOption.WholeChain));
		
		signedXml.ComputeSignature ();

		XmlElement xmlSignature = signedXml.GetXml ();
		// The output path is fixed, so with an argument given the signature still lands in
		// signature.xml, not in fileName.
		XmlTextWriter writer = new XmlTextWriter ("signature.xml", new UTF8Encoding (false));
		xmlSignature.WriteTo (writer);
		writer.Close ();
	}

	private static void VerifyDocument ()
	{
		XmlDocument doc = new XmlDocument ();
		// Whitespace must stay as written, or the signature would no longer match the signed
		// bytes.
		doc.PreserveWhitespace =  true;
		// No resolver, so loading the signature file fetches no external DTDs or entities.
		doc.XmlResolver = null;
		doc.Load (fileName);

		SignedXml signedXml = new SignedXml (doc);
		
		XmlNamespaceManager manager = new XmlNamespaceManager (doc.NameTable);
		manager.AddNamespace ("ds","http://www.w3.org/2000/09/xmldsig#");

		XmlElement xmlDigitalSignature = doc.SelectSingleNode ("//ds:Signature", manager) as XmlElement;
		signedXml.LoadXml (xmlDigitalSignature);

		// The signer's certificate, the first one embedded, must match the signature and chain up
		// to a root trusted here; a key that merely matches its own embedded certificate is not enough.
		X509Certificate2 cert = null;
		foreach (KeyInfoClause clause in signedXml.KeyInfo) {
			KeyInfoX509Data data = clause as KeyInfoX509Data;
			if (cert == null && data != null && data.Certificates != null)
				cert = (X509Certificate2) data.Certificates [0];
		}
		Console.WriteLine (cert != null && signedXml.CheckSignature (cert, false) ? "Valid signature" : "Invalid signature");
	}
	
	// Get certificates from our store
	private static X509Certificate2Collection ShowCertificates ()
	{
		X509Store store = new X509Store (storeName, StoreLocation.CurrentUser);
		store.Open (OpenFlags.ReadOnly);

		X509Certificate2Collection certificatesSelected;
		// Opens the selection dialog over the store's certificates; the result holds only what the
		// user picked, so it may be empty.
		certificatesSelected = store.Certificates.Select ("CoolStore's certificates", "Please select a certificate to sign with", X509SelectionFlag.MultiSelection);

		store.Close ();

		return certificatesSelected;
	}

	private static void RemoveCertificatesFromStore ()
	{
		// select the certificates we want to remove from our store
		X509Certificate2Collection coolCerts = ShowCertificates ();
	
		X509Store store = new X509Store (storeName, StoreLocation.CurrentUser);
		store.Open (OpenFlags.ReadWrite);

		// Opened read-write only after the read-only selection store was closed.
		store.RemoveRange (coolCerts);
		store.Close ();
	}

	// put all certificates from the file to our store
	private static void AddCertificatesToStore ()
	{
		// read certificate(s) from the file
		X509Certificate2Collection certs = new X509Certificate2Collection ();
		certs.Import (fileName, "exportable",
			X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);

		X509Store store = new X509Store (storeName, StoreLocation.CurrentUser);
		store.Open (OpenFlags.ReadWrite);

		store.AddRange (certs);
		store.Close ();
	}	
}
