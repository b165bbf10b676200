// Stand-in for PDFSignDll, the commercial PDF signing library that EvviVan drives, which can't be
// had here. It holds only the members that EvviVan calls, and hands the real work on to
// iTextSharp.LGPLv2.Core and BouncyCastle. The licence string is kept; it is neither checked nor
// does it grant anything.
using System;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.util;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.security;
using Org.BouncyCastle.Security;

namespace PDFSignDll
{
    public enum SignatureImageType
    {
        Background
    }

    public enum TextDirection
    {
        LeftToRight,
        RightToLeft
    }

    public class TimeStamping
    {
        /// <summary>
        /// The RFC 3161 time-stamp server asked for a token over the signature; none when null
        /// </summary>
        public Uri ServerURL { get; set; }
    }

    public class PDFSign
    {
        private readonly String licenseKey;
        private byte[] document;
        private String fontFile;
        private BaseFont font;

        public PDFSign(String licenseKey)
        {
            this.licenseKey = licenseKey;
            SignaturePage = 1;
            TimeStamping = new TimeStamping();
        }

        public X509Certificate2 DigitalSignatureCertificate { get; set; }
        public String SigningReason { get; set; }
        public String SigningLocation { get; set; }
        public int SignaturePage { get; set; }
        /// <summary>x, y, width and height of the visible signature, in PDF points</summary>
        public Rectangle SignaturePosition { get; set; }
        public String SignatureImage { get; set; }
        public SignatureImageType SignatureImagePosition { get; set; }
        public TextDirection TextDirection { get; set; }
        public TimeStamping TimeStamping { get; private set; }

        /// <summary>
        /// The TrueType file of the signature's text; throws where it can't be loaded
        /// </summary>
        public String FontFile
        {
            get { return fontFile; }
            set
            {
                font = BaseFont.CreateFont(value, BaseFont.IDENTITY_H, BaseFont.EMBEDDED);
                fontFile = value;
            }
        }

        /// <summary>
        /// Reads the PDF to sign; throws on bytes that are not one
        /// </summary>
        public void LoadPDFDocumentFromArray(byte[] pdf)
        {
            new PdfReader(pdf).Close();
            document = pdf;
        }

        /// <summary>
        /// Opens a PFX with its password; throws on a wrong password or a PFX without a private key
        /// </summary>
        public X509Certificate2 LoadCertificate(byte[] pfx, String password)
        {
            X509Certificate2 certificate = new X509Certificate2(pfx, password, X509KeyStorageFlags.Exportable);

            if (!certificate.HasPrivateKey)
                throw new CryptographicException("The PFX file holds no private key");

            return certificate;
        }

        /// <summary>
        /// Returns the document with a visible, detached PKCS#7 signature made with
        /// DigitalSignatureCertificate's key, time-stamped when TimeStamping.ServerURL is set
        /// </summary>
        public byte[] ApplyDigitalSignature()
        {
            Org.BouncyCastle.X509.X509Certificate[] chain = { DotNetUtilities.FromX509Certificate(DigitalSignatureCertificate) };
            var key = DotNetUtilities.GetRsaKeyPair(DigitalSignatureCertificate.GetRSAPrivateKey()).Private;
            ITsaClient timeStampClient = TimeStamping.ServerURL == null ? null : new TsaClientBouncyCastle(TimeStamping.ServerURL.ToString());
            int contentsSize = 8192 + (timeStampClient == null ? 0 : timeStampClient.GetTokenSizeEstimate());

            MemoryStream output = new MemoryStream();
            PdfStamper stamper = PdfStamper.CreateSignature(new PdfReader(document), output, '\0', null, true);
            PdfSignatureAppearance appearance = stamper.SignatureAppearance;

            appearance.SetCrypto(null, chain, null, PdfSignatureAppearance.SelfSigned);
            appearance.Reason = SigningReason;
            appearance.Location = SigningLocation;
            appearance.SetVisibleSignature(new iTextSharp.text.Rectangle(SignaturePosition.Left, SignaturePosition.Top,
                                                                         SignaturePosition.Right, SignaturePosition.Bottom), SignaturePage, null);
            if (SignatureImage != null && SignatureImagePosition == SignatureImageType.Background)
                appearance.Image = iTextSharp.text.Image.GetInstance(File.ReadAllBytes(SignatureImage));
            if (TextDirection == TextDirection.RightToLeft)
                appearance.RunDirection = PdfWriter.RUN_DIRECTION_RTL;
            if (font != null)
                appearance.Layer2Font = new iTextSharp.text.Font(font);

            PdfSignature signatureDictionary = new PdfSignature(PdfName.AdobePpklite, PdfName.AdbePkcs7Detached);
            signatureDictionary.Date = new PdfDate(appearance.SignDate);
            signatureDictionary.Name = PdfPkcs7.GetSubjectFields(chain[0]).GetField("CN");
            if (SigningReason != null)
                signatureDictionary.Reason = SigningReason;
            if (SigningLocation != null)
                signatureDictionary.Location = SigningLocation;
            appearance.CryptoDictionary = signatureDictionary;

            NullValueDictionary<PdfName, int> exclusions = new NullValueDictionary<PdfName, int>();
            exclusions[PdfName.Contents] = contentsSize * 2 + 2;
            appearance.PreClose(exclusions);

            var digest = DigestUtilities.GetDigest("SHA256");
            byte[] buffer = new byte[8192];
            int read;
            Stream range = appearance.RangeStream;
            while ((read = range.Read(buffer, 0, buffer.Length)) > 0)
                digest.BlockUpdate(buffer, 0, read);
            byte[] hash = DigestUtilities.DoFinal(digest);

            PdfPkcs7 pkcs7 = new PdfPkcs7(key, chain, null, "SHA256", false);
            byte[] attributes = pkcs7.GetAuthenticatedAttributeBytes(hash, null, null, CryptoStandard.Cms);
            pkcs7.Update(attributes, 0, attributes.Length);
            byte[] cms = pkcs7.GetEncodedPkcs7(hash, timeStampClient, null, null, CryptoStandard.Cms);

            byte[] contents = new byte[contentsSize];
            Array.Copy(cms, contents, cms.Length);
            PdfDictionary update = new PdfDictionary();
            update.Put(PdfName.Contents, new PdfString(contents).SetHexWriting(true));
            appearance.Close(update);

            return output.ToArray();
        }
    }
}
