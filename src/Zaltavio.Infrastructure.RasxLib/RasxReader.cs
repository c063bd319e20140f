/*
 * Loads a RASX file into the base class's data list and into a separate image list, and writes
 * both back out. Open deserializes a root node, then turns each ProfileNode child into an RIData
 * and each ImageNode child into an RISerializableImage; children of any other kind are ignored.
 * Write rebuilds a root node from DataList and the images and saves it through the same
 * serializer. SkipProfileParse is copied onto the serializer, so it must be set before Open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zaltavio.Infrastructure.IO;

namespace Zaltavio.Infrastructure.RasxLib
{
    public class RasxReader : RIRasReader
    {
        private readonly List<RISerializableImage> imagesList = new List<RISerializableImage>();

        public List<RISerializableImage> ImagesList
        {
            get
            { 
                 return imagesList; 
            }
        }
        public bool SkipProfileParse { get; set; }
        public RasxReader()
        {
            SkipProfileParse = false;
        }
        public void AddImageData(RISerializableImage image)
        {
            imagesList.Add(image);
        }
        public int GetNumberOfImageData()
        {
            return imagesList.Count;
        }
        /// <summary>
        /// An index past the end returns null instead of throwing; a negative index still throws
        /// from the list indexer.
        /// </summary>
        public RISerializableImage GetImageData(int index)
        {
            if (index >= imagesList.Count)
            {
                return null;
            }
            return imagesList[index];
        }
        public void ClearImageData()
        {
            imagesList.Clear();
        }
        public void ClearAllData()
        {
            base.ClearData();
            ClearImageData();
        }

        /// <summary>
        /// Returns false on any exception, on a null root, or when the file yields no profiles and
        /// no images. FileName is set even when the read fails, but the existing data is cleared
        /// only after deserialization has succeeded.
        /// </summary>
        public override bool Open(string sPathName)
        {
            FileName = string.Copy(sPathName);
            RasxSerializer serializer = new RasxSerializer();
            serializer.SkipProfileParse = SkipProfileParse;

            RootNode rootNode = null;
            try
            {
                rootNode = serializer.ReadFromFile(sPathName);
            }
            catch
            {
                return false;
            }
            if (rootNode == null)
            {
                return false;
            }
            IsHashAvalable = rootNode.IsHashAvalable;
            IsValid = rootNode.IsValid;

            ClearAllData();
            foreach (var childNode in rootNode.ChildNodes)
            {
                var pNode = childNode as ProfileNode;
                if (pNode != null)
                {
                    RIData data = new RIData();
                    // ExportRasData fills the header and profile of the new RIData in place,
                    // including the raw profile text when parsing was skipped.
                    pNode.ExportRasData(ref data);
                    AddData(data);
                }
                else
                {
                    var iNode = childNode as ImageNode;
                    if (iNode != null)
                    {
                        var newRIImage = new RISerializableImage();
                        iNode.ExportRISerializableImage(newRIImage);
                        AddImageData(newRIImage);
                    }
                }
            }
            serializer = null;
            rootNode = null;

            // A file with no usable children counts as a failure, although the data has already
            // been cleared and the flags updated by this point.
            if (GetNumberOfData() == 0 && GetNumberOfImageData() == 0)
            {
                return false;
            }
            return true;
        }

        public override bool Write(string sPathName)
        {
            // If CreateRasx returns null, Write returns false without calling the serializer.
            RootNode node = RootNode.CreateRasx(DataList, imagesList);
            if (node == null)
            {
                return false;
            }

            RasxSerializer serializer = new RasxSerializer();
            bool ret = serializer.SaveToFile(sPathName, node);
            node = null;
            return ret;
        }
    }
}
