/*
 * Wraps an optional header dictionary for an image section. It moves that dictionary in and out by
 * building a new SerializableDictionary and filling it through that type's Copy, so this object
 * never holds the caller's dictionary instance itself.
 */
using System.Linq;
using Zaltavio.Infrastructure.IO;

namespace Zaltavio.Infrastructure.RasxLib
{
    /// <summary>
    /// 画像区間情報
    /// </summary>
    public class ImageInfo
    {
        /// <summary>
        /// DTREKヘッダ（DTREKプロジェクトの場合のみ）
        /// </summary>
        public SerializableDictionary<string, string> DTHeader { get; set; }

        /// <summary>
        /// A null source header sets DTHeader to null, so this is a replacement rather than a
        /// merge. A null imageInfo leaves everything untouched.
        /// </summary>
        internal void Copy(ImageInfo imageInfo)
        {
            if (imageInfo == null)
            {
                return;
            }

            if (imageInfo.DTHeader != null)
            {
                this.DTHeader = new SerializableDictionary<string, string>();
                this.DTHeader.Copy(imageInfo.DTHeader);
            }
            else
            {
                this.DTHeader = null;
            }
        }

        /// <summary>
        /// Import from Dtrek image header.
        /// </summary>
        /// <param name="dtHeader"></param>
        /// <returns></returns>
        internal bool ImportDtrekHeader(SerializableDictionary<string, string> dtHeader)
        {
            // Does the same as Copy but takes a bare dictionary. The result is true on every path,
            // including a null input, which clears DTHeader.
            if (dtHeader != null)
            {
                this.DTHeader = new SerializableDictionary<string, string>();
                this.DTHeader.Copy(dtHeader);
            }
            else
            {
                this.DTHeader = null;
            }

            return true;
        }

        /// <summary>
        /// Export to Dtrek image header.
        /// </summary>
        /// <param name="dtHeader"></param>
        internal void ExportDtrekHeader(SerializableDictionary<string, string> dtHeader)
        {
            if (this.DTHeader != null)
            {
                foreach (var key in this.DTHeader.Keys)
                {
                    // Entries are merged into the target: keys that DTHeader lacks stay as they
                    // were, and a null value is written as an empty string.
                    dtHeader[key] = this.DTHeader[key] != null ? string.Copy(this.DTHeader[key]) : string.Empty;
                }
            }
        }
    }
}
