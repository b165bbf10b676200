using System;
using System.ServiceModel;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using BelmeRix.QuadazaDigitalSignatureService;

namespace BelmeRix
{
    public static class QuadazaDigitalSignatureClientMethods
    {
        #region Private methods

        /// <summary>
        /// Retuns an instance of the BelmeRix client 
        /// </summary>
        internal static QuadazaDigitalSignatureServiceClient GetClient()
        {
            //The service address comes from the appSettings key QuadazaServiceAddress
            String address = ConfigurationManager.AppSettings["QuadazaServiceAddress"] ?? "https://api.signature-service.example/signature/QuadazaDigitalSignature.svc/basic";

            BasicHttpBinding binding = new BasicHttpBinding();
            binding.Security.Mode = address.StartsWith("https:", StringComparison.OrdinalIgnoreCase) ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None;

            EndpointAddress endpoint = new EndpointAddress(address);

            //Creates an instance of the BelmeRix client 
            return new QuadazaDigitalSignatureServiceClient(binding, endpoint);
        }

        #endregion

        #region Membership methods

        /// <summary>
        /// Calls the ConnectUser method on the server to authenticate a user and returns the user's ID
        /// </summary>
        /// <param name="username">The user's name</param>
        /// <param name="password">The user's password</param>
        public static Guid ConnectUser(string username, string password)
        {
            Guid userId = Guid.Empty;
            QuadazaDigitalSignatureServiceClient client = GetClient();

            try
            {
                userId = client.ConnectUser(username, password);
                client.Close();
            }
            catch (Exception e)
            {
                ClientLogger.LogError("QuadazaDigitalSignatureClientMethods.ConnectUser()", e);
                client.Abort();
            }

            return userId;
        }

        /// <summary>
        /// Calls the GetCertificateList method on the server and returns the user's local certificates,
        /// or null if the call failed
        /// </summary>
        /// <param name="userId">The user's id</param>
        public static Certificate[] GetUserCertificateList(Guid userId)
        {
            Certificate[] certificatesList = null;
            QuadazaDigitalSignatureServiceClient client = GetClient();

            try
            {
                certificatesList = client.GetCertificateList(userId, (int)RDSGlobals.QuadazaCertificateType.LOCAL_CERTIFICATE);
                client.Close();
            }
            catch (Exception e)
            {
                ClientLogger.LogError("QuadazaDigitalSignatureClientMethods.GetCertificateList()", e);
                client.Abort();
            }

            return certificatesList;
        }

        /// <summary>
        /// Checks if a specific certificate belongs to o specific user
        /// </summary>
        /// <param name="userId">The user's id</param>
        /// <param name="certificateId">The certificate's id</param>
        public static bool CheckCertificateOwner(Guid userId, Guid certificateId)
        {
            bool RightOwner = false;

            Certificate[] userCertificatesList = GetUserCertificateList(userId);

            if (userCertificatesList != null)
            {
                foreach (Certificate certificateToCheck in userCertificatesList)
                {
                    //Only if certificate found
                    if (certificateId == certificateToCheck.certificateId)
                    {
                        //Makes sure that the certificate is not revoked and still valid
                        if (certificateToCheck.isRevoked == 0 &&
                             certificateToCheck.certificateValidTo > DateTime.Now &&
                             certificateToCheck.creditValidTo > DateTime.Now)
                        {
                            RightOwner = true;

                            break;
                        }
                    }
                }
            }
            return RightOwner;
        }

        /// <summary>
        /// Calls the NewMembershipUser method on the server, to add a new user + membership to the web site
        /// </summary>
        /// <param name="username">The username</param>
        /// <param name="password">The password</param>
        /// <param name="email">The E-Mail address</param>
        /// <param name="passwordQuestion">The password retrieval question</param>
        /// <param name="passwordAnswer">The password retrieval answer</param>
        public static int NewMembershipUser(string username, string password, string email, string passwordQuestion, string passwordAnswer)
        {
            int userId = 0;
            QuadazaDigitalSignatureServiceClient client = GetClient();

            try
            {
                userId = client.NewMembershipUser(username, password, email, passwordQuestion, passwordAnswer);
                client.Close();
            }
            catch (Exception e)
            {
                ClientLogger.LogError("QuadazaDigitalSignatureClientMethods.NewMembershipUser()", e);
                client.Abort();
                userId = -1;
            }

            return userId;
        }
        #endregion

        #region Digital Signature Methods

