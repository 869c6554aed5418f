/*
 * Sends named service requests to the remote service with HTTP POST and returns a ServiceResponse
 * instead of throwing. Configure sets the domain that the POST goes to, so it must run before
 * Send. Each Send checks the token once, posts the service name and data as parameters through
 * Request, and decodes the body when the status is OK.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading;
using QUABERIX.Core;
using Newtonsoft.Json;

namespace RemoteServiceClient
{
    internal class ServiceHttpClient
    {
        private static readonly Dictionary<string, ServiceHttpClient> s_Clients =
            new Dictionary<string, ServiceHttpClient>();

        private readonly object m_SyncRoot;
        private readonly string m_ServiceName;
        private string m_Domain;

        public string GetServiceName()
        {
            return m_ServiceName;
        }

        public bool IsConfigured()
        {
            return !string.IsNullOrEmpty(m_Domain);
        }

        public ServiceHttpClient(string serviceName)
        {
            m_SyncRoot = new object();
            m_ServiceName = serviceName;
        }

        public void Configure(string domain, string softName)
        {
            m_Domain = domain;
        }

        public ServiceResponses.ServiceResponse Send(ServiceRequests.ServiceRequest request, CancellationToken token)
        {
            try
            {
                // Cancellation is checked only here, before anything is sent; it yields code -3
                // with empty Data.
                if (token.IsCancellationRequested)
                {
                    return new ServiceResponses.ServiceResponse
                    {
                        Code = -3, ExceptionText = "任务取消", Data = string.Empty
                    };
                }

                JsonConvert.SerializeObject(request);

                var httpRequest = new Request
                {
                    Domain = m_Domain,
                    Method = Method.POST
                };

                httpRequest.AddParameters("service", request.Service);
                httpRequest.AddParameters("data", request.Data);

                var result = httpRequest.GetResponse();

                // An OK body must be a ServiceResponse in JSON. Any other status becomes the code:
                // for example, 404 gives Code 404, the body as ExceptionText and Data left null.
                if (result.Status == HttpStatusCode.OK)
                {
                    return JsonConvert.DeserializeObject<ServiceResponses.ServiceResponse>(result.Content);
                }

                return new ServiceResponses.ServiceResponse
                {
                    Code = (int) result.Status, ExceptionText = result.Content
                };
            }
            catch (System.Exception ex)
            {
                // Any exception, including a body that fails to deserialize, is reported as code
                // -2 with the exception text and empty Data.
                return new ServiceResponses.ServiceResponse
                {
                    Code = -2, ExceptionText = ex.ToString(), Data = string.Empty
                };
            }
        }
    }
}
