using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace AppManager.Web
{
    /// <summary>
    /// Posts JSON requests to the game's server and waits for the JSON answer. HttpClient follows
    /// the http_proxy setting; a failed connection or an error status throws.
    /// </summary>
    public class WebInterface
    {
        private static readonly HttpClient client = new HttpClient();

        private string url;
        private string gameId;
        private string secretKey;

        public WebInterface(string url, string gameId, string secretKey)
        {
            this.url = url;
            this.gameId = gameId;
            this.secretKey = secretKey;
        }

        public void JSONRequest(JSONObject request, out JSONObject result)
        {
            string body = request.ToString();
            using (HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, url))
            {
                message.Content = new StringContent(body, Encoding.UTF8, "application/json");
                message.Headers.Add("X-Game-Id", gameId);
                // Signed with a hash of the body and the shared key.
                message.Headers.Add("X-Signature", Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(body + secretKey))));

                using (HttpResponseMessage response = client.Send(message))
                using (StreamReader reader = new StreamReader(response.EnsureSuccessStatusCode().Content.ReadAsStream()))
                {
                    result = JSONObject.Parse(reader.ReadToEnd());
                }
            }
        }
    }
}
