/*
 * Supplies Flurl an HttpClientHandler whose certificate callback returns true, so every server
 * certificate is accepted without checks.
 */
using Flurl.Http;
using Flurl.Http.Configuration;

namespace Norrador.Core.Hosting.Infrastructure;

public class UntrustedCertClientFactory : DefaultHttpClientFactory
{
    public override HttpMessageHandler CreateMessageHandler()
    {
        return new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = (_, _, _, _) => true
        };
    }
}
