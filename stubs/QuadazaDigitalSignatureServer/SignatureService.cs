// Stand-in for the remote signature service, which can't be had here. It implements BelmeRix's
// contract with the state kept in memory: membership is a plain sign-in stand-in, credits are
// bought so a user has none until AddCredit (called only by a test), and certificates are issued
// by its own CA, made with BouncyCastle, which also signs the RFC 3161 time-stamps that it answers.
// Operations that nothing calls throw NotSupportedException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using BelmeRix;
using BelmeRix.QuadazaDigitalSignatureService;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.Utilities.Collections;
using Org.BouncyCastle.X509;

namespace QuadazaDigitalSignatureServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class SignatureService : IQuadazaDigitalSignatureService
    {
        class User { public Guid Id; public string Name, Password, Email; }
        class Authority { public X509Certificate Certificate; public AsymmetricKeyParameter Key; }
        class Company { public Guid Id, OwnerId; public string PIN; public Authority CA; }
        class CreditRecord { public Guid UserId; public Credit Credit; }
        class UserCertificate
        {
            public Guid Id, UserId, CompanyId, CreditId;
            public int Type, IsRevoked;
            public string FriendlyName, FullName, PIN, DEK;
            public byte[] Pfx;
            public DateTime ValidTo;
        }

        static readonly SecureRandom random = new SecureRandom();
        readonly string folder = AppDomain.CurrentDomain.BaseDirectory;
        readonly Authority root;
        readonly TimeStampTokenGenerator timeStamper;
        readonly List<User> users = new List<User>();
        readonly List<Company> companies = new List<Company>();
        readonly List<CreditRecord> credits = new List<CreditRecord>();
        readonly List<UserCertificate> certificates = new List<UserCertificate>();

        public SignatureService()
        {
            root = NewAuthority("C=IL, O=Quadaza Root CA", null);
            foreach (string[] company in ReadRows("Companies.txt"))
                companies.Add(new Company { Id = new Guid(company[0]), PIN = company[1], CA = NewAuthority(company[2], root) });

            AsymmetricCipherKeyPair keys = NewKeyPair();
            X509Certificate timeStampCertificate = Issue("C=IL, O=Quadaza Time-Stamping", keys.Public, root, DateTime.Now.AddYears(10), KeyPurposeID.id_kp_timeStamping);
            timeStamper = new TimeStampTokenGenerator(keys.Private, timeStampCertificate, TspAlgorithms.Sha256, "1.3.6.1.4.1.1.1");
            timeStamper.SetCertificates(CollectionUtilities.CreateStore(new[] { timeStampCertificate }));
        }

        #region Keys and certificates

        IEnumerable<string[]> ReadRows(string file)
        {
            return File.ReadAllLines(Path.Combine(folder, file)).Where(line => line != "" && !line.StartsWith("#")).Select(line => line.Split('\t'));
        }

        static AsymmetricCipherKeyPair NewKeyPair()
        {
            RsaKeyPairGenerator generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(random, 2048));
            return generator.GenerateKeyPair();
        }

        static Authority NewAuthority(string subject, Authority issuer)
        {
            AsymmetricCipherKeyPair keys = NewKeyPair();
            return new Authority { Key = keys.Private, Certificate = Issue(subject, keys.Public, issuer ?? new Authority { Key = keys.Private }, DateTime.Now.AddYears(10), null) };
        }

        /// <summary>
        /// Issues a certificate signed by issuer; a CA certificate when purpose is null
        /// </summary>
        static X509Certificate Issue(string subject, AsymmetricKeyParameter publicKey, Authority issuer, DateTime validTo, KeyPurposeID purpose)
        {
            X509V3CertificateGenerator generator = new X509V3CertificateGenerator();
            X509Name name = new X509Name(subject);
            generator.SetSerialNumber(new BigInteger(63, random).Add(BigInteger.One));
            generator.SetSubjectDN(name);
            generator.SetIssuerDN(issuer.Certificate == null ? name : issuer.Certificate.SubjectDN);
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(validTo.ToUniversalTime());
            generator.SetPublicKey(publicKey);
            generator.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(purpose == null));
            if (purpose == null)
                generator.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.KeyCertSign | KeyUsage.CrlSign));
            else
            {
                generator.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.DigitalSignature | KeyUsage.NonRepudiation));
                generator.AddExtension(X509Extensions.ExtendedKeyUsage, purpose == KeyPurposeID.id_kp_timeStamping, new ExtendedKeyUsage(purpose));
            }
            return generator.Generate(new Asn1SignatureFactory("SHA256WithRSA", issuer.Key, random));
        }

        #endregion

        #region Membership

        User FindUser(Guid userId)
        {
            return users.FirstOrDefault(user => user.Id == userId);
        }

        public int NewMembershipUser(string username, string password, string email, string passwordQuestion, string passwordAnswer)
        {
            RDSGlobals.QuadazaMembershipCreateStatus status = RDSGlobals.QuadazaMembershipCreateStatus.Success;

            if (String.IsNullOrEmpty(username))
                status = RDSGlobals.QuadazaMembershipCreateStatus.InvalidUserName;
            else if (users.Any(user => user.Name == username))
                status = RDSGlobals.QuadazaMembershipCreateStatus.DuplicateUserName;
            else if (email == null || !email.Contains("@"))
                status = RDSGlobals.QuadazaMembershipCreateStatus.InvalidEmail;
            else if (String.IsNullOrEmpty(password))
                status = RDSGlobals.QuadazaMembershipCreateStatus.InvalidPassword;
            else
                users.Add(new User { Id = Guid.NewGuid(), Name = username, Password = password, Email = email });

            return (int)status;
        }

        public Guid ConnectUser(string username, string password)
        {
            User found = users.FirstOrDefault(user => user.Name == username && user.Password == password);
            return found == null ? Guid.Empty : found.Id;
        }

        public string GetUserEmail(Guid userId)
        {
            User user = FindUser(userId);
            return user == null ? String.Empty : user.Email;
        }

        #endregion

        #region Credits

        public bool AddCredit(Guid userId, Guid creditId, DateTime ValidUntil)
        {
            if (FindUser(userId) == null || credits.Any(record => record.Credit.CreditId == creditId))
                return false;

            credits.Add(new CreditRecord { UserId = userId, Credit = new Credit { CreditId = creditId, ValidUntil = ValidUntil } });
            return true;
        }

        public bool UpdateCreditDate(Guid userId, Guid creditId, DateTime ValidUntil)
        {
            CreditRecord found = credits.FirstOrDefault(record => record.UserId == userId && record.Credit.CreditId == creditId);
            if (found != null)
                found.Credit.ValidUntil = ValidUntil;
            return found != null;
        }

        public int GetCreditCount(Guid userId)
        {
            return credits.Count(record => record.UserId == userId && record.Credit.CertificateId == Guid.Empty);
        }

        public Credit[] GetCreditList(Guid userId)
        {
            return credits.Where(record => record.UserId == userId).Select(record => record.Credit).ToArray();
        }

        #endregion

        #region Certificates

        Company FindCompany(Guid companyId, string companyPIN)
        {
            return companies.FirstOrDefault(company => company.Id == companyId && company.PIN == companyPIN);
        }

        public bool NewCompanyCertificate(Guid userId, int idNumber, string friendlyName, string fullName, string subject, string PIN)
        {
            if (FindUser(userId) == null)
                return false;

            companies.Add(new Company { Id = Guid.NewGuid(), OwnerId = userId, PIN = PIN, CA = NewAuthority(subject, root) });
            return true;
        }

        public CertificateFiles NewUserCertificateWithIdNumber(Guid userId, Guid companyId, Guid creditId, string companyPIN, string friendlyName, string fullName, string subject, string PIN, string DEK, int certificateType, int idNumber)
        {
            Company company = FindCompany(companyId, companyPIN);
            CreditRecord credit = credits.FirstOrDefault(record => record.UserId == userId && record.Credit.CreditId == creditId &&
                                                                   record.Credit.CertificateId == Guid.Empty && record.Credit.ValidUntil > DateTime.Now);
            if (FindUser(userId) == null || company == null || credit == null)
                return new CertificateFiles { certificateId = Guid.Empty };

            AsymmetricCipherKeyPair keys = NewKeyPair();
            X509Certificate certificate = Issue(subject, keys.Public, company.CA, credit.Credit.ValidUntil, KeyPurposeID.id_kp_emailProtection);

            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("certificate", new AsymmetricKeyEntry(keys.Private),
                              new[] { new X509CertificateEntry(certificate), new X509CertificateEntry(company.CA.Certificate), new X509CertificateEntry(root.Certificate) });
            MemoryStream pfx = new MemoryStream();
            store.Save(pfx, DEK.ToCharArray(), random);

            UserCertificate issued = new UserCertificate
            {
                Id = Guid.NewGuid(), UserId = userId, CompanyId = companyId, CreditId = creditId, Type = certificateType,
                FriendlyName = friendlyName, FullName = fullName, PIN = PIN, DEK = DEK, Pfx = pfx.ToArray(), ValidTo = credit.Credit.ValidUntil
            };
            certificates.Add(issued);
            credit.Credit.CertificateId = issued.Id;

            return new CertificateFiles
            {
                certificateId = issued.Id,
                privateKey = Convert.ToBase64String(issued.Pfx),
                publicKey = Convert.ToBase64String(certificate.GetEncoded()),
                intermediatePublicKey = Convert.ToBase64String(company.CA.Certificate.GetEncoded()),
                rootPublicKey = Convert.ToBase64String(root.Certificate.GetEncoded())
            };
        }

        Certificate Describe(UserCertificate certificate)
        {
            return new Certificate
            {
                certificateId = certificate.Id, companyId = certificate.CompanyId, creditId = certificate.CreditId, isRevoked = certificate.IsRevoked,
                friendlyName = certificate.FriendlyName, fullName = certificate.FullName, certificateValidTo = certificate.ValidTo,
                creditValidTo = credits.First(record => record.Credit.CreditId == certificate.CreditId).Credit.ValidUntil
            };
        }

        UserCertificate FindCertificate(Guid userId, Guid certificateId)
        {
            return certificates.FirstOrDefault(certificate => certificate.Id == certificateId && certificate.UserId == userId);
        }

        public Certificate[] GetCertificateList(Guid userId, int listType)
        {
            return certificates.Where(certificate => certificate.UserId == userId && certificate.Type == listType).Select(Describe).ToArray();
        }

        public Certificate GetCertificateDetails(Guid certificateId, Guid userId)
        {
            UserCertificate found = FindCertificate(userId, certificateId);
            return found == null ? null : Describe(found);
        }

        public string GetUserCertificateDEK(Guid userId, Guid certificateId, string PIN)
        {
            return CheckUserCertificatePIN(userId, certificateId, PIN) ? FindCertificate(userId, certificateId).DEK : String.Empty;
        }

        public bool CheckUserCertificatePIN(Guid userId, Guid certificateId, string PIN)
        {
            UserCertificate found = FindCertificate(userId, certificateId);
            return found != null && found.PIN == PIN;
        }

        public bool RevokeCertificate(Guid userId, Guid companyId, Guid certificateId, string companyPIN)
        {
            UserCertificate found = FindCertificate(userId, certificateId);
            if (found == null || found.CompanyId != companyId || FindCompany(companyId, companyPIN) == null)
                return false;

            found.IsRevoked = 1;
            return true;
        }

        #endregion

        #region Mail and SMTP

        public MailDesignTemplate GetMailDesignTemplate(int designCode, bool isEnglish)
        {
            return ReadRows("MailAndSmtp.txt").Where(row => row[0] == "mail" && row[1] == designCode.ToString() && bool.Parse(row[2]) == isEnglish)
                                              .Select(row => new MailDesignTemplate { Subject = row[3], Body = row[4] }).FirstOrDefault();
        }

        public SmtpDetails[] GetSmtpDetails(string domain)
        {
            return ReadRows("MailAndSmtp.txt").Where(row => row[0] == "smtp" && row[1] == domain)
                                              .Select(row => new SmtpDetails { host = row[2], port = int.Parse(row[3]), ssl = bool.Parse(row[4]) }).ToArray();
        }

        #endregion

        #region Remote signing

        /// <summary>
        /// Signs the PDF at URL with the user's web certificate, and keeps the signed copy in the
        /// stand-in's folder, under WebSigned
        /// </summary>
        public WebSignErrorCodes WebSignFile(string URL, Guid userId, Guid certId, string PIN)
        {
            byte[] pdf;
            UserCertificate certificate = FindCertificate(userId, certId);

            if (FindUser(userId) == null)
                return WebSignErrorCodes.UserNotConnected;
            if (certificate == null || certificate.Type != (int)RDSGlobals.QuadazaCertificateType.WEB_CERTIFICATE)
                return WebSignErrorCodes.UnknownCertificateId;
            if (certificate.PIN != PIN)
                return WebSignErrorCodes.WrongPIN;
            try
            {
                using (WebClient client = new WebClient())
                    pdf = client.DownloadData(URL);
            }
            catch (Exception)
            {
                return WebSignErrorCodes.PDFFileNotFound;
            }
            string fileName = Path.GetFileName(new Uri(URL).LocalPath);
            if (!fileName.ToLower().EndsWith(".pdf"))
                return WebSignErrorCodes.UnsupportedFileType;

            PDFSignDll.PDFSign signer = new PDFSignDll.PDFSign(String.Empty);
            try
            {
                signer.LoadPDFDocumentFromArray(pdf);
            }
            catch (Exception)
            {
                return WebSignErrorCodes.LoadPDFDocumentError;
            }
            try
            {
                signer.DigitalSignatureCertificate = signer.LoadCertificate(certificate.Pfx, certificate.DEK);
                signer.SignaturePosition = new System.Drawing.Rectangle(30, 40, 100, 100);
                string signedFolder = Path.Combine(folder, "WebSigned", Guid.NewGuid().ToString());
                Directory.CreateDirectory(signedFolder);
                File.WriteAllBytes(Path.Combine(signedFolder, fileName), signer.ApplyDigitalSignature());
            }
            catch (Exception)
            {
                return WebSignErrorCodes.ApplyDigitalSignatureFailed;
            }
            return WebSignErrorCodes.SuccessfulSign;
        }

        #endregion

        #region Time-stamps

        /// <summary>
        /// Answers an RFC 3161 time-stamp request (DER) with a granted response signed by the
        /// stand-in's time-stamping certificate
        /// </summary>
        public byte[] TimeStamp(byte[] request)
        {
            TimeStampResponseGenerator generator = new TimeStampResponseGenerator(timeStamper, TspAlgorithms.Allowed);
            return generator.Generate(new TimeStampRequest(request), new BigInteger(63, random), DateTime.UtcNow).GetEncoded();
        }

        #endregion

        #region Operations that BelmeRix doesn't call

        public CertificateFiles NewUserCertificate(Guid userId, Guid companyId, Guid creditId, string companyPIN, string friendlyName, string fullName, string subject, string PIN, string DEK, int certificateType)
        {
            throw new NotSupportedException();
        }

        public bool ChangeUserCertificatePIN(Guid userId, Guid certificateId, string oldPIN, string newPIN)
        {
            throw new NotSupportedException();
        }

        public bool ChangeCompanyCertificatePIN(Guid userId, Guid companyId, string oldPIN, string newPIN)
        {
            throw new NotSupportedException();
        }

        public bool LogSignature()
        {
            throw new NotSupportedException();
        }

        public BelmeRix.QuadazaDigitalSignatureService.Company[] GetCompanyList(Guid userId)
        {
            throw new NotSupportedException();
        }

        public QuadazaCertificateType GetCertificateType(int certType)
        {
            throw new NotSupportedException();
        }

        public bool UpdateUserCertificate(Guid certId, bool hasPicture, bool hasTimeStamp, string picturePath, int position, string signatureLocation, string signatureReason, string timeStampURL)
        {
            throw new NotSupportedException();
        }

        public QuadazaDigitalWebSignatureDetails GetWebCertificateDetails(Guid userId, Guid certId)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
