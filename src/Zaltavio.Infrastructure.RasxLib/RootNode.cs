using System.Collections.Generic;
using Zaltavio.Infrastructure.IO;

namespace Zaltavio.Infrastructure.RasxLib
{
    /// <summary>
    /// Contents of a RASX file: its nodes in Data0, Data1... order.
    /// </summary>
    public class RootNode
    {
        /// <summary>
        /// Nodes of the file; node i is kept in the folder Data{i}.
        /// </summary>
        public List<Node> ChildNodes { get; private set; }

        /// <summary>
        /// Whether the file kept the hashes of its contents.
        /// </summary>
        public bool IsHashAvalable { get; set; }

        /// <summary>
        /// Whether every hash the file kept matches its content.
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public RootNode()
        {
            // Never null; callers add nodes straight to this list.
            ChildNodes = new List<Node>();
        }

        /// <summary>
        /// Makes a ProfileNode of each profile, then an ImageNode of each image.
        /// </summary>
        /// <param name="dataList">Measured profiles.</param>
        /// <param name="imagesList">Detector images.</param>
        /// <returns>The root of the nodes, or null when both lists are empty.</returns>
        public static RootNode CreateRasx(List<RIData> dataList, List<RISerializableImage> imagesList)
        {
            // Neither list may be null. Both empty gives null, not an empty root.
            if (dataList.Count == 0 && imagesList.Count == 0)
            {
                return null;
            }

            RootNode root = new RootNode();
            // Profiles come first and take the lower Data indices. Two profiles and one image
            // become Data0, Data1 and Data2, with the image last.
            foreach (RIData data in dataList)
            {
                ProfileNode profileNode = new ProfileNode();
                profileNode.ImportRasData(data);
                root.ChildNodes.Add(profileNode);
            }
            foreach (RISerializableImage image in imagesList)
            {
                ImageNode imageNode = new ImageNode();
                imageNode.ImportRISerializableImage(image);
                root.ChildNodes.Add(imageNode);
            }
            return root;
        }
    }
}
