/*
 * Sits in the HttpClient pipeline, passing each request, with its body when present, to
 * ApiClient's LogMessage and each response to LogResponse before handing the response back. It
 * wraps its own HttpClientHandler with redirects turned off, so 3xx responses reach the caller and
 * the log instead of being followed.
 */
using StreamApiTestClient.Models;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace StreamApiTestClient
{
    public class RequestLogHandler : DelegatingHandler
    {
        ApiClient _apiClient;
        public RequestLogHandler(ApiClient apiClient) : base(new HttpClientHandler() {  AllowAutoRedirect = false}) 
        {
            _apiClient = apiClient;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request.Content != null)
            {
                var reqBody = request.Content.ReadAsStringAsync().Result;
                _apiClient.LogMessage(request, reqBody);
            }
            else
            {
                _apiClient.LogMessage(request);
            }

            var response = base.SendAsync(request, cancellationToken);
            _apiClient.LogResponse(response.Result);

            return response;
        }
    }

}
