/*
 * Hosts a SignatureService in the test process at the QuadazaServiceAddress app setting. It gives
 * tests helpers for users with credit, user certificates, temp folder paths and a one-page PDF.
 * The assembly attribute turns off parallel test runs, since every test shares this one host, the
 * Service object and the registry. Start and Stop manage the single ServiceHost. NewUserWithCredit
 * calls Start itself, so tests that begin with it need no separate start.
 */
using System;
using System.Configuration;
using System.IO;
using System.ServiceModel;
using BelmeRix;
using iTextSharp.text;
using iTextSharp.text.pdf;
using QuadazaDigitalSignatureServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// The signature service stand-in, hosted in the test process at the App.config address
    /// </summary>
    static class StandIn
    {
        /// <summary>
        /// Issuing company ids and their PINs. Local certificates are issued and revoked with the
        /// LocalCompany pair, web ones with the WebCompany pair.
        /// </summary>
        public static readonly Guid LocalCompany = new Guid("95E1EF19-CB89-47F1-AF57-064EFFBF6E22");
        public static readonly Guid WebCompany = new Guid("48d70322-518b-4fe2-b4a5-0e6c746a8790");
        public const string LocalCompanyPIN = "<CA_LOCAL_CERT_PASSWORD>";
        public const string WebCompanyPIN = "<CA_WEB_CERT_PASSWORD>";
        /// <summary>
        /// The user PIN that protects every certificate made here.
        /// </summary>
        public const string PIN = "1234";

        /// <summary>
        /// The same object is handed to the host, and tests also call it directly for AddCredit,
        /// GetCreditList and UpdateCreditDate.
        /// </summary>
        public static readonly SignatureService Service = new SignatureService();
        static ServiceHost host;

        public static void Start()
        {
            // The null check lets Start run again and again while the host is up, without opening
            // a second one.
            if (host == null)
                host = Program.Start(Service, ConfigurationManager.AppSettings["QuadazaServiceAddress"]);
        }

        public static void Stop()
        {
            // Stop assumes the host is running. Clearing the field lets a later Start open a new
            // host.
            host.Close();
            host = null;
        }

        public static string NewFolder()
        {
            // Only builds a unique path under the temp folder; callers create the folder when they
            // need it.
            return Path.Combine(Path.GetTempPath(), "security-" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Registers and connects a new user, and gives it a credit valid for 30 days
        /// </summary>
        public static Guid NewUserWithCredit(out Guid creditId)
        {
            Start();
            string name = "user" + Guid.NewGuid().ToString("N");
            // The email is the user name followed by "@example.com", which UserEmail relies on.
            QuadazaDigitalSignatureClientMethods.NewMembershipUser(name, "secret", name + "@example.com", "question", "answer");
            Guid userId = QuadazaDigitalSignatureClientMethods.ConnectUser(name, "secret");
            creditId = Guid.NewGuid();
            // The credit expires 30 days from today, which is where the 30 valid days in the tests
            // come from.
            Assert.True(Service.AddCredit(userId, creditId, DateTime.Today.AddDays(30)));
            return userId;
        }

        /// <summary>
        /// A user certificate made through BelmeRix on the user's credit; the local one's files go
        /// to a new folder
        /// </summary>
        public static Guid NewCertificate(Guid userId, Guid creditId, RDSGlobals.QuadazaCertificateType type)
        {
            bool local = type == RDSGlobals.QuadazaCertificateType.LOCAL_CERTIFICATE;
            // The issuing company and its PIN follow the type. The friendly name is built from the
            // credit id, and key and archive each get a new folder path.
            Assert.True(QuadazaDigitalSignatureClientMethods.NewUserCertificate(userId, local ? LocalCompany : WebCompany, creditId,
                local ? LocalCompanyPIN : WebCompanyPIN, "signer " + creditId, "Full Name", "C=IL, E=signer@example.com, O=1 Company, CN=Full Name",
                PIN, NewFolder(), NewFolder(), type, 1));
            // Each user made by NewUserWithCredit has one credit, so the first entry holds the new
            // certificate's id.
            return Service.GetCreditList(userId)[0].CertificateId;
        }

        public static byte[] NewPdf()
        {
            MemoryStream pdf = new MemoryStream();
            Document document = new Document();
            PdfWriter.GetInstance(document, pdf);
            document.Open();
            document.Add(new Paragraph("A document to sign"));
            // Closing the document finishes the PDF in the stream. ToArray still returns the bytes
            // if the writer has closed the MemoryStream.
            document.Close();
            return pdf.ToArray();
        }
    }
}
