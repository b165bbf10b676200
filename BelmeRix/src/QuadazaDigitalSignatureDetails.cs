/*
 * Keeps the signing settings for each certificate in the local machine registry. A parent key,
 * RDSGlobals.registryCertificatesPath, maps certificate GUID strings (the value names) to friendly
 * names. A subkey named by each GUID holds that certificate's settings as named values. GetDetails
 * fills the fields from both keys, and SetDetails writes them back. The static helpers only read
 * the parent map, and GetDEK asks the signature service for a user's key for the loaded
 * certificate.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Microsoft.Win32;
using System.Net.Security;
using System.ServiceModel.Security;
using BelmeRix.QuadazaDigitalSignatureService;

namespace BelmeRix
{
    public class QuadazaDigitalSignatureDetails
    {
        //Details
        Guid certificateIdDetails;
        string friendlyName;

        /// <summary>
        /// Defaults to 1 in ResetDetails and is stored in the registry as an integer value.
        /// </summary>
        public int signaturePosition;
        /// <summary>
        /// Stored as an integer value rather than a bool, like signatureHasTimeStamp.
        /// </summary>
        public int signatureHasPicture;
        public string picturePath;

        public string publicKeyPath;
        public string privateKeyPath;
        public string archivePath;

        public int signatureHasTimeStamp;
        public string timeStampURL;

        public string signatureLocation;
        public string signatureReason;

        public int signatureType;

        public QuadazaDigitalSignatureDetails()
        {
            ResetDetails();
        }

        public QuadazaDigitalSignatureDetails(Guid _certificateId, string _friendlyName, string _privateKeyPath, string _publicKeyPath, string _archivePath,
            int _signatureType)
        {
            // Resetting first gives the fields not passed here (position, picture, time stamp,
            // location, reason) empty strings instead of null, so the Trim calls in SetDetails do
            // not throw.
            ResetDetails();

            certificateIdDetails = _certificateId;
            friendlyName = _friendlyName;

            publicKeyPath = _publicKeyPath;
            privateKeyPath = _privateKeyPath;
            archivePath = _archivePath;

            signatureType = _signatureType;
        }

        void ResetDetails()
        {
            certificateIdDetails = Guid.Empty;
            friendlyName = String.Empty;

            signaturePosition = 1;
            signatureHasPicture = 0;
            picturePath = String.Empty;

            publicKeyPath = String.Empty;
            privateKeyPath = String.Empty;
            archivePath = String.Empty;
            
            signatureHasTimeStamp = 0;
            timeStampURL = String.Empty;

            signatureLocation = String.Empty;
            signatureReason = String.Empty;

            signatureType = 1;
        }

        /// <summary>
        /// Returns true only when a non-empty friendly name exists for the id and its subkey is
        /// read without error. Every field is reset first, so a failed call also clears what an
        /// earlier call loaded.
        /// </summary>
        public bool GetDetails(Guid certificateId)
        {
            bool RetVal = false;

            ResetDetails();
            try
            {
                //GET FRIENDLY NAME
                RegistryKey theKey = Registry.LocalMachine.OpenSubKey(RDSGlobals.registryCertificatesPath);
                foreach (string keyName in theKey.GetValueNames())
                {
                    // Both sides are lowercased, so a value name stored in upper case still
                    // matches. If several names match, the last one read wins.
                    if (keyName.ToLower() == certificateId.ToString().ToLower())
                    {
                        friendlyName = theKey.GetValue(keyName).ToString();
                    }
                }
                // OpenSubKey returns null when the path is absent, so a missing parent key ends up
                // in the catch and the method returns false.
                theKey.Close();

                //GET DETAILS
                if (!String.IsNullOrEmpty(friendlyName))
                {
                    certificateIdDetails = certificateId;

                    theKey = Registry.LocalMachine.OpenSubKey(RDSGlobals.registryCertificatesPath + "\\" + certificateIdDetails.ToString());
                    foreach (string keyName in theKey.GetValueNames())
                    {
                        // Names are compared in lower case and unknown names are ignored. Settings
                        // absent from the subkey keep their ResetDetails defaults.
                        switch (keyName.ToLower())
                        {
                            case "type":
                                // A non-numeric value, e.g. Type = "abc", makes Int32.Parse throw
                                // and the whole call returns false, though fields read before it
                                // stay set.
                                signatureType = Int32.Parse(theKey.GetValue(keyName).ToString());
                                break;

                            case "privatekey":
                                privateKeyPath = theKey.GetValue(keyName).ToString();
                                break;

                            // Matches the lowercased form of the "PubliceKey" name that SetDetails
                            // writes.
                            case "publicekey":
                                publicKeyPath = theKey.GetValue(keyName).ToString();
                                break;

                            case "archive":
                                archivePath = theKey.GetValue(keyName).ToString();
                                break;

                            case "position":
                                signaturePosition = Int32.Parse(theKey.GetValue(keyName).ToString());
                                break;

                            case "haspicture":
                                signatureHasPicture = Int32.Parse(theKey.GetValue(keyName).ToString());
                                break;

                            case "picturepath":
                                picturePath = theKey.GetValue(keyName).ToString();
                                break;

                            case "hastimestamp":
                                signatureHasTimeStamp = Int32.Parse(theKey.GetValue(keyName).ToString());
                                break;

                            case "timestampurl":
                                timeStampURL = theKey.GetValue(keyName).ToString();
                                break;

                            case "signaturelocation":
                                signatureLocation = theKey.GetValue(keyName).ToString();
                                break;

                            case "signaturereason":
                                signatureReason = theKey.GetValue(keyName).ToString();
                                break;
                        }
                    }
                    theKey.Close();

                    RetVal = true;
                }
            }
            catch (Exception ex)
            {
                RetVal = false;

                ClientLogger.LogError("QuadazaDigitalSignatureDetails.GetDetails()", ex);
            }

            return RetVal;
        }

        public bool SetDetails()
        {
            bool RetVal = false;
            RegistryKey theKey = null;

            try
            {
                // For example, an object built with the parameterless constructor and never loaded
                // returns false here without touching the registry.
                if (certificateIdDetails == Guid.Empty)
                    return false;

                // CreateSubKey opens the key if it exists or creates it. Writing under the local
                // machine hive can fail for lack of rights, which is logged and returns false.
                theKey = Registry.LocalMachine.CreateSubKey(RDSGlobals.registryCertificatesPath);
                theKey.SetValue(certificateIdDetails.ToString(), friendlyName);
                theKey.Close();

                theKey = Registry.LocalMachine.CreateSubKey(RDSGlobals.registryCertificatesPath + "\\" + certificateIdDetails.ToString());
                // Integer settings are written as numbers and strings are trimmed. A public string
                // field set to null makes Trim throw partway through, leaving the values written
                // so far in place.
                theKey.SetValue("Type", signatureType);
                theKey.SetValue("PrivateKey", privateKeyPath.Trim());
                theKey.SetValue("PubliceKey", publicKeyPath.Trim());
                theKey.SetValue("Archive", archivePath.Trim());

                theKey.SetValue("Position", signaturePosition);
                theKey.SetValue("HasPicture", signatureHasPicture);
                theKey.SetValue("PicturePath", picturePath.Trim());
                theKey.SetValue("HasTimeStamp", signatureHasTimeStamp);
                theKey.SetValue("TimeStampURL", timeStampURL.Trim());

                theKey.SetValue("SignatureLocation", signatureLocation.Trim());
                theKey.SetValue("SignatureReason", signatureReason.Trim());

                theKey.Close();

                RetVal = true;
            }
            catch (Exception ex)
            {
                RetVal = false;
                // Only the subkey can still be open here, since the parent key is closed before
                // the subkey is created.
                if (theKey != null)
                    theKey.Close();

                ClientLogger.LogError("QuadazaDigitalSignatureDetails.SetDetails()", ex);
            }

            return RetVal;
        }

        /// <summary>
        /// Each entry is {friendly name, lowercased id}, in the registry's enumeration order. Any
        /// failure is logged and returns the entries gathered so far, possibly none.
        /// </summary>
        public static List<string[]> GetInstalledCertificates()
        {
            RegistryKey theKey;
            List<string[]> RetVal = new List<string[]>();

            try
            {
                //GET KEY
                theKey = Registry.LocalMachine.OpenSubKey(RDSGlobals.registryCertificatesPath);
                foreach (string keyName in theKey.GetValueNames())
                {
                    RetVal.Add(new string[] {theKey.GetValue(keyName).ToString(), keyName.ToLower() });
                }
                theKey.Close();
            }
            catch (Exception ex)
            {
                ClientLogger.LogError("QuadazaDigitalSignatureDetails.GetInstalledCertificates()", ex);
            }

            return RetVal;
        }

        public static string GetCertificateIdByFriendlyName(string friendlyName)
        {
            string RetVal = String.Empty;

            try
            {
                //GET KEY
                RegistryKey theKey = Registry.LocalMachine.OpenSubKey(RDSGlobals.registryCertificatesPath);
                foreach (string keyName in theKey.GetValueNames())
                {
                    // A case-sensitive exact match. The first matching value name is returned as
                    // stored, not lowercased, and String.Empty means no match or an error.
                    if (theKey.GetValue(keyName).ToString() == friendlyName)
                    {
                        RetVal = keyName;
                        break;
                    }
                }
                theKey.Close();
            }
            catch (Exception ex)
            {
                ClientLogger.LogError("QuadazaDigitalSignatureDetails.GetCertificateIdByFriendlyName()", ex);
            }

            return RetVal;
        }

        /// <summary>
        /// Sends the id held in certificateIdDetails, so GetDetails or the full constructor must
        /// have set it first. Returns String.Empty on failure.
        /// </summary>
        public string GetDEK(Guid userId, string PIN)
        {
            string RetDEK = String.Empty;
            // This call sits outside the try, so an exception from GetClient reaches the caller
            // unlogged.
            QuadazaDigitalSignatureServiceClient theClient = QuadazaDigitalSignatureClientMethods.GetClient();

            try
            {
                RetDEK = theClient.GetUserCertificateDEK(userId, certificateIdDetails, PIN);
                theClient.Close();
            }
            catch (Exception ex)
            {
                ClientLogger.LogError("(Core) QuadazaDigitalSignatureDetails.GetDEK()", ex);
                // Abort rather than Close after a failure, so a faulted client is torn down
                // without a graceful close.
                theClient.Abort();
            }

            return RetDEK;
        }
    }
}
