using System;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Linq;

namespace Zaltavio.SignatureLib
{
    /// <summary>
    /// Signs an XML file with an XML signature.
    /// </summary>
    public class SignXml
    {
        // Key container name for private/public key value.
        private const string containerName = "45DCBE3A-78A7-4BB3-8353-D58873E10D27";

        // elements and attribute names
        private const string signatureElementName = "Signature";
        /// <summary>
        /// Id value of the first signature. Later signatures carry this value plus their index,
        /// e.g. "Signature2" for index 2, as GetSignatureElementForSignIndex and
        /// GetLatestSignatureNode expect.
        /// </summary>
        private const string signatureIdValue = "Signature";

        // List of Signature nodes
        private List<XmlNode> signatureNodes;

        /// <summary>
        /// Generates and returns a RSA cryptographic service provider.
        /// </summary>
        public static RSA RsaKey
        {
            get
            { 
                // Every read returns a new provider bound to the same named container, so all
                // instances share one persisted key pair, which is created on first use. The
                // caller owns the returned instance and must dispose it.
                RSACryptoServiceProvider rsaKey =
                    new RSACryptoServiceProvider(
                    new CspParameters
                    { KeyContainerName = SignXml.containerName }
                );

                return rsaKey;
            }
        }

        /// <summary>
        /// Signs an XML file and saves the signed XML document to a file.
        /// </summary>
        /// <param name="xmlFilename">File name of the XML document to sign.</param>
        /// <param name="signedXmlFilename">File name of the resulting signed XML document.</param>
        /// <param name="key">Public/private key value to be used to sign the XML document.</param>
        /// <returns> If the XML document is successfully signed with the XML signature, returns true.
        /// Otherwise, returns false.</returns>
        public static bool SignToXmlFile(string xmlFilename, string signedXmlFilename, AsymmetricAlgorithm key)
        {
            if (xmlFilename == null) { return false; }
            if (signedXmlFilename == null) { return false; }
            if (key == null) { return false; }

            try
            {
                // PreserveWhitespace must match between signing and verifying, because the digest
                // covers whitespace text nodes and a reformatted document no longer verifies. A
                // null resolver keeps DTDs and external entities from being fetched while loading.
                XmlDocument doc = new XmlDocument
                {
                    PreserveWhitespace = true,
                    XmlResolver = null
                };
                doc.Load(xmlFilename);

                // An AsymmetricAlgorithm that is not RSA throws inside SignToXmlDoc, and that
                // failure is reported here as false.
                SignToXmlDoc(doc, key);

                doc.Save(signedXmlFilename);
            }
            catch (Exception ex)
            {
                // Any load, signing or save failure, including a bad path, is written to the
                // console and mapped to false. Nothing is rethrown.
                Console.WriteLine(ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Signs an XML file and saves the signed XML document to a file.
        /// </summary>
        /// <param name="xmlFilename">File name of the XML document to sign.</param>
        /// <param name="signedXmlFilename">File name of the resulting signed XML document.</param>
        /// <param name="certificate">Certificate whose private key is used to sign the XML document.</param>
        /// <returns> If the XML document is successfully signed with the XML signature, returns true.
        /// Otherwise, returns false.</returns>
        public static bool SignToXmlFile(string xmlFilename, string signedXmlFilename, X509Certificate2 certificate)
        {
            if (xmlFilename == null) { return false; }
            if (signedXmlFilename == null) { return false; }
            if (certificate == null) { return false; }

            try
            {
                XmlDocument doc = new XmlDocument
                {
                    PreserveWhitespace = true,
                    XmlResolver = null
                };
                doc.Load(xmlFilename);

                // False here means the certificate has no private key, and in that case the output
                // file is not written.
                if (!SignToXmlDoc(doc, certificate)) { return false; }

                doc.Save(signedXmlFilename);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Signs an XML document with the XML signature. Uses an RSA crytographic
        /// service provider as the signing key.
        /// </summary>
        /// <param name="xmlDoc">XmlDocument to sign.</param>
        /// <returns>Returns true if the document is signed successfully, false otherwise.</returns>
        public static bool SignToXmlDoc(XmlDocument xmlDoc)
        {
            // The container key is disposed after signing. The next RsaKey read opens the same
            // persisted key again.
            using (RSA key = RsaKey)
            {
                return SignToXmlDoc(xmlDoc, key);
            }
        }

        /// <summary>
        /// Signs an XML document with the XML signature. Uses the passed RSA key
        /// as the signing key.
        /// </summary>
        /// <param name="xmlDoc">XmlDocument to sign.</param>
        /// <param name="key">AsymmetricAlgorithm value to sign with.</param>
        /// <returns>Returns true if the document is signed successfully, false otherwise.</returns>
        public static bool SignToXmlDoc(XmlDocument xmlDoc, AsymmetricAlgorithm key)
        {
            if (xmlDoc == null) { return false; }
            if (key == null) { return false; }

            // Use an RSA cryptographic service provider as our signing key.
            KeyInfo keyInfo = new KeyInfo();
            // The cast requires an RSA key, and any other algorithm throws InvalidCastException.
            // The public key is embedded in the signature, but VerifyXmlDoc ignores it and checks
            // such signatures against the container key.
            keyInfo.AddClause(new RSAKeyValue((RSA)key));

            SignToXml(xmlDoc, key, keyInfo);

            return true;
        }

        /// <summary>
        /// Signs an XML document with the XML signature. Uses a certificate
        /// as the signing key.
        /// </summary>
        /// <param name="xmlDoc">XmlDocument to sign.</param>
        /// <param name="certificate">X509Certificate2 certificate.</param>
        /// <returns>Returns true if the document is signed successfully, false otherwise.</returns>
        public static bool SignToXmlDoc(XmlDocument xmlDoc, X509Certificate2 certificate)
        {
            if (xmlDoc == null) { return false; }
            if (certificate == null) { return false; }
            // Without a private key there is nothing to sign with, so the method returns false
            // before the document is touched.
            if (!certificate.HasPrivateKey) { return false; }

            // Add certificate to key info.
            KeyInfo keyInfo = new KeyInfo();
            // The certificate travels inside the signature so that VerifyXmlDoc can validate it
            // and use its public key.
            keyInfo.AddClause(new KeyInfoX509Data(certificate));

            SignToXml(xmlDoc, certificate.PrivateKey, keyInfo);

            return true;
        }

        /// <summary>
        /// Signs an XML document with the XML signature. Appends the signature element
        /// to the end of the document element.
        /// </summary>
        /// <param name="xmlDoc">XmlDocument to sign.</param>
        /// <param name="key">AsymmetricAlgorithm value to sign with.</param>
        /// <param name="keyInfo">The KeyInfo object to use.</param>
        private static void SignToXml(XmlDocument xmlDoc, AsymmetricAlgorithm key, KeyInfo keyInfo)
        {
            // Null inputs leave the document unchanged and raise no error.
            if (xmlDoc == null) { return; }
            if (key == null) { return; }

            // Create a SignedXml object.
            SignedXml signedXml = new SignedXml(xmlDoc);

            // Load the key.
            signedXml.SigningKey = key;

            // Create a reference to be signed.
            Reference reference = new Reference();
            // An empty Uri references the whole containing document.
            reference.Uri = "";

            // Add an enveloped transformation to the reference.
            XmlDsigEnvelopedSignatureTransform env =
                new XmlDsigEnvelopedSignatureTransform();
            // The enveloped transform drops only the Signature element being checked from the
            // digest. Without it, appending the signature as the last child of the root would
            // change the signed content. Signatures already present stay in the digest, so each
            // new signature covers all earlier ones.
            reference.AddTransform(env);

            // Add the reference to the SignedXml object.
            signedXml.AddReference(reference);

            if (keyInfo != null)
            {
                // Add the KeyInfo object to the SignedXml object.
                signedXml.KeyInfo = keyInfo;
            }

            // Compute the signature.
            signedXml.ComputeSignature();

            // Get the XML representation.
            XmlElement xmlDigitalSignature = signedXml.GetXml();

            // Append the element to the XML document.
            xmlDoc.DocumentElement.AppendChild(xmlDoc.ImportNode(xmlDigitalSignature, true));
        }

        /// <summary>
        /// Verifies the signature of an XML file.
        /// </summary>
        /// <param name="xmlFilename">The name of the file containing the signed XML document.</param>
        /// <returns> If the document was successfully verified, returns true.
        /// Otherwise, false.</returns>
        public static bool VerifyXmlFile(string xmlFilename)
        {
            // Create a new XML document.
            try
            {
                XmlDocument xmlDocument = new XmlDocument
                {
                    PreserveWhitespace = true,
                    XmlResolver = null
                };

                // The load settings here must match the ones used when signing, or the digests
                // will not match.
                xmlDocument.Load(xmlFilename);

                return VerifyXmlDoc(xmlDocument);
            }
            catch (Exception ex)
            {
                // Every exception ends as false, including the CryptographicException thrown when
                // the document has no signature.
                Console.WriteLine(ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Verify the signature of an XML document.
        /// </summary>
        /// <param name="xmlDoc">The XML document with which to verify.</param>
        /// <returns> Returns true if the signature verified successfully, false otherwise.</returns>
        public static bool VerifyXmlDoc(XmlDocument xmlDoc)
        {
            // A null document throws here, unlike the signing methods, which return false.
            if (xmlDoc == null) { throw new ArgumentException("xmlDoc"); }

            // Check arguments.
            if (xmlDoc.GetElementsByTagName(SignXml.signatureElementName).Count <= 0)
            {
                // This search covers the whole tree, but verification below only looks at direct
                // children of the root. A document whose only Signature elements are nested passes
                // this check and then returns false.
                throw new CryptographicException("Verification failed: No <Signature> node was found in the document.");
            }

            // Set default return value.
            bool result = false;

            // Copy of source doc whose signature nodes will be removed one at a time
            XmlDocument workingDoc = (XmlDocument)xmlDoc.Clone();
            workingDoc.PreserveWhitespace = true;
            XmlElement documentElement = workingDoc.DocumentElement;

            // Get a list of signature nodes, last node first
            List<XmlNode> signatureNodes = GetSignatureNodes(documentElement);
            // Signatures are appended in order, so each later one was computed over a document
            // that already held the earlier ones. Checking the newest first and removing it once
            // it passes restores the document as it was when the previous signature was made. For
            // example, with A then B appended, B is checked with A present, then A is checked
            // alone.
            signatureNodes.Reverse();

            foreach (var signatureNode in signatureNodes)
            {
                // Load the signature node.
                var signedXml = new SignedXml(documentElement);
                // The SignedXml works on the live working copy, so it sees the nodes removed in
                // earlier passes.
                signedXml.LoadXml((XmlElement)signatureNode);

                // Check the signature against a trusted key, never the key it carries: a certificate
                // must chain to a trusted root, any other signature must be made with the container's key.
                KeyInfoX509Data x509Data = signedXml.KeyInfo.OfType<KeyInfoX509Data>().FirstOrDefault();
                if (x509Data != null && x509Data.Certificates != null && x509Data.Certificates.Count > 0)
                {
                    // Only the first certificate of the first X509Data clause is used.
                    result = signedXml.CheckSignature((X509Certificate2)x509Data.Certificates[0], false);
                }
                else
                {
                    using (RSA key = RsaKey)
                    {
                        result = signedXml.CheckSignature(key);
                    }
                }

                if (!result) {
                    // no need to go on checking other signature nodes. 
                    break;
                }

                // remove next signature node...
                documentElement.RemoveChild(signatureNode);
            }

            // The result holds the outcome of the last check made, so true means every signature
            // passed.
            return result;
        }

        /// <summary>
        /// Signs an XML document with the XML signature.
        /// </summary>
        /// <param name="xmlDoc">The XmlDocument of the report to sign.</param>
        /// <param name="fileList">List of string filepaths.</param>
        /// <param name="key">AsymmetricAlgorithm value to sign with.</param>
        /// <param name="keyInfo">The KeyInfo object to use.</param>
        public static void SignToXmlDoc(XmlDocument xmlDoc, List<string> fileList, AsymmetricAlgorithm key, KeyInfo keyInfo)
        {
            // Create a SignedXml object.
            SignedXml signedXml = new SignedXml(xmlDoc);

            // Load the key.
            signedXml.SigningKey = key;

            // Create a reference to be signed.
            Reference reference = new Reference();

            // Add an enveloped transformation to the reference.
            XmlDsigEnvelopedSignatureTransform env =
                new XmlDsigEnvelopedSignatureTransform();
            reference.AddTransform(env);

            // This method does no null checks. A null document, or a document with no root
            // element, throws.
            reference.Uri = "";

            // Add the reference to the SignedXml object.
            signedXml.AddReference(reference);

            if (keyInfo != null)
            {
                // Add the KeyInfo object to the SignedXml object.
                signedXml.KeyInfo = keyInfo;
            }

            // Compute the signature.
            signedXml.ComputeSignature();

            // Get the XML representation.
            XmlElement xmlDigitalSignature = signedXml.GetXml();

            // Append the element to the XML document.
            xmlDoc.DocumentElement.AppendChild(xmlDoc.ImportNode(xmlDigitalSignature, true));
        }

        /// <summary>
        /// Removes the signatures with the Id "Signature" from the XML document and saves the XML to the specified path.
        /// </summary>
        /// <param name="xmlFile">Path to the source of the XML document.</param>
        /// <param name="xmlFileWithoutSign">Path to save the stripped out XML document.</param>
        public static void ClearSignatures(string xmlFile, string xmlFileWithoutSign)
        {
            // These are the same load settings as for signing, so everything outside the removed
            // nodes keeps its exact whitespace.
            XmlDocument doc = new XmlDocument
            {
                PreserveWhitespace = true,
                XmlResolver = null
            };
            doc.Load(xmlFile);

            SignXml.ClearSignatures(doc);

            doc.Save(xmlFileWithoutSign);
        }

        /// <summary>
        /// Removes the signatures with the Id "Signature" from the XML document.
        /// </summary>
        /// <param name="xmlDoc">XmlDocument.</param>
        public static void ClearSignatures(XmlDocument xmlDoc)
        {
            XmlElement rootNode = xmlDoc.DocumentElement;

            // Get a list of the signature nodes.
            List<XmlNode> signatureNodes = GetSignatureNodes(rootNode);

            // Remove them from the document.
            foreach (var n in signatureNodes)
            {
                // Only a direct child whose Id is exactly "Signature", the first signature, is
                // removed. Numbered ones such as "Signature1", and signatures without an Id, stay
                // in place.
                if ((n is XmlElement) && ((n as XmlElement).GetAttribute("Id") == SignXml.signatureIdValue))
                {
                    // Removing nodes during the loop works because GetSignatureNodes returned a
                    // separate list.
                    rootNode.RemoveChild(n);
                }
            }
        }

        /// <summary>
        /// Returns a list of signature nodes from an XML file.
        /// </summary>
        /// <param name="xmlFile">Path to the source of the XML document.</param>
        /// 
        /// <returns>List of XmlNode signature nodes.</returns>
        public static List<XmlNode> GetSignatureNodes(string xmlFile)
        {
            XmlDocument doc = new XmlDocument
            {
                PreserveWhitespace = true,
                XmlResolver = null
            };
            doc.Load(xmlFile);

            return SignXml.GetSignatureNodes(doc);
        }

        /// <summary>
        /// Returns a list of signature nodes from an XmlDocument.
        /// </summary>
        /// <param name="xmlDoc">XmlDocument.</param>
        /// 
        /// <returns>List of XmlNode signature nodes.</returns>
        public static List<XmlNode> GetSignatureNodes(XmlDocument xmlDoc)
        {
            XmlElement rootNode = xmlDoc.DocumentElement;
            // Only direct children of the root whose qualified name is exactly "Signature" are
            // returned, so a prefixed or nested signature is not found. The result is a new list,
            // so callers may remove the nodes while iterating it. A document without a root
            // element throws.
            return GetSignatureNodes(rootNode);
        }

        /// <summary>
        /// Returns a list of signature nodes from an XmlElement node.
        /// </summary>
        /// <param name="rootNode">XmlElement.</param>
        /// 
        /// <returns>List of XmlNode signature nodes.</returns>
        public static List<XmlNode> GetSignatureNodes(XmlElement rootNode)
        {
            // Get a list of the child signature nodes.
            return rootNode.ChildNodes
                .Cast<XmlNode>()
                .Where(nd => nd.Name == SignXml.signatureElementName)
                .ToList();
        }

        /// <summary>
        /// Adds the list of signature nodes to the specified XML file.
        /// </summary>
        /// <param name="signatureNodes">List of XmlNode signature nodes.</param>
        /// <param name="xmlFile">Path to the file to add the signature nodes.</param>
        /// <param name="xmlFileWithSign">Path to save the XML file with signatures.</param>
        public static void AddSignatureNodes(List<XmlNode> signatureNodes, string xmlFile, string xmlFileWithSign)
        {
            XmlDocument doc = new XmlDocument();

            doc.PreserveWhitespace = true;
            doc.XmlResolver = null;
            doc.Load(xmlFile);

            AddSignatureNodes(signatureNodes, doc);

            doc.Save(xmlFileWithSign);
        }

        /// <summary>
        /// Adds the list of signature nodes to the specified XmlDocument node.
        /// </summary>
        /// <param name="signatureNodes">List of XmlNode signature nodes.</param>
        /// <param name="xmlDoc">XmlDocument to which to add the signature nodes.</param>
        public static void AddSignatureNodes(List<XmlNode> signatureNodes, XmlDocument xmlDoc)
        {
            // ImportNode makes deep copies owned by xmlDoc, so nodes from another document can be
            // appended. List order is kept, which verification relies on because the last child is
            // checked first.
            foreach (var x in signatureNodes)
                xmlDoc.DocumentElement.AppendChild(xmlDoc.ImportNode(x, true));
        }

        /// <summary>
        /// List of the signature nodes within the XML file.
        /// </summary>
        public List<XmlNode> SignatureNodes
        {
            get {
                // The getter never returns null. Assigning null only leads to a new empty list on
                // the next read.
                if (signatureNodes == null) {
                    signatureNodes = new List<XmlNode>();
                }

                return this.signatureNodes;
            }
            set {
                this.signatureNodes = value;
            }
        }

        /// <summary>
        /// Saves the signature nodes from an XmlDocument into SignatureNodes.
        /// </summary>
        public void SaveSignatureNodes(XmlDocument xmlDoc)
        {
            if (SignatureNodes != null) {
                // Clear empties the list object itself, so a list that a caller assigned or
                // obtained from the getter is emptied too.
                SignatureNodes.Clear();
            }

            SignatureNodes = SignXml.GetSignatureNodes(xmlDoc);

            foreach (var n in SignatureNodes) {
                // xmlDoc is left unsigned in place. The stored nodes still belong to xmlDoc but
                // have no parent until they are added back.
                xmlDoc.DocumentElement.RemoveChild(n);
            }
        }

        /// <summary>
        /// Checks the signatures of an XmlDocument file, making sure 
        /// that the signatures are saved.
        /// </summary>
        /// <param name="xmlDoc">XmlDocument to validate signatures for.</param>
        /// 
        /// <returns>Returns true if the signatures are valid, false otherwise.</returns>
        public bool CheckXmlDoc(XmlDocument xmlDoc)
        {
            // With no saved signatures there is nothing to check, and the document counts as
            // valid.
            if (SignatureNodes != null && SignatureNodes.Count >= 1)
            {
                // xmlDoc is changed in place before verifying. Nodes with Id "Signature" are
                // removed and the saved ones are appended as the last children. VerifyXmlDoc may
                // throw instead of returning false.
                SignXml.ClearSignatures(xmlDoc);
                SignXml.AddSignatureNodes(SignatureNodes, xmlDoc);

                return SignXml.VerifyXmlDoc(xmlDoc);
            }

            return true;
        }

        /// <summary>
        /// Checks whether the saved XML signatures contain a Signature node
        /// for a certificate, or a RSA key.
        /// </summary>
        /// <returns>Returns true if the Signatures node contains a child Signature node
        /// for a certificate, false otherwise.</returns>
        public bool HasSignatureNodesForCertificate()
        {
            if (SignatureNodes == null) {
                return false;
            }

            foreach (var sig in SignatureNodes) {
                // Non-element nodes become null here and count as not found.
                if (FindX509CertificateKeyValue(sig as XmlElement)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes a list of passed signature nodes that were created with an RSA key.
        /// </summary>
        /// <param name="signatureNodes">List of XmlNode signature nodes.</param>
        private void RemoveSignatureNodesForRsaKey(List<XmlNode> signatureNodes)
        {
            // Remove the RSA key, if it is found.
            foreach (var sig in new List<XmlNode>(signatureNodes))
            {
                // Iterating a copy lets matches be removed from the passed list without breaking
                // the enumeration.
                if (FindRsaKeyValue(sig as XmlElement)) {
                    signatureNodes.Remove(sig);
                }
            }
        }

        /// <summary>
        /// Looks for the RSAKeyValue in the key info of a passed XML signature element.
        /// </summary>
        /// <param name="signatureNode">XmlElement Signature element.</param>
        /// 
        /// <returns>True if the element has a RSAKeyValue value, false otherwise.</returns>
        private bool FindRsaKeyValue(XmlElement signatureNode)
        {
            return FindKeyInfo(signatureNode, "RSAKeyValue");
        }

        /// <summary>
        /// Looks for the X509Certificate in the key info of a passed XML signature element.
        /// </summary>
        /// <param name="signatureNode">XmlElement Signature element.</param>
        /// 
        /// <returns>True if the element has a X509Certificate value, false otherwise.</returns>
        private bool FindX509CertificateKeyValue(XmlElement signatureNode)
        {
            return FindKeyInfo(signatureNode, "X509Certificate");
        }

        /// <summary>
        /// Looks for the specified key in the key info of a passed XML signature element.
        /// </summary>
        /// <param name="signatureNode">XmlElement Signature element.</param>
        /// <param name="keyType">Name of the key element to look for.</param>
        /// 
        /// <returns>True if the element has a KeyInfo key, false otherwise.</returns>
        private bool FindKeyInfo(XmlElement signatureNode, string keyType)
        {
            if (signatureNode == null)
            {
                return false;
            }

            foreach (var nd in 
                signatureNode.ChildNodes
                .Cast<XmlNode>()
                .Where(a => a.Name == "KeyInfo")
                .ToList())
            {
                if (nd is XmlElement)
                {
                    // Only the first child of each KeyInfo and that child's first child are
                    // inspected, e.g. KeyInfo/KeyValue/RSAKeyValue or
                    // KeyInfo/X509Data/X509Certificate. A key clause in any other position is not
                    // found.
                    XmlNode nd1 = (nd as XmlElement).FirstChild;

                    if (nd1 != null && nd1.FirstChild != null && nd1.FirstChild.Name == keyType)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Looks for the signature XmlElement of a passed sign "n" index.
        /// </summary>
        /// <param name="index">Index of the sign to get the XmlElement node for.</param>
        /// 
        /// <returns>XmlElement for the sign.</returns>
        private XmlElement GetSignatureElementForSignIndex(int index)
        {
            if (SignatureNodes == null) {
                return null;
            }

            // Index 0 maps to "Signature" and any other index n to "Signature" plus n, e.g. 3
            // gives "Signature3". The first node carrying that Id is returned, or null if none
            // does.
            string signatureId = SignXml.signatureIdValue + (index == 0 ? "" : index.ToString());

            // Get the Signature nodes.
            foreach (var sig in SignatureNodes)
            {
                // Get the Attributes of the Signature node.
                var attSignatures =
                    sig.Attributes
                    .Cast<XmlNode>()
                    .Where(a => a.Name == "Id")
                    .Where(a => a.Value == signatureId)
                    .ToList();

                if (attSignatures.Count > 0) {
                    return sig as XmlElement;
                }
            }

            return null;
        }

        /// <summary>
        /// Searches for the latest Signature node.
        /// </summary>
        /// <param name="rootNode">XmlElement holding the signature nodes.</param>
        /// <returns>The latest signature node, or null if none is found.</returns>
        public static XmlNode GetLatestSignatureNode(XmlElement rootNode)
        {
            // Check for the latest signature...
            List<XmlNode> sigNodes = GetSignatureNodes(rootNode);

            if (sigNodes.Count <= 0) {
                // Nothing to do.
                return null;
            }

            // With n signature nodes, the newest is expected to carry index n - 1. For example,
            // three nodes give "Signature2" and a single node gives "Signature". If the Ids were
            // not numbered consecutively from the first, nothing matches and null is returned.
            string signatureId = SignXml.signatureIdValue + (sigNodes.Count == 1 ? "" : (sigNodes.Count - 1).ToString());

            // The latest XmlNode is "Signature".
            foreach (var sigNode in sigNodes)
            {
                var attSignatures =
                    sigNode.Attributes
                    .Cast<XmlNode>()
                    .Where(a => a.Name == "Id")
                    .Where(a => a.Value == signatureId)
                    .ToList();

                if (attSignatures.Count == 1) {
                    return sigNode;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes the most recent signature from the document.
        /// </summary>
        /// <param name="xmlDoc"></param>
        public static void ClearLatestSignatureNode(XmlDocument xmlDoc)
        {
            XmlNode sigNode = GetLatestSignatureNode(xmlDoc.DocumentElement);
            // If no node carries the expected Id, the document is left unchanged.
            if (sigNode == null) {
                return;
            }
            xmlDoc.DocumentElement.RemoveChild(sigNode);
        }
    }
}
