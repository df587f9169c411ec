// Stand-in for the framework's certificate selection dialog (X509Certificate2UI.SelectFromCollection),
// which Mono does not implement. It keeps the dialog's early form, a Select on the collection, and
// asks on the console instead of in a window: it lists the certificates numbered with their subjects
// and returns those whose numbers the user types on one line; an empty line picks none.
using System;
using System.Security.Cryptography.X509Certificates;

public static class CertificateSelection
{
    public static X509Certificate2Collection Select(this X509Certificate2Collection certificates,
        string title, string message, X509SelectionFlag selectionFlag)
    {
        Console.WriteLine(title);
        Console.WriteLine(message);
        for (int i = 0; i < certificates.Count; i++)
            Console.WriteLine("{0}: {1}", i + 1, certificates[i].Subject);

        X509Certificate2Collection selected = new X509Certificate2Collection();
        string line = Console.ReadLine() ?? "";
        foreach (string number in line.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
            selected.Add(certificates[int.Parse(number) - 1]);
        return selected;
    }
}
