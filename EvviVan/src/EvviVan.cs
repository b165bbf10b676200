/*
 * Signs PDF files with a stored certificate and wraps account, credit and certificate calls,
 * leaving most of the work to QuadazaDigitalSignatureDetails and
 * QuadazaDigitalSignatureClientMethods. The public Sign runs a chain of checks, and each one runs
 * only while the status is still None, so the first failing check decides the code returned in the
 * SignStatusDTO. When the checks pass, it makes a new GUID-named subfolder under the archive path
 * and has the private Sign write the signed PDF there. After a successful sign it deletes the
 * input file. GetSignedFilePathBySignatureId finds that file again by the same GUID folder name.
 * ValidateBeforeSign repeats the pre-sign checks and adds a certificate status check, without
 * signing anything.
 */
using System;
using System.Linq;

using System.Reflection;

using System.Drawing;
using System.IO;
using System.Security.Cryptography.X509Certificates;

using BelmeRix;

namespace EvviVan
{
    public static class EvviVan
    {
        /// <summary>
        /// File name of the fallback signature picture. It is looked up in the folder of the
        /// executing assembly when the certificate gives no picture path; if that file is missing
        /// too, no image is set.
        /// </summary>
        private static String DEFAULT_PIC_PATH = "cert_image.png";

        /// <summary>
        /// Returns the status, the new signature id and the signed file path. The id and path stay
        /// empty unless the signing block is reached. An empty or null archivePath falls back to
        /// the certificate's own archive path.
        /// </summary>
        public static SignStatusDTO Sign(String filePath, Guid userId, Guid certificateId, String PIN, String archivePath)
        {
            RDSGlobals.SignErrorCodes statusCode;
            String signatureId, signedFilePath ;

            QuadazaDigitalSignatureDetails certDetails;

            String DEK;

            // None means no failure so far. Every later block tests for it, so the order of the
            // blocks sets which error code wins.
            statusCode = RDSGlobals.SignErrorCodes.None;
            signatureId = String.Empty;
            signedFilePath = String.Empty;

            // Check if input file exists
            if (!File.Exists(filePath))
                statusCode = RDSGlobals.SignErrorCodes.PDFFileNotFound;

            // Check if input file is a PDF
            if (statusCode == RDSGlobals.SignErrorCodes.None)
                if (!filePath.Substring(filePath.Length - 4).ToLower().Equals(".pdf"))
                    statusCode = RDSGlobals.SignErrorCodes.UnsupportedFileType;

            // Get certificate details
            if (statusCode == RDSGlobals.SignErrorCodes.None)
            {
                // GetDetails fills the fields that later steps read (key path, archive path,
                // reason, location, picture, timestamp). Those steps run only while the status is
                // None, which means GetDetails returned true.
                certDetails = new QuadazaDigitalSignatureDetails();

                if (!certDetails.GetDetails(certificateId))
                    statusCode = RDSGlobals.SignErrorCodes.UnknownCertificateId;
            }
            else
                certDetails = null;

            // Check if Private Key file exists
            if (statusCode == RDSGlobals.SignErrorCodes.None)
                if (!File.Exists(certDetails.privateKeyPath))
                    statusCode = RDSGlobals.SignErrorCodes.PFXFileNotFound;

            // Validate archive path
            if (statusCode == RDSGlobals.SignErrorCodes.None)
            {
                if ((archivePath == String.Empty) || (archivePath == null))
                    archivePath = certDetails.archivePath;

                // A failure to create the folder becomes FailedToCreateDirectory instead of an
                // exception reaching the caller.
                try
                {
                    if (!Directory.Exists(archivePath))
                        Directory.CreateDirectory(archivePath);
                }
                catch (Exception ex)
                {
                    // Cannot create archive folder
                    statusCode = RDSGlobals.SignErrorCodes.FailedToCreateDirectory;
                }
            }

            // Sign
            if (statusCode == RDSGlobals.SignErrorCodes.None)
            {
                // Each sign gets a fresh GUID. It is both the returned signature_id and the name
                // of the subfolder that holds the signed file, which is how
                // GetSignedFilePathBySignatureId finds it. For example, archive "D:\Arch" becomes
                // "D:\Arch\<id>".
                signatureId = Guid.NewGuid().ToString();
                archivePath = archivePath + "\\" + signatureId;
                // The folder is created before the DEK is fetched, so it exists even when WrongPIN
                // is returned.
                Directory.CreateDirectory(archivePath);

                //Get DEK from certificate
                DEK = certDetails.GetDEK(userId, PIN);

                // An empty DEK is reported as WrongPIN. A non-empty DEK is passed on as the
                // password for the PFX file.
                if (DEK != String.Empty)
                {
                    // The private overload takes the certificate's reason, location, picture and
                    // timestamp settings, and returns the written file's path through
                    // signedFilePath.
                    statusCode = Sign(filePath, DEK, certDetails.privateKeyPath, archivePath, certDetails.signatureReason, 
                                      certDetails.signatureLocation, certDetails.signatureHasPicture, certDetails.picturePath, certDetails.signatureHasTimeStamp, 
                                      certDetails.timeStampURL, out signedFilePath);

                    // If success, delete input file
                    if (statusCode == RDSGlobals.SignErrorCodes.SuccessfulSign)
                    {
                        // The input is deleted only after SuccessfulSign. A failed delete is
                        // swallowed, so the result still reports success while the original file
                        // remains.
                        try
                        {
                            File.Delete(filePath);
                        }
                        catch (Exception ex)
                        { }
                    }
                }
                else
                    statusCode = RDSGlobals.SignErrorCodes.WrongPIN;
            }

            // debug_message is always empty in this result.
            return new SignStatusDTO()
            {
                status = statusCode,
                signature_id = signatureId,
                debug_message = String.Empty,
                signed_file_path = signedFilePath
            };
        }

