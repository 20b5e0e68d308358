namespace GarneVio.Service.Business.BaasConversion
{
    using System;
    using System.IO;
    using System.Net;
    using System.Text;

    /// <summary>
    /// Send grid message builder
    /// </summary>
    public class SendGridMessageBuilder
    {
        /// <summary>
        /// Instance of http web request
        /// </summary>
        private HttpWebRequest httpWebRequest;

        /// <summary>
        /// String buildeer to build an email message
        /// </summary>
        private readonly StringBuilder payload = new StringBuilder();

        /// <summary>
        /// Initializes a new instance of the <see cref="SendGridMessageBuilder"/> class.
        /// </summary>
        /// <param name="emailFrom">From address</param>
        /// <param name="emailTo">To Addresses</param>
        /// <param name="userFullname">User's full name</param>
        /// <param name="login">User login from CIS</param>
        /// <param name="uri">Application URI</param>
        /// <param name="serviceName">Service name</param>
        public SendGridMessageBuilder(string emailFrom, string[] emailTo, string userFullname, string login, string uri, string serviceName)
        {
            var guid = Guid.NewGuid().ToString();
            ConfigureHeader(guid);
            ConfigurePayLoad(guid, emailFrom, emailTo, userFullname, login, uri, serviceName);
            WritePayloadToRequest();
        }

        /// <summary>
        /// Send info.
        /// </summary>
        public void Send()
        {
            using (httpWebRequest.GetResponse())
            {
            }
        }

        /// <summary>
        /// Configure payload.
        /// </summary>
        /// <param name="guid">GUID to set for the email</param>
        /// <param name="emailFrom">From address</param>
        /// <param name="emailTo">To address</param>
        /// <param name="userFullname">User full name</param>
        /// <param name="login">User name to use on registration</param>
        /// <param name="uri">URI to put in email</param>
        /// <param name="serviceName">Service name</param>
        private void ConfigurePayLoad(string guid, string emailFrom, string[] emailTo, string userFullname, string login, string uri, string serviceName)
        {
            AddFormData(guid, "api_user", "<SENDGRID_API_USER>");
            AddFormData(guid, "api_key", "<SENDGRID_API_KEY>");
            AddFormData(guid, "from", emailFrom);
            AddFormData(guid, "subject", ".");
            AddFormData(guid, "html", ".");

           string smtpApiHeader = "{\"filters\" : {\"templates\" : {\"settings\" : {\"enable\" : \"1\",\"template_id\" : \"[TEMPLATEID]\"}}},\"sub\" : {\"%userFullName%\" : [\"[FULLNAME]\"],\"%login%\" : [\"[LOGIN]\"],\"%url%\" : [\"[BORISURI]\"],\"%serviceName%\" : [\"[SERVICENAME]\"]}}";

            smtpApiHeader = smtpApiHeader.Replace("[TEMPLATEID]", "<SENDGRID_TEMPLATE_ID>").
                              Replace("[FULLNAME]", EscapeJson(userFullname)).
                              Replace("[LOGIN]", EscapeJson(login)).
                              Replace("[BORISURI]", EscapeJson(uri)).
                              Replace("[SERVICENAME]", EscapeJson(serviceName));

           AddFormData(guid, "x-smtpapi", smtpApiHeader);

            // Add all to emails
           foreach (var emailAddress in emailTo)
           {
               AddFormData(guid, "\"to[]\"", emailAddress);
           }

            // Add all to names
           foreach (var emailAddress in emailTo)
           {
               AddFormData(guid, "\"toname[]\"", userFullname);
           }

            payload.AppendLine(string.Format("--{0}--", guid));
        }

        /// <summary>
        /// Configures the http header
        /// </summary>
        private void ConfigureHeader(string guid)
        {
            httpWebRequest = WebRequest.Create("https://api.sendgrid.com/api/mail.send.xml") as HttpWebRequest;

            if (httpWebRequest == null)
            {
                throw new NullReferenceException("httpWebRequest");
            }

            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = string.Format("multipart/form-data; boundary=\"{0}\"", guid);
            httpWebRequest.Host = "api.sendgrid.com";
            httpWebRequest.KeepAlive = true;
        }

        /// <summary>
        /// Writes the paylod to the http request
        /// </summary>
        private void WritePayloadToRequest()
        {
            var buffer = Encoding.UTF8.GetBytes(payload.ToString());
            httpWebRequest.ContentLength = buffer.Length;

            using (var reqStream = httpWebRequest.GetRequestStream())
            {
                reqStream.Write(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// Adds data to the form.
        /// </summary>
        /// <param name="guid">
        /// The guid used to mark the form data
        /// </param>
        /// <param name="formdataName">
        /// The formdata name.
        /// </param>
        /// <param name="data">
        /// The data to be added.
        /// </param>
        private void AddFormData(string guid, string formdataName, string data)
        {
            payload.AppendLine(string.Format("--{0}", guid));
            payload.AppendLine("Content-Type: text/plain; charset=utf-8");
            payload.AppendLine(string.Format("Content-Disposition: form-data; name={0}", formdataName));
            payload.AppendLine(string.Empty);
            payload.AppendLine(data);
        }

        /// <summary>
        /// Escapes a value for use inside a JSON string literal.
        /// </summary>
        /// <param name="value">The value to escape.</param>
        /// <returns>The escaped value.</returns>
        private static string EscapeJson(string value)
        {
            return value == null ? null : value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
    }
}
