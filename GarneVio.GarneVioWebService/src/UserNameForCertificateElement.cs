using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Security.Tokens;

namespace GarneVio.GarneVioWebService
{
    /// <summary>
    /// The message security of the backup web service binding: a user name and password, with
    /// the server's certificate, referred to by issuer and serial number, protecting the message.
    /// Named in configuration as a binding element extension, since the security element of a
    /// custom binding cannot be configured under Mono.
    /// </summary>
    public class UserNameForCertificateElement : BindingElementExtensionElement
    {
        public override Type BindingElementType
        {
            get { return typeof(SymmetricSecurityBindingElement); }
        }

        protected override BindingElement CreateBindingElement()
        {
            return Create();
        }

        public static SecurityBindingElement Create()
        {
            var security = SecurityBindingElement.CreateUserNameForCertificateBindingElement();
            ((X509SecurityTokenParameters)security.ProtectionTokenParameters).X509ReferenceStyle = X509KeyIdentifierClauseType.IssuerSerial;
            return security;
        }
    }
}
