using System;

using BelmeRix;

namespace EvviVan
{
    /// <summary>
    /// The result of Sign, GetSignedFilePathBySignatureId and ValidateBeforeSign
    /// </summary>
    public class SignStatusDTO
    {
        public RDSGlobals.SignErrorCodes status;
        public String signature_id;
        public String debug_message;
        public String signed_file_path;
    }
}
