/*
 * Follows one client log file that may still be written or may already be closed. The constructor
 * uses the file's END marker, last write time and lock to decide whether the session is still
 * running. A viewer then polls ReadInfo and, when it returns true, fetches new complete lines with
 * RetrieveNewLines. CalcPerformanceData and SearchLoginLine rescan the whole file from the start
 * through the same stream and reader, so each method seeks before it reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ELVAZO.NetworkClient.Debug
{
    class ElvazoSession
    {
        private FileStream stream = null;
        private StreamReader streamReader = null;
        /// <summary>
        /// Set only by UpdateNormallyEnded, so a file of five bytes or fewer keeps it false.
        /// </summary>
        private bool normallyEnded = false;

        private int updateCounter = 0;
        /// <summary>
        /// Byte offset where the next RetrieveNewLines read begins; 0 means nothing has been read
        /// yet or ResetReadPos was called.
        /// </summary>
        private long lastPos = 0;
        /// <summary>
        /// The length seen at the last change; ReadInfo compares it with the live length to detect
        /// growth.
        /// </summary>
        internal long LastFileLength = 0;

        internal ElvazoSession(string file)
        {
            File = file;
            try
            {
                stream = new FileStream(file, FileMode.Open, FileAccess.Read);
                streamReader = new StreamReader(stream, Encoding.UTF7);
                UpdateNormallyEnded();
                // Mono does not enforce share modes across processes, so the open above succeeds
                // while the client writes too: a log without END that grew within the last 20 polls
                // of the viewer's timer (2 s) counts as running; ReadInfo then ends it after 20
                // quiet polls.
                StillActive = !normallyEnded && DateTime.Now - System.IO.File.GetLastWriteTime(file) < TimeSpan.FromSeconds(2);
            }
            catch (Exception)
            {
                // When the plain open fails, the file is treated as still being written and is
                // reopened so that others may go on reading and writing; normallyEnded is not
                // checked on this path.
                StillActive = true;
                stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                streamReader = new StreamReader(stream, Encoding.UTF7);
            }
            // The starting length, so ReadInfo reports new data only after the file grows past it.
            LastFileLength = stream.Length;
        }

        internal string File { get; private set; }

        internal bool NormallyEnded
        {
            // Reads true for any active session as well as for a file ending in END.
            get { return normallyEnded || StillActive; }
        }

        internal bool StillActive { get; private set; }

        /// <summary>
        /// Returns true when an active file has grown since the last poll, and whenever the session
        /// is no longer active; returns false for an active file that has not changed. Growth
        /// resets the count of quiet polls.
        /// </summary>
        internal bool ReadInfo()
        {
            if (StillActive)
            {
                if (LastFileLength != stream.Length)
                {
                    LastFileLength = stream.Length;
                    updateCounter = 0;
                    return true;
                }
                else
                {
                    updateCounter++;
                    //alle x Wiederholungen versuchen zu prüfen ob der Nutzer sich abgemeldet hat
                    if (updateCounter == 20)
                    {
                        try
                        {
                            // An exclusive open succeeds only once the client has closed the file;
                            // if it fails, the catch keeps the session active. The shared reader
                            // it replaces is closed.
                            StreamReader sharedReader = streamReader;
                            stream = new FileStream(File, FileMode.Open, FileAccess.Read);
                            streamReader = new StreamReader(stream, Encoding.UTF7);
                            sharedReader.Dispose();
                            //Prüfung, ob Datei noch von Client geöffnet wird
                            StillActive = false;
                            UpdateNormallyEnded();
                        }
                        catch (Exception)
                        {
                            //damit jeder Fall abgedeckt ist und er sich nicht aufhängt
                            updateCounter = 0;
                        }
                    }
                    return false;
                }
            }
            return true;
        }

        internal string[] RetrieveNewLines()
        {
            // On the first read of a file over 1,000,000 bytes, only the last 1,000,000 bytes are
            // taken: a 1,500,000-byte file is read from byte 500,000.
            if (lastPos == 0 && stream.Length > 1000000)
            {
                lastPos = stream.Length - 1000000;
            }
            stream.Seek(lastPos, SeekOrigin.Begin);

            var lastLines = streamReader.ReadToEnd();
            int lastLineEnd = -1;

            // Text of fewer than two characters cannot hold a CRLF, so it is returned as one line
            // and lastPos does not move.
            if (lastLines.Length >= 2)
            {
                // The text ends inside an unfinished line, so only lines up to the last CRLF are
                // returned and the tail is read again on the next call.
                if (lastLines.Substring(lastLines.Length - 2) != "\r\n")
                {
                    lastLineEnd = lastLines.LastIndexOf("\r\n");

                    if (lastLineEnd >= 0)
                    {
                        // Example: for "a", CRLF, "b", CRLF, "c", lastLineEnd is 4, so "a" and "b"
                        // are returned and lastPos moves on by 6, which leaves "c" for later.
                        lastPos += lastLineEnd + 2;
                    }
                    else if (lastLineEnd < 0)
                    {
                        // With no CRLF at all, nothing is returned and lastPos stays put, so the
                        // same text is read again next time.
                        return new string[0];
                    }
                }
                else
                {
                    // The text ends in CRLF, so every line is complete: reading resumes at the
                    // stream's current position, and the final CRLF is cut off so that Split gives
                    // no trailing empty line.
                    lastPos = stream.Position;
                    lastLineEnd = lastLines.Length - 2;
                }
                return lastLines.Substring(0, lastLineEnd).Split(new string[] { "\r\n" }, StringSplitOptions.None);
            }
            else
                return lastLines.Length == 0 ? new string[0] : new string[] { lastLines };
        }

        internal void ResetReadPos()
        {
            lastPos = 0;
        }

        internal void UpdateNormallyEnded()
        {
            // A normal end is a file whose last bytes are exactly "END" followed by CRLF.
            var endString = "END\r\n";
            if (stream.Length > endString.Length)
            {
                stream.Seek(stream.Length - endString.Length, SeekOrigin.Begin);
                normallyEnded = streamReader.ReadToEnd() == endString;
            }
        }

        internal string Filename
        {
            get { return Path.GetFileName(File); }
        }

        internal DateTime StartTime
        {
            // Characters 11 to 28 of the file name are parsed as a Windows file time; a shorter
            // name or a non-numeric part throws.
            get { return DateTime.FromFileTime(Convert.ToInt64(Filename.Substring(11, 18))); }
        }

        internal bool Debug
        {
            get { return this.Filename.Contains("DEBUG"); }
        }

        internal List<KeyEntry> CalcPerformanceData()
        {
            List<KeyEntry> result = new List<KeyEntry>();
            // This rewinds the shared stream, so RetrieveNewLines depends on its own seek to
            // lastPos.
            stream.Position = 0;
            while (!streamReader.EndOfStream)
            {
                var currentLine = streamReader.ReadLine();
                var seperator = currentLine.IndexOf(" - ");
                if (seperator > 0)
                {
                    // Only the part before " - " is split on spaces: field 0 is the millisecond
                    // stamp and field 2 is the category. A line not led by a stamp (e.g. a
                    // continuation line) is no entry.
                    var split = currentLine.Substring(0, seperator + 1).Split(' ');
                    int stamp;
                    // The prefix keeps the space before " - ", so "1200 a KEY b - text" splits
                    // into five fields, the last one empty, and passes the length test; fewer than
                    // four words before " - " fail it.
                    if (split.Length > 4 && int.TryParse(split[0], out stamp))
                    {
                        if (split[2] == "KEY")
                        {
                            KeyEntry ke = new KeyEntry();
                            ke.Stamp = TimeSpan.FromMilliseconds(stamp);
                            ke.Text = currentLine.Substring(seperator + 3);
                            result.Add(ke);
                        }
                    }
                }
            }
            return result;
        }

       

        internal UploadInfo SearchLoginLine()
        {
            // Scans the whole file for NETWORK lines whose text starts with "S: USR". The last
            // such line wins, and both fields stay "Unknown" if none is found.
            UploadInfo result = new UploadInfo() { Data = "Unknown", User = "Unknown" };
            stream.Position = 0;
            while (!streamReader.EndOfStream)
            {
                var currentLine = streamReader.ReadLine();
                var seperator = currentLine.IndexOf(" - ");
                if (seperator > 0)
                {
                    var split = currentLine.Substring(0, seperator + 1).Split(' ');
                    if (split.Length > 4)
                    {
                        if (split[2] == "NETWORK")
                        {
                            var cmdTxt = currentLine.Substring(seperator + 3);
                            if (cmdTxt.StartsWith("S: USR"))
                            {
                                // Fixed columns: User comes from characters 7 to 16 and Data from
                                // characters 29 to 38 of the text after " - ", each trimmed, so a
                                // matching line needs at least 39 characters.
                                result.Data = cmdTxt.Substring(29,10).Trim();
                                result.User = cmdTxt.Substring(7, 10).Trim();
                            }
                        }
                    }
                }
            }
            return result;
        }

        internal static string GetHumanReadableFilesize(long size)
        {
            string[] units = { "B", "KB", "MB", "GB" };
            double fileLength = size;
            int unit = 0;

            // Divides by 1024 until the value is below 1024 or the unit is GB: 1536 gives "1.5
            // KB", and larger sizes stay in GB, so 2 TB shows as "2048 GB"; "0.##" prints at most
            // two decimals.
            while (fileLength >= 1024 && unit + 1 < units.Length)
            {
                unit++;
                fileLength /= 1024;
            }
            return String.Format("{0:0.##} {1}", fileLength, units[unit]);
        }

        internal string FileSizeReadable
        {
            get
            { return GetHumanReadableFilesize(LastFileLength); }
        }
    }
}
