/*
 * These xUnit tests run each sample program as a separate mono process and check its exit code,
 * its output text and the files it leaves behind. Run is the shared path: it builds the command
 * line, feeds standard input, then collects standard output followed by standard error. xUnit
 * builds a new instance for each test and disposes it afterwards, so every test gets empty work
 * and home folders, and both are deleted when it ends.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Xunit;

public class ProgramTests : IDisposable
{
    // A fresh working folder, and a fresh HOME for the isolated and X.509 stores.
    readonly string work = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
    readonly string home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

    public void Dispose()
    {
        Directory.Delete(work, true);
        Directory.Delete(home, true);
    }

    static string Exe(string name)
    {
        // Programs are looked up beside the test assembly, so "DemandSample" becomes <base
        // directory>/DemandSample.exe.
        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".exe");
    }

    // Starts "mono <program>.exe <args>" as a user does and returns its exit code and output.
    int Run(string program, string args, out string output, string input = "")
    {
        // Only the program path is quoted. The arguments are appended as given, so callers quote
        // their own paths, as the sandbox and -add tests do.
        var info = new ProcessStartInfo("mono", "\"" + Exe(program) + "\" " + args)
        {
            WorkingDirectory = work,
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        info.EnvironmentVariables["HOME"] = home;
        using (var process = Process.Start(info))
        {
            // Closing standard input after writing means a program that reads the console gets end
            // of input instead of waiting forever.
            process.StandardInput.Write(input);
            process.StandardInput.Close();
            // Standard error is drained asynchronously while standard output is read. Reading both
            // pipes one after the other could block if the child filled the error pipe first.
            var error = process.StandardError.ReadToEndAsync();
            // Error text comes after all normal output rather than interleaved, so checks such as
            // the FileNotFoundException one find it either way.
            output = process.StandardOutput.ReadToEnd() + error.Result;
            process.WaitForExit();
            return process.ExitCode;
        }
    }

    string Work(string file)
    {
        return Path.Combine(work, file);
    }

    // The principal's lines, then SecuredClass's.
    const string SecuredOutput = "^Current User:.+\nIs Administrator: (True|False)\nComputer Name: .+\nOS Version: .+\nCurrency Symbol: .+\nDateTime Format: .+\n";

    [Fact]
    public void DemandDemoPrintsUserAndSecuredClassInformation()
    {
        string output;
        Assert.Equal(0, Run("DemandSample", "", out output));
        Assert.Matches(SecuredOutput, output);
    }

    [Fact]
    public void InheritedSecuredClassAddsTheLanguage()
    {
        string output;
        Assert.Equal(0, Run("AccessInheritedSecuredAssemblyNamespace", "", out output));
        Assert.Matches(SecuredOutput + "\nLanguage: .+\n$", output);
    }

    [Fact]
    public void SampleAppCreatesFooAndIsolatedBar()
    {
        string output;
        Assert.Equal(0, Run("IsolatedStorageSample", "", out output));
        Assert.True(File.Exists(Work("foo.txt")));
        // Exactly one bar.txt must exist anywhere under the private HOME, which is where the
        // isolated store ends up.
        Assert.Single(Directory.GetFiles(home, "bar.txt", SearchOption.AllDirectories));
    }

    [Fact]
    public void OpenFileSampleOpensOnlyAnExistingFoo()
    {
        string output;
        // The first run happens before foo.txt exists and must fail. Creating an empty foo.txt is
        // then enough for success.
        Assert.NotEqual(0, Run("OpenFileSample", "", out output));
        Assert.Contains("FileNotFoundException", output);
        File.WriteAllText(Work("foo.txt"), "");
        Assert.Equal(0, Run("OpenFileSample", "", out output));
    }

    [Fact]
    public void SandboxRunsTheTargetsEntryPoint()
    {
        string output;
        // With no argument, only the exact usage text is checked and the exit code is ignored.
        Run("SandBoxing", "", out output);
        Assert.Equal("Usage: Sandbox <assembly>\n", output);
        // The target writes foo.txt into the working folder, which shows its entry point really
        // ran inside the sandbox.
        Assert.Equal(0, Run("SandBoxing", "\"" + Exe("IsolatedStorageSample") + "\"", out output));
        Assert.True(File.Exists(Work("foo.txt")));
    }

    [Fact]
    public void EncryptOrderThenDecryptOrderGivesTheOrderBack()
    {
        string order = "<order><item>Widget</item><billing><card>4111-1111</card></billing><shipping><address>12 Elm Street</address></shipping></order>";
        File.WriteAllText(Work("order.xml"), order);
        string output;
        // EncryptOrder rewrites order.xml in place: the root becomes EncryptedData, and no item,
        // card or address text remains readable.
        Assert.Equal(0, Run("EncryptOrder", "order.xml", out output));
        var document = new XmlDocument();
        document.Load(Work("order.xml"));
        Assert.Equal("EncryptedData", document.DocumentElement.LocalName);
        foreach (string value in new[] { "Widget", "4111-1111", "12 Elm Street" })
            Assert.DoesNotContain(value, document.OuterXml);
        Assert.Equal(0, Run("DecryptOrder", "order.xml", out output));
        document.Load(Work("order.xml"));
        // Comparing the root's OuterXml with the original string works because the order has no
        // declaration or whitespace.
        Assert.Equal(order, document.DocumentElement.OuterXml);
    }

    [Fact]
    public void OrderProgramsPrintTheirUsageOnAWrongArgumentCount()
    {
        string output;
        Run("EncryptOrder", "", out output);
        Assert.Equal("Usage: EncryptOrder ordername\n", output);
        // Two arguments are as wrong as none.
        Run("DecryptOrder", "a b", out output);
        Assert.Equal("Usage: DecryptOrder ordername\n", output);
    }

    // A certificate "CN=Program Test" with its private key, under the password "exportable".
    static readonly string Pfx = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "test.pfx");

    [Fact]
    public void X509DemoAddsShowsAndRemovesACertificate()
    {
        string output;
        Run("X509Demo", "", out output);
        Assert.Equal("Usage: X509Demo.exe <-add|-remove|-show|-sign|-verify>\n", output);
        Assert.Equal(0, Run("X509Demo", "-add \"" + Pfx + "\"", out output));
        Run("X509Demo", "-show", out output);
        Assert.Contains("1: CN=Program Test", output);
        // An empty reply to the selection prompt still exits with 0 but signs nothing.
        Assert.Equal(0, Run("X509Demo", "-sign order.xml", out output, "\n"));
        Assert.Contains("No certificate selected", output);
        // The reply "1" picks the entry that -show listed as "1:".
        Assert.Equal(0, Run("X509Demo", "-remove", out output, "1\n"));
        Run("X509Demo", "-show", out output);
        Assert.DoesNotContain("CN=Program Test", output);
    }

    [Fact]
    public void X509DemoVerifiesAnEnvelopingSignature()
    {
        var certificate = new X509Certificate2(Pfx, "exportable");
        var document = new XmlDocument();
        document.LoadXml("<order>Widget</order>");
        // An enveloping signature: the order is carried in an Object with id "order", and the
        // reference "#order" points at it.
        var signedXml = new SignedXml { SigningKey = certificate.PrivateKey, KeyInfo = new KeyInfo() };
        signedXml.AddObject(new DataObject("order", null, null, document.DocumentElement));
        signedXml.AddReference(new Reference("#order"));
        signedXml.KeyInfo.AddClause(new KeyInfoX509Data(certificate));
        signedXml.ComputeSignature();
        string signature = signedXml.GetXml().OuterXml;
        string output;
        File.WriteAllText(Work("signature.xml"), signature);
        Run("X509Demo", "-verify signature.xml", out output);
        // The untrusted certificate is rejected even though the signature is intact, so
        // verification also depends on trust.
        Assert.Equal("Invalid signature\n", output);
        // Mono's root store for this HOME; the certificate is trusted from here on.
        string roots = Directory.CreateDirectory(Path.Combine(home, ".config", ".mono", "certs", "Trust")).FullName;
        File.WriteAllBytes(Path.Combine(roots, "test.cer"), certificate.RawData);
        Run("X509Demo", "-verify signature.xml", out output);
        Assert.Equal("Valid signature\n", output);
        // Changing the signed content breaks the digest even with the certificate trusted.
        File.WriteAllText(Work("signature.xml"), signature.Replace("Widget", "Gadget"));
        Run("X509Demo", "-verify signature.xml", out output);
        Assert.Equal("Invalid signature\n", output);
    }
}
