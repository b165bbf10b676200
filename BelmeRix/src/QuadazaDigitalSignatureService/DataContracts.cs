/*
 * Declares the WCF data contracts for messages of the QuadazaDigitalSignature service:
 * certificates, their key files, credits, mail templates and SMTP settings. The classes hold only
 * auto-properties. DataContractSerializer writes each member marked DataMember as an element named
 * exactly like the property, in the namespace given on its class, and reads it back by that name.
 * The serializer runs no constructor, so a member missing from a message keeps its type's default:
 * Guid.Empty, null, zero, false or DateTime.MinValue.
 */
namespace BelmeRix.QuadazaDigitalSignatureService {
    
    
    [System.Runtime.Serialization.DataContractAttribute(Name="Certificate", Namespace="http://schemas.datacontract.org/2004/07/QuadazaDigitalSignature")]
    public partial class Certificate {
        
        /// <summary>
        /// With neither Name nor Order set, the element is called certificateId and members go out
        /// in alphabetical order, so renaming a property changes both its wire name and its place.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid certificateId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid companyId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid creditId { get; set; }
        
        /// <summary>
        /// Carried as an int, not a bool; changing the type changes the contract and stops existing
        /// messages from being read.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int isRevoked { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string friendlyName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string fullName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime creditValidTo { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime certificateValidTo { get; set; }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="CertificateFiles", Namespace="http://schemas.datacontract.org/2004/07/QuadazaDigitalSignature")]
    public partial class CertificateFiles {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid certificateId { get; set; }
        
        /// <summary>
        /// The key fields are plain strings; this contract fixes no encoding for them, so writer
        /// and reader must agree on one elsewhere.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string privateKey { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string publicKey { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string intermediatePublicKey { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string rootPublicKey { get; set; }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="Credit", Namespace="http://schemas.datacontract.org/2004/07/QuadazaDigitalSignature")]
    public partial class Credit {
        
        /// <summary>
        /// Credit uses PascalCase names while Certificate uses camelCase; element names are
        /// case-sensitive, so neither style may be changed to match the other.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid CreditId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid CertificateId { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime ValidUntil { get; set; }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="MailDesignTemplate", Namespace="http://schemas.datacontract.org/2004/07/QuadazaDigitalSignature")]
    public partial class MailDesignTemplate {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Subject { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Body { get; set; }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="SmtpDetails", Namespace="http://schemas.datacontract.org/2004/07/QuadazaDigitalSignature")]
    public partial class SmtpDetails {
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string host { get; set; }
        
        /// <summary>
        /// Declared int, so a value outside the TCP port range still deserializes; only the code
        /// that uses it can reject it.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int port { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ssl { get; set; }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="Company", Namespace="http://schemas.datacontract.org/2004/07/QuadazaDigitalSignature")]
    public partial class Company {
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="QuadazaDigitalWebSignatureDetails", Namespace="http://schemas.datacontract.org/2004/07/QuadazaDigitalSignature")]
    public partial class QuadazaDigitalWebSignatureDetails {
    }
}
