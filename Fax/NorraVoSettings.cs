using System;

namespace ELVAZO.NetworkClient.Fax
{
    struct NorraVoSettings
    { 
        public string RecipientNumber;
        public string RecipientCompany;
        public string RecipientName;
        public string BodyFile;
        public string DocumentType;
        public string Subject;
        public string Notes;
        public string FaxServer;
        public bool SendCover;
        public bool ELVAZOConfiguration;

        /// <summary>
        /// Expects at least eight lines separated by CRLF or LF; fewer throw
        /// IndexOutOfRangeException.
        /// </summary>
        public NorraVoSettings(string settingString)
        {
            FaxServer = "";
            Notes = "";
            string[] s = settingString.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
            RecipientNumber   = s[0];
            BodyFile          = s[1];
            DocumentType      = s[2];
            // Line four is both the cover flag ("1") and the marker "*FAXSERVER", and the marker
            // means no cover.
            if (s[3] == "1")
            {
                SendCover = true;
            }
            else
            {
                SendCover = false;
            }
            if (s[3] == "*FAXSERVER")
            {
                ELVAZOConfiguration = true;
            }
            else
            {
                ELVAZOConfiguration = false;
            }
            RecipientCompany  = s[4];
            RecipientName     = s[5];
            Subject           = s[6];

            // Line eight is the fax server when the marker is set, and the notes otherwise.
            if (ELVAZOConfiguration)
            {
                FaxServer         = s[7];
            }
            else
            {
                Notes             = s[7];
            }
        }
    }
}