        /// <summary>
        /// Finds a file signed earlier in the folder archivePath\signatureId. The certificate is
        /// read only when archivePath is empty or null, and only to supply its archive path.
        /// </summary>
        public static SignStatusDTO GetSignedFilePathBySignatureId(String signatureId, Guid certificateId, String archivePath)
        {
            String signedFilePath = String.Empty ;
            RDSGlobals.SignErrorCodes statusCode = RDSGlobals.SignErrorCodes.None;
            QuadazaDigitalSignatureDetails certDetails;
            String[] files ;
            Guid parsedSignatureId;

            // Get certificate details
            if ((archivePath == String.Empty) || (archivePath == null))
            {
                certDetails = new QuadazaDigitalSignatureDetails();

                if (!certDetails.GetDetails(certificateId))
                    statusCode = RDSGlobals.SignErrorCodes.UnknownCertificateId;
                else
                    archivePath = certDetails.archivePath;
            }

            // Without the certificate's archive path there is no folder to look in
            if (statusCode == RDSGlobals.SignErrorCodes.UnknownCertificateId)
                signedFilePath = String.Empty;
            else if (Guid.TryParse(signatureId, out parsedSignatureId) && Directory.Exists(Path.Combine(archivePath, signatureId)))
            {
                // Only ids that parse as a GUID and have an existing folder reach here; any other
                // id gives UnknownSignatureId. Sign writes one file per signature folder, so
                // files[0] is that file. Directory.GetFiles gives no order if more files are
                // present.
                files = Directory.GetFiles(Path.Combine(archivePath, signatureId));
                if (files.Length > 0)
                {
                    // The path is rebuilt from its parts. For example, "C:\A", "<id>" and
                    // "doc.pdf" give "C:\A\<id>\doc.pdf".
                    signedFilePath = Path.Combine(archivePath, signatureId , Path.GetFileName(files[0]) );
                    // Here SuccessfulSign means the signed file was found. An empty folder gives
                    // PDFFileNotFound instead.
                    statusCode = RDSGlobals.SignErrorCodes.SuccessfulSign ;
                }
                else
                    statusCode = RDSGlobals.SignErrorCodes.PDFFileNotFound;
            }
            else
                statusCode = RDSGlobals.SignErrorCodes.UnknownSignatureId;

            // signature_id echoes the input even when the id was unknown.
            return new SignStatusDTO()
            {
                status = statusCode,
                signature_id = signatureId,
                signed_file_path = signedFilePath,
                debug_message = String.Empty
            };
        }

