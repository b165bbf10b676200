/*
 * Runs the EvviVan facade end to end against the signature service that StandIn hosts in process.
 * It covers registration and login, credit listing, certificate creation, listing and revocation,
 * and PDF signing with and without a time stamp. xUnit builds a new instance for each test, so the
 * constructor gives every test its own user with one 30-day credit. NewCertificate spends that
 * credit and records local certificates in entries, so Dispose can delete their registry entries
 * afterwards. NewPdf supplies an unsigned input file and Signature reads back and verifies the
 * first signature of a signed one. SetTimeStamp rewrites a certificate's stored details before
 * Sign is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using BelmeRix;
using iTextSharp.text.pdf;
using Xunit;
using Codes = BelmeRix.RDSGlobals.SignErrorCodes;

namespace Security.Tests
{
    public class EvviVanTests : IDisposable
    {
        /// <summary>
        /// Short aliases for the two certificate types passed to NewCertificate, GetCertificateList
        /// and RevokeCertificate.
        /// </summary>
        const RDSGlobals.QuadazaCertificateType Local = RDSGlobals.QuadazaCertificateType.LOCAL_CERTIFICATE;
        const RDSGlobals.QuadazaCertificateType Web = RDSGlobals.QuadazaCertificateType.WEB_CERTIFICATE;

        /// <summary>
        /// Ids of local certificates whose registry entries Dispose removes. Web certificates are
        /// not added, since WebUserCertificateIsListedAsWeb shows they have no local details entry.
        /// </summary>
        readonly List<Guid> entries = new List<Guid>();
        /// <summary>
        /// Archive path given to EvviVan when certificates are made, and again to Sign and
        /// GetSignedFilePathBySignatureId. NewFolder only builds the path, so nothing here creates
        /// the folder.
        /// </summary>
        readonly string archive = StandIn.NewFolder();
        Guid userId, creditId;

        public EvviVanTests()
        {
            // NewUserWithCredit also starts the service host when it is not running, so no test
            // here needs its own Start call.
            userId = StandIn.NewUserWithCredit(out creditId);
        }

        public void Dispose()
        {
            // Runs after each test. DeleteEntry passes false to both registry deletes, so an entry
            // that is already gone does not fail cleanup.
            entries.ForEach(QuadazaDigitalSignatureDetailsTests.DeleteEntry);
        }

        /// <summary>
        /// A certificate made through EvviVan on the user's credit, with its id
        /// </summary>
        Guid NewCertificate(RDSGlobals.QuadazaCertificateType type, string email = "signer@example.com")
        {
            // Built from the credit id, so each test's certificate gets a friendly name no other
            // test uses.
            string friendlyName = "signer " + creditId;
            // Each certificate gets a new key folder, while the archive is the one shared by this
            // test's signing calls.
            Assert.True(EvviVan.EvviVan.NewUserCertificate(userId, creditId, friendlyName, "Full Name", email, StandIn.PIN,
                                                            StandIn.NewFolder(), archive, "Company", 1, type));
            // The constructor gave this user exactly one credit, so the first credit in the
            // service's list is the one just spent, and it carries the new certificate's id.
            Guid certificateId = StandIn.Service.GetCreditList(userId)[0].CertificateId;
            // Only local certificates leave a registry entry to clean up.
            if (type == Local)
                entries.Add(certificateId);
            return certificateId;
        }

        /// <summary>
        /// A new PDF, named with a backslash before the file name as a Windows caller would
        /// </summary>
        static string NewPdf(string extension = ".pdf")
        {
            // NewFolder returns an unused path, so the folder must be created before the file is
            // written.
            string folder = StandIn.NewFolder();
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "document" + extension), StandIn.NewPdf());
            return folder + "\\document" + extension;
        }

        static PdfPkcs7 Signature(string signedFilePath)
        {
            // Only the first signature field is read, which is the only one these tests produce.
            AcroFields fields = new PdfReader(signedFilePath).AcroFields;
            PdfPkcs7 signature = fields.VerifySignature(fields.GetSignatureNames()[0]);
            // Verify checks the signed digest against the document, so a bad signature fails the
            // calling test right here.
            Assert.True(signature.Verify());
            return signature;
        }

        void SetTimeStamp(Guid certificateId, string timeStampURL)
        {
            // The stored details are loaded first so that SetDetails writes every other field back
            // unchanged, with only the time-stamp flag and URL altered.
            var details = new QuadazaDigitalSignatureDetails();
            details.GetDetails(certificateId);
            details.signatureHasTimeStamp = 1;
            details.timeStampURL = timeStampURL;
            Assert.True(details.SetDetails());
        }

        [Fact]
        public void NewUserAndAuthenticateUser()
        {
            // id is declared here only to receive AuthenticateUser's out value.
            string name = "user" + Guid.NewGuid().ToString("N"), id;
            Assert.Equal((int)RDSGlobals.QuadazaMembershipCreateStatus.Success, EvviVan.EvviVan.NewUser(name, "secret", "a@example.com", "q", "a"));
            // A second registration under the same name must report DuplicateUserName rather than
            // succeed.
            Assert.Equal((int)RDSGlobals.QuadazaMembershipCreateStatus.DuplicateUserName, EvviVan.EvviVan.NewUser(name, "secret", "a@example.com", "q", "a"));

            Assert.Equal(RDSGlobals.QuadazaAuthenticationError.SUCCESS, EvviVan.EvviVan.AuthenticateUser(name, "secret", out id));
            Assert.Equal("a@example.com", EvviVan.EvviVan.GetUserEmail(id));
            // A failed login must also reset the out id to an empty string, not keep the id from
            // the successful call above.
            Assert.Equal(RDSGlobals.QuadazaAuthenticationError.LOGIN_FAILURE, EvviVan.EvviVan.AuthenticateUser(name, "wrong", out id));
            Assert.Equal(String.Empty, id);
        }

        [Fact]
        public void CreditCountAndList()
        {
            Assert.Equal(1, EvviVan.EvviVan.GetCreditCount(userId.ToString()));
            // The credit list is text with tab-separated fields, the credit id first. The
            // constructor's credit is the user's only one, so it starts the list.
            Assert.StartsWith(creditId + "\t", EvviVan.EvviVan.GetCreditList(userId.ToString()));
        }

        [Fact]
        public void NewCompanyCertificate()
        {
            // A name holding a comma and quotes must still be accepted.
            Assert.True(EvviVan.EvviVan.NewCompanyCertificate(userId.ToString(), 7, "company", "Company, \"Ltd\"", "company@example.com", "0000"));
        }

        [Fact]
        public void LocalCertificateIsListedInstalledAndWebOneRemoteList()
        {
            // The email carries an extra ", CN=Other" so the subject check at the end can show it
            // does not add a second CN to the certificate.
            Guid certificateId = NewCertificate(Local, "signer@example.com, CN=Other");
            Assert.StartsWith(certificateId.ToString(), EvviVan.EvviVan.GetCertificateList(userId.ToString(), Local));
            // A local certificate's line ends with a tab, the INSTALLED status number and a
            // newline.
            Assert.EndsWith("\t" + (int)RDSGlobals.CertificateStatus.INSTALLED + "\n", EvviVan.EvviVan.GetCertificateList(userId.ToString(), Local));
            // The user has no web certificate, so the web list is empty.
            Assert.Equal(String.Empty, EvviVan.EvviVan.GetCertificateList(userId.ToString(), Web));
            // 30 because the credit from NewUserWithCredit expires 30 days from today.
            Assert.Equal(30, EvviVan.EvviVan.GetCertificateValidDays(userId, certificateId));

            var details = new QuadazaDigitalSignatureDetails();
            details.GetDetails(certificateId);
            Assert.DoesNotContain("CN=Other", new X509Certificate2(details.publicKeyPath).Subject);
        }

        [Fact]
        public void WebCertificateIsListedAndRevoked()
        {
            Guid certificateId = NewCertificate(Web);
            Assert.StartsWith(certificateId.ToString(), EvviVan.EvviVan.GetCertificateList(userId.ToString(), Web));

            // Revoking with the wrong type must fail. The right type then succeeds and the web
            // list shows REVOKED.
            Assert.False(EvviVan.EvviVan.RevokeCertificate(userId, certificateId, Local));
            Assert.True(EvviVan.EvviVan.RevokeCertificate(userId, certificateId, Web));
            Assert.EndsWith("\t" + (int)RDSGlobals.CertificateStatus.REVOKED + "\n", EvviVan.EvviVan.GetCertificateList(userId.ToString(), Web));
        }

        [Fact]
        public void SignThenFindTheSignedFile()
        {
            Guid certificateId = NewCertificate(Local);
            string pdf = NewPdf();
            // null is passed for the archive argument, and validation still succeeds.
            Assert.Equal(Codes.SuccessfulSign, EvviVan.EvviVan.ValidateBeforeSign(userId, certificateId, StandIn.PIN, null).status);

            // Even with a null archive, the signed file lands under the archive given when the
            // certificate was made, as the path assert below shows.
            var signed = EvviVan.EvviVan.Sign(pdf, userId, certificateId, StandIn.PIN, null);
            Assert.Equal(Codes.SuccessfulSign, signed.status);
            // Signing is expected to move the input: the unsigned source no longer exists
            // afterwards.
            Assert.False(File.Exists(pdf));
            // The expected layout is archive, then the signature id as a folder, then the original
            // file name.
            Assert.Equal(archive + "\\" + signed.signature_id + "\\document.pdf", signed.signed_file_path);
            // The signer's CN comes from the "Full Name" argument given to NewUserCertificate.
            Assert.Equal("Full Name", PdfPkcs7.GetSubjectFields(Signature(signed.signed_file_path).SigningCertificate).GetField("CN"));
            // No time stamp was configured for this certificate, so the signature has no token.
            Assert.Null(Signature(signed.signed_file_path).TimeStampToken);

            // One lookup passes an explicit archive with an unknown certificate id, the other the
            // real certificate id with no archive. Both must resolve to the same file, so a null
            // archive falls back to the certificate's stored one.
            var withArchive = EvviVan.EvviVan.GetSignedFilePathBySignatureId(signed.signature_id, Guid.NewGuid(), archive);
            var withoutArchive = EvviVan.EvviVan.GetSignedFilePathBySignatureId(signed.signature_id, certificateId, null);
            Assert.Equal(Codes.SuccessfulSign, withoutArchive.status);
            Assert.Equal(withArchive.signed_file_path, withoutArchive.signed_file_path);
            Assert.Equal(File.ReadAllBytes(signed.signed_file_path), File.ReadAllBytes(withArchive.signed_file_path));

            // A relative archive under the working directory, laid out as signature id then
            // document.pdf, must also resolve to an existing file.
            string relativeArchive = "archive" + Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.Combine(relativeArchive, signed.signature_id));
            File.Copy(signed.signed_file_path, Path.Combine(relativeArchive, signed.signature_id, "document.pdf"));
            Assert.True(File.Exists(EvviVan.EvviVan.GetSignedFilePathBySignatureId(signed.signature_id, certificateId, relativeArchive).signed_file_path));
            // Removes the relative copy so the working directory is left as it was.
            Directory.Delete(relativeArchive, true);
        }

        [Fact]
        public void SignWithATimeStamp()
        {
            Guid certificateId = NewCertificate(Local);
            // The time-stamp URL comes from the server's TimeStampAddress applied to the same
            // configured service address that StandIn hosts.
            SetTimeStamp(certificateId, QuadazaDigitalSignatureServer.Program.TimeStampAddress(System.Configuration.ConfigurationManager.AppSettings["QuadazaServiceAddress"]));

            var signed = EvviVan.EvviVan.Sign(NewPdf(), userId, certificateId, StandIn.PIN, archive);
            Assert.Equal(Codes.SuccessfulSign, signed.status);
            // VerifyTimestampImprint checks that the token's imprint matches this signature.
            Assert.True(Signature(signed.signed_file_path).VerifyTimestampImprint());
        }

        [Fact]
        public void SignRefusesAMissingFileANonPdfAnUnknownCertificateAMissingKeyAndAWrongPIN()
        {
            Guid certificateId = NewCertificate(Local);
            // The file name does not exist in the archive folder, so Sign reports PDFFileNotFound.
            Assert.Equal(Codes.PDFFileNotFound, EvviVan.EvviVan.Sign(archive + "\\missing.pdf", userId, certificateId, StandIn.PIN, archive).status);
            // The content is a real PDF, but the .txt extension alone makes Sign refuse it.
            Assert.Equal(Codes.UnsupportedFileType, EvviVan.EvviVan.Sign(NewPdf(".txt"), userId, certificateId, StandIn.PIN, archive).status);
            Assert.Equal(Codes.UnknownCertificateId, EvviVan.EvviVan.Sign(NewPdf(), userId, Guid.NewGuid(), StandIn.PIN, archive).status);
            // A wrong PIN is refused both by Sign and by ValidateBeforeSign.
            Assert.Equal(Codes.WrongPIN, EvviVan.EvviVan.Sign(NewPdf(), userId, certificateId, "0000", archive).status);
            Assert.Equal(Codes.WrongPIN, EvviVan.EvviVan.ValidateBeforeSign(userId, certificateId, "0000", archive).status);

            var details = new QuadazaDigitalSignatureDetails();
            details.GetDetails(certificateId);
            // Deleting only the private key file keeps the registry entry, so the certificate is
            // still known but its PFX is missing.
            File.Delete(details.privateKeyPath);
            Assert.Equal(Codes.PFXFileNotFound, EvviVan.EvviVan.Sign(NewPdf(), userId, certificateId, StandIn.PIN, archive).status);
            Assert.Equal(Codes.PFXFileNotFound, EvviVan.EvviVan.ValidateBeforeSign(userId, certificateId, StandIn.PIN, archive).status);
        }

        [Fact]
        public void ValidateBeforeSignRefusesARevokedAndAnExpiredCertificate()
        {
            Guid certificateId = NewCertificate(Local);
            // Moving the credit's date to yesterday makes the certificate out of date.
            StandIn.Service.UpdateCreditDate(userId, creditId, DateTime.Today.AddDays(-1));
            Assert.Equal(Codes.CertificateOutOfDate, EvviVan.EvviVan.ValidateBeforeSign(userId, certificateId, StandIn.PIN, archive).status);

            // The result is not checked here. The next assert shows that once the certificate is
            // also revoked, CertificateRevoked outranks the expiry in the status reported.
            EvviVan.EvviVan.RevokeCertificate(userId, certificateId, Local);
            Assert.Equal(Codes.CertificateRevoked, EvviVan.EvviVan.ValidateBeforeSign(userId, certificateId, StandIn.PIN, archive).status);
        }

        [Fact]
        public void AnUnknownSignatureIdIsRefused()
        {
            // With an archive given, an unknown signature id is reported as such.
            Assert.Equal(Codes.UnknownSignatureId, EvviVan.EvviVan.GetSignedFilePathBySignatureId(Guid.NewGuid().ToString(), Guid.NewGuid(), archive).status);
            // With no archive, the certificate's stored archive is needed first, so the unknown
            // certificate id is what gets reported.
            Assert.Equal(Codes.UnknownCertificateId, EvviVan.EvviVan.GetSignedFilePathBySignatureId(Guid.NewGuid().ToString(), Guid.NewGuid(), null).status);
        }

        [Fact]
        public void ATimeStampURLThatIsNotOneOrThatNobodyAnswersFailsTheSigning()
        {
            Guid certificateId = NewCertificate(Local);
            // A value that does not parse as a URL is refused as BadTimeStampURL.
            SetTimeStamp(certificateId, "not a URL");
            Assert.Equal(Codes.BadTimeStampURL, EvviVan.EvviVan.Sign(NewPdf(), userId, certificateId, StandIn.PIN, archive).status);

            // Port 1 on localhost is expected to have no listener, so the time-stamp request fails
            // and signing reports ApplyDigitalSignatureFailed.
            SetTimeStamp(certificateId, "http://localhost:1/tsa/");
            Assert.Equal(Codes.ApplyDigitalSignatureFailed, EvviVan.EvviVan.Sign(NewPdf(), userId, certificateId, StandIn.PIN, archive).status);
        }
    }
}
