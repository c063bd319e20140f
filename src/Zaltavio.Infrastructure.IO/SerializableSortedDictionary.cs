using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Zaltavio.Infrastructure.IO
{
    /// <summary>
    /// Sorted dictionary that XmlSerializer writes as one Pair element per entry,
    /// each with a Key and a Value child.
    /// </summary>
    /// <typeparam name="TKey">Type of the keys.</typeparam>
    /// <typeparam name="TValue">Type of the values.</typeparam>
    public class SerializableSortedDictionary<TKey, TValue> : SortedDictionary<TKey, TValue>, IXmlSerializable
    {
        /// <summary>
        /// Makes the contents a copy of another dictionary's.
        /// </summary>
        /// <param name="other">Dictionary to be copied.</param>
        public void Copy(IDictionary<TKey, TValue> other)
        {
            // This shares PairXml with SerializableDictionary, so both types read and write the
            // same XML.
            PairXml.Copy(this, other);
        }

        /// <summary>
        /// No schema is provided.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the Pair elements and leaves the reader after this element's end.
        /// </summary>
        /// <param name="reader">Reader positioned on this element.</param>
        public void ReadXml(XmlReader reader)
        {
            // Entries read in any order end up sorted by key.
            PairXml.Read(reader, this);
        }

        /// <summary>
        /// Writes one Pair element per entry.
        /// </summary>
        /// <param name="writer">Writer positioned inside this element.</param>
        public void WriteXml(XmlWriter writer)
        {
            // Entries are written in the comparer's key order, so the same contents always give
            // the same XML.
            PairXml.Write(writer, this);
        }
    }
}
