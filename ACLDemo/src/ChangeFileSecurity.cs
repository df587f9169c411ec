/*
 * Creates or overwrites foo.txt with a deny rule on its access list, then writes a short ASCII
 * string into it.
 */
using System;
using System.Text;
using System.IO;
using System.Security.AccessControl;


namespace ACLDemo
{
    class ChangeFileSecurity
    {
        private static void Main(string[] args)
        {

            FileSecurity fs = new FileSecurity();
            // The rule is built before the file exists because the FileStream constructor applies
            // this descriptor when it creates the file.
            fs.AddAccessRule(new FileSystemAccessRule("administrator",FileSystemRights.ReadData | FileSystemRights.WriteData, AccessControlType.Deny));
            // Create a new file and deny the administrator account
            // read and write access to its data.
            using (FileStream fileStream = new FileStream("foo.txt",
                 FileMode.Create, FileSystemRights.Read | FileSystemRights.Write, FileShare.None,
                 4096, FileOptions.None, fs))

            {
                string word = "My String";


                // ASCII gives one byte per character, so the nine-character string becomes nine
                // bytes.
                byte[] fileContent = Encoding.ASCII.GetBytes(word);
                fileStream.Write(fileContent, 0, fileContent.Length);
                fileStream.Close();

            }
        }
    }
}
