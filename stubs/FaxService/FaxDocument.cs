// Stand-in for FAXCOMEXLib.FaxDocument (ProgID FaxComEx.FaxDocument): the document handed to the stand-in fax service.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FAXCOMEXLib
{
    [ProgId("FaxComEx.FaxDocument")]
    public class FaxDocument
    {
        public string Body { get; set; } = "";
        public string Subject { get; set; } = "";
        public string Note { get; set; } = "";
        public FAX_COVERPAGE_TYPE_ENUM CoverPageType { get; set; }
        public string CoverPage { get; set; } = "";
        public string DocumentName { get; set; } = "";
        public FaxRecipients Recipients { get; } = new FaxRecipients();
        public FaxSender Sender { get; } = new FaxSender();

        /// <summary>
        /// Queues one job per recipient on the connected server and returns their IDs.
        /// </summary>
        public object ConnectedSubmit(FaxServer pFaxServer)
        {
            if (!pFaxServer.Connected)
            {
                throw new InvalidOperationException("Der Faxserver ist nicht verbunden.");
            }
            if (Recipients.Count == 0)
            {
                throw new ArgumentException("Das Faxdokument hat keinen Empfänger.");
            }
            List<string> ids = new List<string>();
            foreach (FaxRecipient recipient in Recipients)
            {
                ids.Add(FaxServer.Submit(pFaxServer.ServerName, this, recipient));
            }
            return ids.ToArray();
        }
    }

    public class FaxRecipient
    {
        public string FaxNumber { get; internal set; }
        public string Name { get; internal set; }
    }

    public class FaxRecipients : List<FaxRecipient>
    {
        public FaxRecipient Add(string bstrFaxNumber, string bstrRecipientName)
        {
            FaxRecipient recipient = new FaxRecipient { FaxNumber = bstrFaxNumber, Name = bstrRecipientName };
            Add(recipient);
            return recipient;
        }
    }

    public class FaxSender
    {
        /// <summary>
        /// The stand-in service keeps no sender profiles, so the default sender stays empty.
        /// </summary>
        public void LoadDefaultSender()
        {
        }
    }
}
