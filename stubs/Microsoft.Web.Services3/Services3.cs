// Stand-in for WSE 3.0 (Microsoft.Web.Services3), which no registry here serves: only the UsernameToken
// check that a service's [Policy] asks for. UsernameTokenManager is a SOAP extension, so a derived manager
// listed under soapExtensionTypes in Web.config checks every call.
using System;
using System.Web.Services.Protocols;
using System.Xml;

namespace Microsoft.Web.Services3
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PolicyAttribute : Attribute
    {
        public PolicyAttribute(string name)
        {
        }
    }
}

namespace Microsoft.Web.Services3.Security.Tokens
{
    public class UsernameToken
    {
        public UsernameToken(string username, string password)
        {
            Username = username;
            Password = password;
        }

        public string Username { get; private set; }
        public string Password { get; private set; }
    }

    public class UsernameTokenManager : SoapExtension
    {
        private const string Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";

        /// <summary>
        /// Returns the password the user name must carry; this base knows no user.
        /// </summary>
        protected virtual string AuthenticateToken(UsernameToken token)
        {
            throw new UnauthorizedAccessException("Unknown user name.");
        }

        /// <summary>
        /// For a service with [Policy], refuses a call with a SOAP fault unless its wsse:UsernameToken is
        /// there, AuthenticateToken accepts it and gives back the token's password.
        /// </summary>
        public override void ProcessMessage(SoapMessage message)
        {
            if (message.Stage != SoapMessageStage.AfterDeserialize
                || !Attribute.IsDefined(((SoapServerMessage)message).Server.GetType(), typeof(PolicyAttribute)))
                return;

            XmlElement token = null;
            foreach (SoapHeader header in message.Headers)
            {
                SoapUnknownHeader unknown = header as SoapUnknownHeader;
                if (unknown != null && unknown.Element.LocalName == "Security" && unknown.Element.NamespaceURI == Wsse)
                {
                    unknown.DidUnderstand = true;
                    token = unknown.Element["UsernameToken", Wsse];
                }
            }

            string refusal = "No UsernameToken.";
            if (token != null && token["Username", Wsse] != null && token["Password", Wsse] != null)
            {
                UsernameToken usernameToken = new UsernameToken(token["Username", Wsse].InnerText, token["Password", Wsse].InnerText);
                try
                {
                    if (AuthenticateToken(usernameToken) == usernameToken.Password)
                        return;
                    refusal = "Wrong password.";
                }
                catch (Exception e)
                {
                    refusal = e.Message;
                }
            }
            throw new SoapException(refusal, SoapException.ClientFaultCode);
        }

        public override object GetInitializer(LogicalMethodInfo methodInfo, SoapExtensionAttribute attribute)
        {
            return null;
        }

        public override object GetInitializer(Type serviceType)
        {
            return null;
        }

        public override void Initialize(object initializer)
        {
        }
    }
}
