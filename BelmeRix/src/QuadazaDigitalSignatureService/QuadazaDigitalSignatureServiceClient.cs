/*
 * Gives callers a typed client for a remote WCF service that covers user sign-in, credits, company
 * and user certificates, PINs, web signing, membership users, mail templates and SMTP lookups.
 * Every operation passes its arguments unchanged to the channel that ClientBase builds from the
 * chosen endpoint and binding, and returns the service's reply as it comes back. No checking,
 * caching or conversion happens in this class. The constructor used decides where the binding and
 * address come from. The channel itself is created when Channel is first read.
 */
namespace BelmeRix.QuadazaDigitalSignatureService {
    
    
    /// <summary>
    /// The debugger attribute makes the debugger step over these one-line forwarding methods, so
    /// stepping goes straight into the WCF call instead of stopping here.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    public class QuadazaDigitalSignatureServiceClient : System.ServiceModel.ClientBase<BelmeRix.QuadazaDigitalSignatureService.IQuadazaDigitalSignatureService>, BelmeRix.QuadazaDigitalSignatureService.IQuadazaDigitalSignatureService {
        
        /// <summary>
        /// Reads the endpoint for this contract from the application configuration, so the config
        /// must define exactly one endpoint for the contract, or the endpoint lookup fails.
        /// </summary>
        public QuadazaDigitalSignatureServiceClient() {
        }
        
        /// <summary>
        /// The name picks one endpoint element from the configuration when several exist for this
        /// contract.
        /// </summary>
        public QuadazaDigitalSignatureServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <summary>
        /// Keeps the named endpoint's binding and behaviors but replaces its address with the given
        /// string, which must parse as a URI.
        /// </summary>
        public QuadazaDigitalSignatureServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public QuadazaDigitalSignatureServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// Needs no configuration file, because both the binding and the address are supplied in
        /// code.
        /// </summary>
        public QuadazaDigitalSignatureServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// Each call blocks until the service replies; transport failures and service faults reach
        /// the caller as exceptions, not as a false or empty result.
        /// </summary>
        public System.Guid ConnectUser(string username, string password) {
            return base.Channel.ConnectUser(username, password);
        }
        
        public int GetCreditCount(System.Guid userId) {
            return base.Channel.GetCreditCount(userId);
        }
        
        public bool NewCompanyCertificate(System.Guid userId, int idNumber, string friendlyName, string fullName, string subject, string PIN) {
            return base.Channel.NewCompanyCertificate(userId, idNumber, friendlyName, fullName, subject, PIN);
        }
        
        /// <summary>
        /// Differs from the next operation only by the trailing idNumber, and each goes to its own
        /// service operation, so callers choose which one to use.
        /// </summary>
        public BelmeRix.QuadazaDigitalSignatureService.CertificateFiles NewUserCertificate(System.Guid userId, System.Guid companyId, System.Guid creditId, string companyPIN, string friendlyName, string fullName, string subject, string PIN, string DEK, int certificateType) {
            return base.Channel.NewUserCertificate(userId, companyId, creditId, companyPIN, friendlyName, fullName, subject, PIN, DEK, certificateType);
        }
        
        public BelmeRix.QuadazaDigitalSignatureService.CertificateFiles NewUserCertificateWithIdNumber(System.Guid userId, System.Guid companyId, System.Guid creditId, string companyPIN, string friendlyName, string fullName, string subject, string PIN, string DEK, int certificateType, int idNumber) {
            return base.Channel.NewUserCertificateWithIdNumber(userId, companyId, creditId, companyPIN, friendlyName, fullName, subject, PIN, DEK, certificateType, idNumber);
        }
        
        public bool ChangeUserCertificatePIN(System.Guid userId, System.Guid certificateId, string oldPIN, string newPIN) {
            return base.Channel.ChangeUserCertificatePIN(userId, certificateId, oldPIN, newPIN);
        }
        
        public bool ChangeCompanyCertificatePIN(System.Guid userId, System.Guid companyId, string oldPIN, string newPIN) {
            return base.Channel.ChangeCompanyCertificatePIN(userId, companyId, oldPIN, newPIN);
        }
        
        /// <summary>
        /// The PIN travels as a plain string argument, and the returned string is whatever the
        /// service sends back.
        /// </summary>
        public string GetUserCertificateDEK(System.Guid userId, System.Guid certificateId, string PIN) {
            return base.Channel.GetUserCertificateDEK(userId, certificateId, PIN);
        }
        
