// Stand-in for Microsoft.Xna.Framework.Storage (XNA 4.0), which MonoGame 3.8 does not have.
// A small working replacement over a folder: a StorageDevice is a root folder on disk, and each
// container is a sub-folder of it named after the container. Only the members the game calls are
// provided.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// A storage device: the folder that holds the containers.
    /// </summary>
    public sealed class StorageDevice
    {
        private readonly string rootDirectory;

        public StorageDevice(string rootDirectory)
        {
            this.rootDirectory = rootDirectory;
        }

        /// <summary>
        /// Opens (and creates if missing) the container folder named displayName. The work is
        /// done at once; the result is already complete and the callback, if any, runs before
        /// this returns.
        /// </summary>
        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string path = Path.Combine(this.rootDirectory, displayName);
            Directory.CreateDirectory(path);
            TaskCompletionSource<StorageContainer> source = new TaskCompletionSource<StorageContainer>(state);
            source.SetResult(new StorageContainer(path));
            if (callback != null)
            {
                callback(source.Task);
            }
            return source.Task;
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return ((Task<StorageContainer>)result).Result;
        }
    }
}