        /// <summary>
        /// Returns the count of the user's certificate credits that are not attached to a certificate
        /// </summary>
        /// <param name="userId">The user's id</param>
        public static int GetCreditCount(Guid userId)
        {
            int creditCount = -1;
            QuadazaDigitalSignatureServiceClient client = GetClient();

            try
            {
                creditCount = client.GetCreditCount(userId);
                client.Close();
            }
            catch (Exception e)
            {
                ClientLogger.LogError("QuadazaDigitalSignatureClientMethods.GetCreditCount()", e);
                client.Abort();
            }

            return creditCount;
        }

        /// <summary>
        /// Returns a list of the given user's certificates
        /// </summary>
        /// <param name="userId">The user's id</param>
        public static String GetLocalCertificateList(Guid userId)
        {
            string certificates = string.Empty;
            Certificate[] resultArray = null;

            List<string[]> details = QuadazaDigitalSignatureDetails.GetInstalledCertificates();

            QuadazaDigitalSignatureServiceClient client = GetClient();

            try
            {
                resultArray = client.GetCertificateList(userId, (int)RDSGlobals.QuadazaCertificateType.LOCAL_CERTIFICATE);
                client.Close();

                foreach (Certificate cert in resultArray)
                {
                    RDSGlobals.CertificateStatus status;

                    if (cert.isRevoked == 1)
                    {
                        status = RDSGlobals.CertificateStatus.REVOKED;
                    }
                    else if (cert.creditValidTo < DateTime.Now || cert.certificateValidTo < DateTime.Now)
                    {
                        status = RDSGlobals.CertificateStatus.INVALID;
                    }
                    else
                    {
                        status = RDSGlobals.CertificateStatus.REMOTE;
                        foreach (string[] installed in details)
                        {
                            if (cert.certificateId.ToString().ToLower() == installed[1].ToLower())
                            {
                                status = RDSGlobals.CertificateStatus.INSTALLED;
                                break;
                            }
                        }
                    }

                    if (cert.certificateId != Guid.Empty)
                    {
                        certificates += cert.certificateId.ToString() + "\t";
                        certificates += cert.companyId.ToString() + "\t";
                        certificates += cert.creditId.ToString() + "\t";
                        certificates += cert.isRevoked.ToString() + "\t";
                        certificates += cert.friendlyName + "\t";
                        certificates += cert.fullName + "\t";
                        certificates += cert.creditValidTo.ToString("dd/MM/yyyy") + "\t";
                        certificates += cert.certificateValidTo.ToString("dd/MM/yyyy") + "\t";
                        certificates += (int)status;
                        certificates += "\n";
                    }
                }
            }
            catch (Exception e)
            {
                ClientLogger.LogError("QuadazaDigitalSignatureClientMethods.GetLocalCertificateList()", e);
                client.Abort();
            }

            return certificates;
        }

        /// <summary>
        /// Returns a list of the given user's web certificates
        /// </summary>
        /// <param name="userId">The user's id</param>
        public static String GetWebCertificateList(Guid userId)
        {
            string certificates = string.Empty;
            Certificate[] resultArray = null;
            QuadazaDigitalSignatureServiceClient client = GetClient();

            try
            {
                resultArray = client.GetCertificateList(userId, (int)RDSGlobals.QuadazaCertificateType.WEB_CERTIFICATE);
                client.Close();

                foreach (Certificate cert in resultArray)
                {
                    RDSGlobals.CertificateStatus status;

                    if (cert.isRevoked == 1)
                    {
                        status = RDSGlobals.CertificateStatus.REVOKED;
                    }
                    else if (cert.creditValidTo < DateTime.Now || cert.certificateValidTo < DateTime.Now)
                    {
                        status = RDSGlobals.CertificateStatus.INVALID;
                    }
                    else
                    {
                        status = RDSGlobals.CertificateStatus.INSTALLED;
                    }

                    if (cert.certificateId != Guid.Empty)
                    {
                        certificates += cert.certificateId.ToString() + "\t";
                        certificates += cert.companyId.ToString() + "\t";
                        certificates += cert.creditId.ToString() + "\t";
                        certificates += cert.isRevoked.ToString() + "\t";
                        certificates += cert.friendlyName + "\t";
                        certificates += cert.fullName + "\t";
                        certificates += cert.creditValidTo.ToString("dd/MM/yyyy") + "\t";
                        certificates += cert.certificateValidTo.ToString("dd/MM/yyyy") + "\t";
                        certificates += (int)status;
                        certificates += "\n";
                    }
                }
            }
            catch (Exception e)
            {
                ClientLogger.LogError("QuadazaDigitalSignatureClientMethods.GetWebCertificateList()", e);
                client.Abort();
            }

            return certificates;
        }

