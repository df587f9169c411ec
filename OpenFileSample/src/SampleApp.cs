/// <summary>
/// Opens the existing foo.txt in the working directory and immediately closes it; throws if it is
/// absent.
/// </summary>
public class SampleApp {
    public static void Main() {
        var fs = new System.IO.FileStream("foo.txt", System.IO.FileMode.Open);
        fs.Close();
    }
}
