/*
 * Holds the optics name and attribute text from a RAS header and moves them between these
 * properties and a sorted string dictionary. Import consumes its two keys from the dictionary,
 * export writes them back under the same names, and Copy merges another instance into this one.
 * All three leave a property unchanged when the incoming value is null.
 */
using System.Collections.Generic;
using System.Linq;
using Zaltavio.Infrastructure.IO;

namespace Zaltavio.Infrastructure.RasxLib
{
    /// <summary>
    /// 光学系情報
    /// </summary>
    public class Optics
    {
        /// <summary>
        /// 光学素子名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 光学素子の属性・プロファイル
        /// </summary>
        public string Attribute { get; set; }

        /// <summary>
        /// Import from SerializableSortedDictionary&lt;string, string&gt; for RAS data
        /// </summary>
        /// <param name="header"></param>
        /// <remarks>
        /// Parameters used in the dictionary will be deleted after the info import is complete.
        /// </remarks>
        internal void ImportRasDataHeader(SerializableSortedDictionary<string, string> header)         
        {             
            // A key that is present but holds null is still removed from the header, but it does
            // not overwrite Name. The check keeps string.Copy, which throws on null, from being
            // called.
            if (header.ContainsKey("*MEAS_COND_OPT_NAME"))             
            {                 
                if (header["*MEAS_COND_OPT_NAME"] != null)                 
                {                     
                    this.Name = string.Copy(header["*MEAS_COND_OPT_NAME"]);                 
                }                 
                header.Remove("*MEAS_COND_OPT_NAME");             
            }             
            // Attribute is handled the same way: the key is always consumed, and it is assigned
            // only when its value is non-null.
            if (header.ContainsKey("*MEAS_COND_OPT_ATTR"))             
            {                 
                if (header["*MEAS_COND_OPT_ATTR"] != null)                 
                {                     
                    this.Attribute = string.Copy(header["*MEAS_COND_OPT_ATTR"]);                 
                }                 
                header.Remove("*MEAS_COND_OPT_ATTR");             
            }         
        }

        /// <summary>
        /// Export to SerializableSortedDictionary&lt;string, string&gt; for RAS data
        /// </summary>
        /// <param name="header"></param>        
        internal void ExportRasDataHeader(SerializableSortedDictionary<string, string> header)         
        {             
            // Only non-null properties are written. A write replaces any existing entry under that
            // key, while a null property leaves the dictionary's entry untouched.
            if (this.Name != null)
            {                 
                header["*MEAS_COND_OPT_NAME"] = string.Copy(this.Name);             
            }             
            if (this.Attribute != null)
            {                 
                header["*MEAS_COND_OPT_ATTR"] = string.Copy(this.Attribute);             
            }         
        }

        /// <summary>
        /// 内容をコピーする
        /// </summary>
        /// <param name="optics">コピー元</param>
        public void Copy(Optics optics)         
        {             
            // A null source is ignored.
            if (optics == null)
            {                 
                return;             
            }             
            // Null fields in the source keep this object's values, so copying an Optics that has
            // only a Name leaves Attribute as it was.
            if (optics.Name != null)
            {                 
                this.Name = string.Copy(optics.Name);             
            }             
            if (optics.Attribute != null)             
            {                 
                this.Attribute = string.Copy(optics.Attribute);             
            }         
        }
    }
}
