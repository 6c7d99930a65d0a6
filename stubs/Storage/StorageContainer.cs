// Stand-in for Microsoft.Xna.Framework.Storage (XNA 4.0), which MonoGame 3.8 does not have.
// A storage container is a folder on disk; file names are relative to it. Only the members the
// game calls are provided.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageContainer : IDisposable
    {
        private readonly string path;

        internal StorageContainer(string path)
        {
            this.path = path;
        }

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// The names of the files in the container, relative to it.
        /// </summary>
        public string[] GetFileNames()
        {
            string[] files = Directory.GetFiles(this.path);
            for (int i = 0; i < files.Length; i++)
            {
                files[i] = Path.GetFileName(files[i]);
            }
            return files;
        }

        public Stream OpenFile(string file, FileMode mode, FileAccess access)
        {
            return File.Open(Path.Combine(this.path, file), mode, access);
        }

        public void Dispose()
        {
            this.IsDisposed = true;
        }
    }
}
