namespace BelmeRix.QuadazaDigitalSignatureService {
    
    
    [System.ServiceModel.ServiceContract(ConfigurationName="QuadazaDigitalSignatureService.IQuadazaDigitalSignatureService")]
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public interface IQuadazaDigitalSignatureService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQuadazaDigitalSignatureService/ConnectUser", ReplyAction="http://tempuri.org/IQuadazaDigitalSignatureService/ConnectUserResponse")]
        System.Guid ConnectUser(string username, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQuadazaDigitalSignatureService/GetCreditCount", ReplyAction="http://tempuri.org/IQuadazaDigitalSignatureService/GetCreditCountResponse")]
        int GetCreditCount(System.Guid userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQuadazaDigitalSignatureService/NewCompanyCertificate", ReplyAction="http://tempuri.org/IQuadazaDigitalSignatureService/NewCompanyCertificateResponse")]
        bool NewCompanyCertificate(System.Guid userId, int idNumber, string friendlyName, string fullName, string subject, string PIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQuadazaDigitalSignatureService/NewUserCertificate", ReplyAction="http://tempuri.org/IQuadazaDigitalSignatureService/NewUserCertificateResponse")]
        BelmeRix.QuadazaDigitalSignatureService.CertificateFiles NewUserCertificate(System.Guid userId, System.Guid companyId, System.Guid creditId, string companyPIN, string friendlyName, string fullName, string subject, string PIN, string DEK, int certificateType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQuadazaDigitalSignatureService/NewUserCertificateWithIdNumber", ReplyAction="http://tempuri.org/IQuadazaDigitalSignatureService/NewUserCertificateWithIdNumberResponse" +
            "")]
        BelmeRix.QuadazaDigitalSignatureService.CertificateFiles NewUserCertificateWithIdNumber(System.Guid userId, System.Guid companyId, System.Guid creditId, string companyPIN, string friendlyName, string fullName, string subject, string PIN, string DEK, int certificateType, int idNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQuadazaDigitalSignatureService/ChangeUserCertificatePIN", ReplyAction="http://tempuri.org/IQuadazaDigitalSignatureService/ChangeUserCertificatePINResponse")]
        bool ChangeUserCertificatePIN(System.Guid userId, System.Guid certificateId, string oldPIN, string newPIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQuadazaDigitalSignatureService/ChangeCompanyCertificatePIN", ReplyAction="http://tempuri.org/IQuadazaDigitalSignatureService/ChangeCompanyCertificatePINResponse")]
        bool ChangeCompanyCertificatePIN(System.Guid userId, System.Guid companyId, string oldPIN, string newPIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQuadazaDigitalSignatureService/GetUserCertificateDEK", ReplyAction="http://tempuri.org/IQuadazaDigitalSignatureService/GetUserCertificateDEKResponse")]
        string GetUserCertificateDEK(System.Guid userId, System.Guid certificateId, string PIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQuadazaDigitalSignatureService/CheckUserCertificatePIN", ReplyAction="http://tempuri.org/IQuadazaDigitalSignatureService/CheckUserCertificatePINResponse")]
        bool CheckUserCertificatePIN(System.Guid userId, System.Guid certificateId, string PIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQuadazaDigitalSignatureService/RevokeCertificate", ReplyAction="http://tempuri.org/IQuadazaDigitalSignatureService/RevokeCertificateResponse")]
        bool RevokeCertificate(System.Guid userId, System.Guid companyId, System.Guid certificateId, string companyPIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQuadazaDigitalSignatureService/LogSignature", ReplyAction="http://tempuri.org/IQuadazaDigitalSignatureService/LogSignatureResponse")]
        bool LogSignature();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQuadazaDigitalSignatureService/GetCompanyList", ReplyAction="http://tempuri.org/IQuadazaDigitalSignatureService/GetCompanyListResponse")]
        BelmeRix.QuadazaDigitalSignatureService.Company[] GetCompanyList(System.Guid userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQuadazaDigitalSignatureService/GetCertificateList", ReplyAction="http://tempuri.org/IQuadazaDigitalSignatureService/GetCertificateListResponse")]
        BelmeRix.QuadazaDigitalSignatureService.Certificate[] GetCertificateList(System.Guid userId, int listType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQuadazaDigitalSignatureService/GetCertificateType", ReplyAction="http://tempuri.org/IQuadazaDigitalSignatureService/GetCertificateTypeResponse")]
        BelmeRix.QuadazaDigitalSignatureService.QuadazaCertificateType GetCertificateType(int certType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQuadazaDigitalSignatureService/UpdateCreditDate", ReplyAction="http://tempuri.org/IQuadazaDigitalSignatureService/UpdateCreditDateResponse")]
        bool UpdateCreditDate(System.Guid userId, System.Guid creditId, System.DateTime ValidUntil);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQuadazaDigitalSignatureService/AddCredit", ReplyAction="http://tempuri.org/IQuadazaDigitalSignatureService/AddCreditResponse")]
        bool AddCredit(System.Guid userId, System.Guid creditId, System.DateTime ValidUntil);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQuadazaDigitalSignatureService/GetCreditList", ReplyAction="http://tempuri.org/IQuadazaDigitalSignatureService/GetCreditListResponse")]
        BelmeRix.QuadazaDigitalSignatureService.Credit[] GetCreditList(System.Guid userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQuadazaDigitalSignatureService/UpdateUserCertificate", ReplyAction="http://tempuri.org/IQuadazaDigitalSignatureService/UpdateUserCertificateResponse")]
        bool UpdateUserCertificate(System.Guid certId, bool hasPicture, bool hasTimeStamp, string picturePath, int position, string signatureLocation, string signatureReason, string timeStampURL);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQuadazaDigitalSignatureService/GetWebCertificateDetails", ReplyAction="http://tempuri.org/IQuadazaDigitalSignatureService/GetWebCertificateDetailsResponse")]
        BelmeRix.QuadazaDigitalSignatureService.QuadazaDigitalWebSignatureDetails GetWebCertificateDetails(System.Guid userId, System.Guid certId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQuadazaDigitalSignatureService/NewMembershipUser", ReplyAction="http://tempuri.org/IQuadazaDigitalSignatureService/NewMembershipUserResponse")]
        int NewMembershipUser(string username, string password, string email, string passwordQuestion, string passwordAnswer);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQuadazaDigitalSignatureService/GetUserEmail", ReplyAction="http://tempuri.org/IQuadazaDigitalSignatureService/GetUserEmailResponse")]
        string GetUserEmail(System.Guid userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQuadazaDigitalSignatureService/GetCertificateDetails", ReplyAction="http://tempuri.org/IQuadazaDigitalSignatureService/GetCertificateDetailsResponse")]
        BelmeRix.QuadazaDigitalSignatureService.Certificate GetCertificateDetails(System.Guid certificateId, System.Guid userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQuadazaDigitalSignatureService/GetMailDesignTemplate", ReplyAction="http://tempuri.org/IQuadazaDigitalSignatureService/GetMailDesignTemplateResponse")]
        BelmeRix.QuadazaDigitalSignatureService.MailDesignTemplate GetMailDesignTemplate(int designCode, bool isEnglish);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQuadazaDigitalSignatureService/WebSignFile", ReplyAction="http://tempuri.org/IQuadazaDigitalSignatureService/WebSignFileResponse")]
        BelmeRix.QuadazaDigitalSignatureService.WebSignErrorCodes WebSignFile(string URL, System.Guid userId, System.Guid certId, string PIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IQuadazaDigitalSignatureService/GetSmtpDetails", ReplyAction="http://tempuri.org/IQuadazaDigitalSignatureService/GetSmtpDetailsResponse")]
        BelmeRix.QuadazaDigitalSignatureService.SmtpDetails[] GetSmtpDetails(string domain);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="WebSignErrorCodes", Namespace="http://schemas.datacontract.org/2004/07/QuadazaDigitalSignature")]
    public enum WebSignErrorCodes : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SuccessfulSign = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PDFFileNotFound = -10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnsupportedFileType = -11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FailedToCreateDirectory = -20,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UserNotConnected = -30,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UnknownCertificateId = -40,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LoadPDFDocumentError = -50,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LoadCertificateError = -66,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WrongPIN = -70,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PFXFileNotFound = -15,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BadTimeStampURL = -80,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ApplyDigitalSignatureFailed = -99,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LoginCancled = -100,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LoginError = -110,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LoginTimedOut = -120,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ClientError = -200,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="QuadazaCertificateType", Namespace="http://schemas.datacontract.org/2004/07/QuadazaDigitalSignature")]
    public enum QuadazaCertificateType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LOCAL_CERTIFICATE = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WEB_CERTIFICATE = 2,
    }
}
