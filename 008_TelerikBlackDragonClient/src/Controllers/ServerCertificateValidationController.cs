namespace Telerik.BlackDragon.Client.Controllers
{
    using System.Net;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Setting the callback is process-wide and replaces any callback set before it.
    /// </summary>
    public class ServerCertificateValidationController : IController
    {
        public ServerCertificateValidationController()
        {
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CertificateValidationCallBack);
        }

        private static bool CertificateValidationCallBack(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // If the certificate is a valid, signed certificate, return true.
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }

            //// If the only errors are in the certificate chain, look at each error to determine the cause.
            if (sslPolicyErrors == SslPolicyErrors.RemoteCertificateChainErrors)
            {
                if (chain != null)
                {
                    if (chain.ChainStatus != null)
                    {
                        foreach (var status in chain.ChainStatus)
                        {
                            if ((certificate.Subject == certificate.Issuer) && (status.Status == X509ChainStatusFlags.UntrustedRoot))
                            {
                                // Self-signed certificates with an untrusted root are not trusted.
                                return false;
                            }

                            if (status.Status != X509ChainStatusFlags.NoError)
                            {
                                // If there are any other errors in the certificate chain, the certificate is invalid,
                                // so the method returns false.
                                 return false;
                            }
                        }
                    }
                }

                // When processing reaches this line, no errors were reported in the certificate chain
                // status, so return true.
                return true;
            }
            else
            {
                // In all other cases, return false.
                return false;
            }
        }
    }
}
