using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Zaltavio.Infrastructure.IO
{
    /// <summary>
    /// Dictionary that XmlSerializer writes as one Pair element per entry,
    /// each with a Key and a Value child.
    /// </summary>
    /// <typeparam name="TKey">Type of the keys.</typeparam>
    /// <typeparam name="TValue">Type of the values.</typeparam>
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        /// <summary>
        /// Makes the contents a copy of another dictionary's.
        /// </summary>
        /// <param name="other">Dictionary to be copied.</param>
        public void Copy(IDictionary<TKey, TValue> other)
        {
            // The target is cleared first, so copying from null leaves it empty.
            PairXml.Copy(this, other);
        }

        /// <summary>
        /// No schema is provided.
        /// </summary>
        public XmlSchema GetSchema()
        {
            // IXmlSerializable expects null here.
            return null;
        }

        /// <summary>
        /// Reads the Pair elements and leaves the reader after this element's end.
        /// </summary>
        /// <param name="reader">Reader positioned on this element.</param>
        public void ReadXml(XmlReader reader)
        {
            PairXml.Read(reader, this);
        }

        /// <summary>
        /// Writes one Pair element per entry.
        /// </summary>
        /// <param name="writer">Writer positioned inside this element.</param>
        public void WriteXml(XmlWriter writer)
        {
            PairXml.Write(writer, this);
        }
    }

    /// <summary>
    /// The Pair/Key/Value format shared by the serializable dictionaries.
    /// </summary>
    internal static class PairXml
    {
        /// <summary>
        /// Replaces the contents of a dictionary with those of another.
        /// </summary>
        internal static void Copy<TKey, TValue>(IDictionary<TKey, TValue> dictionary, IDictionary<TKey, TValue> other)
        {
            // Clearing before the loop means passing the same dictionary as both arguments leaves
            // it empty.
            dictionary.Clear();
            if (other != null)
            {
                foreach (KeyValuePair<TKey, TValue> pair in other)
                {
                    dictionary[pair.Key] = pair.Value;
                }
            }
        }

        /// <summary>
        /// Reads the Pair elements of the element the reader is on, and moves past its end.
        /// </summary>
        internal static void Read<TKey, TValue>(XmlReader reader, IDictionary<TKey, TValue> dictionary)
        {
            reader.MoveToContent();
            // IsEmptyElement must be read before ReadStartElement moves past the start tag. A
            // self-closing element has no end tag, so ReadEndElement below would fail.
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmpty)
            {
                return;
            }
            // The loop ends on this element's end tag. Any child other than Pair makes
            // ReadStartElement throw.
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                reader.ReadStartElement("Pair");
                reader.MoveToContent();
                // Key must come before Value inside each Pair, or the named reads throw.
                TKey key = (TKey)reader.ReadElementContentAs(typeof(TKey), null, "Key", string.Empty);
                reader.MoveToContent();
                TValue value = (TValue)reader.ReadElementContentAs(typeof(TValue), null, "Value", string.Empty);
                // The indexer is used, so a repeated Key keeps the last Value instead of throwing.
                dictionary[key] = value;
                reader.ReadEndElement();
            }
            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes one Pair element per entry.
        /// </summary>
        internal static void Write<TKey, TValue>(XmlWriter writer, IDictionary<TKey, TValue> dictionary)
        {
            // XmlSerializer has already written this element's start and end tags; only the
            // children are written here.
            foreach (KeyValuePair<TKey, TValue> pair in dictionary)
            {
                writer.WriteStartElement("Pair");
                writer.WriteStartElement("Key");
                writer.WriteValue(pair.Key);
                writer.WriteEndElement();
                writer.WriteStartElement("Value");
                // A null value gives an empty Value element. For string values it reads back as an
                // empty string, not null.
                if (pair.Value != null)
                {
                    writer.WriteValue(pair.Value);
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