        /// <summary>
        /// Calls the GetUserEmail method on the server to retrieve the E-Mail address of a specified user
        /// </summary>
        /// <param name="userId">The user's id</param>
        public static String GetUserEmail(Guid userId)
        {
            string returnValue = string.Empty;
            QuadazaDigitalSignatureServiceClient client = GetClient();

            try
            {
                returnValue = client.GetUserEmail(userId);
                client.Close();
            }
            catch (Exception e)
            {
                ClientLogger.LogError("QuadazaDigitalSignatureClientMethods.GetUserEmail()", e);
                client.Abort();
            }

            return returnValue;
        }

        /// <summary>
        /// Calls the NewCompanyCertificate method on the server to create a new company certificate
        /// </summary>
        /// <param name="userId">The user's id</param>
        /// <param name="idNumber">The company's id</param>
        /// <param name="friendlyName">Certificate's friendly name</param>
        /// <param name="fullName">Certificate's full name</param>
        /// <param name="subject">Certificate's E-Mail address</param>
        /// <param name="PIN">Certificate's PIN</param>
        public static bool NewCompanyCertificate(Guid userId, int idNumber, string friendlyName, string fullName, string subject, string PIN)
        {
            bool returnValue = false;
            QuadazaDigitalSignatureServiceClient client = GetClient();

            try
            {
                returnValue = client.NewCompanyCertificate(userId, idNumber, friendlyName, fullName, subject, PIN);
                client.Close();
            }
            catch (Exception e)
            {
                ClientLogger.LogError("QuadazaDigitalSignatureClientMethods.NewCompanyCertificate()", e);
                client.Abort();
            }

            return returnValue;
        }

        /// <summary>
        /// Calls the GetCreditList method on the server to retrieve a list of the user's available credits 
        /// </summary>
        /// <param name="userId">The user's id</param>
        public static String GetCreditList(Guid userId)
        {
            string returnValue = string.Empty;
            Credit[] resultArray = null;
            QuadazaDigitalSignatureServiceClient client = GetClient();

            try
            {
                resultArray = client.GetCreditList(userId);
                client.Close();
                foreach (Credit credit in resultArray)
                {
                    if (credit.CertificateId == Guid.Empty && credit.ValidUntil > DateTime.Now)
                    {
                        returnValue += credit.CreditId.ToString() + "\t";
                        returnValue += credit.ValidUntil.ToString("dd/MM/yyyy");
                        returnValue += "\n";
                    }
                }
            }
            catch (Exception e)
            {
                ClientLogger.LogError("QuadazaDigitalSignatureClientMethods.GetCreditList()", e);
                client.Abort();
            }

            return returnValue;
        }

