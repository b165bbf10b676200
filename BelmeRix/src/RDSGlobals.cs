/*
 * Holds constants and numeric codes shared by the client methods, including registry key paths,
 * listener settings and enumerations whose integer values cross the service boundary. The client
 * methods cast QuadazaCertificateType to int for requests, cast the service's sign result back to
 * SignErrorCodes, and write CertificateStatus as an integer into tab-separated certificate lists,
 * so these numbers act as a contract with the other side. Members with explicit values can be
 * reordered freely, but those relying on implicit numbering cannot.
 */
namespace BelmeRix
{
    public static class RDSGlobals
    {
        #region Registry path constants

        /// <summary>
        /// The main path to the user's registry
        /// </summary>
        public const string registryMainPath = "Software\\QuadazaSignature";

        /// <summary>
        /// The path to the certificates registry folder
        /// </summary>
        public const string registryCertificatesPath = "Software\\QuadazaSignature\\Certificates";

        /// <summary>
        /// General exception return value
        /// </summary>
        public const int EXCEPTION = -1;

        #endregion

        #region User settings constants

        /// <summary>
        /// The default port for the listener program
        /// </summary>
        public const string defaultListenerPort = "13024";

        /// <summary>
        /// Local host address
        /// </summary>
        public const string localHostAddress = "127.0.0.1";

        /// <summary>
        /// Login time out (seconds)
        /// </summary>
        public const int loginTimeOut = 15;

        #endregion

        #region Enumerations


        public enum QuadazaMembershipCreateStatus
        {
            Success = 1,
            DuplicateEmail = -701,
            DuplicateProviderUserKey = -702,
            DuplicateUserName = -703,
            InvalidAnswer = -704,
            InvalidEmail = -705,
            InvalidPassword = -706,
            InvalidProviderUserKey = -707,
            InvalidQuestion = -708,
            InvalidUserName = -709,
            ProviderError = -710,
            UserRejected = -711,
            UnknownError = -720

        };

        /// <summary>
        /// WebSignFile casts the service's integer reply straight to this enum, so values must
        /// match the server's; an unmatched number still casts without error and simply has no
        /// named member.
        /// </summary>
        public enum SignErrorCodes
        {
            None = 0,
            SuccessfulSign = +1,
            PDFFileNotFound = -10,
            UnsupportedFileType = -11,
            PFXFileNotFound = -15,
            FailedToCreateDirectory = -20,
            UserNotConnected = -30,
            UnknownCertificateId = -40,
            CertificateRevoked = -41,
            CertificateOutOfDate = -42,
            UnknownSignatureId = -45,
            LoadPDFDocumentError = -50,
            LoadCertificateError = -66,
            WrongPIN = -70,
            BadTimeStampURL = -80,
            ApplyDigitalSignatureFailed = -99,
            LoginCancled = -100,
            LoginError = -110,
            LoginTimedOut = -120,
            /// <summary>
            /// WebSignFile returns this when the service call throws, since it is the preset value
            /// the catch leaves untouched.
            /// </summary>
            ClientError = -200,
            ServerNotFound = -300,
            /// <summary>
            /// These names repeat members of QuadazaMailSendError with different numbers, for
            /// example -801 here against -101 there, so a shared name does not mean a shared value.
            /// </summary>
            GENERAL_DB_ERROR = -801,
            NO_DATA_FOUND = -802,
            WRONG_ARGUMENTS_FOR_FUNCTION = -803,
            INVALID_ARGUMENTS_FOR_FUNCTION = -804,
            SAVEASFAILED = -805,
            DIRECTORY_NOT_EXISTS = -806,
            FILE_ALRADY_EXISTS = -807,
            EXEC_ERROR = -808,
            UNAUTHORIZED = -809


        };

        public enum QuadazaDigitalError
        {
            CREATE_USER_CERTIFICATE_FAILED = -201,
            REVOKE_CERTIFICATE_FAILED = -202,
            CREATE_COMPANY_CERTIFICATE_FAILED = -203
        };

        public enum QuadazaAuthenticationError
        {
            SUCCESS = 1,
            LOGIN_FAILURE = -110
        };

        public enum QuadazaMailSendError
        {
            SUCCESS = 1,
            GENERAL_DB_ERROR = -101,
            NO_DATA_FOUND = -102,
            MAIL_ERROR = -103,
            ATTACHMENT_NOT_FOUND = -104,
            OUTLOOK_NOT_RESPONDING = -105,
            INVALID_EMAIL = -106
        };

        /// <summary>
        /// quadaza local/remote certificates
        /// </summary>
        public enum QuadazaCertificateType
        {
            /// <summary>
            /// NewUserCertificate writes the key files, the registry entry and the store entries
            /// only for LOCAL_CERTIFICATE; a WEB_CERTIFICATE result just reports success.
            /// </summary>
            LOCAL_CERTIFICATE = 1,
            WEB_CERTIFICATE = 2
        };

        /// <summary>
        /// Certificate status - install/ revoked/ out-of-date
        /// </summary>
        public enum CertificateStatus
        {
            /// <summary>
            /// The later members take 2, 3 and 4 by implicit numbering, and these integers end each
            /// line of the certificate lists, so inserting a member shifts what readers receive.
            /// </summary>
            INSTALLED = 1,
            /// <summary>
            /// The list and status methods test revocation first, so a revoked certificate that is
            /// also out of date reports 2, not 3.
            /// </summary>
            REVOKED, //Doesn't matter only REVOKED
            INVALID, //Out of date
            /// <summary>
            /// Only GetLocalCertificateList produces this, for a valid certificate whose id is not
            /// among the installed details.
            /// </summary>
            REMOTE
        };

        /// <summary>
        /// Send methods - Outlook/ SMTP
        /// </summary>
        public enum QuadazaMailSendMethod
        {
            OUTLOOK = 1,
            OUTLOOK_SEND,
            SMTP
        };

        #endregion
    }
}
