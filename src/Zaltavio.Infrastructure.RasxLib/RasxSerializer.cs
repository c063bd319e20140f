using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Xml.Linq;
using Zaltavio.Infrastructure.IO;

namespace Zaltavio.Infrastructure.RasxLib
{
    /// <summary>
    /// Saves and reads RASX files: ZIP containers with a folder Data{i} per node
    /// and a root.xml that keeps the hashes of the nodes' files.
    /// </summary>
    public class RasxSerializer
    {
        private const string RootFileName = "root.xml";

        /// <summary>
        /// When true, profiles are kept as text and not parsed into points.
        /// </summary>
        public bool SkipProfileParse { get; set; }

        /// <summary>
        /// Saves the nodes and the hashes of their files to a new RASX file.
        /// </summary>
        /// <param name="path">Path of the file.</param>
        /// <param name="root">Nodes to be saved.</param>
        /// <returns>false when the file cannot be written.</returns>
        public bool SaveToFile(string path, RootNode root)
        {
            try
            {
                // FileMode.Create replaces any existing file at the path.
                using (FileStream fileStream = new FileStream(path, FileMode.Create))
                using (ZipArchive archive = new ZipArchive(fileStream, ZipArchiveMode.Create))
                {
                    // Node i must write under index i. ReadFromFile looks for Data0, Data1... in
                    // turn and stops at the first index with no known file.
                    for (int i = 0; i < root.ChildNodes.Count; i++)
                    {
                        root.ChildNodes[i].WriteData(archive, i);
                    }

                    // root.xml is written after every WriteData call, so each hash list is read
                    // only once its node's data is in the archive.
                    using (Stream stream = archive.CreateEntry(RootFileName).Open())
                    using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true }))
                    {
                        writer.WriteStartElement("RootNode");
                        for (int i = 0; i < root.ChildNodes.Count; i++)
                        {
                            // The element name must equal the Name that ReadFromFile gives node i,
                            // since CheckHashes pairs them by that name.
                            writer.WriteStartElement("Data" + i.ToString());
                            writer.WriteStartElement("ContentHashList");
                            root.ChildNodes[i].ContentHashList.WriteXml(writer);
                            writer.WriteEndElement();
                            writer.WriteEndElement();
                        }
                        writer.WriteEndElement();
                    }
                }
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the nodes of a RASX file and checks them against the hashes it kept.
        /// </summary>
        /// <param name="path">Path of the file.</param>
        /// <returns>The nodes, in Data0, Data1... order.</returns>
        public RootNode ReadFromFile(string path)
        {
            RootNode root = new RootNode();
            // Unlike SaveToFile, this catches nothing: a missing or unreadable file or a bad
            // archive throws.
            using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (ZipArchive archive = new ZipArchive(fileStream, ZipArchiveMode.Read))
            {
                // With files in Data0, Data1 and Data3, only the first two are read, because Data3
                // follows a gap.
                for (int i = 0; ; i++)
                {
                    Node node = CreateNode(archive, i);
                    if (node == null)
                    {
                        break;
                    }
                    node.Name = "Data" + i.ToString();
                    node.ReadData(archive, node.Name, i);
                    root.ChildNodes.Add(node);
                }

                ZipArchiveEntry rootEntry = archive.GetEntry(RootFileName);
                // A file without root.xml gives IsHashAvalable false and IsValid true.
                root.IsHashAvalable = rootEntry != null;
                root.IsValid = true;
                if (rootEntry != null)
                {
                    using (Stream stream = rootEntry.Open())
                    {
                        // Done after all nodes are read, because the check compares against each
                        // node's ContentHashList as ReadData left it.
                        root.IsValid = CheckHashes(XElement.Load(stream), root.ChildNodes);
                    }
                }
            }
            return root;
        }

        /// <summary>
        /// Makes the node that the files of the folder Data{index} belong to.
        /// </summary>
        /// <returns>The node, or null when the folder holds none.</returns>
        private Node CreateNode(ZipArchive archive, int index)
        {
            string folder = "Data" + index.ToString() + "/";
            // The first match wins, in this order. A folder holding both a profile and image info
            // is read as a ProfileNode. Entry names are matched exactly as written.
            if (archive.GetEntry(folder + "Profile" + index.ToString() + ".txt") != null)
            {
                return new ProfileNode() { SkipProfileParse = SkipProfileParse };
            }
            if (archive.GetEntry(folder + "SampleImageInfo" + index.ToString() + ".xml") != null)
            {
                return new SampleImageNode();
            }
            if (archive.GetEntry(folder + "MappingGeneralInfo" + index.ToString() + ".xml") != null)
            {
                return new MappingDataNode();
            }
            if (archive.GetEntry(folder + "MesurementConditions" + index.ToString() + ".xml") != null)
            {
                return new ImageNode();
            }
            return null;
        }

        /// <summary>
        /// Compares every hash that root.xml lists with the one its node computed while reading.
        /// </summary>
        /// <returns>Whether all of them are equal.</returns>
        private static bool CheckHashes(XElement rootElement, List<Node> nodes)
        {
            foreach (XElement nodeElement in rootElement.Elements())
            {
                // Elements pair with nodes by name. An element with no such node fails the check
                // if it lists any hash.
                Node node = nodes.Find(x => x.Name == nodeElement.Name.LocalName);
                XElement hashElement = nodeElement.Element("ContentHashList");
                // An element without ContentHashList is not checked.
                if (hashElement == null)
                {
                    continue;
                }

                SerializableDictionary<string, string> savedHashes = new SerializableDictionary<string, string>();
                using (XmlReader reader = hashElement.CreateReader())
                {
                    savedHashes.ReadXml(reader);
                }
                foreach (KeyValuePair<string, string> savedHash in savedHashes)
                {
                    string hash;
                    // Each listed hash must exist in the node and equal it exactly. Hashes that
                    // only the node has are not checked.
                    if (node == null || !node.ContentHashList.TryGetValue(savedHash.Key, out hash) || hash != savedHash.Value)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
