// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Storage (StorageDevice, StorageContainer) and
// Guide.BeginShowStorageDeviceSelector / EndShowStorageDeviceSelector from
// Microsoft.Xna.Framework.GamerServices, which MonoGame lacks. The selector completes at once and
// a container is a folder in the user's local application data.
using System;
using System.IO;
using System.Threading;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// The user's local application data folder.
    /// </summary>
    public class StorageDevice
    {
        /// <summary>
        /// Opens (creating it) the folder LocalApplicationData/BadAtomXNA/name.
        /// </summary>
        public StorageContainer OpenContainer(string name)
        {
            return new StorageContainer(System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                typeof(StorageDevice).Assembly.GetName().Name, name));
        }
    }

    /// <summary>
    /// A folder that holds the saved files.
    /// </summary>
    public class StorageContainer : IDisposable
    {
        private string path;

        public StorageContainer(string path)
        {
            this.path = path;
            Directory.CreateDirectory(path);
        }

        public string Path { get { return path; } }

        public void Dispose()
        {
        }
    }
}

namespace Microsoft.Xna.Framework.GamerServices
{
    using Microsoft.Xna.Framework.Storage;

    /// <summary>
    /// The storage device selector, which picks the one device at once.
    /// </summary>
    public static class Guide
    {
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            IAsyncResult result = new SelectorResult(state);
            if (callback != null)
                callback(result);
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return new StorageDevice();
        }

        private class SelectorResult : IAsyncResult
        {
            private object state;

            public SelectorResult(object state)
            {
                this.state = state;
            }

            public object AsyncState { get { return state; } }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }
}
