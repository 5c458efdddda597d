/*
 * Parses a newline-separated settings text into the values for one fax by reading fixed positions,
 * where the fourth line decides what the eighth line means.
 */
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
            // Both fields that the eighth line may fill start empty, so the one not chosen stays
            // empty rather than null.
            FaxServer = "";
            Notes = "";
            string[] lines = settingString.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
            RecipientNumber   = lines[0];
            BodyFile          = lines[1];
            DocumentType      = lines[2];
            // Any value other than "1" means no cover page, so the "*FAXSERVER" marker also sets
            // SendCover to false.
            if (lines[3] == "1")
            {
                SendCover = true;
            }
            else
            {
                SendCover = false;
            }
            if (lines[3] == "*FAXSERVER")
            {
                ELVAZOConfiguration = true;
            }
            else
            {
                ELVAZOConfiguration = false;
            }
            RecipientCompany  = lines[4];
            RecipientName     = lines[5];
            Subject           = lines[6];

            // Example: a fourth line of "*FAXSERVER" puts the eighth line into FaxServer; "1" or
            // "0" puts it into Notes.
            if (ELVAZOConfiguration)
            {
                FaxServer         = lines[7];
            }
            else
            {
                Notes             = lines[7];
            }
        }
    }
}