        /// <summary>
        /// Runs Sign's certificate, key-file and archive-folder checks, then a certificate status
        /// check and a PIN check, without touching a PDF. SuccessfulSign means every check passed.
        /// Like Sign, it may create the archive folder.
        /// </summary>
        public static SignStatusDTO ValidateBeforeSign(Guid userId, Guid certificateId, String PIN, String archivePath)
        {
            RDSGlobals.SignErrorCodes statusCode;
            QuadazaDigitalSignatureDetails certDetails;

            RDSGlobals.CertificateStatus certStatus;

            String DEK;

            statusCode = RDSGlobals.SignErrorCodes.None;

            // Get certificate details
            certDetails = new QuadazaDigitalSignatureDetails();

            // There is no input file to check, so an unknown certificate is the first possible
            // failure here.
            if (!certDetails.GetDetails(certificateId))
                statusCode = RDSGlobals.SignErrorCodes.UnknownCertificateId;
            
            // Check if Private Key file exists
            if (statusCode == RDSGlobals.SignErrorCodes.None)
                if (!File.Exists(certDetails.privateKeyPath))
                    statusCode = RDSGlobals.SignErrorCodes.PFXFileNotFound;

            // Validate archive path
            if (statusCode == RDSGlobals.SignErrorCodes.None)
            {
                if ((archivePath == String.Empty) || (archivePath == null))
                    archivePath = certDetails.archivePath;

                try
                {
                    if (!Directory.Exists(archivePath))
                        Directory.CreateDirectory(archivePath);
                }
                catch (Exception ex)
                {
                    // Cannot create archive folder
                    statusCode = RDSGlobals.SignErrorCodes.FailedToCreateDirectory;
                }
            }

            // Check certificate status
            if (statusCode == RDSGlobals.SignErrorCodes.None)
            {
                // Only REVOKED and INVALID map to errors; any other status lets the PIN check run.
                certStatus = QuadazaDigitalSignatureClientMethods.CheckCertificateStatus(certificateId, userId);

                if (certStatus == RDSGlobals.CertificateStatus.REVOKED)
                    statusCode = RDSGlobals.SignErrorCodes.CertificateRevoked;
                else
                    if (certStatus == RDSGlobals.CertificateStatus.INVALID)
                        statusCode = RDSGlobals.SignErrorCodes.CertificateOutOfDate;
            }

            // Check if can get Certificate
            if (statusCode == RDSGlobals.SignErrorCodes.None)
            {
                //Get DEK from certificate
                DEK = certDetails.GetDEK(userId, PIN);

                // The DEK is only tested for emptiness here and is not used further.
                if (DEK != String.Empty)
                {
                    statusCode = RDSGlobals.SignErrorCodes.SuccessfulSign;
                }
                else
                    statusCode = RDSGlobals.SignErrorCodes.WrongPIN;
            }

            return new SignStatusDTO()
            {
                status = statusCode ,
                signature_id = String.Empty,
                debug_message = String.Empty,
                signed_file_path = String.Empty
            };
        }
        
        /// <summary>
        /// Loads the PDF, opens the PFX with the given password, sets up the signature's appearance
        /// and optional timestamping, then writes the signed bytes into archivePath under the
        /// input's file name. A failed load or a bad timestamp URL returns its code at once. A font
        /// path error is only logged.
        /// </summary>
        private static RDSGlobals.SignErrorCodes Sign(String file, String password, String privateKeyPath, String archivePath,
                                                      String signatureReason, String signatureLocation, int signatureHasPicture, String picturePath,
                                                      int signatureHasTimeStamp, String timeStampURL , out String signedFilePath)
        {
            RDSGlobals.SignErrorCodes statusCode;
            PDFSignDll.PDFSign PDFSignObj;

            statusCode = RDSGlobals.SignErrorCodes.None;
            signedFilePath = String.Empty;

            // The PDFSign object is built with the license string the library needs.
            PDFSignObj = new PDFSignDll.PDFSign("<PDFSIGN_LICENSE_KEY>");

            // Open input PDF file
            try
            {
                // The whole input file is read into memory and handed to the library as a byte
                // array.
                PDFSignObj.LoadPDFDocumentFromArray(File.ReadAllBytes(file));
            }
            catch (Exception ex)
            {
                //Open file error
                ClientLogger.LogError("QuadazaDigitalSignatureClient.Sign.LoadPDFDocumentFromArray()", ex);
                return RDSGlobals.SignErrorCodes.LoadPDFDocumentError;
            }

            // Load certificate
            try
            {
                // The password is the DEK from the public Sign. Any exception while reading or
                // opening the PFX becomes LoadCertificateError.
                PDFSignObj.DigitalSignatureCertificate = PDFSignObj.LoadCertificate(File.ReadAllBytes(privateKeyPath), password);
            }
            catch (Exception ex)
            {
                //Load certificate error
                ClientLogger.LogError("QuadazaDigitalSignatureClient.Sign.LoadCertificate()", ex);
                return RDSGlobals.SignErrorCodes.LoadCertificateError;
            }

            // Configure settings
            if (signatureReason != "") 
                PDFSignObj.SigningReason = signatureReason;

            // An empty reason or location keeps PDFSign's default. A null value is not equal to ""
            // and is assigned as it is.
            if (signatureLocation != "") 
                PDFSignObj.SigningLocation = signatureLocation;

            // The signature always goes on page 1. Rectangle takes x, y, width and height, so it
            // is 100 by 100 at offset 30, 40 in the library's units.
            PDFSignObj.SignaturePage = 1;

            PDFSignObj.SignaturePosition = new Rectangle(30, 40, 100, 100);

            // A null or whitespace path falls back to DEFAULT_PIC_PATH beside the executing
            // assembly.
            if (String.IsNullOrWhiteSpace(picturePath))
                picturePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), DEFAULT_PIC_PATH);

