/*
 * Tests of SignXml. It signs an in-memory document with a key container and verifies it, signs a
 * file with a certificate that verifies only once it is in the current user's root store, and uses
 * helpers that list, save, restore and remove signature elements. Each test builds its documents
 * fresh from the same small report.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Xunit;
using Zaltavio.SignatureLib;

namespace Zaltavio.Infrastructure.RasxLib.Tests
{
    public class SignXmlTests : TempFolder
    {
        private static XmlDocument MakeDocument()
        {
            XmlDocument doc = new XmlDocument() { PreserveWhitespace = true };
            doc.LoadXml("<Report><Sample>Si</Sample><Result>3.1356</Result></Report>");
            return doc;
        }

        private static string IdOf(XmlNode signature)
        {
            return ((XmlElement)signature).GetAttribute("Id");
        }

        [Fact]
        public void ContainerKeySignatureVerifiesUntilTheDocumentChanges()
        {
            XmlDocument doc = MakeDocument();
            // With no key given, SignToXmlDoc signs with its default key, and verification
            // succeeds right away.
            Assert.True(SignXml.SignToXmlDoc(doc));
            Assert.True(SignXml.VerifyXmlDoc(doc));

            // Changing one value after signing makes verification return false.
            doc.SelectSingleNode("/Report/Result").InnerText = "3.2";
            Assert.False(SignXml.VerifyXmlDoc(doc));

            // On a document with no signature at all, VerifyXmlDoc throws CryptographicException
            // rather than returning false.
            Assert.Throws<CryptographicException>(() => SignXml.VerifyXmlDoc(MakeDocument()));

            XmlDocument forged = MakeDocument();
            // A signature made with a newly generated RSA key fails, so VerifyXmlDoc does not
            // accept every well-formed signature.
            SignXml.SignToXmlDoc(forged, new RSACryptoServiceProvider());
            Assert.False(SignXml.VerifyXmlDoc(forged));
        }

        // Data/signer.pfx: a self-signed RSA 2048 certificate with its key, password "test", made once with
        // openssl req -x509 and openssl pkcs12 -export -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1 (what Mono reads).
        [Fact]
        public void CertificateSignedFileVerifiesOnceItsCertificateIsTrusted()
        {
            string source = Path.Combine(folder, "report.xml");
            string signed = Path.Combine(folder, "signed.xml");
            MakeDocument().Save(source);
            X509Certificate2 certificate = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "signer.pfx"), "test");
            // Built from the raw certificate bytes, so it carries the public part without the
            // private key.
            X509Certificate2 publicOnly = new X509Certificate2(certificate.RawData);

            // Signing with a certificate that has no private key returns false and creates no
            // output file.
            Assert.False(SignXml.SignToXmlFile(source, Path.Combine(folder, "unsigned.xml"), publicOnly));
            Assert.False(File.Exists(Path.Combine(folder, "unsigned.xml")));

            Assert.True(SignXml.SignToXmlFile(source, signed, certificate));
            // A correctly signed file still fails to verify while its self-signed certificate is
            // not trusted.
            Assert.False(SignXml.VerifyXmlFile(signed));
            // Adds the certificate to the current user's root store. The finally block removes it
            // again, even when the assert fails.
            X509Store store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(publicOnly);
            try
            {
                Assert.True(SignXml.VerifyXmlFile(signed));
            }
            finally
            {
                store.Remove(publicOnly);
                store.Close();
            }
        }

        [Fact]
        public void SignatureNodeHelpersFindClearAndRestoreSignatures()
        {
            XmlDocument doc = MakeDocument();
            // The first signature is appended as the document element's last child and given an Id
            // so the two can be told apart.
            SignXml.SignToXmlDoc(doc);
            ((XmlElement)doc.DocumentElement.LastChild).SetAttribute("Id", "Signature");
            // The second signature also covers the first, because the first is now part of the
            // document.
            SignXml.SignToXmlDoc(doc);
            ((XmlElement)doc.DocumentElement.LastChild).SetAttribute("Id", "Signature1");

            Assert.Equal(2, SignXml.GetSignatureNodes(doc).Count);
            // GetLatestSignatureNode picks the signature added last.
            Assert.Equal("Signature1", IdOf(SignXml.GetLatestSignatureNode(doc.DocumentElement)));

            SignXml signXml = new SignXml();
            // SaveSignatureNodes takes the signatures out of the document and keeps them in this
            // instance. CheckXmlDoc returns true and puts both back.
            signXml.SaveSignatureNodes(doc);
            Assert.Empty(SignXml.GetSignatureNodes(doc));
            Assert.True(signXml.CheckXmlDoc(doc));
            Assert.Equal(2, SignXml.GetSignatureNodes(doc).Count);

            // Clearing the latest leaves only the first, and ClearSignatures removes the rest.
            SignXml.ClearLatestSignatureNode(doc);
            Assert.Equal("Signature", IdOf(Assert.Single(SignXml.GetSignatureNodes(doc))));
            SignXml.ClearSignatures(doc);
            Assert.Empty(SignXml.GetSignatureNodes(doc));
        }
    }
}