        /// <summary>
        /// Calls the NewUserCertificate method on the server to create a new personal user certificate
        /// </summary>
        /// <param name="userId">The user's id</param>
        /// <param name="companyId">The company's id</param>
        /// <param name="creditId">The credit's id</param>
        /// <param name="companyPIN">The company's PIN number</param>
        /// <param name="friendlyName">Certificate's friendly name</param>
        /// <param name="fullName">Certificate's full name</param>
        /// <param name="subject">Certificate's E-Mail address</param>
        /// <param name="PIN">Certificate's PIN</param>
        /// <param name="certificatePath">The path to save the certificate files</param>
        /// <param name="archivePath">The archive path stored with the certificate details</param>
        /// <param name="type">The certificate type (local or web)</param>
        /// <param name="idNumber">The user private master number</param>
        public static bool NewUserCertificate(Guid userId, Guid companyId, Guid creditId, string companyPIN,
            string friendlyName, string fullName, string subject, string PIN, string certificatePath, string archivePath, RDSGlobals.QuadazaCertificateType type, int idNumber)
        {
            bool returnValue = false;
            QuadazaDigitalSignatureServiceClient client = GetClient();
            try
            {
                //Setting a random file name, to be returned instead of the original one. In addition to user security, (no original file exposure)
                //We use two getRandom calls to get a long file name for better randomization and less duplication.
                string certFileName = Path.GetRandomFileName() + Path.GetRandomFileName();
                Guid newCertificateId = Guid.Empty;


                CertificateFiles returnedCertFiles = client.NewUserCertificateWithIdNumber(userId, companyId, creditId, companyPIN,
                    friendlyName, fullName, subject, PIN, certFileName, (int)type, idNumber);

                client.Close();

                if (returnedCertFiles.certificateId != Guid.Empty)
                {
                    //Files for website have no use since it's a remote certificate.
                    if (type == RDSGlobals.QuadazaCertificateType.WEB_CERTIFICATE) 
                    {
                        returnValue = true;
                    }            
                    else
                    {
                        newCertificateId = returnedCertFiles.certificateId;
                        if (!certificatePath[certificatePath.Length - 1].Equals('\\'))
                        {
                            certificatePath += "\\";
                        }

                        if (!Directory.Exists(certificatePath))
                        {
                            Directory.CreateDirectory(certificatePath);
                        }

                        certificatePath += newCertificateId.ToString() + ".pfx";

                        #region Save the PFX file
                        byte[] fileBytes = Convert.FromBase64String(returnedCertFiles.privateKey);

                        using (FileStream stream = new FileStream(certificatePath, FileMode.Create))
                        using (BinaryWriter writer = new BinaryWriter(stream))
                        {
                            writer.Write(fileBytes);
                        }

                        #endregion

                        #region Save the CER file
                        fileBytes = Convert.FromBase64String(returnedCertFiles.publicKey);

                        using (FileStream stream = new FileStream(certificatePath + ".cer", FileMode.Create))
                        using (BinaryWriter writer = new BinaryWriter(stream))
                        {
                            writer.Write(fileBytes);
                        }
                        #endregion

                        #region Write the new registry entry
                        QuadazaDigitalSignatureDetails detail = new QuadazaDigitalSignatureDetails(newCertificateId, friendlyName, certificatePath, certificatePath + ".cer", archivePath, 1);
                        if (detail.SetDetails())
                        {
                            returnValue = true;
                        }
                        #endregion

                        #region Add the certificates to the trusted store

                        //Personal certificate
                        X509Store store = new X509Store(StoreName.AddressBook, StoreLocation.LocalMachine);
                        store.Open(OpenFlags.ReadWrite);
                        store.Add(new X509Certificate2(certificatePath + ".cer"));
                        store.Close();

                        //Intermediate certificate
                        store = new X509Store(StoreName.CertificateAuthority, StoreLocation.LocalMachine);
                        store.Open(OpenFlags.ReadWrite);
                        store.Add(new X509Certificate2(Convert.FromBase64String(returnedCertFiles.intermediatePublicKey)));
                        store.Close();

                        //Root certificate
                        store = new X509Store(StoreName.AuthRoot, StoreLocation.LocalMachine);
                        store.Open(OpenFlags.ReadWrite);
                        store.Add(new X509Certificate2(Convert.FromBase64String(returnedCertFiles.rootPublicKey)));
                        store.Close();
                        #endregion
                    }
                }
            }
            catch (Exception e)
            {
                ClientLogger.LogError("QuadazaDigitalSignatureClientMethods.NewUserCertificate()", e);
                client.Abort();
            }

            return returnValue;
        }

        /// <summary>
        /// Calls the RevokeCertificate method on the server to revoke a certificate
        /// </summary>
        /// <param name="userId">The user's id</param>
        /// <param name="companyId">The company's id</param>
        /// <param name="certificateId">The certificate's id</param>
        /// <param name="companyPIN">The company's PIN number</param>
        public static bool RevokeCertificate(Guid userId, Guid companyId, Guid certificateId, string companyPIN)
        {
            bool returnValue = false;
            QuadazaDigitalSignatureServiceClient client = GetClient();

            try
            {
                returnValue = client.RevokeCertificate(userId, companyId, certificateId, companyPIN);
                client.Close();
            }
            catch (Exception e)
            {
                ClientLogger.LogError("QuadazaDigitalSignatureClientMethods.RevokeCertificate()", e);
                client.Abort();
            }

            return returnValue;
        }

