/*
 * Runs the client calls end to end from seven command-line arguments, printing each result and
 * stopping at the first failed step. The user id from AuthenticateUser is kept as a string and
 * turned into a Guid for each later call. The new certificate is found again through the friendly
 * name it was made with.
 */
using System;
using BelmeRix;

namespace Example
{
    /// <summary>
    /// A calling program: registers, logs in and, where the user has a credit, makes a local
    /// certificate and signs a PDF with it
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exit code 1 means wrong usage or a failed step; 0 also covers a user with no
            // credits.
            if (args.Length != 7)
            {
                Console.WriteLine("Arguments: user-name password e-mail PIN pdf-path certificate-folder archive-folder");
                return 1;
            }
            string userName = args[0], password = args[1], email = args[2], PIN = args[3], pdfPath = args[4];
            string userId;

            Console.WriteLine("NewUser: " + (RDSGlobals.QuadazaMembershipCreateStatus)EvviVan.EvviVan.NewUser(userName, password, email, String.Empty, String.Empty));
            Console.WriteLine("AuthenticateUser: " + EvviVan.EvviVan.AuthenticateUser(userName, password, out userId));
            // Stops while userId is empty, since new Guid on an empty string throws
            // FormatException.
            if (userId == String.Empty)
                return 1;

            int credits = EvviVan.EvviVan.GetCreditCount(userId);
            Console.WriteLine("Credits: " + credits);
            if (credits <= 0)
                return 0;

            // Uses the text before the first tab as the credit id; the id goes into the friendly
            // name so that each credit's certificate gets a distinct one.
            Guid creditId = new Guid(EvviVan.EvviVan.GetCreditList(userId).Split('\t')[0]);
            string friendlyName = userName + " " + creditId;
            bool made = EvviVan.EvviVan.NewUserCertificate(new Guid(userId), creditId, friendlyName, userName, email, PIN,
                                                           args[5], args[6], userName, 1, RDSGlobals.QuadazaCertificateType.LOCAL_CERTIFICATE);
            Console.WriteLine("NewUserCertificate: " + made);
            if (!made)
                return 1;
            Guid certificateId = new Guid(QuadazaDigitalSignatureDetails.GetCertificateIdByFriendlyName(friendlyName));

            Console.WriteLine("ValidateBeforeSign: " + EvviVan.EvviVan.ValidateBeforeSign(new Guid(userId), certificateId, PIN, null).status);
            EvviVan.SignStatusDTO signed = EvviVan.EvviVan.Sign(pdfPath, new Guid(userId), certificateId, PIN, null);
            Console.WriteLine("Sign: " + signed.status);
            Console.WriteLine("Signed file: " + signed.signed_file_path);
            return 0;
        }
    }
}
