using System.Collections.Generic;

namespace Zaltavio.Infrastructure.IO
{
    /// <summary>
    /// Base of the readers and writers of measured data files.
    /// </summary>
    public abstract class RIRasReader
    {
        /// <summary>
        /// The list is made once and never replaced, so DataList always returns the same instance
        /// and ClearData empties it in place.
        /// </summary>
        private readonly List<RIData> dataList = new List<RIData>();

        /// <summary>
        /// Path of the file last opened.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Whether the file kept the hashes of its contents.
        /// </summary>
        public bool IsHashAvalable { get; set; }

        /// <summary>
        /// Whether the contents match the hashes the file kept.
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// Measured profiles.
        /// </summary>
        public List<RIData> DataList
        {
            // This returns the live list, so changes made through it change this reader's
            // contents. There is no setter.
            get
            {
                return dataList;
            }
        }

        public void AddData(RIData data)
        {
            dataList.Add(data);
        }

        public int GetNumberOfData()
        {
            return dataList.Count;
        }

        public void ClearData()
        {
            dataList.Clear();
        }

        /// <summary>
        /// Reads a file.
        /// </summary>
        /// <param name="sPathName">Path of the file.</param>
        /// <returns>false when the file cannot be read.</returns>
        public abstract bool Open(string sPathName);

        /// <summary>
        /// Writes a file.
        /// </summary>
        /// <param name="sPathName">Path of the file.</param>
        /// <returns>false when there is nothing to write or the file cannot be written.</returns>
        public abstract bool Write(string sPathName);
    }
}