        /// <summary>
        /// Checks the certificate status. Returns INSTALLED if valid, INVALID if outdated or if the status cannot be retrieved, or REVOKED if revoked
        /// </summary>
        /// <param name="certificateId">The certificate's id</param>
        /// <param name="userId">The user's id</param>
        public static RDSGlobals.CertificateStatus CheckCertificateStatus(Guid certificateId, Guid userId)
        {
            QuadazaDigitalSignatureServiceClient client = GetClient();
            RDSGlobals.CertificateStatus returnValue = RDSGlobals.CertificateStatus.INVALID;

            try
            {
                Certificate cert = client.GetCertificateDetails(certificateId, userId);
                client.Close();
                if (cert.isRevoked == 1)
                {
                    returnValue = RDSGlobals.CertificateStatus.REVOKED;
                }
                else if (cert.creditValidTo < DateTime.Now || cert.certificateValidTo < DateTime.Now)
                {
                    returnValue = RDSGlobals.CertificateStatus.INVALID;
                }
                else
                {
                    returnValue = RDSGlobals.CertificateStatus.INSTALLED;
                }
            }
            catch (Exception e)
            {
                ClientLogger.LogError("QuadazaDigitalSignatureClientMethods.CheckCertificateStatus()", e);
                client.Abort();
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the certificate status and returns the first day in which the certificate is expired
        /// </summary>
        /// <param name="certificateId">The certificate's id</param>
        /// <param name="userId">The user's id</param>
        public static DateTime GetCertificateValidDays(Guid certificateId, Guid userId)
        {
            QuadazaDigitalSignatureServiceClient client = GetClient();
            DateTime returnValue = DateTime.MinValue;

            try
            {
                Certificate cert = client.GetCertificateDetails(certificateId, userId);
                client.Close();

                if (cert.creditValidTo < cert.certificateValidTo)
                {
                    returnValue = cert.creditValidTo;
                }
                else
                {
                    returnValue = cert.certificateValidTo;
                }
            }
            catch (Exception e)
            {
                ClientLogger.LogError("QuadazaDigitalSignatureClientMethods.GetCertificateValidDays()", e);
                client.Abort();
            }

            return returnValue;
        }
        /// <summary>
        /// Calls the GetMailDesignTemplate method on the server to get the subject and body of a designed E-mail message
        /// </summary>
        public static void GetMailDesignTemplate(out String subject, out String body, int designCode, bool isEnglish)
        {
            QuadazaDigitalSignatureServiceClient client = GetClient();
            subject = String.Empty;
            body = String.Empty;
            try
            {
                MailDesignTemplate template = client.GetMailDesignTemplate(designCode, isEnglish);
                subject = template.Subject;
                body = template.Body;
                client.Close();
            }
            catch (Exception e)
            {
                ClientLogger.LogError("QuadazaDigitalSignatureClientMethods.GetMailDesignTemplate()", e);
                client.Abort();
            }
        }

        /// <summary>
        /// Use only when signing with a user certificate
        ///Checks if the certificate belongs to the user and if the PIN number is correct
        /// </summary>
        /// <param name="userId">The user's id</param>
        /// <param name="certificateId">The certificate's ID</param>
        /// <param name="PIN">The user's certificate PIN</param>
        public static bool CheckUserCertificatePIN(Guid userId, Guid certificateId, string PIN)
        {
            QuadazaDigitalSignatureServiceClient client = GetClient();

            bool returnValue = false;

            try
            {
                returnValue = client.CheckUserCertificatePIN(userId, certificateId, PIN);

                client.Close();
            }
            catch (Exception e)
            {
                ClientLogger.LogError("QuadazaDigitalSignatureClientMethods.CheckUserCertificatePIN()", e);

                client.Abort();
            }

            return returnValue;
        }

        /// <summary>
        /// Calls the WebSignFile method on the server to remotely sign a document
        /// </summary>
        /// <param name="Url">The URL of the PDF to sign</param>
        /// <param name="userId">The user's ID</param>
        /// <param name="certificateId">The user's certificate ID</param>
        /// <param name="PIN">The certificate's PIN</param>
        public static RDSGlobals.SignErrorCodes WebSignFile(String Url, Guid userId, Guid certificateId, string PIN)
        {
            QuadazaDigitalSignatureServiceClient client = GetClient();

            RDSGlobals.SignErrorCodes returnValue = RDSGlobals.SignErrorCodes.ClientError;

            try
            {
                returnValue = (RDSGlobals.SignErrorCodes)client.WebSignFile(Url, userId, certificateId, PIN);

                client.Close();
            }
            catch (Exception e)
            {
                ClientLogger.LogError("QuadazaDigitalSignatureClientMethods.WebSignFile()", e);

                client.Abort();
            }

            return returnValue;
        }

        /// <summary>
        /// Calls the GetSmtpList method on the server to get the user's domain SMTP info
        /// </summary>
        /// <param name="domain">The user's E-Mail domain</param>
        public static String GetSmtpList(String domain)
        {
            string returnValue = string.Empty;
            SmtpDetails[] resultArray = null;

            QuadazaDigitalSignatureServiceClient client = GetClient();

            try
            {
                resultArray = client.GetSmtpDetails(domain);
                client.Close();

                foreach (SmtpDetails smtp in resultArray)
                {
                    returnValue += smtp.host + "\t";
                    returnValue += smtp.port.ToString() + "\t";
                    returnValue += smtp.ssl.ToString() + "\t";
                    returnValue += "\n";
                }
            }
            catch (Exception e)
            {
                ClientLogger.LogError("QuadazaDigitalSignatureClientMethods.GetSmtpList()", e);
                client.Abort();
            }

            return returnValue;
        }
        #endregion
    }
}
