/*
 * Main opens or creates foo.txt in the working directory and closes it, then foo does the same
 * with bar.txt in isolated storage. Main does not call bar.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Security.Permissions;

public class SampleApp
{
    public static void Main()
    {
        // OpenOrCreate keeps an existing file's contents, and closing at once releases the handle.
        FileStream stream = new FileStream("foo.txt", FileMode.OpenOrCreate);
        stream.Close();
        foo();
    }

    static void foo()
    {
        IsolatedStorageFileStream stream = new IsolatedStorageFileStream("bar.txt", FileMode.OpenOrCreate);
        stream.Close();
    }

    public static void bar()
    {
        // Throws a SecurityException if the callers lack permission for safe sub-windows.
        new UIPermission(UIPermissionWindow.SafeSubWindows).Demand();
    }
}
