/*
 * Runs one client session of a line-based protocol over TCP. It connects, sends the login
 * (optionally inside a TLS handshake) and reads the login reply, then reads server bytes one at a
 * time, splitting them into CR-terminated lines or length-prefixed binary blocks.
 * RunTerminalServerSession owns that loop on the calling thread and hands each parsed server
 * action to DoServerAction, which raises events and builds answer lines, with ComposeScreenAnswer
 * turning the user's screen choice into protocol lines. Help and file requests arm a one-shot
 * reply mode through ChangeAnswerMode, whose callback returns the last action so it is handled
 * again. A background watchdog checks the socket while events are handled and aborts the session
 * thread when the connection looks dead, and after an SSL login a byte-chained XOR cipher encodes
 * the traffic.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.DUCPAdapter.ServerActions;
using ELVAZO.NetworkClient.Events;
using ELVAZO.NetworkClient.Exceptions;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;

namespace ELVAZO.NetworkClient.DUCPAdapter
{
    /// <summary>
    /// Fields carry the state shared between the reading loop, DoServerAction and the watchdog
    /// thread. RunTerminalServerSession resets the stream fields at its start but not the answer
    /// mode, the queued answers or the watchdog event.
    /// </summary>
    public class DUCPAdapter : INetworkClientAdapter
    {
        /// <summary>
        /// Callback the main loop runs when a one-shot answer mode completes. For SimpleLine it
        /// receives the line, for Binary it receives null, and the action it returns is handled
        /// like a parsed server action.
        /// </summary>
        delegate ServerAction AnswerCallbackDelegate(SessionData sessionData, object customData, string simpleLine);
        /// <summary>
        /// Answers sent automatically for the next server action of a given type, kept as a FIFO
        /// per type. DoServerAction dequeues one list per matching action instead of asking the
        /// user.
        /// </summary>
        private Dictionary<Type, Queue<List<ServerAnswer>>> storedServerAnswers = new Dictionary<Type, Queue<List<ServerAnswer>>>();
        /// <summary>
        /// Decides how incoming bytes are read. ScreenAnswer feeds lines to
        /// ProtocolParser.ParseLine, while SimpleLine and Binary hand exactly one answer to
        /// answerCallback and then fall back to ScreenAnswer.
        /// </summary>
        private AnswerMode answerMode = AnswerMode.ScreenAnswer;
        /// <summary>
        /// Length of the pending binary block; -1 means the decimal length line has not been read
        /// yet.
        /// </summary>
        private long estimatedSize = -1;
        private AnswerCallbackDelegate answerCallback = null;
        /// <summary>
        /// Handed back to answerCallback: the ScreenField for field help, the file name for binary
        /// downloads.
        /// </summary>
        private object customData = null;
        /// <summary>
        /// Target for downloaded binary data; the main loop closes it once estimatedSize bytes have
        /// been written.
        /// </summary>
        private Stream byteStream = null;
        /// <summary>
        /// Most recent action passed to DoServerAction. The help and download callbacks return it
        /// so the same action is processed again after their one-shot reply.
        /// </summary>
        private ServerAction lastServerAction = null;
        private static readonly IElvazoClientLog logger = ElvazoClientLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Thread running RunTerminalServerSession; it is the thread WatchDog aborts.
        /// </summary>
        private Thread ducpThread = null;
        /// <summary>
        /// Set on every exit path of RunTerminalServerSession to end the watchdog loop, which waits
        /// on it in one-second steps.
        /// </summary>
        private ManualResetEventSlim watchdogStopper = new ManualResetEventSlim(false);
        private TcpClient tcpSocket = null;
        /// <summary>
        /// False only while DoServerAction runs, so the watchdog checks the socket only while the
        /// main loop is not blocked in a read.
        /// </summary>
        private Boolean suspendWatchDog = true;
        /// <summary>
        /// Consecutive watchdog checks that found the socket readable with no data; any healthy
        /// check resets it to 0.
        /// </summary>
        private int watchDogErrorCount = 0;
        /// <summary>
        /// Written by the static validation callback during the TLS handshake and copied into the
        /// session right after it.
        /// </summary>
        private static String SSLCert = "";
        private static String SSLCipher = "";
        private static String SSLIssuer = "";
        private SslStream sslNetworkStream = null;
        private NetworkStream networkStream = null;
        private StreamWriter streamWriter = null;
        /// <summary>
        /// Parser state that ProtocolParser.ParseLine keeps from one line to the next, including a
        /// stack of screen elements being built.
        /// </summary>
        private ProtocolParserData ppd = null;
        /// <summary>
        /// Collects the bytes of the current line, or of the binary length prefix, up to CR; a new
        /// stream replaces it after each line.
        /// </summary>
        private MemoryStream ms = null;
        /// <summary>
        /// When true, the next received byte logs a timing key. It is set after each send, so each
        /// server response time is logged once.
        /// </summary>
        private bool logAnswerTime = false;

        /// <summary>
        /// Events through which the session asks its host for screens, data and local actions.
        /// DoServerAction and ComposeScreenAnswer raise them synchronously and read the results
        /// back from the event args.
        /// </summary>
        public event EventHandler<InvalidCharSetEventArgs> InvalidCharSetEvent;
        public event EventHandler<ContainerSizeRequestedEventArgs> ContainerSizeRequestedEvent;
        public event EventHandler<ExtendedIndexRequestedEventArgs> ExtendedIndexRequestedEvent;
        public event EventHandler<RequestScreenEventArgs> RequestScreenEvent;
        public event EventHandler<NetworkClientEventArgs> ShowStatusEvent;
        public event EventHandler<NetworkClientEventArgs> LoggedOn;
        public event EventHandler<NetworkClientEventArgs> ExecuteCommand;
        public event EventHandler<NetworkClientEventArgs> ClearRememberedLogin;
        public event EventHandler<NetworkClientEventArgs> PolicyReceived;
        public event EventHandler<ReplaceVarsEventArgs> ReplaceVars;
        public event EventHandler<NetworkClientEventArgs> FileDownloadStarted;
        public event EventHandler<NetworkClientEventArgs> FileDownloadRecordReceived;
        public event EventHandler<FileDownloadCompletedEventArgs> FileDownloadCompleted;
        public event EventHandler<CreateShellLinkEventArgs> CreateShellLink;
        public event EventHandler<NetworkClientEventArgs> SaveConfig;
        public event EventHandler<ArchiveRequestEventArgs> ArchiveRequest;
        public event EventHandler<BinaryFileLoadedEventArgs> BinaryFileLoaded;
        public event EventHandler<BinaryFileRequestedEventArgs> BinaryFileRequested;
        public event EventHandler<FileCopyRequestedEventArgs> FileCopyRequestedEvent;
        public event EventHandler<ClearFolderEventArgs> ClearFolder;

        /// <summary>
        /// Runs a whole session on the calling thread and returns only when the server ends it, the
        /// connection drops or an exception escapes. IOExceptions after connecting and watchdog
        /// aborts end the session by showing a message through RequestScreenEvent and returning.
        /// Other exceptions are rethrown after the watchdog is stopped.
        /// </summary>
        public void RunTerminalServerSession(SessionData sessionData)
        {
            // Clears TLS details of a previous session, so a session without SSL reports empty
            // values.
            sessionData.SessSSLCert = "";
            sessionData.SessSSLCipher = "";
            sessionData.SessSSLIssuer = "";
            sessionData.SessSSLProtocol = "";

            sslNetworkStream = null;
            networkStream = null;
            streamWriter = null;
            ppd = null;
            ms = null;
            logAnswerTime = false;

            // Recorded so WatchDog can abort exactly this thread.
            ducpThread = Thread.CurrentThread;
            try
            {
                ms = new MemoryStream(2048);
                ppd = new ProtocolParserData();
                ppd.ElementStack = new Stack<ScreenElement>();

                #region Connect
                try
                {
                    logger.Key("TIME CONNECTING");

                    logger.DebugFormat("{0} Die Verbindung wird hergestellt...", sessionData.LoginProgram);
                    tcpSocket = new TcpClient();

                    // Builds the three 32-bit values on/off, idle time in ms and probe interval in
                    // ms for the keepalive IOControl: probes start after 30 s of idle and repeat
                    // every 2 s.
                    var bytesize = 4;
                    var onoff = (UInt32)1;
                    var keepalivetime = (UInt32)30000; // 30 sec.
                    var keepaliveinterval = (UInt32)2000;

                    var ioctl_in = new byte[bytesize * 3];
                    Array.Copy(BitConverter.GetBytes(onoff), 0, ioctl_in, 0, bytesize);
                    Array.Copy(BitConverter.GetBytes(keepalivetime), 0, ioctl_in, bytesize, bytesize);
                    Array.Copy(BitConverter.GetBytes(keepaliveinterval), 0, ioctl_in, bytesize * 2, bytesize);
                    tcpSocket.Client.IOControl(IOControlCode.KeepAliveValues, ioctl_in, null);

                    tcpSocket.Connect(sessionData.ConfigClient.ServerAddress, sessionData.ConfigClient.Port);
                    if (sessionData.ConfigClient.UseSsl)
                    {
                        try
                        {
                            // leaveInnerStreamOpen is true, so closing sslNetworkStream after the
                            // login leaves the TCP stream usable for networkStream.
                            // ValidateServerCertificate decides acceptance and fills the static
                            // SSL fields.
                            sslNetworkStream = new SslStream(tcpSocket.GetStream(), true, new RemoteCertificateValidationCallback(ValidateServerCertificate), null);
                            sslNetworkStream.AuthenticateAsClient(sessionData.ConfigClient.ServerAddress);
                        }
                        catch (Exception ex)
                        {
                            // Any handshake failure, including a rejection by
                            // ValidateServerCertificate, surfaces as CertificateFailedException.
                            throw new CertificateFailedException("Fehler bei der Authentifizierung", ex);
                        }

                        // These values were written into the static fields by the validation
                        // callback during AuthenticateAsClient above.
                        sessionData.SessSSLCert = SSLCert;
                        sessionData.SessSSLCipher = SSLCipher;
                        sessionData.SessSSLIssuer = SSLIssuer;
                        sessionData.SessSSLProtocol = sslNetworkStream.SslProtocol.ToString();
                    }
                    // All later traffic, reads and writes, goes over the raw TCP stream rather
                    // than the TLS stream.
                    networkStream = tcpSocket.GetStream();
                    // Code page 1252 maps each char to one byte, and a NewLine of CR matches the
                    // line terminator the reader looks for.
                    streamWriter = new StreamWriter(networkStream, Encoding.GetEncoding(1252));
                    streamWriter.NewLine = "\r";

                    //WatchDog-Thread starten
                    Thread watchdog = new Thread(WatchDog);
                    // Started only after the connection exists, so tcpSocket is set when it polls.
                    // As a background thread it does not keep the process alive.
                    watchdog.Name = "WatchDog";
                    watchdog.IsBackground = true;
                    watchdog.Start();
                }
                catch (Exception ex)
                {
                    // Certificate errors keep their own type. Every other connect failure,
                    // including the keepalive IOControl or the TCP connect, becomes
                    // LoginFailedException.
                    if (ex.GetType() == typeof(CertificateFailedException))
                    {
                        throw ex;
                    }
                    else
                    {
                        throw new LoginFailedException("Fehler beim Verbindungsaufbau", ex);
                    }
                }
                #endregion

                #region Send Login Data
                logger.DebugFormat("{0} Die Logindaten werden gesendet...", sessionData.LoginProgram);
                logger.Key("TIME SEND_LOGIN");

                byte[] readBuffer = new byte[512];    //Antwortpuffer bei der initialen Loginantwort

                //ERST senden (bei der Verschlüsselungsart vom 2004), danach lesen
                if (sessionData.ConfigClient.UseSsl)
                {
                    // Sent as CR-terminated 1252 bytes straight onto the TLS stream, because
                    // streamWriter wraps only the raw stream.
                    Byte[] sendBytes = Encoding.GetEncoding(1252).GetBytes(ProtocolParser.ComposeLogin(sessionData) + "\r");
                    sslNetworkStream.Write(sendBytes, 0, sendBytes.Length);
                    sslNetworkStream.Flush();

                    sslNetworkStream.Read(readBuffer, 0, 512);

                    //SSL-Verschlüsselung (im Login vom 2004) ist einmalig in diesem Fall, danach (im Terminalserver) ändert er sich
                    sslNetworkStream.Close();
                }
                else
                {
                    // Without SSL the login goes through streamWriter, whose NewLine appends the
                    // CR.
                    streamWriter.WriteLine(ProtocolParser.ComposeLogin(sessionData));
                    streamWriter.Flush();
                }
                #endregion

                #region Receive Login-Answer
                // Reads the login reply as plain bytes up to the first CR, without deciphering,
                // and does not store the CR itself. End of stream raises IOException, which the
                // outer catch turns into a connection-lost message.
                int b = 0;
                bool eoLine = false;
                logAnswerTime = true;
                do
                {
                    b = networkStream.ReadByte();
                    if (logAnswerTime)
                    {
                        logger.Key("TIME RECEIVING_LOGIN");
                        logAnswerTime = false;
                    }
                    if (b == -1)
                    {
                        throw new IOException("-1 wurde empfangen.");
                    }
                    else if (b == 13)
                    {
                        eoLine = true;
                    }
                    else
                    {
                        ms.WriteByte((Byte)b);
                    }
                } while (!eoLine);
                logger.Key("TIME RECEIVED_LOGIN");

                // GetBuffer together with Length decodes only the bytes written, not the spare
                // buffer capacity. ms is then replaced so the main loop starts with an empty line.
                String loginAnswer = Encoding.GetEncoding(1252).GetString(ms.GetBuffer(), 0, (int)ms.Length);
                ms = new MemoryStream(2048);

                logger.DebugFormat("{0} Eine Rückmeldung wurde empfangen, die Antwortdaten werden geparst...", sessionData.LoginProgram);
                ProtocolParser.ParseLogin(sessionData, loginAnswer);
                // Resets both cipher directions. Position 0 makes the first SymmetricEncrypt or
                // SymmetricDecrypt call start at key position 1 with a previous byte of 32.
                sessionData.SymetricSendLastChar = 32;
                sessionData.SymetricSendKeyPos = 0;
                sessionData.SymetricReceiveLastChar = 32;
                sessionData.SymetricReceiveKeyPos = 0;
                // Raised after ParseLogin, so handlers see the parsed login data.
                LoggedOn(this, new NetworkClientEventArgs(sessionData));
                #endregion

                #region Receive Answer

                // Stays null until a complete line or binary block yields an action; only then
                // does the handling block below run.
                ServerAction serverAction = null;
                logAnswerTime = true;   //Die erste Serverantwort nach dem Login, das dauert im NT relativ lange.
                int bRead = 0;
                // Loops until DoServerAction handles a SessionEndServerAction, which sets
                // Terminating. The answers for that action are still sent before the condition is
                // checked again.
                while (!sessionData.Terminating)
                {
                    // One byte per ReadByte; -1 means the server closed the connection.
                    int bReadOrig = networkStream.ReadByte();
                    bRead = 0;
                    if (bReadOrig == -1)
                    {
                        throw new IOException("-1 wurde empfangen.");
                    }
                    if (logAnswerTime)
                    {
                        logger.Key("TIME RECEIVING");
                        logAnswerTime = false;
                    }
                    // Binary mode first reads a decimal length line byte by byte, then bulk-reads
                    // that many bytes into byteStream.
                    if (answerMode == AnswerMode.Binary)
                    {
                        logger.DebugFormat("{0} Binäre Antwort", sessionData.LoginProgram);

                        if (ms.Length == 0)
                        {
                            logger.Key("TIME RECEIVING_BINARY");
                            logger.DebugFormat("Es wurde in den binären Empfangsmodus gewechselt.", sessionData.LoginProgram);
                        }
                        // With UseSsl each length digit passes through SymmetricDecrypt, which
                        // advances the receive key position once per byte.
                        if (sessionData.ConfigClient.UseSsl)
                        {
                            bRead = SymmetricDecrypt(sessionData, bReadOrig);
                        }
                        else
                        {
                            bRead = bReadOrig;
                        }

                        // The CR is stored too before the length is parsed.
                        ms.WriteByte((Byte)bRead);

                        // Example: the text 81925 followed by CR parses to 81925, because
                        // Convert.ToInt64 accepts the trailing CR as white space. The bulk reads
                        // then ask for 81920 bytes and then for 5 bytes, when each Read fills its
                        // request.
                        if (estimatedSize == -1 && bRead == 13)
                        {
                            //Die Länge des Streams wurde ermittelt.
                            estimatedSize = Convert.ToInt64(Encoding.GetEncoding(1252).GetString(ms.GetBuffer(), 0, (int)ms.Length));
                            ms = new MemoryStream(2048);

                            logger.DebugFormat("{0} Die Länge des Streams wurde ermittelt {1} Bytes.", sessionData.LoginProgram, estimatedSize);

                            //Diese Länge nun vom Netzwerkstream lesen
                            //Anzeige für den Anwender in die Datenstruktur legen.
                            long bytesReceived = 0;
                            // 80 KB buffer. Each Read asks for at most the remaining count, so no
                            // bytes beyond the block are consumed from the stream.
                            byte[] binaryBuffer = new byte[81920];
                            int percent = 0;
                            int previousPercent = percent;
                            DateTime previousSent = DateTime.Now;
                            DateTime now = DateTime.Now;
                            while (bytesReceived < estimatedSize)
                            {
                                var bytesread = networkStream.Read(binaryBuffer, 0, (int)Math.Min(estimatedSize - bytesReceived, binaryBuffer.Length));
                                if (bytesread <= 0)
                                {
                                    throw new IOException("-1 wurde empfangen.");
                                }
                                byte[] binaryChunk = new byte[bytesread];

                                // Bytes are deciphered one by one in arrival order, keeping the
                                // receive key position in step with the server.
                                if (sessionData.SessSSLUsed)
                                {
                                    for (int i = 0; i < bytesread; i++)
                                    {
                                        binaryChunk[i] = (byte)SymmetricDecrypt(sessionData, binaryBuffer[i]);
                                    }
                                }
                                else
                                {
                                    Array.Copy(binaryBuffer, binaryChunk, bytesread);
                                }
                                byteStream.Write(binaryChunk, 0, bytesread);
                                bytesReceived += bytesread;

                                now = DateTime.Now;
                                // Percent is truncated: 81920 of 200000 bytes gives 40.96 and then
                                // 40. A status goes out only when the percent has changed and more
                                // than one second has passed since the last one.
                                percent = (int)((float)bytesReceived / (float)estimatedSize * 100);
                                if (previousPercent != percent && now.Subtract(previousSent).TotalSeconds > 1)
                                {
                                    previousPercent = percent;
                                    previousSent = now;
                                    logger.DebugFormat("Byte {0} von {1} empfangen...", bytesReceived, estimatedSize);
                                    // The status object exists only for the ShowStatusEvent call
                                    // and is removed afterwards, so later screens do not show it.
                                    sessionData.Status = new ScreenStatus();
                                    sessionData.Status.MaxSteps = 100;
                                    sessionData.Status.CurrentStep = percent;
                                    sessionData.Status.Text = string.Format("Die Datei {0} wird heruntergeladen...", customData);
                                    try
                                    {
                                        DoServerAction(sessionData, new ShowStatusServerAction());
                                    }
                                    catch(Exception ex)
                                    {
                                        logger.DebugFormat("Unerwartetes Verhalten auf der Clientseite.");
                                        throw new NetworkClientException("Unerwartetes Verhalten auf der Clientseite.", ex);
                                    }
                                    sessionData.Status = null;
                                }
                            }
                            byteStream.Close();
                            logger.Key("TIME RECEIVED_BINARY");
                            logger.DebugFormat("{0} Die gesamte Länge des binären Datenstroms wurde empfangen. Die Callback-Routine wird augerufen...", sessionData.LoginProgram);
                            // The callback receives null for the line. BinaryFileReceived returns
                            // the last action, which is then handled again below.
                            serverAction = answerCallback(sessionData, customData, null);
                            // Returning to ScreenAnswer here makes the binary mode one-shot.
                            // estimatedSize keeps its old value until ChangeAnswerMode sets -1
                            // again.
                            answerMode = AnswerMode.ScreenAnswer;
                        }
                    }
                    else
                    {
                        // In the text modes every byte is deciphered when UseSsl is set, so the CR
                        // test below sees the plain byte.
                        if (sessionData.ConfigClient.UseSsl)
                        {
                            bRead = SymmetricDecrypt(sessionData, bReadOrig);
                        }
                        else
                        {
                            bRead = bReadOrig;
                        }
                        // CR ends a line and is not stored; any other byte is appended to ms.
                        if (bRead == 13)
                        {
                            String simpleLine = Encoding.GetEncoding(1252).GetString(ms.GetBuffer(), 0, (int)ms.Length);
                            // SimpleLine mode hands the raw line to the callback instead of the
                            // parser, then returns to ScreenAnswer.
                            if (answerMode == AnswerMode.SimpleLine)
                            {
                                logger.Key("TIME RECEIVED");
                                logger.Debug("Eine einfache Textzeile wurde empfangen. Die Callback-Routine wird augerufen...");
                                serverAction = answerCallback(sessionData, customData, simpleLine);
                                answerMode = AnswerMode.ScreenAnswer;
                            }
                            else
                            {
                                // A null result from ParseLine skips the handling block below, so
                                // reading continues with the next line.
                                serverAction = ProtocolParser.ParseLine(sessionData, ppd, simpleLine);
                            }
                            ms = new MemoryStream(2048);
                        }
                        else
                        {
                            ms.WriteByte((Byte)bRead);
                        }
                    }

                    #region Handle Server Action
                    if (serverAction != null)
                    {
                        logger.DebugFormat("{0} Es wurden Serveraktionen empfangen, welche nun ausgelöst werden...", sessionData.LoginProgram);
                        // Stored before handling so HelpAnswerReceived and BinaryFileReceived can
                        // return it.
                        lastServerAction = serverAction;
                        logger.Key("TIME RECEIVED");
                        // Watchdog checks run only during DoServerAction, while this thread is
                        // waiting on event handlers instead of reading the socket.
                        suspendWatchDog = false;
                        List<ServerAnswer> serverAnswers = null;
                        try
                        {
                            // Exceptions from handlers are wrapped in NetworkClientException,
                            // which the generic catch rethrows after stopping the watchdog.
                            serverAnswers = DoServerAction(sessionData, serverAction);
                            logger.DebugFormat("Es wurden {0} Zeile(n) Antwortdaten generiert, diese werden nun gesendet...", serverAnswers.Count);
                        }
                        catch (Exception ex)
                        {
                            logger.DebugFormat("Unerwartetes Verhalten auf der Clientseite.");
                            throw new NetworkClientException("Unerwartetes Verhalten auf der Clientseite.", ex);
                        }
                        suspendWatchDog = true;
                        logger.Key("TIME SEND");
                        byte[] plainBytes = null;
                        byte[] encryptedBytes = null;
                        // Each answer becomes one protocol line. With SessSSLUsed its 1252 bytes
                        // pass through SymmetricEncrypt one by one in send order and are then
                        // decoded back into a 1252 string for streamWriter.
                        foreach (ServerAnswer serverAnswer in serverAnswers)
                        {
                            String answerLine = ProtocolParser.ComposeAnswer(serverAnswer);
                            String encryptedAnswer = "";
                            if (sessionData.SessSSLUsed)
                            {
                                //Encryption
                                plainBytes = Encoding.GetEncoding(1252).GetBytes(answerLine);

                                encryptedBytes = new byte[plainBytes.Length];
                                for (int i = 0; i < plainBytes.Length; i++)
                                {
                                    encryptedBytes[i] = (byte)SymmetricEncrypt(sessionData, plainBytes[i]);
                                }
                                encryptedAnswer = Encoding.GetEncoding(1252).GetString(encryptedBytes);
                            }
                            else
                            {
                                encryptedAnswer = answerLine;
                            }


                            // Flushed for each answer, so a binary payload that follows is written
                            // after its header line.
                            streamWriter.Write(encryptedAnswer);
                            streamWriter.Flush();

                            // The header line of a BinaryServerAnswer is sent first. The stream
                            // content is then copied on a thread-pool thread while this loop goes
                            // back to reading.
                            if (serverAnswer is BinaryServerAnswer)
                            {
                                logger.DebugFormat("{0} Binäre Daten senden", sessionData.LoginProgram);
                                BinaryServerAnswer binaryServerAnswer = serverAnswer as BinaryServerAnswer;
                                if (binaryServerAnswer.BinaryStream != null)
                                {
                                    ThreadPool.QueueUserWorkItem((x) =>
                                    {
                                        // In SSL mode the payload is read and enciphered byte by
                                        // byte, so the send key position advances once per payload
                                        // byte, continuing after the header line's bytes.
                                        if (sessionData.SessSSLUsed)
                                        {
                                            //Ich muss im SSL Mode jedes einzelne Byte verschlüsseln
                                            for (int i = 0; i < binaryServerAnswer.BinaryStream.Length; i++)
                                            {
                                                streamWriter.BaseStream.WriteByte((Byte)SymmetricEncrypt(sessionData, binaryServerAnswer.BinaryStream.ReadByte()));
                                            }
                                        }
                                        else
                                        {
                                            // Without encryption the stream is copied directly to
                                            // the raw network stream, bypassing streamWriter.
                                            binaryServerAnswer.BinaryStream.CopyTo(networkStream);
                                        }
                                        binaryServerAnswer.BinaryStream.Close();
                                    });
                                }
                            }
                        }
                        // When a binary answer is present the closing flush is skipped; each line
                        // was already flushed above.
                        if ((serverAnswers.Count > 0) && (!serverAnswers.Any(x => x is BinaryServerAnswer)))
                        {
                            streamWriter.Flush();
                        }
                        logger.Key("TIME WAIT_FOR_ANSWER");
                        // The next received byte logs the server's response time.
                        logAnswerTime = true;
                        serverAction = null;
                    }
                    #endregion
                }
                #endregion
            }
            catch (IOException ex)
            {
                // Loss of the connection on any read after connecting ends the session normally.
                // The watchdog is stopped and a message without buttons is shown through
                // RequestScreenEvent before returning.
                watchdogStopper.Set();
                logger.DebugException(ex, "Die Verbindung zum Server wurde unterbrochen. Der Client wird beendet.");
                //Dem Anwender ein Messagebox anzeigen.
                sessionData.Message = new ScreenMessage();
                sessionData.Message.Text = "Die Verbindung zum Server wurde unterbrochen. Der Client wird beendet.";
                sessionData.Message.MessageType = Model.Enums.MessageType.Information;
                sessionData.Message.Buttons = Model.Enums.MessageButtons.None;
                RequestScreenEvent(this, new RequestScreenEventArgs(sessionData));
                return;
            }
            catch (ThreadAbortException ex)
            {
                // Only an abort raised by WatchDog, marked by a WatchDogNotifyObject, is cancelled
                // with ResetAbort and turned into a normal return; other aborts continue.
                if (ex.ExceptionState is WatchDogNotifyObject)
                {
                    watchdogStopper.Set();
                    Thread.ResetAbort();
                    logger.DebugException(ex, "Der Überwachungsjob hat festgestellt, dass die Verbindung zum Server unterbrochen wurde. Der Client wird beendet.");
                    //Dem Anwender ein Messagebox anzeigen.
                    sessionData.Message = new ScreenMessage();
                    sessionData.Message.Text = "Der Überwachungsjob hat festgestellt, dass die Verbindung zum Server unterbrochen wurde. Der Client wird beendet.";
                    sessionData.Message.MessageType = Model.Enums.MessageType.Information;
                    sessionData.Message.Buttons = Model.Enums.MessageButtons.None;
                    RequestScreenEvent(this, new RequestScreenEventArgs(sessionData));
                    return;
                }
                else
                {
                    throw;
                }
            }
            catch
            {
                // Other exceptions, such as LoginFailedException or NetworkClientException, reach
                // the caller.
                watchdogStopper.Set();
                logger.DebugFormat("Bei der Verarbeitung ist ein Fehler aufgetreten. Diese wird nun weitergereicht. :(");
                throw;
            }
            finally
            {
                // Runs on every exit, including the returns above; closes the raw stream and
                // clears the field.
                watchdogStopper.Set();
                if (networkStream != null)
                    networkStream.Close();
                networkStream = null;
            }
        }

        /// <summary>
        /// Called by SslStream during AuthenticateAsClient. Records subject, format and issuer in
        /// the static fields before deciding, so they are set even for a rejected certificate.
        /// Accepts when there are no policy errors, rejects name mismatches, missing certificates
        /// and the chain problems checked below, and otherwise accepts.
        /// </summary>
        public static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            SSLCert = certificate.Subject;
            SSLCipher = certificate.GetFormat();
            SSLIssuer = certificate.Issuer;

            if (sslPolicyErrors == SslPolicyErrors.None)
                return true;

            if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) != 0)
            {
                // Unzureichende Zertifikat-Gültigkeit feststellen
                if (chain != null && chain.ChainStatus != null)
                {
                    // The first chain status decides the outcome. A self-signed certificate, whose
                    // subject equals its issuer, with UntrustedRoot is rejected, and so is any
                    // other status that is not NoError; NoError entries are skipped. With no
                    // status entries, the checks below decide.
                    foreach (X509ChainStatus status in chain.ChainStatus)

                        if ((certificate.Subject == certificate.Issuer) && (status.Status == X509ChainStatusFlags.UntrustedRoot))
                        {
                            //Ein selbst signiertes Zertifikat wird nur akzeptiert, wenn ihm diese Maschine vertraut.
                            return false;
                        }
                        else
                            if ((status.Status != X509ChainStatusFlags.NoError))
                            return false;
                }
            }

            if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
                return false; //Inkohärenter Zertifikatsname => nicht OK

            if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNotAvailable) != 0)
                return false; //Zertifikat nicht übermittelt => nicht OK

            return true; //im übrigen akzeptieren => OK
        }
        /// <summary>
        /// Turns one server action into answer lines. Answers queued for the action's type take
        /// priority over the screen dialogs. The type checks that follow run for every action, each
        /// adding its own answers or raising its own event, and an empty list means nothing is
        /// sent.
        /// </summary>
        private List<ServerAnswer> DoServerAction(SessionData sessionData, ServerAction serverAction)
        {
            logger.DebugFormat("Der Server hat folgende Aktion ausgelöst: {0}", serverAction);
            List<ServerAnswer> serverAnswers = new List<ServerAnswer>();
            // Example: after a DirectEditAction queued an SRI answer for
            // RequestScreenServerAction, the next such action sends the current fields plus that
            // SRI without raising RequestScreenEvent.
            List<ServerAnswer> scheduledServerAnswers = RetrieveScheduledServerAnswers(serverAction.GetType());
            if (scheduledServerAnswers.Count > 0)
            {
                logger.DebugFormat("Für diesen Aktionstyp wurde eine automatische Serverantwort definiert. Diese wird jetzt gesendet...");
                serverAnswers.AddRange(ProtocolParser.ComposeFields(sessionData));
                serverAnswers.AddRange(scheduledServerAnswers);

            }
            else
            {
                // Simuliere den Bildschirm, weil die MenuProgramNotSupportedServerAction kommt
                // wenn ein Menu und Submenu NICHT durchlaufen wurde.
                if (serverAction is MenuProgramNotSupportedServerAction)
                {
                    // A placeholder menu screen at position 0,0,0,0 is pushed so the host has a
                    // screen to show. The loop redisplays it until the user picks Exit, and the
                    // server then gets a NO answer.
                    var ssm = new ScreenStructureMenu();
                    ssm.Position = new Position(0, 0, 0, 0);
                    sessionData.Screens.Add(ssm);

                    while (true)
                    {
                        var screenRequest = new RequestScreenEventArgs(sessionData);
                        screenRequest.CanRetrieveAdditionalData = true;
                        RequestScreenEvent(this, screenRequest);

                        if (screenRequest.Action is Model.Actions.ExitAction)
                        {
                            break;
                        }
                        else
                        { // wenn MNSPS, dann nicht durchgehen lassen
                            logger.DebugFormat("Nur Exit wird aktzeptiert...");
                        }
                    }
                    var mesg = new Model.Actions.MessageAction();
                    mesg.Answer = Model.Enums.MessageAnswer.No;
                    serverAnswers.AddRange(ComposeScreenAnswer(sessionData, mesg));
                }
                if ((serverAction is RequestScreenServerAction) || (serverAction is ConfigLoadedServerAction))
                {
                    // The list is non-empty here only if the menu branch above has already
                    // answered.
                    if (serverAnswers.Count == 0)
                    {
                        // Shows the screen until the user's action yields at least one answer line
                        // or a command for the server. Image help, canvas help and local commands
                        // produce no answer lines, so the screen is shown again.
                        while (true)
                        {
                            var screenRequest = new RequestScreenEventArgs(sessionData);
                            screenRequest.CanRetrieveAdditionalData = true;
                            RequestScreenEvent(this, screenRequest);
                            #region Handle Content Popups
                            ScreenFunctionExternalApp externalAppContentPopup = null;
                            if (screenRequest.Action is Model.Actions.RecordAction)
                            {
                                Model.Actions.RecordAction recordAction = screenRequest.Action as Model.Actions.RecordAction;
                                if (recordAction.ChosenPopup is ScreenFunctionExternalApp)
                                {
                                    externalAppContentPopup = recordAction.ChosenPopup as ScreenFunctionExternalApp;
                                }
                            }
                            if (screenRequest.Action is Model.Actions.FunctionAction)
                            {
                                Model.Actions.FunctionAction functionAction = screenRequest.Action as Model.Actions.FunctionAction;
                                if (functionAction.ChosenFunction is ScreenFunctionExternalApp)
                                {
                                    externalAppContentPopup = functionAction.ChosenFunction as ScreenFunctionExternalApp;
                                }
                            }
                            // The command line of an external-app popup or function is expanded by
                            // ReplaceVars with the current screen and, for records, the chosen
                            // record.
                            if (externalAppContentPopup != null)
                            {
                                ReplaceVarsEventArgs replaceVarsEventArgs = new ReplaceVarsEventArgs(sessionData);
                                replaceVarsEventArgs.SourceString = externalAppContentPopup.CommandLine;
                                replaceVarsEventArgs.CurrentScreen = sessionData.Screens.LastOrDefault();
                                if (screenRequest.Action is Model.Actions.RecordAction)
                                {
                                    replaceVarsEventArgs.CurrentRecord = ((Model.Actions.RecordAction)screenRequest.Action).ChosenRecord;
                                }
                                ReplaceVars(this, replaceVarsEventArgs);
                                //Jetzt eine Kommandozeile für den Server generieren
                                if (replaceVarsEventArgs.TargetString.ToUpper().StartsWith("SERVER "))
                                {
                                    // The prefix test ignores case: a target of "server calc a" is
                                    // sent as EXC with "calc a", the text after the 7-character
                                    // prefix in its original case. Any other result runs locally
                                    // through ExecuteCommand, and the screen is shown again.
                                    serverAnswers.Add(new ServerAnswer(new string[] { "EXC", replaceVarsEventArgs.TargetString.Substring(7) }));
                                    break;
                                }
                                else
                                {
                                    sessionData.Command = replaceVarsEventArgs.TargetString;
                                    ExecuteCommand(this, new NetworkClientEventArgs(sessionData));
                                }
                            }
                            else
                            {
                                // An empty list results, for example, when Exit is refused on a
                                // screen that cannot close.
                                serverAnswers.AddRange(ComposeScreenAnswer(screenRequest.SessionData, screenRequest.Action));
                                if (serverAnswers.Count > 0)
                                {
                                    break;
                                }
                                else
                                {
                                    logger.DebugFormat("Keine gültige Serverantwort, die Bildschirmanzeige wird wiederholt...");
                                }
                            }
                            #endregion
                        }
                    }
                }

            }

            // Message boxes allow no additional data requests and are answered once, without the
            // retry loop.
            if (serverAction is RequestMessageboxServerAction)
            {
                RequestScreenEventArgs screenRequest = new RequestScreenEventArgs(sessionData);
                screenRequest.CanRetrieveAdditionalData = false;
                RequestScreenEvent(this, screenRequest);
                serverAnswers.AddRange(ComposeScreenAnswer(screenRequest.SessionData, screenRequest.Action));
            }

            if (serverAction is ShowStatusServerAction)
            {
                NetworkClientEventArgs ncEventArgs = new NetworkClientEventArgs(sessionData);
                ShowStatusEvent(this, ncEventArgs);
            }

            if (serverAction is CharSetRequestedServerAction)
            {
                // Sends the 224 characters from 32 to 255 as one line, so the server can echo back
                // how it maps them.
                StringBuilder charset = new StringBuilder(224);
                for (int i = 32; i < 256; i++)
                {
                    charset.Append((Char)i);
                }
                serverAnswers.Add(new ServerAnswer(new String[] { charset.ToString() }));

            }

            if (serverAction is CharSetReceivedServerAction)
            {
                var msg = serverAction as CharSetReceivedServerAction;
                Boolean[] validChars = new Boolean[256];
                // ServerCharSet is read as that echo: byte i is valid when position i-32 holds
                // byte i again, for example position 0 holding 32. LF and CR are always marked
                // valid.
                Byte[] srcArray = Encoding.GetEncoding(1252).GetBytes(msg.ServerCharSet);
                for (short i = 0; i < 256; i++)
                {
                    if ((i > 31) && (srcArray[i - 32] == i))
                    {
                        validChars[i] = true;
                    }
                }
                validChars[10] = true;   //LF
                validChars[13] = true;   //CR
                InvalidCharSetEvent(this, new InvalidCharSetEventArgs(validChars, sessionData));
            }

            if (serverAction is CTSRequestedAction)
            {
                logger.Key("TIME CTS_START");
                ContainerSizeRequestedEventArgs containerSizeArgs = new ContainerSizeRequestedEventArgs(sessionData);
                ContainerSizeRequestedEvent(this, containerSizeArgs);
                logger.Key("TIME CTS_END");
                // The size is padded to three digits: 7 becomes 007, 42 becomes 042.
                serverAnswers.Add(new ServerAnswer(new String[] { containerSizeArgs.ContainerSize.ToString("000") }));
            }

            if (serverAction is XIXRequestedAction)
            {
                ExtendedIndexRequestedEventArgs extendedIndexArgs = new ExtendedIndexRequestedEventArgs(sessionData);
                ExtendedIndexRequestedEvent(this, extendedIndexArgs);
                serverAnswers.Add(new ServerAnswer(new String[] { "XIX", extendedIndexArgs.ExtendedIndex }));
            }

            if (serverAction is ExecuteCommandServerAction)
            {
                NetworkClientEventArgs ncEventArgs = new NetworkClientEventArgs(sessionData);
                ExecuteCommand(this, ncEventArgs);
            }

            if (serverAction is ClearRememberedLoginServerAction)
            {
                NetworkClientEventArgs ncEventArgs = new NetworkClientEventArgs(sessionData);
                ClearRememberedLogin(this, ncEventArgs);
            }

            if (serverAction is FileDownloadStartedServerAction)
            {
                NetworkClientEventArgs ncEventArgs = new NetworkClientEventArgs(sessionData);
                FileDownloadStarted(this, ncEventArgs);
            }

            if (serverAction is FileDownloadRecordReceivedServerAction)
            {
                NetworkClientEventArgs ncEventArgs = new NetworkClientEventArgs(sessionData);
                FileDownloadRecordReceived(this, ncEventArgs);
            }

            if (serverAction is FileDownloadCompletedServerAction)
            {
                FileDownloadCompletedEventArgs ncEventArgs = new FileDownloadCompletedEventArgs(((FileDownloadCompletedServerAction)serverAction).FileDownloadParameter,sessionData);
                FileDownloadCompleted(this, ncEventArgs);
            }

            if (serverAction is PolicyReceivedServerAction)
            {
                NetworkClientEventArgs ncEventArgs = new NetworkClientEventArgs(sessionData);
                PolicyReceived(this, ncEventArgs);
            }

            if (serverAction is BinaryFileRequestedAction)
            {
                BinaryFileRequestedAction bfRequestedAction = serverAction as BinaryFileRequestedAction;
                BinaryFileRequestedEventArgs bfRequestedArgs = new BinaryFileRequestedEventArgs(bfRequestedAction.FileName, bfRequestedAction.Convert, sessionData);
                BinaryFileRequested(this, bfRequestedArgs);
                // The answer carries the stream length, or 0 with a null stream when the handler
                // supplied none. The main loop sends the payload after the header line.
                serverAnswers.Add(new BinaryServerAnswer((bfRequestedArgs.BinaryStream != null ? bfRequestedArgs.BinaryStream.Length : 0), bfRequestedArgs.BinaryStream));
            }

            if (serverAction is ShellLinkServerAction)
            {
                CreateShellLinkEventArgs csargs= new CreateShellLinkEventArgs(sessionData);
                csargs.FileName = ((ShellLinkServerAction)serverAction).FileName;
                // A set ClearFolder flag raises ClearFolder instead of creating a link; only one
                // of the two events fires.
                if (((ShellLinkServerAction)serverAction).ClearFolder)
                {
                    ClearFolder(this, new ClearFolderEventArgs(sessionData));
                }
                else
                {
                    CreateShellLink(this, csargs);
                }
            }

            if (serverAction is CanvasFieldRequestedAction)
            {
                CanvasFieldRequestedAction canvasFieldRequestedAction = serverAction as CanvasFieldRequestedAction;
                serverAnswers.Add(ProtocolParser.ComposeCanvasFields(sessionData, canvasFieldRequestedAction.Index));
            }

            if (serverAction is SaveConfigServerAction)
            {
                NetworkClientEventArgs ncEventArgs = new NetworkClientEventArgs(sessionData);
                SaveConfig(this, ncEventArgs);
            }

            if (serverAction is ArchiveRequestServerAction)
            {
                ArchiveRequestEventArgs ncEventArgs = new ArchiveRequestEventArgs(sessionData, ((ArchiveRequestServerAction)serverAction).ArchiveRequest);
                ArchiveRequest(this, ncEventArgs);
            }

            if (serverAction is FileCopyRequestedAction)
            {
                FileCopyRequestedAction fileCopyRequestedAction = serverAction as FileCopyRequestedAction;
                FileCopyRequestedEventArgs fileCopyRequestedEventArgs = new FileCopyRequestedEventArgs(sessionData)
                {
                    SourceFile = fileCopyRequestedAction.SourceFile,
                    DestinationFile = fileCopyRequestedAction.DestinationFile,
                    Mode = fileCopyRequestedAction.Mode
                };
                FileCopyRequestedEvent(this, fileCopyRequestedEventArgs);
                // The handler fills in DestinationFileName, which goes back to the server in a PCT
                // line.
                serverAnswers.Add(new ServerAnswer(new String[] { "PCT", fileCopyRequestedEventArgs.DestinationFileName }));
            }

            // Clearing the screens and setting Terminating ends the main loop once this action's
            // answers have been sent.
            if (serverAction is SessionEndServerAction)
            {
                sessionData.Screens.Clear();
                sessionData.Terminating = true;
            }
            return serverAnswers;
        }
        /// <summary>
        /// Arms a one-shot answer mode, setting all five fields together so no value from a
        /// previous mode stays in use. ComposeScreenAnswer calls it while building the request, so
        /// the mode is already active when the server's reply arrives.
        /// </summary>
        private void ChangeAnswerMode(AnswerCallbackDelegate answerCallback, object customData, AnswerMode answerMode, Stream byteStream, long estimatedSize)
        {
            this.answerCallback = answerCallback;
            this.customData = customData;
            this.answerMode = answerMode;
            this.byteStream = byteStream;
            this.estimatedSize = estimatedSize;
        }
        /// <summary>
        /// Used by the one-shot callbacks so the main loop handles the same action again once their
        /// reply has been processed.
        /// </summary>
        private ServerAction RetrieveLastServerAction()
        {
            logger.Debug("Die letzte Server-Aktion wurde angerufen.");
            return lastServerAction;
        }
        /// <summary>
        /// Maps the user's screen action to protocol answer lines. Most send the settings and
        /// current field values first, then one command line such as FKT, REC or SRC. Help-only and
        /// local actions show a message or run a command and return an empty list, and unknown
        /// action types throw RemoteProcessException.
        /// </summary>
        private List<ServerAnswer> ComposeScreenAnswer(SessionData sessionData, Model.Actions.ScreenAction screenAction)
        {
            logger.DebugFormat("Die Antwortdaten werden für folgende Aktion zusammengestellt: {0}", screenAction);
            List<ServerAnswer> serverAnswers = new List<ServerAnswer>();
            if (screenAction is Model.Actions.ExitAction)
            {
                Model.Actions.ExitAction exitAction = screenAction as Model.Actions.ExitAction;
                // A shutdown exit is sent with EXSD whether or not the screen may close.
                if (exitAction.SystemIsShuttingdown)
                {
                    serverAnswers.AddRange(ProtocolParser.ComposeSettings(sessionData));
                    serverAnswers.Add(new ServerAnswer(new String[] { "FKT", "EXSD" }));
                }
                else
                {
                    var ss = sessionData.Screens.LastOrDefault();
                    // A screen that cannot close refuses Exit: an error message is shown and
                    // cleared again, and no answer is returned, so the caller's loop shows the
                    // screen again.
                    if ((ss != null) && (!ss.CanClose))
                    {
                        logger.DebugFormat("Dieses Fenster darf nicht geschlossen werden. Das CanClose-Flag wurde entfernt.");
                        sessionData.Message = new ScreenMessage();
                        sessionData.Message.Text = "Dieses Fenster kann nicht geschlossen werden. Bitte setzen Sie die Verarbeitung mit EINGABE oder einer anderen Funktion fort.";
                        sessionData.Message.MessageType = Model.Enums.MessageType.Error;
                        sessionData.Message.Buttons = Model.Enums.MessageButtons.None;
                        RequestScreenEventArgs screenRequest = new RequestScreenEventArgs(sessionData);
                        RequestScreenEvent(this, screenRequest);
                        sessionData.Message = null;
                    }
                    else 
                    { 
                        serverAnswers.AddRange(ProtocolParser.ComposeSettings(sessionData));
                        serverAnswers.Add(new ServerAnswer(new String[] { "FKT", "EXIT" }));
                    }
                }
            }
            else if (screenAction is Model.Actions.EnterAction)
            {
                serverAnswers.AddRange(ProtocolParser.ComposeSettings(sessionData));
                serverAnswers.AddRange(ProtocolParser.ComposeFields(sessionData));
                serverAnswers.Add(new ServerAnswer(new String[] { "FKT", "0000" }));
            }
            else if (screenAction is Model.Actions.ContainerAction)
            {
                serverAnswers.AddRange(ProtocolParser.ComposeSettings(sessionData));
                serverAnswers.AddRange(ProtocolParser.ComposeFields(sessionData));
                // Container action types other than Previous and Next send the settings and fields
                // without an FKT line.
                switch (((Model.Actions.ContainerAction)screenAction).ActionType)
                {
                    case Model.Enums.ContainerActionType.Previous:
                        serverAnswers.Add(new ServerAnswer(new String[] { "FKT", "PREV" }));
                        break;
                    case Model.Enums.ContainerActionType.Next:
                        serverAnswers.Add(new ServerAnswer(new String[] { "FKT", "NEXT" }));
                        break;
                }
            }
            else if (screenAction is Model.Actions.FunctionAction)
            {
                Model.Actions.FunctionAction functionAction = screenAction as Model.Actions.FunctionAction;
                serverAnswers.AddRange(ProtocolParser.ComposeSettings(sessionData));
                serverAnswers.AddRange(ProtocolParser.ComposeFields(sessionData));
                // Additional functions are sent with ADP and all others with FKT, both using the
                // function name.
                if (functionAction.ChosenFunction is ScreenFunctionAdditional)
                {
                    serverAnswers.Add(new ServerAnswer(new String[] { "ADP", functionAction.ChosenFunction.Name }));
                }
                else
                {
                    serverAnswers.Add(new ServerAnswer(new String[] { "FKT", functionAction.ChosenFunction.Name }));
                }
            }
            else if (screenAction is Model.Actions.RecordAction)
            {
                serverAnswers.AddRange(ProtocolParser.ComposeSettings(sessionData));

                Model.Actions.RecordAction recordAction = screenAction as Model.Actions.RecordAction;
                serverAnswers.AddRange(ProtocolParser.ComposeFields(sessionData));
                // REC carries the record key, the popup name, the marking as an integer and the
                // record count.
                serverAnswers.Add(new ServerAnswer(new String[] { "REC", recordAction.ChosenRecord.Key, recordAction.ChosenPopup.Name, ((int)recordAction.Markierung).ToString(), recordAction.RecordCount.ToString() }));
                // When the popup text lacks the degree sign, the popup is stored as the default on
                // the first ScreenContainer of the last screen.
                if (!recordAction.ChosenPopup.Text.Contains("°"))
                { //Man möchte die Combo anzeigen => Combobox merken, Anzeige erst im Container vornehmen.
                    ScreenContainer screenContainer = sessionData.Screens.Last().Elements.FindScreenElement(x => x is ScreenContainer) as ScreenContainer;
                    screenContainer.DefaultPopup = recordAction.ChosenPopup;
                }
            }
            else if (screenAction is Model.Actions.SearchAction)
            {
                Model.Actions.SearchAction searchAction = screenAction as Model.Actions.SearchAction;
                serverAnswers.AddRange(ProtocolParser.ComposeFields(sessionData));
                serverAnswers.Add(new ServerAnswer(new String[] { "SRC", searchAction.ScreenField.Name }));
            }
            else if (screenAction is Model.Actions.LookupAction)
            {
                Model.Actions.LookupAction lookupAction = screenAction as Model.Actions.LookupAction;
                serverAnswers.AddRange(ProtocolParser.ComposeFields(sessionData));
                serverAnswers.Add(new ServerAnswer(new String[] { "SRI", lookupAction.ScreenField.Name }));
            }
            else if (screenAction is Model.Actions.DirectEditAction)
            {
                Model.Actions.DirectEditAction directEditAction = screenAction as Model.Actions.DirectEditAction;
                serverAnswers.AddRange(ProtocolParser.ComposeFields(sessionData));
                // The same SRI is also queued for the next RequestScreenServerAction, so
                // DoServerAction answers that action once without asking the user.
                serverAnswers.Add(new ServerAnswer(new String[] { "SRI", directEditAction.ScreenField.Name }));

                List<ServerAnswer> scheduledServerAnswers = new List<ServerAnswer>();
                scheduledServerAnswers.Add(new ServerAnswer(new String[] { "SRI", directEditAction.ScreenField.Name }));
                StoreScheduledServerAnswers(scheduledServerAnswers, typeof(RequestScreenServerAction));
            }
            else if (screenAction is Model.Actions.FieldHelpAction)
            {
                Model.Actions.FieldHelpAction fieldHelpAction = screenAction as Model.Actions.FieldHelpAction;
                serverAnswers.Add(new ServerAnswer(new String[] { "HLP", fieldHelpAction.ScreenField.Name }));
                // HLP asks for the help text. The reply arrives as one plain line, which is handed
                // to HelpAnswerReceived together with this field.
                ChangeAnswerMode(HelpAnswerReceived, fieldHelpAction.ScreenField, AnswerMode.SimpleLine, null, -1);
            }
            else if (screenAction is Model.Actions.MessageAction)
            {
                Model.Actions.MessageAction messageAction = screenAction as Model.Actions.MessageAction;
                switch (messageAction.Answer)
                {
                    case Model.Enums.MessageAnswer.No:
                        serverAnswers.Add(new ServerAnswer(new String[] { "NO" }));
                        break;
                    case Model.Enums.MessageAnswer.Yes:
                        serverAnswers.Add(new ServerAnswer(new String[] { "YES" }));
                        break;
                    case Model.Enums.MessageAnswer.Ok:
                        serverAnswers.Add(new ServerAnswer(new String[] { "OK" }));
                        break;
                    default:
                        serverAnswers.Add(new ServerAnswer(new String[] { "CAN" }));    //DUCP spezifisch
                        break;
                }
                // The shown message is cleared once it is answered.
                sessionData.Message = null;
            }
            else if (screenAction is Model.Actions.LoadBinaryFileAction)
            {
                Model.Actions.LoadBinaryFileAction lbfAction = screenAction as Model.Actions.LoadBinaryFileAction;
                serverAnswers.Add(new ServerAnswer(new String[] { "FIL", lbfAction.FileName }));
                // Size -1 makes the main loop first read the length line, then write that many
                // bytes into TargetStream, and finally call BinaryFileReceived with the file name.
                ChangeAnswerMode(BinaryFileReceived, lbfAction.FileName, AnswerMode.Binary, lbfAction.TargetStream, -1);
            }
            else if (screenAction is Model.Actions.ImageHelpAction)
            {
                Model.Actions.ImageHelpAction imageHelpAction = screenAction as Model.Actions.ImageHelpAction;
                ScreenStructure ss = sessionData.Screens.Last();
                String originalSize = "?";
                String displaySize = "0x0";
                String skalierung = "-";

                if ((imageHelpAction.ScreenImage.Image != null) && (imageHelpAction.ScreenImage.Image.OriginalImage != null))
                {
                    originalSize = imageHelpAction.ScreenImage.Image.OriginalImage.Width + "x" + imageHelpAction.ScreenImage.Image.OriginalImage.Height;
                }
                displaySize = imageHelpAction.DisplaySize.Width.ToString() + "x" + imageHelpAction.DisplaySize.Height.ToString();
                // The scale factor is shown as a percent: 0.5 gives 50%.
                skalierung = ((imageHelpAction.Skalierung * 100)).ToString() + "%";

                sessionData.Message = new ScreenMessage();
                sessionData.Message.Title = "Hilfe für Bild " + imageHelpAction.ScreenImage.Name;
                sessionData.Message.HeadingLine = imageHelpAction.ScreenImage.Name;
                sessionData.Message.Text = "Bild: " + imageHelpAction.ScreenImage.Name + Environment.NewLine + 
                                           "Speicherort: " + (imageHelpAction.ScreenImage.IfsImage ? "Server (IFS)" : "Netzwerk (Multimedia)") + Environment.NewLine +
                                           "Bildgrösse: " + originalSize + Environment.NewLine + 
                                           "Anzeigegrösse: " + displaySize + Environment.NewLine +  
                                           "Skalierung: "+ skalierung;
                sessionData.Message.Buttons = Model.Enums.MessageButtons.None;
                sessionData.Message.MessageType = Model.Enums.MessageType.None;
                // The program link appends the program name to the welcome page query. The mask
                // link adds %23, an encoded '#', and the mask name.
                String hostHttpProg = sessionData.HttpProtokoll + sessionData.ConfigClient.ServerAddress + "/welcome.html?PgmHelp?" + ss.ProgramName;
                String hostHttpMask = hostHttpProg + "%23" + ss.MaskName;
                sessionData.Message.Link = "<a href=\"" + hostHttpMask + "\">Hilfe zu dieser Eingabemaske</a>" + Environment.NewLine +
                                           "<a href=\"" + hostHttpProg + "\">Hilfe zu diesem Programm</a>" + Environment.NewLine;
                RequestScreenEventArgs screenRequest = new RequestScreenEventArgs(sessionData);
                RequestScreenEvent(this, screenRequest);
                // No answer lines are produced, so the caller's loop shows the screen again.
                sessionData.Message = null;
            }
            else if (screenAction is Model.Actions.ExecuteCommandAction)
            {
                Model.Actions.ExecuteCommandAction executeCommandAction = screenAction as Model.Actions.ExecuteCommandAction;
                sessionData.Command = executeCommandAction.Command;
                NetworkClientEventArgs ncEventArgs = new NetworkClientEventArgs(sessionData);
                ExecuteCommand(this, ncEventArgs);
            }
            else if (screenAction is Model.Actions.ShowDesignerElementSettingsPageAction)
            {
                Model.Actions.ShowDesignerElementSettingsPageAction showDesignerElementSettingsPageAction = screenAction as Model.Actions.ShowDesignerElementSettingsPageAction;
                // The canvas field index is padded to three digits; 5 becomes 005.
                serverAnswers.Add(new ServerAnswer(new String[] { "CES", showDesignerElementSettingsPageAction.ScreenCanvasFieldIndex.ToString("000") }));
            }
            else if (screenAction is Model.Actions.CanvasHelpAction)
            {
                Model.Actions.CanvasHelpAction canvasHelpAction = screenAction as Model.Actions.CanvasHelpAction;
                ScreenStructure ss = sessionData.Screens.Last();
                sessionData.Message = new ScreenMessage();
                sessionData.Message.Title = "Hilfe zum Designer";
                sessionData.Message.HeadingLine = "Anzeigebereich";
                // Only fields not marked as deleted are counted.
                sessionData.Message.Text = "Maximale Anzahl Zeilen: " + canvasHelpAction.ScreenCanvas.Rows + Environment.NewLine +
                                           "Maximale Anzahl Spalten: " + canvasHelpAction.ScreenCanvas.Columns + Environment.NewLine +
                                           "Anzahl Elemente: " + canvasHelpAction.ScreenCanvas.Fields.Where(x => !x.Deleted).Count();
                sessionData.Message.Buttons = Model.Enums.MessageButtons.None;
                sessionData.Message.MessageType = Model.Enums.MessageType.None;
                String hostHttpProg = sessionData.HttpProtokoll + sessionData.ConfigClient.ServerAddress + "/welcome.html?PgmHelp?" + ss.ProgramName;
                String hostHttpMask = hostHttpProg + "%23" + ss.MaskName;
                sessionData.Message.Link = "<a href=\"" + hostHttpMask + "\">Hilfe zu dieser Eingabemaske</a>" + Environment.NewLine +
                                           "<a href=\"" + hostHttpProg + "\">Hilfe zu diesem Programm</a>" + Environment.NewLine;
                RequestScreenEventArgs screenRequest = new RequestScreenEventArgs(sessionData);
                RequestScreenEvent(this, screenRequest);
                sessionData.Message = null;
            }
            else if (screenAction is Model.Actions.ExternalServerApplicationAction)
            {
                Model.Actions.ExternalServerApplicationAction esaAction = screenAction as Model.Actions.ExternalServerApplicationAction;
                // Program name, numeric start type and list function are joined without separators
                // into one EXR field.
                serverAnswers.Add(new ServerAnswer(new String[] { "EXR", esaAction.ProgramName + ((int)esaAction.StartType).ToString() + esaAction.ListFunction.ToString() }));
            }
            else
            {
                throw new RemoteProcessException(String.Format("Unbekannte Action {0}",screenAction)); //Hier keine localizable-Message da Fehlfunktion!
            }
            return serverAnswers;
        }
        /// <summary>
        /// One-shot callback for SimpleLine mode. Shows the received help line, followed by the
        /// field's policy InfoBox or, if that is empty, its TipText, in a message with help links.
        /// Returns the last server action so the main loop handles it again after the message.
        /// </summary>
        private ServerAction HelpAnswerReceived(SessionData sessionData, object customData, string simpleLine)
        {
            String toDisplay = simpleLine;
            ScreenField screenField = customData as ScreenField;
            logger.ClientFormat("Der Feldhilfetext für das Feld {0} wurde empfangen und wird nun angezeigt...",screenField.Name);
            if (!String.IsNullOrEmpty(screenField.InfoBox))
            {
                toDisplay += Environment.NewLine + Environment.NewLine;
                toDisplay += "Hinweise zu diesem Feld (Policy):" + Environment.NewLine;
                toDisplay += screenField.InfoBox;
            }
            else if (!String.IsNullOrEmpty(screenField.TipText))
            {
                toDisplay += Environment.NewLine + Environment.NewLine;
                toDisplay += "Hinweise zu diesem Feld:" + Environment.NewLine;
                toDisplay += screenField.TipText;
            }
            ScreenStructure ss = sessionData.Screens.Last();
            sessionData.Message = new ScreenMessage();
            sessionData.Message.Title = "Hilfe für Feld " + screenField.Name.ToString();
            sessionData.Message.HeadingLine = screenField.Description;
            sessionData.Message.Text = toDisplay;
            sessionData.Message.Buttons = Model.Enums.MessageButtons.None;
            sessionData.Message.MessageType = Model.Enums.MessageType.None;
            String hostHttpProg = sessionData.HttpProtokoll + sessionData.ConfigClient.ServerAddress + "/welcome.html?PgmHelp?" + ss.ProgramName;
            String hostHttpMask = hostHttpProg + "%23" + ss.MaskName;
            sessionData.Message.Link = "<a href=\"" + hostHttpMask + "\">Hilfe zu dieser Eingabemaske</a>"+Environment.NewLine+
                                       "<a href=\"" + hostHttpProg + "\">Hilfe zu diesem Programm</a>"+Environment.NewLine;
            try
            {
                RequestScreenEventArgs screenRequest = new RequestScreenEventArgs(sessionData);
                RequestScreenEvent(this, screenRequest);
            }
            catch(Exception ex)
            {
                logger.DebugFormat("Unerwartetes Verhalten auf der Clientseite.");
                throw new NetworkClientException("Unerwartetes Verhalten auf der Clientseite.", ex);
            }
            // The message is cleared so the next screen display does not show it.
            sessionData.Message = null;
            return RetrieveLastServerAction();
        }
        /// <summary>
        /// One-shot callback for binary mode. Raises BinaryFileLoaded with the file name once the
        /// data has been written to byteStream, then returns the last action so it is handled
        /// again.
        /// </summary>
        private ServerAction BinaryFileReceived(SessionData sessionData, object customData, string simpleLine)
        {
            logger.ClientFormat("Die Datei {0} wurde empfangen...", customData);
            try
            {
                BinaryFileLoaded(this, new BinaryFileLoadedEventArgs(customData.ToString(), sessionData));
                return RetrieveLastServerAction();
            }
            catch(Exception ex)
            {
                logger.DebugFormat("Unerwartetes Verhalten auf der Clientseite.");
                throw new NetworkClientException("Unerwartetes Verhalten auf der Clientseite.",ex);
            }
        }
        /// <summary>
        /// Appends one answer list to the FIFO of the given action type, creating the queue on
        /// first use; several stored lists are used up one per later action.
        /// </summary>
        private void StoreScheduledServerAnswers(List<ServerAnswer> serverAnswers, Type serverActionType)
        {
            logger.DebugFormat("Eine automatische Serverantwort wurde für die Aktion {0} definiert.", serverActionType);
            if (!storedServerAnswers.ContainsKey(serverActionType))
            {
                storedServerAnswers.Add(serverActionType, new Queue<List<ServerAnswer>>());
            }
            storedServerAnswers[serverActionType].Enqueue(serverAnswers);
        }
        /// <summary>
        /// Dequeues the oldest list for the type, or returns a new empty list when none is queued,
        /// so callers can test Count.
        /// </summary>
        private List<ServerAnswer> RetrieveScheduledServerAnswers(Type serverActionType)
        {
            if (storedServerAnswers.ContainsKey(serverActionType) && storedServerAnswers[serverActionType].Count > 0)
            {
                return storedServerAnswers[serverActionType].Dequeue();
            }
            else
                return new List<ServerAnswer>();
        }

        /// <summary>
        /// Checks once per second, while suspendWatchDog is false, whether the socket is readable
        /// with no bytes available; for Poll this means the peer closed or reset the connection.
        /// Ten such checks in a row, about ten seconds, abort the session thread with a
        /// WatchDogNotifyObject, and any healthy check resets the count. The loop ends when
        /// watchdogStopper is set.
        /// </summary>
        private void WatchDog()
        {
            logger.DebugFormat("Der Watchdog wurde gestartet.");
            try
            {
                do
                {
                    if (!suspendWatchDog)
                    {
                        // suspendWatchDog is tested again after Poll, because the main thread can
                        // resume reading in the meantime.
                        if (tcpSocket.Client.Poll(1, SelectMode.SelectRead) && (tcpSocket.Client.Available == 0) && !suspendWatchDog)
                        {//nochmals abfragen bevor der WD zuschlagen soll
                            watchDogErrorCount++;
                            logger.DebugFormat("Der Watchdog Fehlerzähler wurde erhöht auf {0}.", watchDogErrorCount);
                            if (watchDogErrorCount >= 10)
                            {
                                logger.DebugFormat("Der Watchdog hat einen Verbindungsunterbruch festgestellt, der DUCP Thread wird benachrichtigt.");
                                ducpThread.Abort(new WatchDogNotifyObject());
                                return;
                            }
                        }
                        else
                        {
                            watchDogErrorCount = 0;
                        }
                    }
                } while (!watchdogStopper.Wait(1000));
            }
            catch (Exception ex)
            {
                // Any exception ends only the watchdog; the session thread is not notified.
                logger.DebugException(ex, "Der Watchdog wird auf Grund eines Fehlers beendet.");
            }
            logger.DebugFormat("Der Watchdog wurde beendet.");
        }
        /// <summary>
        /// Enciphers one byte as the plain byte XOR the key byte at the current position XOR the
        /// previous plain byte sent XOR the position. The position starts at 1 with a previous byte
        /// of 32 and wraps after the key's length. Example with key byte 16 at position 1 and 65 to
        /// send: 65^16 is 81, ^32 gives 113, ^1 gives 112.
        /// </summary>
        private int SymmetricEncrypt(SessionData sessionData, int data)
        {
            int osprz;
            if (sessionData.SymetricSendKeyPos == 0)
            {
                sessionData.SymetricSendKeyPos = 1;
                sessionData.SymetricSendLastChar = 32;
            }
            // The key's characters are taken as 1252 bytes, so position n uses the n-th byte.
            Byte[] z = System.Text.Encoding.GetEncoding(1252).GetBytes(sessionData.SymetricKey);
            osprz = data ^ z[sessionData.SymetricSendKeyPos - 1] ^ sessionData.SymetricSendLastChar ^ sessionData.SymetricSendKeyPos;
            // Chaining on the plain byte keeps sender and receiver state equal, because
            // SymmetricDecrypt also stores its plain result.
            sessionData.SymetricSendLastChar = (Byte)data;
            sessionData.SymetricSendKeyPos++;
            if (sessionData.SymetricSendKeyPos > sessionData.SymetricKey.Length)
            {
                sessionData.SymetricSendKeyPos = 1;
            }
            return osprz;
        }
        /// <summary>
        /// Inverse of SymmetricEncrypt using the receive-side state. XOR undoes itself, so 112 at
        /// position 1 with key byte 16 and previous byte 32 gives 112^16^32^1 = 65. Every received
        /// enciphered byte must pass through here in order, or the chain falls out of step.
        /// </summary>
        private int SymmetricDecrypt(SessionData sessionData, int data)
        {
            int klarz;
            if (sessionData.SymetricReceiveKeyPos == 0)
            {
                sessionData.SymetricReceiveKeyPos = 1;
                sessionData.SymetricReceiveLastChar = 32;
            }
            Byte[] z = System.Text.Encoding.GetEncoding(1252).GetBytes(sessionData.SymetricKey);
            klarz = data ^ z[sessionData.SymetricReceiveKeyPos - 1] ^ sessionData.SymetricReceiveLastChar ^ sessionData.SymetricReceiveKeyPos;
            // Stores the plain result, the same byte the sender chained on.
            sessionData.SymetricReceiveLastChar = (Byte)klarz;
            sessionData.SymetricReceiveKeyPos++;
            if (sessionData.SymetricReceiveKeyPos > sessionData.SymetricKey.Length)
            {
                sessionData.SymetricReceiveKeyPos = 1;
            }
            return klarz;
        }
    }
}
