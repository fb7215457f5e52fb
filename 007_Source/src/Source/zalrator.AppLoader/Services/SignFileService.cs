using System;
using System.Security.Cryptography.X509Certificates;

namespace zalrator.AppLoader.Services
{
    /// <summary>
    /// SignFileService
    /// </summary>
    public class SignFileService
    {
        /// <summary>
        /// Write the signer (Authenticode certificate) of the file
        /// </summary>
        public bool CheckSigner(string dllPath)
        {
            try
            {
                var certificate = X509Certificate.CreateFromSignedFile(dllPath);
                Console.WriteLine($"Signer: {certificate.Subject}");
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Not signed: {dllPath} ({ex.Message})");
                return false;
            }
        }
    }
}
