using System;
using System.IO;

namespace Zaltavio.Infrastructure.RasxLib.Tests
{
    /// <summary>
    /// A folder of its own for each test, deleted afterwards.
    /// </summary>
    public abstract class TempFolder : IDisposable
    {
        /// <summary>
        /// A GUID name keeps tests that run in parallel from sharing a folder.
        /// </summary>
        protected readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        protected TempFolder()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // Deletes recursively, so the folder goes even if files are left in it.
            Directory.Delete(folder, true);
        }
    }
}