            // A missing picture file is not an error; the signature is simply drawn without an
            // image.
            if (File.Exists(picturePath))
            {
                PDFSignObj.SignatureImage = picturePath;
                PDFSignObj.SignatureImagePosition = PDFSignDll.SignatureImageType.Background;
            }

            // The text runs right to left and uses arial.ttf from the system Fonts folder. An
            // exception while setting the font is logged and signing continues.
            PDFSignObj.TextDirection = PDFSignDll.TextDirection.RightToLeft ;
            try
            {
                PDFSignObj.FontFile = Environment.GetFolderPath(Environment.SpecialFolder.Fonts) + @"\arial.ttf";
            }
            catch (Exception ex)
            {
                // Create font file error
                ClientLogger.LogError("QuadazaDigitalSignatureClient.Sign.GetFolderPath()", ex);
            }

            // Only the exact value 1 turns on timestamping. A null or malformed URL makes the Uri
            // constructor throw, and the method returns BadTimeStampURL before writing anything.
            if (signatureHasTimeStamp == 1)
            {
                try
                {
                    PDFSignObj.TimeStamping.ServerURL = new Uri(timeStampURL);
                }
                catch (Exception ex)
                {
                    //TimeStamp URL error
                    ClientLogger.LogError("QuadazaDigitalSignatureClient.Sign.TimeStamping.ServerURL()", ex);
                    return RDSGlobals.SignErrorCodes.BadTimeStampURL;
                }
            }

            String filename;
            // Takes the name after the last '\' or '/' and puts a backslash in front so it can be
            // appended to archivePath. For example, "C:\in\a.pdf" gives "\a.pdf", and the output
            // becomes "C:\Arch\<id>\a.pdf".
            if (file.LastIndexOfAny(new char[] { '\\', '/' }) >= 0)
                filename = "\\" + file.Substring(file.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
            else
                filename = "\\" + file;

            // Apply Digital Signature
            try
            {
                // An exception from ApplyDigitalSignature or from the write becomes
                // ApplyDigitalSignatureFailed, and signedFilePath stays empty.
                File.WriteAllBytes(archivePath + filename, PDFSignObj.ApplyDigitalSignature());
                statusCode = RDSGlobals.SignErrorCodes.SuccessfulSign;

                signedFilePath = archivePath + filename;
            }
            catch (Exception ex)
            {
                // Signing error
                ClientLogger.LogError("QuadazaDigitalSignatureClient.Sign.ApplyDigitalSignature()", ex);
                statusCode = RDSGlobals.SignErrorCodes.ApplyDigitalSignatureFailed;
            }

            return statusCode;
        }

        #region Other Functions

        /// <summary>
        /// Guid.Empty from ConnectUser means LOGIN_FAILURE with an empty userId. Any other GUID is
        /// returned as a string together with SUCCESS.
        /// </summary>
        public static RDSGlobals.QuadazaAuthenticationError AuthenticateUser(String username, String password, out String userId)
        {
            RDSGlobals.QuadazaAuthenticationError retVal = RDSGlobals.QuadazaAuthenticationError.LOGIN_FAILURE;
            userId = String.Empty;

            Guid tmpUserId;
            tmpUserId = QuadazaDigitalSignatureClientMethods.ConnectUser(username, password);

            if (tmpUserId != Guid.Empty)
            {
                userId = tmpUserId.ToString() ;
                retVal = RDSGlobals.QuadazaAuthenticationError.SUCCESS;
            }

            return retVal ;
        }

        public static int NewUser(String username, String password, String email, String passwordQuestion, String passwordAnswer)
        {
            return QuadazaDigitalSignatureClientMethods.NewMembershipUser(username, password, email, passwordQuestion, passwordAnswer);
        }

        /// <summary>
        /// The userId string is turned into a Guid with new Guid, which throws FormatException on
        /// text that is not a GUID. The wrappers below that take a string id do the same.
        /// </summary>
        public static int GetCreditCount(String userId)
        {
            return QuadazaDigitalSignatureClientMethods.GetCreditCount(new Guid(userId));
        }

