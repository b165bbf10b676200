/*
 * Checks that QuadazaDigitalSignatureDetails round-trips every field through SetDetails and
 * GetDetails. It also checks that a saved entry appears in the installed-certificate list and the
 * friendly-name lookup, and that an unknown id reads back false. DeleteEntry removes a
 * certificate's registry value and subkey under the local machine certificates path, and the other
 * test classes share it for cleanup.
 */
using System;
using BelmeRix;
using Microsoft.Win32;
using Xunit;

namespace Security.Tests
{
    public class QuadazaDigitalSignatureDetailsTests
    {
        [Fact]
        public void SetDetailsThenGetDetailsGivesBackEveryFieldAndTheEntryIsFound()
        {
            Guid id = Guid.NewGuid();
            string friendlyName = "details " + id;
            // The constructor takes id, friendly name, key paths, archive and signature type. The
            // remaining fields are set below so that every field differs from its default.
            var written = new QuadazaDigitalSignatureDetails(id, friendlyName, "/tmp/key.pfx", "/tmp/key.pfx.cer", "/tmp/archive", 2);
            written.signaturePosition = 3;
            written.signatureHasPicture = 1;
            written.picturePath = "/tmp/picture.png";
            written.signatureHasTimeStamp = 1;
            written.timeStampURL = "http://localhost/tsa";
            written.signatureLocation = "Haifa";
            written.signatureReason = "Approved";
            try
            {
                Assert.True(written.SetDetails());

                var read = new QuadazaDigitalSignatureDetails();
                Assert.True(read.GetDetails(id));
                Assert.Equal(2, read.signatureType);
                Assert.Equal("/tmp/key.pfx", read.privateKeyPath);
                Assert.Equal("/tmp/key.pfx.cer", read.publicKeyPath);
                Assert.Equal("/tmp/archive", read.archivePath);
                Assert.Equal(3, read.signaturePosition);
                Assert.Equal(1, read.signatureHasPicture);
                Assert.Equal("/tmp/picture.png", read.picturePath);
                Assert.Equal(1, read.signatureHasTimeStamp);
                Assert.Equal("http://localhost/tsa", read.timeStampURL);
                Assert.Equal("Haifa", read.signatureLocation);
                Assert.Equal("Approved", read.signatureReason);

                // Each installed entry is an array holding the friendly name and then the id
                // string.
                Assert.Contains(QuadazaDigitalSignatureDetails.GetInstalledCertificates(), entry => entry[0] == friendlyName && entry[1] == id.ToString());
                Assert.Equal(id.ToString(), QuadazaDigitalSignatureDetails.GetCertificateIdByFriendlyName(friendlyName));
            }
            finally
            {
                // Runs in finally, so the entry is removed even if an assert fails.
                DeleteEntry(id);
            }
        }

        [Fact]
        public void GetDetailsOfAnUnknownIdIsFalse()
        {
            Assert.False(new QuadazaDigitalSignatureDetails().GetDetails(Guid.NewGuid()));
        }

        internal static void DeleteEntry(Guid id)
        {
            // CreateSubKey opens the key, creating it when absent, so cleanup also works on a
            // machine where nothing was written.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RDSGlobals.registryCertificatesPath))
            {
                // Removes both a value and a subkey named by the id. Passing false makes each
                // delete a no-op when the name is absent.
                key.DeleteValue(id.ToString(), false);
                key.DeleteSubKeyTree(id.ToString(), false);
            }
        }
    }
}
