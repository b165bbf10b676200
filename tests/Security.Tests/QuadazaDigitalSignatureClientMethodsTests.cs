/*
 * Calls QuadazaDigitalSignatureClientMethods against the signature service that StandIn hosts in
 * process. It covers membership, credits, company and user certificates, certificate status and
 * ownership checks, revocation, mail templates, SMTP lookup and web signing. The constructor
 * starts the host for each test, and StandIn.Start does nothing when it is already running.
 * Certificate lists are newline-separated lines of tab-separated fields, and Line picks one
 * certificate's line so the status number at its end can be asserted. The last test stops the host
 * and restarts it in finally, so later tests still find the service.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using BelmeRix;
using Xunit;

namespace Security.Tests
{
    public class QuadazaDigitalSignatureClientMethodsTests
    {
        const RDSGlobals.QuadazaCertificateType Local = RDSGlobals.QuadazaCertificateType.LOCAL_CERTIFICATE;
        const RDSGlobals.QuadazaCertificateType Web = RDSGlobals.QuadazaCertificateType.WEB_CERTIFICATE;

        public QuadazaDigitalSignatureClientMethodsTests()
        {
            StandIn.Start();
        }

        /// <summary>
        /// Returns the first line that starts with the id's default string form, or null when no
        /// line does. Tests use the null to assert that a certificate is absent from a list.
        /// </summary>
        static string Line(string list, Guid certificateId)
        {
            // The split leaves an empty last element when the list ends with a newline. It never
            // starts with an id, so it is skipped.
            foreach (string line in list.Split('\n'))
                if (line.StartsWith(certificateId.ToString()))
                    return line;
            return null;
        }

        [Fact]
        public void RegisterAndConnect()
        {
            string name = "user" + Guid.NewGuid().ToString("N");
            Assert.Equal((int)RDSGlobals.QuadazaMembershipCreateStatus.Success, QuadazaDigitalSignatureClientMethods.NewMembershipUser(name, "secret", "a@example.com", "q", "a"));
            // A duplicate name is refused even with a different password and email.
            Assert.Equal((int)RDSGlobals.QuadazaMembershipCreateStatus.DuplicateUserName, QuadazaDigitalSignatureClientMethods.NewMembershipUser(name, "other", "b@example.com", "q", "a"));

            Assert.NotEqual(Guid.Empty, QuadazaDigitalSignatureClientMethods.ConnectUser(name, "secret"));
            // A wrong password yields Guid.Empty rather than an error.
            Assert.Equal(Guid.Empty, QuadazaDigitalSignatureClientMethods.ConnectUser(name, "wrong"));
        }

        [Fact]
        public void UserEmail()
        {
            Guid creditId;
            Guid userId = StandIn.NewUserWithCredit(out creditId);
            // NewUserWithCredit registers the user's name followed by "@example.com".
            Assert.EndsWith("@example.com", QuadazaDigitalSignatureClientMethods.GetUserEmail(userId));
        }

        [Fact]
        public void CreditsComeOnlyFromAddCredit()
        {
            string name = "user" + Guid.NewGuid().ToString("N");
            QuadazaDigitalSignatureClientMethods.NewMembershipUser(name, "secret", "a@example.com", "q", "a");
            Guid userId = QuadazaDigitalSignatureClientMethods.ConnectUser(name, "secret");
            // A newly registered member has no credits: count 0 and an empty list.
            Assert.Equal(0, QuadazaDigitalSignatureClientMethods.GetCreditCount(userId));
            Assert.Equal(String.Empty, QuadazaDigitalSignatureClientMethods.GetCreditList(userId));

            Guid creditId = Guid.NewGuid();
            // Credits come only from the service's AddCredit. The list line is the id, a tab, the
            // expiry formatted dd/MM/yyyy, and a newline.
            StandIn.Service.AddCredit(userId, creditId, DateTime.Today.AddDays(10));
            Assert.Equal(1, QuadazaDigitalSignatureClientMethods.GetCreditCount(userId));
            Assert.Equal(creditId + "\t" + DateTime.Today.AddDays(10).ToString("dd/MM/yyyy") + "\n", QuadazaDigitalSignatureClientMethods.GetCreditList(userId));
        }

        [Fact]
        public void CompanyCertificateNeedsAKnownUser()
        {
            Guid creditId;
            Guid userId = StandIn.NewUserWithCredit(out creditId);
            Assert.True(QuadazaDigitalSignatureClientMethods.NewCompanyCertificate(userId, 7, "company", "Company", "C=IL, O=7 Company", "0000"));
            // An unknown user id makes the call return false.
            Assert.False(QuadazaDigitalSignatureClientMethods.NewCompanyCertificate(Guid.NewGuid(), 7, "company", "Company", "C=IL, O=7 Company", "0000"));
        }

        [Fact]
        public void LocalUserCertificateWritesItsFilesAndRegistryEntry()
        {
            Guid creditId;
            Guid userId = StandIn.NewUserWithCredit(out creditId);
            Guid certificateId = StandIn.NewCertificate(userId, creditId, Local);
            try
            {
                var details = new QuadazaDigitalSignatureDetails();
                Assert.True(details.GetDetails(certificateId));
                // The public certificate on disk must equal the one in the PFX, which opens with
                // the password GetDEK derives from the user and PIN.
                Assert.Equal(new X509Certificate2(details.publicKeyPath), new X509Certificate2(File.ReadAllBytes(details.privateKeyPath), details.GetDEK(userId, StandIn.PIN)));
                Assert.True(new X509Certificate2(File.ReadAllBytes(details.privateKeyPath), details.GetDEK(userId, StandIn.PIN)).HasPrivateKey);
                // Making the certificate uses up the credit, so the count drops from 1 to 0.
                Assert.Equal(0, QuadazaDigitalSignatureClientMethods.GetCreditCount(userId));
            }
            finally
            {
                // In finally, so the registry entry is removed even when an assert fails.
                QuadazaDigitalSignatureDetailsTests.DeleteEntry(certificateId);
            }
        }

        [Fact]
        public void WebUserCertificateIsListedAsWeb()
        {
            Guid creditId;
            Guid userId = StandIn.NewUserWithCredit(out creditId);
            Guid certificateId = StandIn.NewCertificate(userId, creditId, Web);

            // Web certificates leave no local details entry, so GetDetails is false.
            Assert.False(new QuadazaDigitalSignatureDetails().GetDetails(certificateId));
            Assert.EndsWith("\t" + (int)RDSGlobals.CertificateStatus.INSTALLED, Line(QuadazaDigitalSignatureClientMethods.GetWebCertificateList(userId), certificateId));
            // The certificate must not appear in the local list at all.
            Assert.Null(Line(QuadazaDigitalSignatureClientMethods.GetLocalCertificateList(userId), certificateId));
        }

        [Fact]
        public void CertificateListsGiveEachStatus()
        {
            Guid creditId;
            Guid userId = StandIn.NewUserWithCredit(out creditId);
            Guid certificateId = StandIn.NewCertificate(userId, creditId, Local);

            // The status follows the certificate's state: INSTALLED while its registry entry
            // exists, then REMOTE once the entry is deleted.
            Assert.EndsWith("\t" + (int)RDSGlobals.CertificateStatus.INSTALLED, Line(QuadazaDigitalSignatureClientMethods.GetLocalCertificateList(userId), certificateId));
            QuadazaDigitalSignatureDetailsTests.DeleteEntry(certificateId);
            Assert.EndsWith("\t" + (int)RDSGlobals.CertificateStatus.REMOTE, Line(QuadazaDigitalSignatureClientMethods.GetLocalCertificateList(userId), certificateId));

            // A credit date of yesterday turns the status to INVALID.
            StandIn.Service.UpdateCreditDate(userId, creditId, DateTime.Today.AddDays(-1));
            Assert.EndsWith("\t" + (int)RDSGlobals.CertificateStatus.INVALID, Line(QuadazaDigitalSignatureClientMethods.GetLocalCertificateList(userId), certificateId));

            // Revoking with the local company and its PIN then gives REVOKED, which outranks the
            // expired credit.
            Assert.True(QuadazaDigitalSignatureClientMethods.RevokeCertificate(userId, StandIn.LocalCompany, certificateId, StandIn.LocalCompanyPIN));
            Assert.EndsWith("\t" + (int)RDSGlobals.CertificateStatus.REVOKED, Line(QuadazaDigitalSignatureClientMethods.GetLocalCertificateList(userId), certificateId));
        }

        [Fact]
        public void OwnerPINStatusAndValidToChecks()
        {
            Guid creditId, otherCreditId;
            Guid userId = StandIn.NewUserWithCredit(out creditId);
            Guid otherUserId = StandIn.NewUserWithCredit(out otherCreditId);
            Guid certificateId = StandIn.NewCertificate(userId, creditId, Local);
            // The registry entry is removed at once, so the checks below go through the service
            // alone.
            QuadazaDigitalSignatureDetailsTests.DeleteEntry(certificateId);

            Assert.True(QuadazaDigitalSignatureClientMethods.CheckCertificateOwner(userId, certificateId));
            Assert.False(QuadazaDigitalSignatureClientMethods.CheckCertificateOwner(otherUserId, certificateId));
            Assert.True(QuadazaDigitalSignatureClientMethods.CheckUserCertificatePIN(userId, certificateId, StandIn.PIN));
            Assert.False(QuadazaDigitalSignatureClientMethods.CheckUserCertificatePIN(userId, certificateId, "0000"));
            Assert.False(QuadazaDigitalSignatureClientMethods.CheckUserCertificatePIN(otherUserId, certificateId, StandIn.PIN));

            // The status is still INSTALLED after the entry is gone, unlike the local list in
            // CertificateListsGiveEachStatus. For another user the status is INVALID.
            Assert.Equal(RDSGlobals.CertificateStatus.INSTALLED, QuadazaDigitalSignatureClientMethods.CheckCertificateStatus(certificateId, userId));
            Assert.Equal(RDSGlobals.CertificateStatus.INVALID, QuadazaDigitalSignatureClientMethods.CheckCertificateStatus(certificateId, otherUserId));
            // The valid-to date is the credit's expiry, 30 days from today.
            Assert.Equal(DateTime.Today.AddDays(30), QuadazaDigitalSignatureClientMethods.GetCertificateValidDays(certificateId, userId));
        }

        [Fact]
        public void RevokingNeedsTheIssuingCompanyAndItsPIN()
        {
            Guid creditId;
            Guid userId = StandIn.NewUserWithCredit(out creditId);
            Guid certificateId = StandIn.NewCertificate(userId, creditId, Web);

            // A web certificate is revoked only with WebCompany together with WebCompanyPIN. The
            // wrong PIN, or the other company with its own PIN, both fail.
            Assert.False(QuadazaDigitalSignatureClientMethods.RevokeCertificate(userId, StandIn.WebCompany, certificateId, StandIn.LocalCompanyPIN));
            Assert.False(QuadazaDigitalSignatureClientMethods.RevokeCertificate(userId, StandIn.LocalCompany, certificateId, StandIn.LocalCompanyPIN));
            Assert.True(QuadazaDigitalSignatureClientMethods.RevokeCertificate(userId, StandIn.WebCompany, certificateId, StandIn.WebCompanyPIN));
            Assert.Equal(RDSGlobals.CertificateStatus.REVOKED, QuadazaDigitalSignatureClientMethods.CheckCertificateStatus(certificateId, userId));
        }

        [Fact]
        public void MailTemplateAndSmtpList()
        {
            string subject, body;
            // The arguments 2 and true select the template whose subject and body are asserted
            // below.
            QuadazaDigitalSignatureClientMethods.GetMailDesignTemplate(out subject, out body, 2, true);
            Assert.Equal("Your certificate was revoked", subject);
            Assert.Equal("Your signing certificate was revoked.", body);

            // SMTP entries for a mail domain come one per line as host, port, a boolean and an
            // empty last field, all tab-separated.
            Assert.Equal("smtp.gmail.com\t587\tTrue\t\nsmtp.gmail.com\t465\tTrue\t\n", QuadazaDigitalSignatureClientMethods.GetSmtpList("gmail.com"));
        }

        [Fact]
        public void WebSignFileSignsWithTheWebCertificate()
        {
            Guid creditId;
            Guid userId = StandIn.NewUserWithCredit(out creditId);
            Guid certificateId = StandIn.NewCertificate(userId, creditId, Web);
            // The PDF is written under the temp folder and passed as a file: URI string.
            string pdf = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            File.WriteAllBytes(pdf, StandIn.NewPdf());

            // A wrong PIN is refused before the right one signs the same file.
            Assert.Equal(RDSGlobals.SignErrorCodes.WrongPIN, QuadazaDigitalSignatureClientMethods.WebSignFile(new Uri(pdf).ToString(), userId, certificateId, "0000"));
            Assert.Equal(RDSGlobals.SignErrorCodes.SuccessfulSign, QuadazaDigitalSignatureClientMethods.WebSignFile(new Uri(pdf).ToString(), userId, certificateId, StandIn.PIN));
        }

        [Fact]
        public void ACallWithTheServiceStoppedFailsAndIsLogged()
        {
            // Stop closes the host, and the finally block restarts it so the tests that follow
            // still reach the service.
            StandIn.Stop();
            try
            {
                // Records the log's current length so only text this call appends is searched.
                long logLength = File.Exists("LogClient.txt") ? new FileInfo("LogClient.txt").Length : 0;
                // With no service, the count call returns -1 and writes its method name to the
                // client log.
                Assert.Equal(-1, QuadazaDigitalSignatureClientMethods.GetCreditCount(Guid.NewGuid()));
                Assert.Contains("GetCreditCount()", File.ReadAllText("LogClient.txt").Substring((int)logLength));
                // Web signing reports ClientError when the service cannot be reached.
                Assert.Equal(RDSGlobals.SignErrorCodes.ClientError, QuadazaDigitalSignatureClientMethods.WebSignFile("file:///document.pdf", Guid.NewGuid(), Guid.NewGuid(), StandIn.PIN));
            }
            finally
            {
                StandIn.Start();
            }
        }
    }
}
