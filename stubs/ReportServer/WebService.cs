// Stands in for the product's web service (ZentavioCommon) that ReportingMgr asks for the report
// server account: whether a domain account is used, and the encrypted DB-user data read from the
// platform installation (InstallationPath\DBUsers, as stubs/Platform writes it).
using System;
using System.IO;
using System.Web.Script.Serialization;
using Zentavio.SecureInfo;

namespace ReportServer
{
    public class WebService
    {
        public const string Root = "/ZENTAVIOWebService/";
        private readonly bool domainAccount;
        private readonly JavaScriptSerializer json = new JavaScriptSerializer();

        public WebService(bool domainAccount)
        {
            this.domainAccount = domainAccount;
        }

        internal string Handle(string method, string body, out int status)
        {
            status = 200;
            switch (method)
            {
                case "ZentavioCommon/IsSsrsDomainAccountEnabled":
                    return json.Serialize(domainAccount);
                case "ZentavioCommon/GetDBUserInfo":
                    // The file holds "login|*|password"; the answer gives "password|*|login".
                    string[] user = ZentavioBase.Core.BISDBUserHelper.GetDBUserInfoFromFile(json.Deserialize<string>(body),
                        new string[] { Declares.ZENTAVIO_CRYPTO_DBUSER_PWHASH(), Declares.ZENTAVIO_CRYPTO_DBUSER_VIKEY() });
                    return json.Serialize(Platform.Program.Encrypt(user[1] + "|*|" + user[0]));
                default:
                    status = 404;
                    return json.Serialize("No such method: " + method);
            }
        }
    }
}
