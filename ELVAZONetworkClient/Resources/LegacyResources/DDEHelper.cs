/*
 * Talks to two other programs over DDE: it reads a stored login (user id, password and
 * configuration name) from the tray login controller's LoginData topic, and it drives the archive
 * browser's DDE server with a fixed sequence of commands. The login lookup turns any DDE failure
 * into null, while failures during an archive request reach the caller.
 */
using System;
using NDde;
using NDde.Client;
using NDde.Server;
using ELVAZO.NetworkClient.Model;

namespace ELVAZO.NetworkClient.Resources.LegacyResources
{
    internal static class DDEHelper
    {
        public static DDELoginInfo GetLoginFromDDE()
        {
            using (var client = new DdeClient("ELVAZO-iS System Tray Login Controller", "LoginData"))
            {
                try
                {
                    client.Connect();
                    var info = new DDELoginInfo();
                    // Each item is requested as text with a 100 ms timeout, and NUL characters at
                    // either end of the DDE string are trimmed off.
                    info.userid = client.Request("userid", 100).Trim('\0');
                    info.password = client.Request("password", 100).Trim('\0');
                    info.config = client.Request("config", 100).Trim('\0');
                    client.Disconnect();
                    return info;
                }
                catch (DdeException)
                {
                    // A login controller that is not running, or an item that times out, ends
                    // here, so callers read null as "no remembered login".
                    return null;
                }
            }
        }

        public static void SendArchiveRequest(string archive, string description, string documentClass, string fields, string condition)
        {
            using (DdeClient client = new DdeClient("ISRBRW32", "ISRBRW"))
            {
                client.Connect();
                // /INIT opens the sequence and /RUN closes it. Optional parts are sent only when
                // they hold text, but the condition is always sent, so it must not be null.
                client.Execute("/INIT", 1000);
                client.Execute("/ARCHIVE=" + archive, 1000);
                if (!String.IsNullOrWhiteSpace(description)) client.Execute("/DESC=["+ description.Trim() + "]", 1000);
                if (!String.IsNullOrWhiteSpace(documentClass)) client.Execute("/DOCCLS=" + documentClass.Trim(), 1000);
                if (!String.IsNullOrWhiteSpace(fields)) client.Execute("/LISTFIELDS=[" + fields.Trim() + "]", 1000);
                client.Execute("/CONDITION=[" + condition.Trim() + "]", 1000);
                client.Execute("/RUN", 1000);
                client.Disconnect();
            }
        }

    }

    internal class DDELoginInfo
    {
        public string userid { get; set; }
        public string password { get; set; }
        public string config { get; set; }
    }
}