        /// <summary>
        /// Any type other than LOCAL_CERTIFICATE goes to the web certificate list.
        /// </summary>
        public static String GetCertificateList(String userId , RDSGlobals.QuadazaCertificateType type)
        {
            if (type == RDSGlobals.QuadazaCertificateType.LOCAL_CERTIFICATE)
                return QuadazaDigitalSignatureClientMethods.GetLocalCertificateList(new Guid(userId));
            else
                return QuadazaDigitalSignatureClientMethods.GetWebCertificateList(new Guid(userId));
        }

        public static String GetUserEmail(String userId)
        {
            return QuadazaDigitalSignatureClientMethods.GetUserEmail(new Guid(userId));
        }

        #endregion

        #region Company certificate functions

        public static Boolean NewCompanyCertificate(String userId, int idNumber, String friendlyName, String fullName, String email, String PIN)
        {
            String subject;

            // Commas and equals signs become spaces and double quotes are removed, so user text
            // cannot add or split attributes in the comma-separated subject. For example, idNumber
            // 7, email "a@b" and fullName "Doe, J" give "C=IL, E=a@b, O=7 Doe  J".
            subject = "C=IL, E=" + email.Replace(',', ' ').Replace('=', ' ').Replace("\"", String.Empty) + ", O=" + idNumber + " " + fullName.Replace(',', ' ').Replace('=', ' ').Replace("\"", String.Empty);

            return QuadazaDigitalSignatureClientMethods.NewCompanyCertificate(new Guid(userId), idNumber, friendlyName, fullName, subject, PIN);
        }

        public static String GetCreditList(String userId)
        {
            return QuadazaDigitalSignatureClientMethods.GetCreditList(new Guid(userId));
        }

        public static Boolean NewUserCertificate(Guid userId, Guid creditId, String friendlyName, String fullName, String email, 
                                                 String PIN, String certificatePath, String archivePath, 
                                                 String companyName, int companyIdNumber, RDSGlobals.QuadazaCertificateType type )
        {
            String subject;

            Guid caCertId;
            String caCertPass;

            // Cleaned the same way as a company subject. Here O holds the company id number and
            // company name, and CN holds the person's full name.
            subject = "C=IL, E=" + email.Replace(',', ' ').Replace('=', ' ').Replace("\"", String.Empty) + ", O=" + companyIdNumber + " " + companyName.Replace(',', ' ').Replace('=', ' ').Replace("\"", String.Empty) +
                        ", CN=" + fullName.Replace(',', ' ').Replace('=', ' ').Replace("\"", String.Empty);

            // Picks the CA certificate and its password by type. Anything other than
            // LOCAL_CERTIFICATE uses the web CA.
            if (type == RDSGlobals.QuadazaCertificateType.LOCAL_CERTIFICATE)
            {
                caCertId = new Guid("95E1EF19-CB89-47F1-AF57-064EFFBF6E22");
                caCertPass = "<CA_LOCAL_CERT_PASSWORD>" ;
            }
            else
            {
                caCertId = new Guid("48d70322-518b-4fe2-b4a5-0e6c746a8790");
                caCertPass = "<CA_WEB_CERT_PASSWORD>";
            }


            return QuadazaDigitalSignatureClientMethods.NewUserCertificate(userId, caCertId, creditId, caCertPass,
                        friendlyName, fullName, subject, PIN, certificatePath, archivePath, 
                        type, companyIdNumber );
        }

        public static Boolean RevokeCertificate(Guid userId , Guid certificateId, RDSGlobals.QuadazaCertificateType type)
        {
            Guid caCertId;
            String caCertPass;

            // Same CA choice as NewUserCertificate, so a certificate is revoked through the CA of
            // its type.
            if (type == RDSGlobals.QuadazaCertificateType.LOCAL_CERTIFICATE)
            {
                caCertId = new Guid("95E1EF19-CB89-47F1-AF57-064EFFBF6E22");
                caCertPass = "<CA_LOCAL_CERT_PASSWORD>";
            }
            else
            {
                caCertId = new Guid("48d70322-518b-4fe2-b4a5-0e6c746a8790");
                caCertPass = "<CA_WEB_CERT_PASSWORD>";
            }

            return QuadazaDigitalSignatureClientMethods.RevokeCertificate(userId, caCertId, certificateId, caCertPass);
        }

        /// <summary>
        /// Subtracts today's date from the returned expiry DateTime. TimeSpan.Days drops the
        /// fraction toward zero, so an expiry of tomorrow at 18:00 gives 1, and a past expiry gives
        /// a negative count.
        /// </summary>
        public static int GetCertificateValidDays( Guid userId , Guid certificateId)
        {
            //Number of days left till end of usage for certificate
            return (QuadazaDigitalSignatureClientMethods.GetCertificateValidDays(certificateId, userId) - System.DateTime.Today).Days ;
        }

        #endregion
    }
}