        public bool CheckUserCertificatePIN(System.Guid userId, System.Guid certificateId, string PIN) {
            return base.Channel.CheckUserCertificatePIN(userId, certificateId, PIN);
        }
        
        public bool RevokeCertificate(System.Guid userId, System.Guid companyId, System.Guid certificateId, string companyPIN) {
            return base.Channel.RevokeCertificate(userId, companyId, certificateId, companyPIN);
        }
        
        /// <summary>
        /// Sends no arguments, so what the service records is decided entirely on the service side.
        /// </summary>
        public bool LogSignature() {
            return base.Channel.LogSignature();
        }
        
        public BelmeRix.QuadazaDigitalSignatureService.Company[] GetCompanyList(System.Guid userId) {
            return base.Channel.GetCompanyList(userId);
        }
        
        /// <summary>
        /// listType is forwarded as a raw int; which values are valid and what each selects is
        /// defined by the service, as with certType below.
        /// </summary>
        public BelmeRix.QuadazaDigitalSignatureService.Certificate[] GetCertificateList(System.Guid userId, int listType) {
            return base.Channel.GetCertificateList(userId, listType);
        }
        
        public BelmeRix.QuadazaDigitalSignatureService.QuadazaCertificateType GetCertificateType(int certType) {
            return base.Channel.GetCertificateType(certType);
        }
        
        public bool UpdateCreditDate(System.Guid userId, System.Guid creditId, System.DateTime ValidUntil) {
            return base.Channel.UpdateCreditDate(userId, creditId, ValidUntil);
        }
        
        public bool AddCredit(System.Guid userId, System.Guid creditId, System.DateTime ValidUntil) {
            return base.Channel.AddCredit(userId, creditId, ValidUntil);
        }
        
        public BelmeRix.QuadazaDigitalSignatureService.Credit[] GetCreditList(System.Guid userId) {
            return base.Channel.GetCreditList(userId);
        }
        
        /// <summary>
        /// Unlike most certificate operations here, this one passes no user Guid, only the
        /// certificate id and its display settings.
        /// </summary>
        public bool UpdateUserCertificate(System.Guid certId, bool hasPicture, bool hasTimeStamp, string picturePath, int position, string signatureLocation, string signatureReason, string timeStampURL) {
            return base.Channel.UpdateUserCertificate(certId, hasPicture, hasTimeStamp, picturePath, position, signatureLocation, signatureReason, timeStampURL);
        }
        
        public BelmeRix.QuadazaDigitalSignatureService.QuadazaDigitalWebSignatureDetails GetWebCertificateDetails(System.Guid userId, System.Guid certId) {
            return base.Channel.GetWebCertificateDetails(userId, certId);
        }
        
        public int NewMembershipUser(string username, string password, string email, string passwordQuestion, string passwordAnswer) {
            return base.Channel.NewMembershipUser(username, password, email, passwordQuestion, passwordAnswer);
        }
        
        public string GetUserEmail(System.Guid userId) {
            return base.Channel.GetUserEmail(userId);
        }
        
        public BelmeRix.QuadazaDigitalSignatureService.Certificate GetCertificateDetails(System.Guid certificateId, System.Guid userId) {
            return base.Channel.GetCertificateDetails(certificateId, userId);
        }
        
        public BelmeRix.QuadazaDigitalSignatureService.MailDesignTemplate GetMailDesignTemplate(int designCode, bool isEnglish) {
            return base.Channel.GetMailDesignTemplate(designCode, isEnglish);
        }

        /// <summary>
        /// Reports its outcome as a WebSignErrorCodes value rather than a bool, so callers must
        /// check the returned code to know whether signing succeeded.
        /// </summary>
        public BelmeRix.QuadazaDigitalSignatureService.WebSignErrorCodes WebSignFile(string URL, System.Guid userId, System.Guid certId, string PIN) {
            return base.Channel.WebSignFile(URL, userId, certId, PIN);
        }

        /// <summary>
        /// The domain string is forwarded unchanged, and the returned array is handed back as
        /// received from the service.
        /// </summary>
        public BelmeRix.QuadazaDigitalSignatureService.SmtpDetails[] GetSmtpDetails(string domain) {
            return base.Channel.GetSmtpDetails(domain);
        }
    }
}
