// Replacement for the SMTools helper: writes an embedded bitmap of an assembly to a temp file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace SMTools
{
    public class BitmapHandler : IDisposable
    {
        private List<string> files = new List<string>();

        public string CreateFileFromResourceBitmap(string name, Assembly assembly)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bmp");
            using (Stream resource = assembly.GetManifestResourceStream(name))
            using (FileStream file = File.Create(path))
            {
                resource.CopyTo(file);
            }
            files.Add(path);
            return path;
        }

        public void Dispose()
        {
            files.ForEach(File.Delete);
            files.Clear();
        }
    }
}
