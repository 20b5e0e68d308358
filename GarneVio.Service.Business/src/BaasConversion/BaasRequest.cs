/*
 * Builds one HTTP request to the given URI with fixed headers, a JSON content type, and the
 * caller's method and Accept value. The caller can then add cookies and headers, send a UTF-8 body
 * and fetch the response. Calls must go in this order: constructor, AddCookie or AddHeader,
 * WriteData, then GetResponse, because HttpWebRequest refuses header changes once the request
 * stream has been opened.
 */
namespace GarneVio.Service.Business.BaasConversion
{
    using System.Data;
    using System.IO;
    using System.Net;
    using System.Text;

    public class BaasRequest
    {
        private HttpWebRequest HttpWebRequest { get; set; }

        private string Payload { get; set; }

        public BaasRequest(string uri, string method, string accept)
        {
            HttpWebRequest = (HttpWebRequest) WebRequest.Create(uri);
            HttpWebRequest.Method = method;
            HttpWebRequest.Headers.Add("Accept-Encoding", "gzip,deflate");
            HttpWebRequest.KeepAlive = true;
            HttpWebRequest.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/38.0.2125.104 Safari/537.36";
            HttpWebRequest.Accept = accept;
            HttpWebRequest.ContentType = "application/json; charset=UTF-8";
            HttpWebRequest.Headers.Add("Accept-Language", "uk-UA,uk;q=0.8,ru;q=0.6,en-US;q=0.4,en;q=0.2");
        }

        public void AddCookie(string key, string value)
        {
            // The cookie container is created with the first cookie only, and each cookie takes
            // the request's host as its domain so that it is sent to that URI.
            if (HttpWebRequest.CookieContainer == null)
            {
                HttpWebRequest.CookieContainer = new CookieContainer();
            }

            HttpWebRequest.CookieContainer.Add(new Cookie(key, value) { Domain = HttpWebRequest.RequestUri.Host });
        }

        public void AddHeader(string name, string value)
        {
            HttpWebRequest.Headers.Add(name, value);
        }

        public WebResponse GetResponse()
        {
            return HttpWebRequest.GetResponse();
        }

        public void WriteData(string postData)
        {
            Payload = postData;

            byte[] byteArray = Encoding.UTF8.GetBytes(postData);

            // ContentLength counts UTF-8 bytes, not characters, so a body of "é" sets it to 2
            // rather than 1.
            HttpWebRequest.ContentLength = byteArray.Length;

            using (Stream dataStream = HttpWebRequest.GetRequestStream())
            {
                dataStream.Write(byteArray, 0, byteArray.Length);
            }
        }
    }
}
