// Stands in for Java.IO.File: a path on the device.
namespace Java.IO
{
    public class File
    {
        readonly string path;

        public File(string path)
        {
            this.path = path;
        }

        public string AbsolutePath => System.IO.Path.GetFullPath(path);
    }
}
