/*
 * Translates the tab-separated line protocol between the client and its server into screen models,
 * and turns screen models back into answer lines. ParseLogin reads the reply to the USR line that
 * ComposeLogin builds. ParseLine then takes each later line on its own, chosen by its first three
 * characters, and either edits the screens in SessionData or returns a ServerAction for the caller
 * to carry out. ProtocolParserData carries the parse position from one line to the next: the
 * current screen, container, matrix, canvas and record, plus a stack of open tree elements that
 * AddTreeElement and RebuildTreeIfNeeded keep in step with the screen tree. The Compose methods
 * read the newest screen and the configuration back out into ServerAnswer lines, and ComposeAnswer
 * joins and logs them with secrets masked.
 */
using ELVAZO.NetworkClient.DUCPAdapter.ServerActions;
using ELVAZO.NetworkClient.Exceptions;
using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.Model.Enums;
using ELVAZO.NetworkClient.Resources;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace ELVAZO.NetworkClient.DUCPAdapter
{
    /// <summary>
    /// Apart from the logger, the class keeps no state of its own. All parse state lives in the
    /// SessionData and ProtocolParserData objects passed to each call. The lines that build one
    /// screen (DSP, then FRM, FLD, VAL and so on) depend on finding the state that the lines before
    /// them left in ProtocolParserData.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1101:PrefixLocalCallsWithThis", Justification = "Continous line"), SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1116:SplitParametersMustStartOnLineAfterDeclaration", Justification = "Continous line")]
    internal static class ProtocolParser
    {
        /// <summary>
        /// Separates fields in both directions. ComposeAnswer also puts one after the last field,
        /// and ParseLine ignores the empty last element that this produces when a line arrives in
        /// the same form.
        /// </summary>
        public const char DUCP_DELIMITER = '\t';

        /// <summary>
        /// Joined with DUCP_FEATURESET and two blanks into the last fixed field of the USR login
        /// line, which gives a field of four characters.
        /// </summary>
        public const string DUCP_CLIENTID = " ";

        public const string DUCP_FEATURESET = "k";
        /// <summary>
        /// Die Logger-Instanz für diese Klasse
        /// </summary>
        private static readonly IElvazoClientLog logger = ElvazoClientLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A CCG line carrying one of these three keys has its font name checked with
        /// CheckIfFontExists. When that font is not installed, the name is replaced by the matching
        /// FALLBACK_FONT_* value before it is stored.
        /// </summary>
        private const string CFG_FONT_NORMAL = "FontNormal";

        private const string CFG_FONT_FIXED = "FontFixed";

        private const string CFG_FONT_DROPDOWN = "FontDropdown";

        /// <summary>
        /// Replacement font names, used in the CCG case in the same order as the three keys above.
        /// </summary>
        private const string FALLBACK_FONT_NORMAL = "Microsoft Sans Serif";

        private const string FALLBACK_FONT_FIXED = "Lucida Console";

        private const string FALLBACK_FONT_DROPDOWN = "Lucida Console";

        /// <summary>
        /// Reads the server's reply to the login line. On "OK", fields 1 to 9 (and 10 and 11 when
        /// present) fill the session: the required client version, the database and menu versions,
        /// the library, description, server time, job number and server version, the project and a
        /// session token. It also sets the global visual style and checks that the running client
        /// is new enough. Any other reply ends with LoginFailedException. The fields are read by
        /// position, so a short OK reply fails on the array index before any check is made.
        /// </summary>
        public static void ParseLogin(SessionData sessionData, string line)
        {
            var requestTime = DateTime.Now;

            var wkarray = line.Split(DUCP_DELIMITER);

            // Only the logged copy has field 11 (the token) replaced by asterisks. The unmasked
            // line is still the one parsed below.
            logger.Network(true, wkarray.Length > 11 && !string.IsNullOrEmpty(wkarray[11]) ? line.Replace(wkarray[11], "********") : line);

            if (wkarray[0].Trim() == "OK")
            {
                // The required client version comes in with three parts: "3.2.1" becomes
                // Version(3, 2, 1, 0). The fourth part is fixed at 0, so the comparison further
                // down ignores the revision of the running assembly.
                var wkversion = wkarray[1].TrimEnd().Split('.');
                sessionData.SessionRequiredVersionClient = new Version(Convert.ToInt32(wkversion[0], CultureInfo.InvariantCulture), Convert.ToInt32(wkversion[1], CultureInfo.InvariantCulture), Convert.ToInt32(wkversion[2], CultureInfo.InvariantCulture), 0);
                sessionData.SessionVersionDatabase = wkarray[2];
                sessionData.SessionVersionMenu = MenufileVersion.Parse(wkarray[3]);
                sessionData.SessionLibrary = wkarray[4].TrimEnd();
                sessionData.SessionBuchhaltung = wkarray[5];
                sessionData.SessionDescription = wkarray[6].TrimEnd();
                // The server time must match the pattern exactly, with dashes between the date and
                // time parts and dots between hours, minutes and seconds. Any other form makes
                // ParseExact throw FormatException.
                sessionData.SessionServerTime = DateTime.ParseExact(wkarray[7], "yyyy-MM-dd-HH.mm.ss", DateTimeFormatInfo.InvariantInfo);
                sessionData.SessionJobNumber = wkarray[8];
                // The server version is parsed with invariant culture, so "4.1" becomes 4.1m.
                // Several later branches compare against this value: 5 or more for the visual
                // style, below 4.1 for TOG tolerance, below 4 for POL, and 4.1 or more for the
                // container preview panel.
                sessionData.SessionVersionElvazo = Convert.ToDecimal(wkarray[9], CultureInfo.InvariantCulture);
                // The project is optional; older replies without field 10 leave it empty.
                sessionData.SessionProjekt = wkarray.Length > 10 ? wkarray[10] : "";

                // The server's version number chooses the visual style. 5 or higher selects
                // V400, anything lower selects Default. EmbeddedResourceLoader.Style is global, so
                // the choice affects every later resource lookup.
                if (sessionData.SessionVersionElvazo >= 5)
                {
                    EmbeddedResourceLoader.Style = VisualStyle.V400;
                    sessionData.DefaultStyle = VisualStyle.V400;
                }
                else
                {
                    EmbeddedResourceLoader.Style = VisualStyle.Default;
                    sessionData.DefaultStyle = VisualStyle.Default;
                }

                // A non-empty field 11 switches the session to token login. ComposeLogin then
                // blanks the user and password fields and sends the token in an extra field. The
                // marker stored as LoginPassword is padded to ten characters, the width of the
                // password field.
                if (wkarray.Length > 11 && !string.IsNullOrEmpty(wkarray[11]))
                {
                    sessionData.SessionToken = wkarray[11];
                    sessionData.LoginPassword = "*TOKEN    ";
                }

                // The log line joins the job number, the trimmed user id and a fixed suffix.
                // LoginUserId must already be set by this point.
                logger.DebugFormat("Serverjob ist " + sessionData.SessionJobNumber + "/" + sessionData.LoginUserId.Trim() + "/ELVAZO_SESS");
                var clientVersion = Assembly.GetExecutingAssembly().GetName().Version;

                if (clientVersion.ToString() != "1.0.0.0")
                {
                    if (sessionData.SessionRequiredVersionClient > clientVersion)
                    {
                        throw new ClientTooOldException(sessionData.SessionRequiredVersionClient);
                    }
                }
            }
            else
            {
                // Any first field other than "OK" (after trimming) counts as a refusal, and field
                // 1 carries the server's text into the exception.
                throw new LoginFailedException(wkarray[1]);
            }
        }

        /// <summary>
        /// Handles one line from the server. The text is split at tabs, and the three-letter code
        /// at its start selects a case. Layout codes (DSP, FRM, FLD, PAG, REC and the like) build
        /// or change screens in sessionData.Screens and move the cursor held in protocolParserData.
        /// Other codes store data in the session or return a ServerAction telling the caller what
        /// to do next. A return of null means the line was handled completely here. Malformed lines
        /// mostly raise RemoteProcessException; a few unknown references are only logged.
        /// </summary>
        public static ServerAction ParseLine(SessionData sessionData, ProtocolParserData protocolParserData, string data)
        {
            string[] wkarray = null;
            int wkarraymax = 0;
            string wkrequest = null;

            ScreenFrame frame = null;
            ScreenPages sp = null;

            wkarray = data.Split(DUCP_DELIMITER);


            // wkarraymax is the index of the last field that carries data. A trailing empty
            // element left by a closing delimiter is not counted: "UPD\tF1\tX\t" splits into four
            // parts, the last one empty, so wkarraymax is 2. The checks of the form "wkarraymax <
            // n" in each case therefore require fields 0 to n.
            wkarraymax = wkarray.Length - 1;
            if (wkarray.Length > 1 && string.IsNullOrEmpty(wkarray.Last()))
            {
                wkarraymax -= 1;
            }

            // For FLD lines that define a field whose name starts with PWD_, only a placeholder is
            // logged, because field 15 would carry the field's data.
            if (data.StartsWith("FLD") && data.Substring(4).StartsWith("PWD_"))
            {
                logger.Network(true, string.Format("Password Feld empfangen (logging deaktiviert)", data.Substring(0, 3)));
            }
            else
            {
                logger.Network(true, data);
            }

            // Every case below compares this code exactly, in upper case. A code with no case
            // falls through to the default branch, which logs it and returns null.
            wkrequest = data.Substring(0, 3);

            switch (wkrequest)
            {
                case "DSP":
                    if (wkarraymax < 6)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in DSP");
                    }

                    // A new screen starts with no current container, matrix or canvas. Without
                    // this reset, POP, COL, REC or MAT lines for the new screen would attach to
                    // elements of the previous one.
                    protocolParserData.CurrentContainer = null;
                    protocolParserData.CurrentMatrix = null;
                    protocolParserData.CurrentCanvas = null;
                    // Looks for an open screen with the same program, mask and start timestamp
                    // (fields 1, 2 and 6). If one is found, every screen after it is dropped and
                    // it is pushed onto the element stack.
                    protocolParserData.CurrentScreen = SetCurrentScreenAndRemoveOthers(sessionData, protocolParserData, wkarray[1], wkarray[2], wkarray[6]);

                    if (protocolParserData.CurrentScreen != null)
                    {
                        // Es gibt bereits einen Bildschirm mit diesen Attributen
                        // Der gefundene Bildschirm ist also aus dem vorhergehenden FRM
                        // entfernen und einen neuen erstellen
                        sessionData.Screens = sessionData.Screens.Take(sessionData.Screens.Count - 1).ToList();
                        protocolParserData.CurrentScreen = null;
                        // With an empty stack, AddTreeElement below makes the new screen the root.
                        // It does not attach the screen to any parent or to the flat lists.
                        protocolParserData.ElementStack = new Stack<ScreenElement>();
                    }

                    // The mask name T_MENU selects the menu subtype of the screen model. Every
                    // other mask gets a plain ScreenStructure.
                    if (wkarray[2] == "T_MENU")
                    {
                        protocolParserData.CurrentScreen = new ScreenStructureMenu();
                    }
                    else
                    {
                        protocolParserData.CurrentScreen = new ScreenStructure();
                    }

                    protocolParserData.CurrentScreen.ProgramName = wkarray[1];
                    protocolParserData.CurrentScreen.MaskName = wkarray[2];
                    // Masks named with the prefix P_ are marked as pop-up windows.
                    if (protocolParserData.CurrentScreen.MaskName.StartsWith("P_"))
                    {
                        protocolParserData.CurrentScreen.IsPopUp = true;
                    }

                    protocolParserData.CurrentScreen.StatusText = "";
                    // Field 4 set to "1" allows the user to close the window. Field 3 is not read
                    // here.
                    protocolParserData.CurrentScreen.CanClose = wkarray[4] == "1";
                    protocolParserData.CurrentScreen.ProgramTitle = wkarray[5];
                    // The start timestamp, together with the program and mask, identifies this
                    // screen in later ERR, TFR and CLO lines, so two openings of the same mask can
                    // be told apart.
                    protocolParserData.CurrentScreen.StartTimeStamp = wkarray[6];
                    protocolParserData.CurrentScreen.Position = new Position(0, 0, 0, 0);
                    // Each new screen is added at the end, so the last entry is always the newest
                    // window. ComposeFields and ComposeCanvasFields read their values from
                    // Screens.Last().
                    sessionData.Screens.Add(protocolParserData.CurrentScreen);
                    AddTreeElement(protocolParserData, protocolParserData.CurrentScreen, true);

                    break;
                case "ERR":
                    if (wkarraymax < 5)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in ERR");
                    }

                    // ERR carries the timestamp in field 3 (DSP has it in field 6). Finding the
                    // screen also drops every screen that was opened after it.
                    protocolParserData.CurrentScreen = SetCurrentScreenAndRemoveOthers(sessionData, protocolParserData, wkarray[1], wkarray[2], wkarray[3]);
                    if (protocolParserData.CurrentScreen == null)
                    {
                        throw new RemoteProcessException("In ERR angegebenes Fenster ist nicht offen");
                    }

                    {
                        // The name in field 4 is looked up in three places, in this order: a field
                        // of the screen, the keyword *LAST (restore the focus to the last focused
                        // field), and a cell of the first matrix. A name that matches none of
                        // these is ignored without an error.
                        var sf_field = protocolParserData.CurrentScreen.FlatFieldList.FirstOrDefault(x => x.Name == wkarray[4]);
                        if (sf_field != null)
                        {
                            sf_field.IsError = true;
                            sf_field.ErrorText = wkarray[5];
                        }
                        else if (wkarray[4] == "*LAST")
                        {
                            protocolParserData.CurrentScreen.RestoreLastFocusedField = true;
                        }
                        else
                        {
                            var sf_matrix = protocolParserData.CurrentScreen.Elements.FindScreenElement(x => x is ScreenMatrix) as ScreenMatrix;
                            if (sf_matrix != null)
                            {
                                var sf_cell = sf_matrix.Cells.FirstOrDefault(x => x.Name == wkarray[4]);
                                if (sf_cell != null)
                                {
                                    sf_cell.IsError = true;
                                    sf_cell.ErrorText = wkarray[5];
                                }
                            }
                        }
                    }

                    break;
                case "TFR":
                    if (wkarraymax < 3)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in TFR");
                    }

                    protocolParserData.CurrentScreen = SetCurrentScreenAndRemoveOthers(sessionData, protocolParserData, wkarray[1], wkarray[2], wkarray[3]);
                    if (protocolParserData.CurrentScreen == null)
                    {
                        throw new RemoteProcessException("In TFR angegebenes Fenster ist nicht offen");
                    }

                    {
                        // TFR hands control back to an existing screen. The first container,
                        // matrix and canvas found in its tree become current again, so the lines
                        // that follow (REC, MTE, RCO) attach to them.
                        var sc_container = protocolParserData.CurrentScreen.Elements.FindScreenElement(x => x is ScreenContainer) as ScreenContainer;
                        protocolParserData.CurrentContainer = sc_container;
                        var sm_matrix = protocolParserData.CurrentScreen.Elements.FindScreenElement(x => x is ScreenMatrix) as ScreenMatrix;
                        protocolParserData.CurrentMatrix = sm_matrix;
                        var sc_canvas = protocolParserData.CurrentScreen.Elements.FindScreenElement(x => x is ScreenCanvas) as ScreenCanvas;
                        protocolParserData.CurrentCanvas = sc_canvas;
                        // Field 4 set to "1" empties the list records and the matrix cells before
                        // new content arrives, and it also clears the status text.
                        if (wkarray.Length > 4 && wkarray[4] == "1")
                        {
                            if (sc_container != null)
                            {
                                sc_container.Records.Clear();
                                sc_container.HasSubRecords = false;
                            }

                            if (sm_matrix != null)
                            {
                                sm_matrix.Cells.Clear();
                            }

                            protocolParserData.CurrentScreen.StatusText = "";
                        }

                        // The status text is also cleared when field 4 is missing or blank. Any
                        // value other than "1" or blank leaves both the records and the status
                        // text as they were.
                        if (wkarray.Length < 5 || wkarray[4].Trim() == "")
                        {
                            protocolParserData.CurrentScreen.StatusText = "";
                        }

                        logger.ClientFormat("TFR empfangen - Fenster aus Stufe {0} wird aktiviert", sessionData.Screens.IndexOf(protocolParserData.CurrentScreen));
                    }

                    break;
                case "CLO":
                    if (wkarraymax < 3)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in CLO");
                    }

                    // CLO matches all three fields. Unlike DSP and ERR, it does not go through
                    // SetCurrentScreenAndRemoveOthers, so the element stack is reset below only
                    // when the closed screen was the current one.
                    var sc = sessionData.Screens.FirstOrDefault(x => x.ProgramName == wkarray[1] && x.MaskName == wkarray[2] && x.StartTimeStamp == wkarray[3]);
                    if (sc != null)
                    {
                        // Take(IndexOf) removes the closed screen together with everything opened
                        // after it. With the screens [A, B, C], closing B leaves [A].
                        sessionData.Screens = sessionData.Screens.Take(sessionData.Screens.IndexOf(sc)).ToList();

                        if (protocolParserData.CurrentScreen == sc)
                        {
                            protocolParserData.CurrentCanvas = null;
                            protocolParserData.CurrentContainer = null;
                            protocolParserData.CurrentMatrix = null;
                            protocolParserData.CurrentRecord = null;
                            protocolParserData.CurrentScreen = null;
                            protocolParserData.ElementStack = new Stack<ScreenElement>();
                        }

                        logger.ClientFormat("CLO empfangen - Fenster wird entfernt");
                    }
                    else
                    {
                        throw new RemoteProcessException("In CLO angegebenes Fenster ist nicht offen");
                    }

                    break;
                case "UPD":
                    if (wkarraymax < 2)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in UPD");
                    }

                    {
                        // UPD changes the data of a field on the current screen that already
                        // exists. Newlines from the server become Environment.NewLine;
                        // ComposeFields turns them back into "\n". Modified is reset because the
                        // value now matches the server.
                        var sf_field = protocolParserData.CurrentScreen.Elements.FindScreenField(x => x.Name == wkarray[1]);
                        sf_field.Data = wkarray[2].TrimEnd().Replace("\n", Environment.NewLine);
                        sf_field.Modified = false;
                        // An optional field 3 sets the field colour through GetColor. A code that
                        // GetColor does not know clears the colour to null.
                        if (wkarraymax >= 3)
                        {
                            sf_field.ColorField = GetColor(wkarray[3]);
                        }
                    }

                    break;
                case "STS":
                    if (wkarraymax < 3)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in STS");
                    }

                    // A non-empty text replaces the progress status with a new object. An empty
                    // field 1 removes the status altogether.
                    if (!string.IsNullOrEmpty(wkarray[1]))
                    {
                        sessionData.Status = new ScreenStatus();
                        sessionData.Status.Text = wkarray[1];
                        // Blank step values count as 0. Non-blank values must be integers, or
                        // Convert throws FormatException.
                        sessionData.Status.CurrentStep = !string.IsNullOrWhiteSpace(wkarray[2]) ? Convert.ToInt32(wkarray[2], NumberFormatInfo.InvariantInfo) : 0;
                        sessionData.Status.MaxSteps = !string.IsNullOrWhiteSpace(wkarray[3]) ? Convert.ToInt32(wkarray[3], NumberFormatInfo.InvariantInfo) : 0;
                    }
                    else
                    {
                        sessionData.Status = null;
                    }

                    logger.ClientFormat("STS empfangen - Kontrolle bleibt beim Server");

                    return new ShowStatusServerAction();
                case "STM":
                    // STM without a text field clears the status line of the current screen. SRI
                    // below does the same job but requires the text.
                    if (wkarraymax < 1)
                    {
                        protocolParserData.CurrentScreen.StatusText = "";
                    }
                    else
                    {
                        protocolParserData.CurrentScreen.StatusText = wkarray[1].TrimEnd();
                    }

                    break;
                case "SRI":
                    if (wkarraymax < 1)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in SRI");
                    }

                    protocolParserData.CurrentScreen.StatusText = wkarray[1].TrimEnd();
                    break;
                case "FRM":
                    if (wkarraymax < 3)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in FRM");
                    }

                    if (protocolParserData.CurrentScreen == null)
                    {
                        throw new RemoteProcessException("FRM Sub-Request muss DSP Request folgen");
                    }

                    // A frame is positioned from fields 2 and 3 and added with replace, so it
                    // closes any open frame still on the stack. FLD lines that follow are nested
                    // inside it until RST or another frame closes it.
                    frame = new ScreenFrame();
                    frame.Name = wkarray[1];
                    frame.Position = new Position(wkarray[2], wkarray[3]);
                    frame.Position.WithoutBorders = true;
                    AddTreeElement(protocolParserData, frame, true);

                    break;
                case "MAT":
                    if (wkarraymax < 12)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in MAT");
                    }

                    if (protocolParserData.CurrentScreen == null)
                    {
                        throw new RemoteProcessException("MAT Sub-Request muss DSP Request folgen");
                    }

                    // MAT reuses the screen's existing matrix or creates one. Axis titles are then
                    // appended to that matrix; nothing here clears titles that are already there.
                    CreateMatrixIfNeeded(protocolParserData);

                    protocolParserData.CurrentMatrix.Description = wkarray[1];

                    int wkx_length = Convert.ToInt32(wkarray[2], NumberFormatInfo.InvariantInfo);
                    protocolParserData.CurrentMatrix.AxisX.Totalized = wkarray[3] == "1";
                    int wky_length = Convert.ToInt32(wkarray[4], NumberFormatInfo.InvariantInfo);
                    protocolParserData.CurrentMatrix.AxisY.Totalized = wkarray[5] == "1";
                    int wkz_length = Convert.ToInt32(wkarray[6], NumberFormatInfo.InvariantInfo);
                    protocolParserData.CurrentMatrix.AxisZ.Totalized = wkarray[7] == "1";
                    protocolParserData.CurrentMatrix.Length = Convert.ToDecimal(wkarray[8], NumberFormatInfo.InvariantInfo);

                    // The lengths of the three axes must fit into the line. For example, x=2, y=1
                    // and z=0 need 10+2+1+0 = 13 elements. The sum is computed as long so that
                    // very large lengths cannot overflow into a value that passes the check.
                    if (wkx_length < 0 || wky_length < 0 || wkz_length < 0 || 10L + wkx_length + wky_length + wkz_length > wkarray.Length)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in MAT");
                    }

                    // Only A (alpha) and N (numeric) are accepted here; FLD also supports D, T and
                    // H.
                    switch (wkarray[9])
                    {
                        case "A":
                            protocolParserData.CurrentMatrix.DataType = DataType.Alpha;
                            break;
                        case "N":
                            protocolParserData.CurrentMatrix.DataType = DataType.Numeric;
                            break;
                        default:
                            throw new RemoteProcessException(string.Format("Nicht unterstützter Datentyp '{0}'", wkarray[9]));
                    }

                    // The titles follow field 9 in the order X, Y, Z. With x=2 and y=1, the X
                    // titles are fields 10 and 11 and the Y title is field 12.
                    int wkoffset = 10;
                    for (int wki = 0; wki < wkx_length; wki += 1)
                    {
                        protocolParserData.CurrentMatrix.AxisX.Titles.Add(wkarray[wkoffset + wki].TrimEnd());
                    }

                    wkoffset += wkx_length;
                    for (int wki = 0; wki < wky_length; wki += 1)
                    {
                        protocolParserData.CurrentMatrix.AxisY.Titles.Add(wkarray[wkoffset + wki].TrimEnd());
                    }

                    wkoffset += wky_length;
                    for (int wki = 0; wki < wkz_length; wki += 1)
                    {
                        protocolParserData.CurrentMatrix.AxisZ.Titles.Add(wkarray[wkoffset + wki].TrimEnd());
                    }

                    break;
                case "PAG":
                    if (wkarraymax < 1)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in PAG");
                    }

                    if (protocolParserData.CurrentScreen == null)
                    {
                        throw new RemoteProcessException("PAG Sub-Request muss DSP Request folgen");
                    }

                    // A notebook page has no position of its own. AddNotebookPage places it in the
                    // open notebook, or creates a notebook first.
                    sp = new ScreenPages();
                    sp.Name = wkarray[1];
                    sp.Position = new Position(0, 0, 0, 0);
                    sp.Position.WithoutBorders = true;
                    if (wkarraymax >= 2)
                    {
                        // An icon is loaded from the resource named field 2 plus ".ico" only when
                        // field 2 is present and not blank.
                        sp.Icon = !string.IsNullOrWhiteSpace(wkarray[2]) ? ResourceIcon.GetResoure(wkarray[2] + ".ico") : null;
                    }

                    AddNotebookPage(protocolParserData, sp);
                    break;
                case "CNV":
                    if (wkarraymax < 3)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in CNV");
                    }

                    if (protocolParserData.CurrentScreen == null)
                    {
                        throw new RemoteProcessException("CNV Sub-Request muss DSP Request folgen");
                    }

                    // The canvas is anchored at the bottom. Field 3 set to "B" makes it editable,
                    // the same code that marks an editable field in FLD. Rows and columns are read
                    // with the current culture rather than invariant culture.
                    ScreenCanvas canvas = new ScreenCanvas();
                    canvas.Position = new Position(ScreenAnchor.Bottom);
                    canvas.Rows = Convert.ToInt32(wkarray[1]);
                    canvas.Columns = Convert.ToInt32(wkarray[2]);
                    canvas.Editable = wkarray[3] == "B";

                    AddTreeElement(protocolParserData, canvas, true);

                    break;
                case "CEM":
                    if (wkarraymax < 12)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in CEM");
                    }

                    if (protocolParserData.CurrentCanvas == null)
                    {
                        throw new RemoteProcessException("CEM Sub-Request muss CNV Request folgen");
                    }

                    // A name without a leading * defines a new canvas field. A name like "*3"
                    // updates the description and width of the third field already defined,
                    // counting from 1.
                    if (!wkarray[1].StartsWith("*"))
                    {
                        ScreenCanvasField scf = new ScreenCanvasField();
                        scf.Name = wkarray[1];
                        scf.Description = wkarray[2];
                        scf.Width = Convert.ToInt32(wkarray[3]);
                        // Field 5 holds the alignment as a single character, which is cast
                        // straight to the enum. Fields 4, 8 and 9 are not read.
                        scf.Alignment = (ScreenCanvasFieldAlignment)wkarray[5][0];
                        scf.HasSettingsPage = wkarray[6] == "1";
                        scf.CanBeDeleted = wkarray[7] == "1";
                        scf.Row = Convert.ToInt32(wkarray[11]);
                        scf.Column = Convert.ToInt32(wkarray[12]);

                        // IsPrintMark is queried after name, width and alignment are set, so its
                        // result depends on those values. Print marks get no list of allowed
                        // alignments.
                        if (!scf.IsPrintMark)
                        {
                            var alignmentCodes = wkarray[10];
                            for (var i = 0; i < alignmentCodes.Length; i++)
                            {
                                var alignmentCode = alignmentCodes[i];
                                // Each character of field 10 adds one allowed alignment, cast the
                                // same way as field 5.
                                scf.AllowedAlignments.Add((ScreenCanvasFieldAlignment)alignmentCode);
                            }
                        }

                        if (scf.Alignment == ScreenCanvasFieldAlignment.Rechts || scf.Alignment == ScreenCanvasFieldAlignment.Center)
                        {
                            // For right-aligned and centred fields, the server sends the column of
                            // the last character, and this stores the first one. Column 20 with
                            // width 5 becomes 16, but never less than 1. ComposeCanvasFields adds
                            // width - 1 back when it answers.
                            scf.Column = Math.Max(scf.Column - (scf.Width - 1), 1);
                        }

                        protocolParserData.CurrentCanvas.Fields.Add(scf);
                    }
                    else
                    {
                        int fieldNumber = Convert.ToInt32(wkarray[1].Substring(1));
                        // The index is 1-based and must refer to a field added by an earlier CEM
                        // line, or the list indexer throws ArgumentOutOfRangeException.
                        ScreenCanvasField scf = protocolParserData.CurrentCanvas.Fields[fieldNumber - 1];
                        scf.Description = wkarray[2];
                        scf.Width = Convert.ToInt32(wkarray[3]);
                    }

                    break;
                case "CED":
                    if (wkarraymax < 1)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in CED");
                    }

                    if (protocolParserData.CurrentCanvas == null)
                    {
                        throw new RemoteProcessException("CED Sub-Request muss CNV Request folgen");
                    }

                    // CED asks the client to report a canvas field. The 1-based number from the
                    // server becomes the 0-based Index that ComposeCanvasFields checks and uses.
                    var canvasFieldIndex = Convert.ToInt32(wkarray[1]);
                    var canvasFieldFunctionAction = new CanvasFieldRequestedAction();
                    canvasFieldFunctionAction.Index = canvasFieldIndex - 1;
                    return canvasFieldFunctionAction;
                case "TOG":
                    // After the source field, TOG carries (target, rule) pairs, so wkarraymax must
                    // be odd and at least 3. Fields 2 and 3 form the first pair, fields 4 and 5
                    // the second, and so on.
                    if (wkarraymax < 3 || wkarraymax % 2 != 1)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in TOG");
                    }

                    if (protocolParserData.CurrentScreen == null)
                    {
                        throw new RemoteProcessException("TOG Sub-Request muss DSP Request folgen");
                    }

                    ScreenField sfSource =
                      protocolParserData.CurrentScreen.FlatFieldList.FirstOrDefault(x => x.Name == wkarray[1].TrimEnd());

                    if (sfSource == null)
                    {
                        var message = string.Format("In TOG Sub-Request enthaltenes Feld ist nicht verfügbar {0}.", wkarray[1].TrimEnd());
                        // When the source field is missing, servers older than 4.1 only get a
                        // debug log entry and the line is skipped. Newer servers get an exception.
                        if (sessionData.SessionVersionElvazo < 4.1m)
                        {
                            logger.Debug(message);
                        }
                        else
                        {
                            throw new RemoteProcessException(message);
                        }

                        break;
                    }

                    for (int wkarrayindex = 2; wkarrayindex <= wkarraymax; wkarrayindex += 2)
                    {
                        string element = wkarray[wkarrayindex].TrimEnd();

                        ScreenElement seTarget;
                        if (element.StartsWith("*P"))
                        {
                            // *Pn and *Fn choose the n-th notebook page or frame, counting from 1,
                            // in the order WhereScreenElement returns them. Any other text names a
                            // field. A target that is not found is skipped without an error.
                            int pageIndex = Convert.ToInt32(element.Substring(2), NumberFormatInfo.InvariantInfo);
                            seTarget = protocolParserData.CurrentScreen.Elements.WhereScreenElement(x => x is ScreenPages).Skip(pageIndex - 1).FirstOrDefault();
                        }
                        else if (element.StartsWith("*F"))
                        {
                            int frameIndex = Convert.ToInt32(element.Substring(2), NumberFormatInfo.InvariantInfo);
                            seTarget = protocolParserData.CurrentScreen.Elements.WhereScreenElement(x => x is ScreenFrame).Skip(frameIndex - 1).FirstOrDefault();
                        }
                        else
                        {
                            seTarget = protocolParserData.CurrentScreen.FlatFieldList.FirstOrDefault(x => x.Name == element);
                        }

                        if (seTarget != null)
                        {
                            // One ToggleField exists for each (source, target) pair. Later rules
                            // for the same pair, in this line or in later lines, add values to
                            // that same object instead of creating a new one.
                            ToggleField tfCurrent = protocolParserData.CurrentScreen.ToggleFields.FirstOrDefault(x => x.SourceField == sfSource && x.TargetElement == seTarget);

                            if (tfCurrent == null)
                            {
                                // A field that names itself as target is skipped, and its rule is
                                // never read.
                                if (sfSource == seTarget)
                                {
                                    logger.DebugFormat("Toggle: Feld {0} kann nicht auf sich selbst toggeln...", sfSource);
                                    continue;
                                }

                                tfCurrent = new ToggleField();
                                tfCurrent.SourceField = sfSource;
                                tfCurrent.TargetElement = seTarget;
                                protocolParserData.CurrentScreen.ToggleFields.Add(tfCurrent);
                            }

                            // A rule is an optional '&', then a mode character, then a value.
                            // "&=X" and "=X" both give mode '=' and value "X". Each rule
                            // overwrites the mode and adds its value to the list.
                            string wkrule = wkarray[wkarrayindex + 1];
                            if (wkrule[0] == '&')
                            {
                                wkrule = wkrule.Substring(1);
                            }

                            tfCurrent.Mode = wkrule[0];
                            tfCurrent.Values.Add(wkrule.Substring(1));
                        }
                    }

                    break;
                case "RST":
                    if (protocolParserData.CurrentScreen == null)
                    {
                        throw new RemoteProcessException("RST Sub-Request muss DSP Request folgen");
                    }

                    // RST pops every element down to the innermost open frame, that frame
                    // included, so the lines that follow go to the frame's parent. If no frame is
                    // open, the stack is left alone.
                    if (protocolParserData.ElementStack.Any(x => x is ScreenFrame))
                    {
                        while (!(protocolParserData.ElementStack.Pop() is ScreenFrame))
                        {
                        }
                    }

                    break;
                case "FLD":
                    if (wkarraymax < 15)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in FLD");
                    }

                    if (protocolParserData.CurrentScreen == null)
                    {
                        throw new RemoteProcessException("FLD Sub-Request muss DSP Request folgen");
                    }

                    // FLD defines one screen field from fields 1 to 15, with optional extras in
                    // fields 16 to 19. The order of the steps matters. DisplayMode is set before
                    // the attachment check, the title flags depend on the Position parsed from
                    // field 11, and the field is placed in the tree last.
                    ScreenField sf1 = new ScreenField();
                    sf1.Name = wkarray[1].TrimEnd();
                    sf1.Length = Convert.ToDecimal(wkarray[2], NumberFormatInfo.InvariantInfo);
                    sf1.DisplayLength = Convert.ToInt16(wkarray[3], NumberFormatInfo.InvariantInfo);
                    // A type code other than A, N, D, T or H leaves the model's default type. Date
                    // fields also get a calendar search function as a child element.
                    switch (wkarray[4])
                    {
                        case "A":
                            sf1.DataType = DataType.Alpha;
                            break;
                        case "N":
                            sf1.DataType = DataType.Numeric;
                            break;
                        case "D":
                            sf1.DataType = DataType.Date;
                            ScreenFunctionSearchCalendar sfsc = new ScreenFunctionSearchCalendar();
                            sf1.Elements.Add(sfsc);
                            break;
                        case "T":
                            sf1.DataType = DataType.Time;
                            break;
                        case "H":
                            sf1.DataType = DataType.Html;
                            break;
                    }

                    sf1.LineCount = Convert.ToInt16(wkarray[5], NumberFormatInfo.InvariantInfo);
                    // Field 6 has one case code: 1 for upper case, 2 for integer-only. Any other
                    // number sets neither flag.
                    switch (Convert.ToInt16(wkarray[6]))
                    {
                        case 1:
                            sf1.Uppercase = true;
                            break;
                        case 2:
                            sf1.MustBeAnInteger = true;
                            break;
                    }

                    sf1.LeadingZeros = wkarray[7] == "1";
                    sf1.Description = wkarray[8].TrimEnd();
                    // Field 9 gives a range as "low/high". "1/9" gives low 1 and high 9, and "/9"
                    // gives only high 9. "5/" sets neither, because nothing follows the slash.
                    // Without a slash, "7" sets both low and high to 7, and an empty field copies
                    // whatever RangeLow already holds into RangeHigh.
                    int slashIndex = wkarray[9].IndexOf('/');
                    if (slashIndex >= 0)
                    {
                        if (wkarray[9].Length > slashIndex + 1)
                        {
                            string rangeLow = wkarray[9].Substring(0, slashIndex);
                            string rangeHigh = wkarray[9].Substring(slashIndex + 1);
                            if (rangeLow.Length > 0)
                            {
                                sf1.RangeLow = rangeLow.Trim();
                            }

                            if (rangeHigh.Length > 0)
                            {
                                sf1.RangeHigh = rangeHigh.Trim();
                            }
                        }
                    }
                    else
                    {
                        if (wkarray[9].Length > 0)
                        {
                            sf1.RangeLow = wkarray[9].Trim();
                        }

                        sf1.RangeHigh = sf1.RangeLow;
                    }

                    // An empty increment is stored as 0. Any other value must parse as a 16-bit
                    // integer.
                    sf1.Increment = string.IsNullOrEmpty(wkarray[10]) ? (short)0 : Convert.ToInt16(wkarray[10], NumberFormatInfo.InvariantInfo);
                    // The same position text is passed as both arguments. The attachment behaviour
                    // and reference field used below come from how Position reads it.
                    sf1.Position = new Position(wkarray[11].TrimEnd(), wkarray[11].TrimEnd());

                    // Only mode B (editable) sends the field back in ComposeFields. R (hidden) and
                    // N (invisible) are protected as well, and O is display-only. Any other code
                    // is rejected.
                    sf1.UploadFieldIfChanged = false;
                    switch (wkarray[12])
                    {
                        case "B":
                            sf1.DisplayMode = FieldDisplayMode.Editable;
                            sf1.UploadFieldIfChanged = true;
                            break;
                        case "P":
                            sf1.DisplayMode = FieldDisplayMode.Protected;
                            break;
                        case "R":
                            sf1.DisplayMode = FieldDisplayMode.Protected;
                            sf1.Hidden = true;
                            break;
                        case "N":
                            sf1.DisplayMode = FieldDisplayMode.Protected;
                            sf1.Invisible = true;
                            break;
                        case "O":
                            sf1.DisplayMode = FieldDisplayMode.DisplayOnly;
                            break;
                        default:
                            throw new RemoteProcessException($"Unbekannter Feldtyp '{wkarray[12]}'");
                    }

                    // The password flag depends only on the name prefix, the same test used above
                    // to keep such lines out of the log.
                    if (sf1.Name.StartsWith("PWD_"))
                    {
                        sf1.Password = true;
                    }

                    // Codes 4 to 7 add a light yellow background and then count as codes 0 to 3,
                    // so 5 means background plus normal big font. Values that still lie outside 0
                    // to 3 after this step leave the model's font defaults as they are.
                    short fontCode = Convert.ToInt16(wkarray[13]);
                    if (fontCode > 3)
                    {
                        sf1.ColorBackground = Color.FromArgb(255, 255, 225);
                        fontCode -= 4;
                    }

                    switch (fontCode)
                    {
                        case 0:
                            sf1.FontType = FieldFontType.Normal;
                            sf1.FontSize = FieldFontSize.Normal;
                            break;
                        case 1:
                            sf1.FontType = FieldFontType.Normal;
                            sf1.FontSize = FieldFontSize.Big;
                            break;
                        case 2:
                            sf1.FontType = FieldFontType.Normal;
                            sf1.FontSize = FieldFontSize.Small;
                            break;
                        case 3:
                            sf1.FontType = FieldFontType.Fixed;
                            sf1.FontSize = FieldFontSize.Big;
                            break;
                    }

                    // Field 14 names a search helper. Three keywords add a file-open, file-save or
                    // colour picker function. Any other non-empty text adds a generic search
                    // pop-up with a fixed caption and icon.
                    string wkurl = wkarray[14].TrimEnd();
                    if (!string.IsNullOrEmpty(wkurl))
                    {
                        switch (wkurl)
                        {
                            case "*PCFILE":
                                sf1.Elements.Add(new ScreenFunctionSearchFileOpen());
                                break;
                            case "*PCSAVE":
                                sf1.Elements.Add(new ScreenFunctionSearchFileSave());
                                break;
                            case "*COLOR":
                                sf1.Elements.Add(new ScreenFunctionSearchColor());
                                break;
                            default:
                                var sf = new ScreenFunctionSearch();
                                sf.Text = "Suchen...";
                                sf.IsPopup = true;
                                sf.Icon = ResourceIcon.GetResoure("4.ico");
                                // AlternateActions is set when the text has no upper-case letters,
                                // that is, when lowering it changes nothing. Keywords and names
                                // written in upper case do not set it.
                                if (wkarray[14].TrimEnd().ToLowerInvariant() == wkarray[14].TrimEnd())
                                {
                                    sf.AlternateActions = true;
                                }

                                sf1.Elements.Add(sf);
                                break;
                        }
                    }

                    // The initial data is stored as not modified. ComposeFields still uploads
                    // every editable field, whether it was modified or not.
                    sf1.Data = wkarray[15].TrimEnd().Replace("\n", Environment.NewLine);
                    sf1.Modified = false;

                    // Fields with Normal placement always show their title. The three placements
                    // to the right or sized to the window can show a title, but only do so when
                    // the description is not empty. Any other placement shows none.
                    if (sf1.Position.FieldAttachmentBehaviour == FieldAttachmentBehaviour.Normal)
                    {
                        sf1.CouldDisplayTitle = true;
                        sf1.DisplayTitle = true;
                    }
                    else if (sf1.Position.FieldAttachmentBehaviour == FieldAttachmentBehaviour.RechtsMitAbstand || sf1.Position.FieldAttachmentBehaviour == FieldAttachmentBehaviour.RechtsOhneAbstand || sf1.Position.FieldAttachmentBehaviour == FieldAttachmentBehaviour.WindowSized)
                    {
                        sf1.CouldDisplayTitle = true;
                        if (sf1.Description.Length > 0)
                        {
                            sf1.DisplayTitle = true;
                        }
                    }

                    if (wkarraymax >= 16)
                    {
                        // <BR> in the tip text becomes a line break, matched without regard to
                        // case.
                        sf1.TipText = Regex.Replace(wkarray[16].TrimEnd(), "<BR>", Environment.NewLine, RegexOptions.IgnoreCase);
                    }

                    // Field 17 means different things by type. For HTML fields it is a stylesheet
                    // address; for all other types an "N" turns off word wrap.
                    if (wkarraymax >= 17)
                    {
                        if (sf1.DataType == DataType.Html)
                        {
                            sf1.CssUrl = wkarray[17].Trim();
                        }
                        else
                        {
                            if (wkarray[17].Trim().Equals("N", StringComparison.InvariantCultureIgnoreCase))
                            {
                                sf1.WordWrapDisabled = true;
                            }
                        }
                    }

                    // Field 18 is also shared. HTML fields read "1" as disabling manual font
                    // styling; other fields read a colour code for GetColor.
                    if (wkarraymax >= 18)
                    {
                        if (sf1.DataType == DataType.Html)
                        {
                            sf1.DisableManualFontStyling = wkarray[18] == "1";
                        }
                        else
                        {
                            sf1.ColorField = GetColor(wkarray[18]);
                        }
                    }

                    if (wkarraymax >= 19)
                    {
                        sf1.AutomaticEnter = wkarray[19] == "1";
                    }

                    // Fields with Normal or WindowSized placement go into the tree with replace,
                    // which can close open elements of the same kind. Fields attached to another
                    // field become children of that field instead.
                    if (sf1.Position.FieldAttachmentBehaviour == FieldAttachmentBehaviour.Normal || sf1.Position.FieldAttachmentBehaviour == FieldAttachmentBehaviour.WindowSized)
                    {
                        AddTreeElement(protocolParserData, sf1, true);
                    }
                    else
                    {
                        // The reference field is searched in the whole tree of the current screen.
                        // An attached field takes over its background colour, and it loses its
                        // title when the reference field cannot show one.
                        var screenField = protocolParserData.CurrentScreen.Elements.FindScreenField(x => x.Name == sf1.Position.ReferenzFeld);
                        if (screenField != null)
                        {
                            sf1.ColorBackground = screenField.ColorBackground;
                            if (sf1.CouldDisplayTitle && !screenField.CouldDisplayTitle)
                            {
                                sf1.CouldDisplayTitle = false;
                                sf1.DisplayTitle = false;
                            }

                            // The stack is rebuilt so that the reference field is on top.
                            // AddTreeElement with replace false then adds the new field as its
                            // child and pushes it.
                            RebuildTreeIfNeeded(protocolParserData, screenField);
                            AddTreeElement(protocolParserData, sf1, false);
                        }
                        else
                        {
                            // An attached field whose reference field is not found means the
                            // stored window definition no longer matches the server.
                            throw new InvalidScreenFileException($"Die Fensterdefinition {protocolParserData.CurrentScreen.ProgramName + "/" + protocolParserData.CurrentScreen.MaskName} ist nicht mehr gültig und muss neu erstellt werden.");
                        }
                    }

                    break;
                case "MTE":
                    if (wkarraymax < 3)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in MTE");
                    }

                    if (protocolParserData.CurrentScreen == null)
                    {
                        throw new RemoteProcessException("MTE Sub-Request muss DSP Request folgen");
                    }

                    // Matrix cells accept only B (editable) and P (protected). Each MTE line
                    // appends one cell to the current matrix, creating the matrix if none exists
                    // yet.
                    CreateMatrixIfNeeded(protocolParserData);

                    ScreenMatrixCell smc = new ScreenMatrixCell();
                    smc.Name = wkarray[1].TrimEnd();
                    switch (wkarray[2].TrimEnd())
                    {
                        case "B":
                            smc.DisplayMode = FieldDisplayMode.Editable;
                            break;
                        case "P":
                            smc.DisplayMode = FieldDisplayMode.Protected;
                            break;
                        default:
                            throw new RemoteProcessException($"Nicht unterstützter Feldtyp '{wkarray[2]}'");
                    }

                    smc.Data = wkarray[3].TrimEnd();
                    smc.Modified = false;
                    protocolParserData.CurrentMatrix.Cells.Add(smc);
                    break;
                case "VAL":
                    if (wkarraymax < 2)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in VAL");
                    }

                    if (protocolParserData.CurrentScreen == null)
                    {
                        throw new RemoteProcessException("VAL Sub-Request muss DSP Request folgen");
                    }

                    // VAL adds a choice to the field most recently pushed, which must be the FLD
                    // just before it. Any other element on top of the stack is rejected.
                    var topField = protocolParserData.ElementStack.Peek() as ScreenField;
                    if (topField == null)
                    {
                        throw new RemoteProcessException("VAL Sub-Request muss FLD Request folgen");
                    }

                    // *ANY allows free text input and adds an empty value pair. Otherwise, fields
                    // 1 and 2 give the value and its display text.
                    if (wkarray[1] == "*ANY")
                    {
                        topField.CanEnterText = true;
                        topField.Values.Add(new ScreenFieldValue(string.Empty, string.Empty));
                    }
                    else
                    {
                        topField.Values.Add(new ScreenFieldValue(wkarray[1].TrimEnd(), wkarray[2].TrimEnd()));
                    }

                    break;
                case "IMG":
                    if (wkarraymax < 4)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in IMG");
                    }

                    if (protocolParserData.CurrentScreen == null)
                    {
                        throw new RemoteProcessException("IMG Sub-Request muss DSP Request folgen");
                    }

                    // Each image gets a weblink child whose Link is empty unless field 2 has text.
                    // UPI later finds that child again and rewrites it.
                    ScreenImage si = new ScreenImage();
                    si.Name = wkarray[1].TrimEnd();
                    ScreenFunctionImageWeblink sfiw = new ScreenFunctionImageWeblink();
                    sfiw.Link = "";
                    si.Elements.Add(sfiw);
                    if (wkarray[2].Trim().Length > 0)
                    {
                        sfiw.Link = wkarray[2];
                    }

                    // The image size from field 5 is optional and is read with the current
                    // culture.
                    si.Position = new Position(wkarray[3], wkarray[4]);
                    if (wkarraymax >= 5)
                    {
                        si.Size = Convert.ToInt32(wkarray[5]);
                    }

                    AddTreeElement(protocolParserData, si, true);
                    break;
                case "CHT":
                    // The element count must be even: the code, two position fields, the chart
                    // type, and then (field, description) pairs. wkarraymax must also reach 5, so
                    // at least one pair is present.
                    if (wkarraymax < 5 || wkarray.Length % 2 != 0)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in CHT");
                    }

                    if (protocolParserData.CurrentScreen == null)
                    {
                        throw new RemoteProcessException("CHT Sub-Request muss DSP Request folgen");
                    }

                    ScreenChart sch = new ScreenChart();

                    string wkxpos = wkarray[1];
                    string wkypos = wkarray[2];

                    // When the x position starts with % or #, only that first character is kept
                    // and the y position is cleared, provided y was not empty. Other positions are
                    // passed on unchanged.
                    if (((wkxpos[0] == '%') || (wkxpos[0] == '#')) && wkypos.Length > 0)
                    {
                        wkxpos = wkxpos.Substring(0, 1);
                        wkypos = "";
                    }

                    sch.Position = new Position(wkxpos, wkypos);
                    // A chart type other than 1 (pie) or 2 (bars) leaves the model's default.
                    switch (wkarray[3])
                    {
                        case "1":
                            sch.ChartType = ChartType.Pie;
                            break;
                        case "2":
                            sch.ChartType = ChartType.Bars;
                            break;
                    }

                    // Each pair names a field already defined on the screen. Pairs whose field is
                    // not found are left out of the chart without an error.
                    for (int wki = 4; wki <= wkarraymax; wki += 2)
                    {
                        string feldname = wkarray[wki].TrimEnd();
                        string description = wkarray[wki + 1].TrimEnd();
                        ScreenField sf = protocolParserData.CurrentScreen.Elements.FindScreenField(x => x.Name == feldname);
                        if (sf != null)
                        {
                            ScreenChartElement sce = new ScreenChartElement();
                            sce.Field = sf;
                            // *FIELD leaves the description unset, so the chart element has no
                            // description of its own.
                            if (description != "*FIELD")
                            {
                                sce.Description = description;
                            }

                            sch.Elements.Add(sce);
                        }
                    }

                    AddTreeElement(protocolParserData, sch, true);
                    break;
                case "ARC":
                    if (wkarraymax < 5)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in ARC");
                    }

                    // ARC needs no screen. It passes the five archive fields to the caller, which
                    // handles the request.
                    var archiveRequestAction = new ArchiveRequestServerAction();
                    archiveRequestAction.ArchiveRequest = new ArchiveRequest { Archive = wkarray[1], Description = wkarray[2], DocumentClass = wkarray[3], Fields = wkarray[4], Condition = wkarray[5] };

                    return archiveRequestAction;
                case "UPI":
                    if (wkarraymax < 2)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in UPI");
                    }

                    if (protocolParserData.CurrentScreen == null)
                    {
                        throw new RemoteProcessException("UPI Sub-Request muss TFR Request folgen");
                    }

                    // UPI counts images from 1 in the order in which AddTreeElement added them to
                    // FlatImageList. UPI 2 refers to FlatImageList[1].
                    int wkindex = Convert.ToInt32(wkarray[1]) - 1;
                    if (!(protocolParserData.CurrentScreen.FlatImageList.Count > wkindex))
                    {
                        throw new RemoteProcessException("UPI Sub-Request enhält ungültigen Bildindex");
                    }

                    ScreenImage sci = protocolParserData.CurrentScreen.FlatImageList[wkindex];
                    sci.Name = wkarray[2].TrimEnd();
                    // The old image and size are cleared, and the link is cleared too unless field
                    // 3 gives a new one. This leaves the caller with only the new reference to
                    // load.
                    sci.Image = null;
                    sci.Size = 0;
                    ScreenFunctionImageWeblink sfiw1 = sci.Elements.FindScreenElement(x => x is ScreenFunctionImageWeblink) as ScreenFunctionImageWeblink;
                    sfiw1.Link = null;
                    if (wkarraymax >= 3)
                    {
                        sfiw1.Link = wkarray[3];
                    }

                    if (wkarraymax >= 4)
                    {
                        sci.Size = Convert.ToInt32(wkarray[4]);
                    }

                    break;
                case "POP":
                    if (wkarraymax < 2)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in POP");
                    }

                    if (protocolParserData.CurrentScreen == null)
                    {
                        throw new RemoteProcessException("POP Sub-Request muss DSP Request folgen");
                    }

                    // Pop-up functions belong to the list container, which is reused or created
                    // here and becomes the current container.
                    CreateContainerIfNeeded(sessionData, protocolParserData);

                    {
                        ScreenFunction sfPop = new ScreenFunction();
                        sfPop.IsPopup = true;
                        sfPop.Name = wkarray[1];
                        sfPop.Text = wkarray[2].TrimEnd();
                        if (wkarraymax >= 3)
                        {
                            sfPop.Shortcut = wkarray[3].TrimEnd();
                        }

                        if (wkarraymax >= 4)
                        {
                            sfPop.Shift = wkarray[4] == "1";
                        }

                        if (wkarraymax >= 5)
                        {
                            sfPop.Icon = wkarray[5] != "0" ? ResourceIcon.GetResoure(wkarray[5] + ".ico") : null;
                        }

                        // An empty name adds the entry straight to the container and makes the
                        // container the top of the stack again. That ends any submenu opened by an
                        // earlier named entry.
                        if (string.IsNullOrEmpty(wkarray[1]))
                        {
                            protocolParserData.CurrentContainer.Elements.Add(sfPop);
                            RebuildTreeIfNeeded(protocolParserData, sfPop);
                        }
                        else
                        {
                            // When a pop-up function is on top of the stack, a named entry becomes
                            // its child. Otherwise it goes to the container, and the first such
                            // entry whose text has no "°" becomes the default pop-up.
                            if (protocolParserData.ElementStack.Peek() is ScreenFunction)
                            {
                                protocolParserData.ElementStack.Peek().Elements.Add(sfPop);
                            }
                            else
                            {
                                protocolParserData.CurrentContainer.Elements.Add(sfPop);

                                if (protocolParserData.CurrentContainer.DefaultPopup == null && !sfPop.Text.Contains("°"))
                                {
                                    protocolParserData.CurrentContainer.DefaultPopup = sfPop;
                                }
                            }
                        }
                    }

                    break;
                case "PDE":
                    if (wkarraymax < 1)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in PDE");
                    }

                    {
                        // PDE sets the default pop-up by name, searching the container tree. A
                        // name that is not found sets it to null. The container comes from an
                        // earlier TFR, DSP or POP.
                        string popupName = wkarray[1].TrimEnd();

                        // Container muss von TFR/DSP gesetzt worden sein
                        protocolParserData.CurrentContainer.DefaultPopup = protocolParserData.CurrentContainer.Elements.FindScreenElement(x => x is ScreenFunction && x.Name == popupName) as ScreenFunction;
                    }

                    break;
                case "COL":
                    if (wkarraymax < 4)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in COL");
                    }

                    if (protocolParserData.CurrentScreen == null)
                    {
                        throw new RemoteProcessException("COL Sub-Request muss DSP Request folgen");
                    }

                    CreateContainerIfNeeded(sessionData, protocolParserData);
                    {
                        ScreenColumn screenColumn = new ScreenColumn();
                        screenColumn.TextSmall = wkarray[1];
                        // The column code sets both alignment and data type: R right and numeric,
                        // L left and alpha, D left and date, P left and picture. Any other code
                        // gives centred alpha.
                        switch (wkarray[2])
                        {
                            case "R":
                                screenColumn.Alignment = ScreenColumnAlignment.Right;
                                screenColumn.DataType = DataType.Numeric;
                                break;
                            case "L":
                                screenColumn.Alignment = ScreenColumnAlignment.Left;
                                screenColumn.DataType = DataType.Alpha;
                                break;
                            case "D":
                                screenColumn.Alignment = ScreenColumnAlignment.Left;
                                screenColumn.DataType = DataType.Date;
                                break;
                            case "P":
                                screenColumn.Alignment = ScreenColumnAlignment.Left;
                                screenColumn.DataType = DataType.Picture;
                                break;
                            default:
                                screenColumn.Alignment = ScreenColumnAlignment.Center;
                                screenColumn.DataType = DataType.Alpha;
                                break;
                        }

                        // The width is an integer. TextSmall and TextWide hold the two header
                        // texts from fields 1 and 4.
                        screenColumn.Width = Convert.ToInt32(wkarray[3], NumberFormatInfo.InvariantInfo);
                        screenColumn.TextWide = wkarray[4];
                        screenColumn.AlternativeColor = null;
                        if (wkarraymax >= 5)
                        {
                            screenColumn.AlternativeColor = GetColor(wkarray[5]);
                        }

                        protocolParserData.CurrentContainer.Columns.Add(screenColumn);
                    }

                    break;
                case "RSQ":
                    if (wkarraymax < 1)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in RSQ");
                    }

                    if (protocolParserData.CurrentScreen == null)
                    {
                        throw new RemoteProcessException("RSQ Sub-Request muss DSP Request folgen");
                    }

                    CreateContainerIfNeeded(sessionData, protocolParserData);

                    // With ReorderSequence set, each new top-level record from REC is put at the
                    // front of the list, so the records end up in reverse order of arrival.
                    protocolParserData.CurrentContainer.ReorderSequence = wkarray[1] == "1";
                    break;
                case "REC":
                    if (wkarraymax < 3)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in REC");
                    }

                    if (protocolParserData.CurrentScreen == null)
                    {
                        throw new RemoteProcessException("REC Sub-Request muss DSP Request folgen");
                    }

                    // An empty key while records exist marks a continuation line. Its fields 3 and
                    // onward are appended, one per cell, to the current record, or to that
                    // record's last sub-record if it has any.
                    if (wkarray[1] == "" && protocolParserData.CurrentContainer.Records.Count > 0)
                    {
                        ScreenRecord recSub = protocolParserData.CurrentRecord;

                        if (protocolParserData.CurrentRecord.SubRecords.Count > 0)
                        {
                            recSub = protocolParserData.CurrentRecord.SubRecords.Last();
                        }

                        // The loop goes by the number of cells in the target record, not the
                        // length of the line. Missing columns add an empty string, and extra
                        // fields are ignored.
                        for (int i = 0; i < recSub.Cells.Count; i = i + 1)
                        {
                            if (wkarray.Length > i + 3)
                            {
                                recSub.Cells[i].Content.Add(wkarray[i + 3]);
                            }
                            else
                            {
                                recSub.Cells[i].Content.Add("");
                            }
                        }
                    }
                    else
                    {
                        // A new record gets one cell for each field from index 3 to the very end
                        // of the line, including a trailing empty element.
                        CreateContainerIfNeeded(sessionData, protocolParserData);
                        ScreenRecord scr = new ScreenRecord();

                        scr.Key = wkarray[1];
                        scr.Selectable = wkarray[2] == "1";

                        for (int i = 3; i < wkarray.Length; i = i + 1)
                        {
                            // A first cell beginning with the control character of code 1 marks a
                            // sub-record. That character is removed from the cell text.
                            if (i == 3 && wkarray[i].Length > 0 && wkarray[i].ElementAt(0) == 1)
                            {
                                scr.Cells.Add(new ScreenCell(wkarray[i].Substring(1)));
                            }
                            else
                            {
                                scr.Cells.Add(new ScreenCell(wkarray[i]));
                            }
                        }

                        // A sub-record is added below the current record, and CurrentRecord stays
                        // on the parent. A top-level record becomes the new CurrentRecord.
                        if (wkarray[3].Length > 0 && wkarray[3].ElementAt(0) == 1)
                        {
                            protocolParserData.CurrentRecord.SubRecords.Add(scr);
                            protocolParserData.CurrentContainer.HasSubRecords = true;
                        }
                        else
                        {
                            if (protocolParserData.CurrentContainer.ReorderSequence)
                            {
                                protocolParserData.CurrentContainer.Records.Insert(0, scr);
                            }
                            else
                            {
                                protocolParserData.CurrentContainer.Records.Add(scr);
                            }

                            protocolParserData.CurrentRecord = scr;
                        }
                    }

                    break;
                case "RCO":
                    if (wkarraymax < 2)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in RCO");
                    }

                    if (protocolParserData.CurrentContainer == null)
                    {
                        throw new RemoteProcessException("RCO Sub-Request muss REC Request folgen");
                    }

                    if (protocolParserData.CurrentContainer.Records.Count == 0)
                    {
                        throw new RemoteProcessException("RCO Sub-Request muss REC Request folgen");
                    }

                    // RCO styles the record that REC most recently touched: the current record, or
                    // its last sub-record if it has any.
                    ScreenRecord recRCO = protocolParserData.CurrentRecord;
                    if (recRCO.SubRecords.Count > 0)
                    {
                        recRCO = recRCO.SubRecords.Last();
                    }

                    int column = Convert.ToInt32(wkarray[1], NumberFormatInfo.InvariantInfo);
                    // Field 2 gives the effect and the colour together. GetCellStyle explains how
                    // strings of different lengths are read.
                    var style = GetCellStyle(wkarray[2]);
                    ScreenCellEffect effects = style.Item1;
                    Color? colorBackground = style.Item2;

                    // Column 0 applies the style to every cell. Columns 1 to n choose one cell,
                    // and any other number is rejected.
                    if (column == 0)
                    {
                        // Set Style to all Cells
                        for (int i = 0; i < recRCO.Cells.Count; i = i + 1)
                        {
                            recRCO.Cells[i].Effect = effects;
                            recRCO.Cells[i].BackgroundColor = colorBackground;
                        }
                    }
                    else
                    {
                        if (column - 1 >= 0 && column - 1 < recRCO.Cells.Count)
                        {
                            recRCO.Cells[column - 1].Effect = effects;
                            recRCO.Cells[column - 1].BackgroundColor = colorBackground;
                        }
                        else
                        {
                            throw new RemoteProcessException("Spalte ist kleiner 0 oder die grössmögliche Anzahl der Spalten im RCO Request");
                        }
                    }

                    break;
                case "BOX":
                    if (wkarraymax < 2)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in BOX");
                    }

                    // An error box about the menu program itself, while logging in with that
                    // program, is not shown. Instead, the session is flagged as having no menu
                    // program and the caller is told.
                    if (sessionData.LoginProgram == "PGZAGNMENU" && wkarray[2] == "E" && wkarray[1].Contains("PGZAGNMENU"))
                    {
                        sessionData.ServerFeatures = sessionData.ServerFeatures | ServerFeature.NoMenuProgram;
                        return new MenuProgramNotSupportedServerAction();
                    }

                    sessionData.Message = new ScreenMessage();
                    // <BR> becomes a line break, matched without regard to case. A type code other
                    // than I, E, W or Q leaves the default of a new ScreenMessage.
                    sessionData.Message.Text = Regex.Replace(wkarray[1].TrimEnd(), "<BR>", Environment.NewLine, RegexOptions.IgnoreCase);
                    switch (wkarray[2])
                    {
                        case "I":
                            sessionData.Message.MessageType = MessageType.Information;
                            break;
                        case "E":
                            sessionData.Message.MessageType = MessageType.Error;
                            break;
                        case "W":
                            sessionData.Message.MessageType = MessageType.Warning;
                            break;
                        case "Q":
                            sessionData.Message.MessageType = MessageType.Question;
                            break;
                    }

                    // Unknown type or button codes, or none, leave the defaults of a new ScreenMessage.
                    switch (wkarraymax >= 3 ? wkarray[3] : string.Empty)
                    {
                        case "OK":
                            sessionData.Message.Buttons = MessageButtons.Ok;
                            break;
                        case "YN":
                            sessionData.Message.Buttons = MessageButtons.YesNo;
                            break;
                        case "OC":
                            sessionData.Message.Buttons = MessageButtons.OkCancel;
                            break;
                        case "NY":
                            sessionData.Message.Buttons = MessageButtons.NoYes;
                            break;
                        case "CO":
                            sessionData.Message.Buttons = MessageButtons.CancelOk;
                            break;
                        case "YC":
                            sessionData.Message.Buttons = MessageButtons.YesCancel;
                            break;
                        case "NC":
                            sessionData.Message.Buttons = MessageButtons.NoCancel;
                            break;
                        case "CY":
                            sessionData.Message.Buttons = MessageButtons.CancelYes;
                            break;
                    }

                    // The box is only stored in sessionData.Message. Showing it and answering the
                    // server are left to the caller that handles RequestMessageboxServerAction.
                    return new RequestMessageboxServerAction();
                case "CTS":
                    if (protocolParserData.CurrentScreen == null)
                    {
                        throw new RemoteProcessException("CTS Sub-Request muss DSP/TFR Request folgen");
                    }

                    // CTS and GET both need an open screen. XIX below needs nothing and only
                    // returns its action.
                    return new CTSRequestedAction();
                case "XIX":
                    return new XIXRequestedAction();
                case "FKT":
                    if (wkarraymax < 4)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in FKT");
                    }

                    if (protocolParserData.CurrentScreen == null)
                    {
                        throw new RemoteProcessException("FKT Sub-Request muss DSP Request folgen");
                    }

                    // FKT adds a function button. With field 3 empty it goes to the screen;
                    // otherwise it goes to the named field as a pop-up entry. The icon resource is
                    // named field 4 plus ".ico", and "0" means no icon.
                    string name = wkarray[1];

                    ScreenFunction sfFunction = null;
                    ScreenField screenFieldHost = null;
                    if (!string.IsNullOrEmpty(wkarray[3]))
                    {
                        screenFieldHost = protocolParserData.CurrentScreen.Elements.FindScreenField(x => x.Name == wkarray[3]);
                    }

                    // HTML Felder und Tastenkomandos brauchen einen eigenen Traversierungscode, daher braucht es Sonderfunktionen
                    if ((name == "0004" || wkarray[4] == "4") && (screenFieldHost == null || !screenFieldHost.Elements.Any(x => x is ScreenFunctionSearchFunction)))
                    {
                        // The search variant is made at most once for each host field. If the host
                        // already has one, a plain ScreenFunction is created instead.
                        sfFunction = new ScreenFunctionSearchFunction();
                    }
                    else
                    {
                        sfFunction = new ScreenFunction();
                    }

                    sfFunction.Name = name;
                    sfFunction.Text = wkarray[2].TrimEnd();
                    sfFunction.Icon = wkarray[4] != "0" ? ResourceIcon.GetResoure(wkarray[4] + ".ico") : null;

                    if (string.IsNullOrEmpty(wkarray[3]))
                    {
                        protocolParserData.CurrentScreen.Elements.Add(sfFunction);
                    }
                    else
                    {
                        if (screenFieldHost != null)
                        {
                            sfFunction.IsPopup = true;
                            // Field 5 set to "1" makes a field's pop-up function always shown. The
                            // field is read only when it is present.
                            if (wkarraymax > 4)
                            {
                                sfFunction.DisplayAlways = wkarray[5] == "1";
                            }

                            screenFieldHost.Elements.Add(sfFunction);
                        }
                        else
                        {
                            // A host field that is not found only produces a debug entry, and the
                            // function is discarded.
                            logger.DebugFormat("Das Feld {0} ist nicht vorhanden.", wkarray[3]);
                        }
                    }

                    break;
                case "CMD":
                    if (wkarraymax < 1)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in CMD");
                    }

                    string functionString = wkarray[1].TrimEnd();
                    // Three download prefixes are checked without regard to case. Each Substring
                    // length equals its prefix length, space included, so "download x.txt" stores
                    // "x.txt". The plain DOWNLOAD form leaves DelayedDownloadAction as it was. Any
                    // other text is run as a command.
                    if (functionString.ToUpperInvariant().StartsWith("DOWNLOAD "))
                    {
                        sessionData.DelayedDownload = functionString.Substring(9);
                    }
                    else if (functionString.ToUpperInvariant().StartsWith("DOWNLOADPROMPT "))
                    {
                        sessionData.DelayedDownload = functionString.Substring(15);
                        sessionData.DelayedDownloadAction = DelayedDownloadAction.Prompt;
                    }
                    else if (functionString.ToUpperInvariant().StartsWith("DOWNLOADPRINT "))
                    {
                        sessionData.DelayedDownload = functionString.Substring(14);
                        sessionData.DelayedDownloadAction = DelayedDownloadAction.Print;
                    }
                    else
                    {
                        sessionData.Command = functionString;
                        return new ExecuteCommandServerAction();
                    }

                    break;
                case "FLR":
                    if (wkarraymax < 1)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in FLR");
                    }

                    var shellLinkAction = new ShellLinkServerAction();
                    shellLinkAction.FileName = wkarray[1];

                    return shellLinkAction;
                case "SBM":
                    if (wkarraymax < 4)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in SBM");
                    }

                    // SBM is turned into a fixed-width command line: "DIASPGM ", field 1 padded to
                    // 10, "-", fields 2 and 3, "0-", and field 4 padded to 28.
                    sessionData.Command = "DIASPGM " + wkarray[1].PadExactRight(10) + "-" + wkarray[2] + wkarray[3] + "0-" + wkarray[4].PadExactRight(28);

                    return new ExecuteCommandServerAction();
                case "GET":
                    if (protocolParserData.CurrentScreen == null)
                    {
                        throw new RemoteProcessException("GET Sub-Request muss DSP/TFR Request folgen");
                    }

                    logger.ClientFormat("GET empfangen - Kontrolle wechselt zum Client");
                    // GET is the point where the server waits for the user, so the caller now
                    // shows the current screen.
                    return new RequestScreenServerAction();
                case "GEH":
                    if (protocolParserData.CurrentScreen == null)
                    {
                        throw new RemoteProcessException("GEH Sub-Request muss DSP/TFR Request folgen");
                    }

                    // GEH checks that a screen is open and then returns null like a layout line,
                    // so parsing goes on with the next line.
                    break;
                case "END":
                    logger.ClientFormat("END empfangen - Programm wird beendet");
                    if (wkarraymax >= 1)
                    {
                        // The optional field 1 is trimmed and kept in the session before the end
                        // action is returned.
                        sessionData.TerminatingUBIDX = wkarray[1].TrimEnd();
                    }

                    return new SessionEndServerAction();
                case "PCA":
                    logger.ClientFormat("Datenausgabe in PC-Datei");
                    // PCA and PCD pass the whole raw line, code included, to the caller, which
                    // does the download handling.
                    sessionData.FileDownloadData = data;
                    return new FileDownloadStartedServerAction();
                case "PCD":
                    sessionData.FileDownloadData = data;
                    return new FileDownloadRecordReceivedServerAction();
                case "PCE":
                    if (wkarraymax < 2)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in PCE");
                    }

                    // Field 3 (the target file) is optional and is only set when present.
                    FileDownloadParameter downloadParameter = new FileDownloadParameter();
                    downloadParameter.ProgrammName = wkarray[1];
                    downloadParameter.Listenvariante = wkarray[2];

                    if (wkarraymax >= 3)
                    {
                        downloadParameter.Zieldatei = wkarray[3];
                    }

                    return new FileDownloadCompletedServerAction(downloadParameter);
                case "PCU":
                    if (wkarraymax < 1)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in PCU");
                    }

                    var binaryFileRequestAction = new BinaryFileRequestedAction();

                    // The suffixes &CONVERT (8 characters) and &MSEXCELTOXML (13 characters)
                    // choose a conversion and are removed from the name. "a.xls&CONVERT" gives the
                    // file "a.xls" with PlusLayout.
                    if (wkarray[1].EndsWith("&CONVERT"))
                    {
                        binaryFileRequestAction.Convert = ImportConvertMode.PlusLayout;
                        binaryFileRequestAction.FileName = wkarray[1].Substring(0, wkarray[1].Length - 8);
                    }
                    else if (wkarray[1].EndsWith("&MSEXCELTOXML"))
                    {
                        binaryFileRequestAction.Convert = ImportConvertMode.MsExcelToXml;
                        binaryFileRequestAction.FileName = wkarray[1].Substring(0, wkarray[1].Length - 13);
                    }
                    else
                    {
                        binaryFileRequestAction.Convert = ImportConvertMode.None;
                        binaryFileRequestAction.FileName = wkarray[1];
                    }

                    return binaryFileRequestAction;
                case "POL":
                    if (wkarraymax < 1)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in POL");
                    }

                    // Without a current screen, and for PGAAGAPASS on servers before version 4,
                    // policies build the session list: "B" starts it, "D" adds field 2, "E"
                    // completes it. Otherwise every line adds field 2 to the screen's own list,
                    // whatever the code in field 1; a line without field 2 adds nothing.
                    if (protocolParserData.CurrentScreen == null || (protocolParserData.CurrentScreen.ProgramName == "PGAAGAPASS" && sessionData.SessionVersionElvazo < 4))
                    {
                        if (wkarray[1] == "B")
                        {
                            // B replaces any earlier list, so a second B throws away what the D
                            // lines before it had added.
                            sessionData.Policy = new List<string>();
                        }
                        else if (wkarray[1] == "D")
                        {
                            sessionData.Policy.Add(wkarray[2]);
                        }
                        else if (wkarray[1] == "E")
                        {
                            return new PolicyReceivedServerAction();
                        }
                    }
                    else if (wkarraymax >= 2)
                    {
                        protocolParserData.CurrentScreen.Policy.Add(wkarray[2]);
                    }

                    break;

                case "CS1":
                    // CS1 asks the client for its character set, and CS2 gives the server's own.
                    return new CharSetRequestedServerAction();

                case "CS2":
                    if (wkarraymax < 1)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in CS2");
                    }

                    var charSetReceivedServerAction = new CharSetReceivedServerAction();
                    charSetReceivedServerAction.ServerCharSet = wkarray[1];

                    return charSetReceivedServerAction;

                case "FEA":
                    if (wkarraymax < 1)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in FEA");
                    }

                    // Character i of field 1 set to '1' switches on flag 2^i. "101" sets the flags
                    // with values 1 and 4, which OR together to 5. Flags are only ever added,
                    // never cleared here.
                    for (var i = 0; i < wkarray[1].Length; i++)
                    {
                        if (wkarray[1][i] == '1')
                        {
                            sessionData.ServerFeatures = sessionData.ServerFeatures | (ServerFeature)Math.Pow(2, i);
                        }
                    }

                    // When the PR feature is on, a presentation configuration is made to exist.
                    // The CCG lines and ComposeSettings use it without checking it for null.
                    if (sessionData.IsFeatureSupported(ServerFeature.PR))
                    {
                        if (sessionData.ConfigClient.PresentationConfig == null)
                        {
                            sessionData.ConfigClient.PresentationConfig = new ConfigPresentation();
                        }
                    }

                    break;

                case "CCG":
                    if (wkarraymax < 5)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in CCG");
                    }

                    // Font values for the three font keys are checked before storing. A font that
                    // is not installed is replaced by the matching fallback name.
                    if (wkarray[4] == CFG_FONT_NORMAL)
                    {
                        string wkneeded = wkarray[5];
                        if (!CheckIfFontExists(wkneeded))
                        {
                            wkarray[5] = FALLBACK_FONT_NORMAL;
                        }
                    }

                    if (wkarray[4] == CFG_FONT_FIXED)
                    {
                        string wkneeded = wkarray[5];
                        if (!CheckIfFontExists(wkneeded))
                        {
                            wkarray[5] = FALLBACK_FONT_FIXED;
                        }
                    }

                    if (wkarray[4] == CFG_FONT_DROPDOWN)
                    {
                        string wkneeded = wkarray[5];
                        if (!CheckIfFontExists(wkneeded))
                        {
                            wkarray[5] = FALLBACK_FONT_DROPDOWN;
                        }
                    }

                    // Without a program in field 1, the setting is global. With field 3 set, it
                    // goes to that workstation's block of the global configuration.
                    if (string.IsNullOrEmpty(wkarray[1]))
                    {
                        if (!string.IsNullOrEmpty(wkarray[3]))
                        {
                            SetConfig(wkarray[4], wkarray[5], sessionData.ConfigClient.PresentationConfig.GetOrCreateWorkstationConfig(wkarray[3]));
                        }
                        else
                        {
                            SetConfig(wkarray[4], wkarray[5], sessionData.ConfigClient.PresentationConfig);
                        }

                        // The key *DDXP, after trimming, also tells the caller to save the
                        // configuration. It is stored in the same way before that happens.
                        if (wkarray[4].Trim() == "*DDXP")
                        {
                            return new SaveConfigServerAction();
                        }
                    }
                    else
                    {
                        var programm = wkarray[1];
                        var maske = wkarray[2];

                        // Mask settings go to the newest open screen with that program and mask.
                        // That screen gets a configuration object if it has none yet.
                        var screenStructure = sessionData.Screens.LastOrDefault(x => x.ProgramName == programm && x.MaskName == maske);

                        if (screenStructure != null)
                        {
                            if (screenStructure.MaskPresentationConfig == null)
                            {
                                screenStructure.MaskPresentationConfig = new ConfigPresentationMask();
                            }

                            if (!string.IsNullOrEmpty(wkarray[3]))
                            {
                                SetConfig(wkarray[4], wkarray[5], screenStructure.MaskPresentationConfig.GetOrCreateWorkstationConfig(wkarray[3]));
                            }
                            else
                            {
                                SetConfig(wkarray[4], wkarray[5], screenStructure.MaskPresentationConfig);
                            }
                        }
                        else
                        {
                            // Settings for a mask that is not open are only logged and are
                            // dropped.
                            logger.DebugFormat("Einstellung für ungültigen Bildschirm ({0}/{1}) empfangen  {2} = {3}", programm, maske, wkarray[4], wkarray[5]);
                        }
                    }

                    break;
                case "CCE":
                    // CCE marks the end of the configuration lines, and the caller handles the
                    // action.
                    return new ConfigLoadedServerAction();
                case "ADB":
                    if (wkarraymax < 3)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in ADB");
                    }

                    if (protocolParserData.CurrentScreen == null)
                    {
                        throw new RemoteProcessException("ADB Sub-Request muss DSP Request folgen");
                    }

                    string name2 = wkarray[1];

                    // Additional buttons always get the icon resource from field 3 plus ".ico".
                    // There is no "0" case like the one in FKT.
                    ScreenFunctionAdditional sfa = new ScreenFunctionAdditional();
                    sfa.Name = name2;
                    sfa.Text = wkarray[2].TrimEnd();
                    sfa.Icon = ResourceIcon.GetResoure(wkarray[3] + ".ico");

                    protocolParserData.CurrentScreen.Elements.Add(sfa);
                    break;
                case "EXA":
                    if (wkarraymax < 1)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in EXA");
                    }

                    // The value of the external application is stored without changes for the
                    // caller to read.
                    sessionData.ExternalServerApplicationReturnValue = wkarray[1];

                    break;
                case "OFF":
                    // OFF tells the caller to clear the stored login. NOP is accepted and does
                    // nothing.
                    return new ClearRememberedLoginServerAction();
                case "NOP":
                    break;
                case "AFG":
                    if (wkarraymax < 1)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in AFG");
                    }

                    if (protocolParserData.CurrentScreen == null)
                    {
                        throw new RemoteProcessException("ADB Sub-Request muss DSP Request folgen");
                    }

                    // The task group is packed into field 1 and separated by semicolons. Part 0 is
                    // the name, parts 2 and 3 are joined with "-" into the command, part 4 is
                    // optional, and part 2 also names the icon. Fewer than four parts are
                    // rejected.
                    var ag = wkarray[1].Split(';');
                    if (ag.Length >= 4)
                    {
                        ScreenAufgabengruppenItem sai = new ScreenAufgabengruppenItem();
                        sai.Name = ag[0];
                        sai.Befehl = ag[2] + "-" + ag[3];
                        if (ag.Length >= 5)
                        {
                            sai.Ubidx = ag[4];
                        }

                        sai.Icon = ResourceIcon.GetResoure(ag[2] + ".ico");
                        protocolParserData.CurrentScreen.Elements.Add(sai);
                    }
                    else
                    {
                        throw new RemoteProcessException("Die definierte Aufgabengruppe ist ungültig: " + wkarray[1]);
                    }

                    break;
                case "PCT":
                    if (wkarraymax < 3 || wkarray[3].Length == 0)
                    {
                        throw new RemoteProcessException("Zu wenig Elemente in PCT");
                    }

                    var fileCopyRequestedAction = new FileCopyRequestedAction();
                    fileCopyRequestedAction.SourceFile = wkarray[1];
                    fileCopyRequestedAction.DestinationFile = wkarray[2];
                    // The copy mode is the first character of field 3, cast to the enum. The check
                    // above makes sure that character exists.
                    fileCopyRequestedAction.Mode = (FileCopyMode)wkarray[3][0];

                    return fileCopyRequestedAction;
                default:
                    // An unknown code is not an error. It is logged, and parsing goes on with the
                    // next line.
                    logger.DebugFormat("Unbekannter Request {0}", wkrequest);
                    break;
            }

            return null;
        }

        /// <summary>
        /// Builds the USR line that ParseLogin expects a reply to. Most fields are padded to fixed
        /// widths with PadExactRight: user, password, library and program to 10, index to 28,
        /// licence to 20, and key to 16. After a token login the user and password fields are
        /// blank, and so is the password field when PasswordLevel is 2 or more. In those cases the
        /// credentials go in a 384-character extra field.
        /// </summary>
        public static string ComposeLogin(SessionData sessionData)
        {
            // The key is reset on every login. Without SSL it stays empty, and the key field is
            // sent as 16 blanks.
            sessionData.SymetricKey = "";

            if (sessionData.ConfigClient.UseSsl)
            {
                sessionData.SessSSLUsed = true;
                sessionData.SymetricKey = MakeSymmetricKey(16);
                sessionData.SymetricSendKeyPos = 0;
                // With SSL, the send position and last character start over together with each new
                // random key.
                sessionData.SymetricSendLastChar = (byte)' ';
            }

            logger.DebugFormat("Login Status - LoginFirstSignon: {0}, LoginManual: {1}, LoginAlwaysPrompt: {2}", sessionData.LoginFirstSignon, sessionData.LoginManual, sessionData.LoginAlwaysPrompt);
            string program = sessionData.LoginProgram;

            var wkrequest = new List<string> { "USR", string.IsNullOrEmpty(sessionData.SessionToken) ? sessionData.LoginUserId.ToUpper().PadExactRight(10) : string.Empty.PadExactRight(10), (string.IsNullOrEmpty(sessionData.SessionToken) && sessionData.ConfigClient.PasswordLevel < 2) ? sessionData.LoginPassword.PadExactRight(10) : string.Empty.PadExactRight(10), sessionData.ConfigClient.Library.ToUpper().PadExactRight(10), program.ToUpper().PadExactRight(10), sessionData.LoginFkt, sessionData.LoginLsf, sessionData.LoginFirstSignon ? "1" : "0", sessionData.LoginIdx.PadExactRight(28), sessionData.LoginLicenseKey.PadExactRight(20), sessionData.SymetricKey.PadExactRight(16), DUCP_CLIENTID + DUCP_FEATURESET + " " + " " };
            if (!string.IsNullOrEmpty(sessionData.SessionToken))
            {
                // The token form of the extra field is 120 characters of user id, 32 of token and
                // 232 blanks, 384 in all. The higher password level uses the same total width: 152
                // blanks, 128 of password and 104 blanks.
                wkrequest.Add(sessionData.LoginUserId.PadExactRight(120) + sessionData.SessionToken.PadExactRight(32) + "".PadExactRight(232));
            }
            else if (sessionData.ConfigClient.PasswordLevel > 1)
            {
                wkrequest.Add("".PadExactRight(152) + sessionData.LoginPassword.PadExactRight(128) + "".PadExactRight(104));
            }

            // The request is sent as a normal answer, so it also goes through the masked logging
            // in ComposeAnswer.
            return ComposeAnswer(new ServerAnswer(true, wkrequest.ToArray()));
        }

        /// <summary>
        /// Joins the answer fields with tabs and adds a closing tab. Before logging, password data
        /// and login secrets are masked. A carriage return is added to the returned text unless the
        /// answer is marked as raw data; the log never shows the carriage return.
        /// </summary>
        public static string ComposeAnswer(ServerAnswer serverAnswer)
        {
            string wkresult = string.Join(DUCP_DELIMITER.ToString(), serverAnswer.Data) + DUCP_DELIMITER;
            // A DTA line for a PWD_ field is left out of the log altogether. Its fourth character
            // is taken to be the tab after "DTA".
            if (wkresult.StartsWith("DTA") && wkresult.Substring(4).StartsWith("PWD_"))
            {
                logger.Network(true, "Password Feld gesendet (logging deaktiviert)");
            }
            else if (wkresult.StartsWith("USR"))
            {
                // In the login line, 16 characters from offset 104 and 32 from offset 246 of the
                // joined text are masked. Then the password field (characters 15 to 24, right
                // after "USR", the tab, the 10-character user and a tab) is replaced with
                // asterisks.
                string wklog = MaskRange(MaskRange(wkresult, 104, 16), 246, 32);
                // A login line longer than 127 characters has the extra field. Everything from
                // offset 278 up to the tail that Substring(407) keeps is replaced by 128
                // asterisks.
                if (wkresult.Length > 127)
                {
                    logger.Network(false, wklog.Substring(0, 15) + "**********" + wklog.Substring(25, 253) + "*".PadRight(128, '*') + wklog.Substring(407));
                }
                else
                {
                    logger.Network(false, wklog.Substring(0, 15) + "**********" + wklog.Substring(25));
                }
            }
            else
            {
                logger.Network(false, wkresult);
            }

            // Only non-raw answers get the carriage return that ends a line.
            if (!serverAnswer.RawData)
            {
                wkresult += "\r";
            }

            return wkresult;
        }

        /// <summary>
        /// Collects the values to send back from the newest screen only. Every field created
        /// editable (mode B) is sent as a DTA answer, whether it was changed or not, and line
        /// breaks are turned back into "\n". Editable matrix cells follow the fields. Both kinds
        /// are marked as not modified afterwards.
        /// </summary>
        public static List<ServerAnswer> ComposeFields(SessionData sessionData)
        {
            logger.Debug("Die Felddaten werden zusammengestellt...");

            List<ServerAnswer> wkresult = new List<ServerAnswer>();

            foreach (var screenField in sessionData.Screens.Last().FlatFieldList)
            {
                if (screenField.UploadFieldIfChanged)
                {
                    wkresult.Add(new ServerAnswer("DTA", screenField.Name, screenField.Data.Replace(Environment.NewLine, "\n")));
                    screenField.Modified = false;
                }
            }

            // Only the first matrix in the screen tree is read. Its cells are sent in the order
            // MTE added them.
            var sm = sessionData.Screens.Last().Elements.FindScreenElement(x => x is ScreenMatrix) as ScreenMatrix;
            if (sm != null)
            {
                foreach (var smc in sm.Cells)
                {
                    if (smc.DisplayMode == FieldDisplayMode.Editable)
                    {
                        wkresult.Add(new ServerAnswer("DTA", smc.Name, smc.Data));
                        smc.Modified = false;
                    }
                }
            }

            return wkresult;
        }

        /// <summary>
        /// Answers a CED request for one canvas field of the newest screen. The reply is a
        /// ten-character string: row as 3 digits, column as 3 digits, the alignment character and
        /// width as 3 digits. An index outside the field list is logged and answered with a fixed
        /// string of the same layout.
        /// </summary>
        public static ServerAnswer ComposeCanvasFields(SessionData sessionData, int index)
        {
            ScreenCanvas sc = sessionData.Screens.Last().Elements.FindScreenElement(x => x is ScreenCanvas) as ScreenCanvas;
            if (index < 0 | index > sc.Fields.Count - 1)
            {
                logger.ClientFormat("Ungültiges Element '{0}' in CED Sub-Request", index + 1);
                return new ServerAnswer("000000L000");
            }

            var scf = sc.Fields[index];
            int col = scf.Column;
            // Undoes the shift made by CEM. A right-aligned field with stored column 16 and width
            // 5 is reported at column 20, the column of its last character.
            if (scf.Alignment == ScreenCanvasFieldAlignment.Rechts || scf.Alignment == ScreenCanvasFieldAlignment.Center)
            {
                col += scf.Width - 1;
            }

            // Width is formatted without a culture argument. Row and column use invariant culture.
            return new ServerAnswer(scf.Row.ToString("000", NumberFormatInfo.InvariantInfo) + col.ToString("000", NumberFormatInfo.InvariantInfo) + ((char)scf.Alignment).ToString() + scf.Width.ToString("000"));
        }

        /// <summary>
        /// Sends the presentation settings as CCS answers, but only when the server has the PR
        /// feature. The order is: global settings, then each workstation block, then the newest
        /// screen's mask settings and its workstation blocks. A newest screen without mask settings
        /// adds nothing to the list.
        /// </summary>
        public static List<ServerAnswer> ComposeSettings(SessionData sessionData)
        {
            var wkresult = new List<ServerAnswer>();

            if (sessionData.IsFeatureSupported(ServerFeature.PR))
            {
                wkresult.AddRange(ComposeSettings(string.Empty, string.Empty, string.Empty, sessionData.ConfigClient.PresentationConfig));
                foreach (var wsConfig in sessionData.ConfigClient.PresentationConfig.WorkstationPresentationConfigurations)
                {
                    wkresult.AddRange(ComposeSettings(string.Empty, string.Empty, wsConfig.ClientConfig, wsConfig));
                }

                var lastScreen = sessionData.Screens.LastOrDefault();
                // A mask without settings of its own (no CCG for it, none stored) has none to send.
                if (lastScreen != null && lastScreen.MaskPresentationConfig != null)
                {
                    wkresult.AddRange(ComposeSettings(lastScreen.ProgramName, lastScreen.MaskName, string.Empty, lastScreen.MaskPresentationConfig));
                    foreach (var wsConfig in lastScreen.MaskPresentationConfig.WorkstationPresentationConfigurations)
                    {
                        wkresult.AddRange(ComposeSettings(lastScreen.ProgramName, lastScreen.MaskName, wsConfig.ClientConfig, wsConfig));
                    }
                }
            }

            return wkresult;
        }

        /// <summary>
        /// Builds one CCS answer for each entry returned by GetModifiedValuesAndReset. Program,
        /// mask and client are empty for the global level, which is how the server tells the levels
        /// apart.
        /// </summary>
        private static List<ServerAnswer> ComposeSettings(string programm, string maske, string client, ConfigBase configObj)
        {
            var result = new List<ServerAnswer>();

            var modifiedValues = configObj.GetModifiedValuesAndReset();
            foreach (var key in modifiedValues.Keys)
            {
                result.Add(new ServerAnswer("CCS", programm, maske, client, key, modifiedValues[key]));
            }

            return result;
        }

        /// <summary>
        /// Replaces up to length characters from start with asterisks and keeps the total length.
        /// "abcdefgh" with start 2 and length 3 gives "ab***fgh". A start at or after the end
        /// returns the text unchanged, and a length that runs past the end is cut to what is left.
        /// </summary>
        private static string MaskRange(string text, int start, int length)
        {
            if (text.Length <= start)
            {
                return text;
            }

            length = Math.Min(length, text.Length - start);
            return text.Substring(0, start) + new string('*', length) + text.Substring(start + length);
        }

        /// <summary>
        /// Splits an RCO style code into an effect and a background colour. One character is an
        /// effect only ("B" bold). Two characters give no effect and use the second character as
        /// the colour ("xR" red). Longer codes take the effect from the first character and the
        /// colour from the third character on, so "B-R" gives bold on red.
        /// </summary>
        private static Tuple<ScreenCellEffect, Color?> GetCellStyle(string styleDefinition)
        {
            Tuple<ScreenCellEffect, Color?> result = null;

            if (styleDefinition.Length == 1)
            {
                result = Tuple.Create(GetScreenCellEffect(styleDefinition), (Color?)null);
            }
            else if (styleDefinition.Length == 2)
            {
                result = Tuple.Create(ScreenCellEffect.None, GetColor(styleDefinition.Substring(1).ToUpperInvariant()));
            }
            else
            {
                string srStyle = styleDefinition.Substring(0, 1);
                string srFarbe = styleDefinition.Substring(1);

                result = Tuple.Create(GetScreenCellEffect(srStyle), GetColor(srFarbe.Substring(1).ToUpperInvariant()));
            }

            return result;
        }

        /// <summary>
        /// Unknown letters give None, so an RCO code made only of a colour still applies no effect.
        /// </summary>
        private static ScreenCellEffect GetScreenCellEffect(string styleDefinition)
        {
            switch (styleDefinition.ToUpperInvariant())
            {
                case "B": return ScreenCellEffect.Bold;
                case "I": return ScreenCellEffect.Italic;
                case "S": return ScreenCellEffect.StrikeThru;
                default: return ScreenCellEffect.None;
            }
        }

        /// <summary>
        /// Maps one-letter colour codes, in either case, to light background tints. Any other text
        /// gives null, which callers store as "no colour".
        /// </summary>
        private static Color? GetColor(string color)
        {
            switch (color.ToUpperInvariant())
            {
                case "R":
                    return Color.FromArgb(255, 224, 224); // Danger
                case "G":
                    return Color.FromArgb(224, 255, 224); // Ok
                case "B":
                    return Color.FromArgb(224, 224, 255); // Info
                case "Y":
                    return Color.FromArgb(255, 255, 208); // Warning
                case "A":
                    return Color.FromArgb(240, 240, 240); // Inaktiv
                default:
                    return null;
            }
        }

        /// <summary>
        /// Creating a GDI+ Font with a family that is not installed falls back to a substitute
        /// family, so its Name then differs from the one requested. The comparison is
        /// case-sensitive, so a font requested with different capitals also counts as missing.
        /// </summary>
        private static bool CheckIfFontExists(string fontName)
        {
            bool wkresult = true;

            using (Font font = new Font(fontName, 12, FontStyle.Regular, GraphicsUnit.Pixel))
            {
                wkresult = font.Name == fontName;
            }

            return wkresult;
        }

        /// <summary>
        /// Puts a notebook page into the tree. If any notebook is open on the stack, the stack is
        /// popped down to it and the page is added as its child. Otherwise a new notebook anchored
        /// at the bottom is added with replace, and the page goes inside that. In both cases the
        /// page ends on top, so the FLD lines that follow fill that page.
        /// </summary>
        private static void AddNotebookPage(ProtocolParserData protocolParserData, ScreenPages screenPages)
        {
            var sn = protocolParserData.ElementStack.FirstOrDefault(x => x is ScreenNotebook) as ScreenNotebook;
            if (sn != null)
            {
                logger.DebugFormat("Füge Notebook-Seite '{0}' an bestehendes Notebook an...", screenPages.Name);

                while (!(protocolParserData.ElementStack.Peek() is ScreenNotebook))
                {
                    protocolParserData.ElementStack.Pop();
                }

                sn = protocolParserData.ElementStack.Peek() as ScreenNotebook;
            }
            else
            {
                logger.DebugFormat("Erstelle Notebook mit Notebook-Seite '{0}'...", screenPages.Name);

                sn = new ScreenNotebook();
                sn.Position = new Position(ScreenAnchor.Bottom);
                sn.Position.WithoutBorders = true;
                AddTreeElement(protocolParserData, sn, true);
            }

            AddTreeElement(protocolParserData, screenPages, false);
        }

        /// <summary>
        /// Makes CurrentContainer usable for the POP, COL, RSQ and REC lines. An existing container
        /// in the screen tree is reused, and the stack is rebuilt to it. Otherwise a new one,
        /// anchored at the bottom, is added with replace, and AddTreeElement makes it current. The
        /// preview panel is turned on only for server version 4.1 or newer.
        /// </summary>
        private static void CreateContainerIfNeeded(SessionData sessionData, ProtocolParserData protocolParserData)
        {
            if (protocolParserData.CurrentContainer == null)
            {
                protocolParserData.CurrentContainer = protocolParserData.CurrentScreen.Elements.FindScreenElement(x => x is ScreenContainer) as ScreenContainer;
                if (protocolParserData.CurrentContainer == null)
                {
                    logger.DebugFormat("Für den Bildschirm wird ein Container erstellt...");
                    ScreenContainer wkcontainer = new ScreenContainer();
                    wkcontainer.Position = new Position(ScreenAnchor.Bottom);
                    wkcontainer.PreviewPanelEnabled = sessionData.SessionVersionElvazo >= 4.1m;
                    AddTreeElement(protocolParserData, wkcontainer, true);
                }
                else
                {
                    RebuildTreeIfNeeded(protocolParserData, protocolParserData.CurrentContainer);
                }
            }
        }

        /// <summary>
        /// Works like CreateContainerIfNeeded, for the matrix used by MAT and MTE. There is no
        /// version-dependent setting here.
        /// </summary>
        private static void CreateMatrixIfNeeded(ProtocolParserData protocolParserData)
        {
            if (protocolParserData.CurrentMatrix == null)
            {
                protocolParserData.CurrentMatrix = protocolParserData.CurrentScreen.Elements.FindScreenElement(x => x is ScreenMatrix) as ScreenMatrix;
                if (protocolParserData.CurrentMatrix == null)
                {
                    logger.DebugFormat("Für den Bildschirm wird eine neue Matrix erstellt...");
                    ScreenMatrix wkmatrix = new ScreenMatrix();
                    wkmatrix.Position = new Position(ScreenAnchor.Bottom);
                    AddTreeElement(protocolParserData, wkmatrix, true);
                }
                else
                {
                    RebuildTreeIfNeeded(protocolParserData, protocolParserData.CurrentMatrix);
                }
            }
        }

        /// <summary>
        /// Adds an element to the screen tree below the element on top of the stack and then pushes
        /// it. With replace, the stack is first popped so that the new element takes the place of
        /// an earlier element of the same type, or at least ends up below an element that can hold
        /// children. The element is also registered in the flat field and image lists and in the
        /// Current* pointers, which the other cases read.
        /// </summary>
        private static void AddTreeElement(ProtocolParserData protocolParserData, ScreenElement screenElement, bool replace)
        {
            if (replace && protocolParserData.ElementStack.Count > 0)
            {
                // True here means no element of exactly the same type is open. If one is open,
                // popping goes on until that element is off the stack and the new top can hold
                // children. If none is open, popping only removes elements that cannot hold
                // children.
                var foundSimilar = !protocolParserData.ElementStack.Any(x => x.GetType() == screenElement.GetType());

                if (!foundSimilar || !protocolParserData.ElementStack.Peek().Containable)
                {
                    ScreenElement wkremove = null;

                    do
                    {
                        wkremove = protocolParserData.ElementStack.Pop();

                        if (!foundSimilar && wkremove.GetType() == screenElement.GetType())
                        {
                            foundSimilar = true;
                        }
                    }
                    while (protocolParserData.ElementStack.Count > 0 && (!foundSimilar || !protocolParserData.ElementStack.Peek().Containable));
                }
            }

            // When the stack is empty, the element becomes the root without being registered
            // anywhere. When it is already on top, as with a reopened screen, it is not added a
            // second time but is still pushed.
            if (protocolParserData.ElementStack.Count > 0 && !(protocolParserData.ElementStack.Peek() == screenElement))
            {
                if (screenElement is ScreenField)
                {
                    protocolParserData.CurrentScreen.FlatFieldList.Add(screenElement as ScreenField);
                }

                if (screenElement is ScreenImage)
                {
                    protocolParserData.CurrentScreen.FlatImageList.Add(screenElement as ScreenImage);
                }

                // Children of a frame are moved up one row. This only happens when the frame is
                // the direct parent at the time the child is added.
                if (protocolParserData.ElementStack.Peek() is ScreenFrame)
                {
                    screenElement.Position.Row -= 1;
                }

                if (screenElement is ScreenContainer)
                {
                    protocolParserData.CurrentContainer = screenElement as ScreenContainer;
                }

                if (screenElement is ScreenMatrix)
                {
                    protocolParserData.CurrentMatrix = screenElement as ScreenMatrix;
                }

                if (screenElement is ScreenStructure)
                {
                    protocolParserData.CurrentScreen = screenElement as ScreenStructure;
                }

                if (screenElement is ScreenCanvas)
                {
                    protocolParserData.CurrentCanvas = screenElement as ScreenCanvas;
                }

                // The element is attached to its new parent only after all the registrations
                // above. Only the object on top of the stack changes here.
                protocolParserData.ElementStack.Peek().Elements.Add(screenElement);
            }

            protocolParserData.ElementStack.Push(screenElement);
        }

        /// <summary>
        /// Makes the given element the top of the stack, with its ancestors below it, so that the
        /// next AddTreeElement puts new elements under it. Nothing changes when it is already on
        /// top.
        /// </summary>
        private static void RebuildTreeIfNeeded(ProtocolParserData protocolParserData, ScreenElement screenElement)
        {
            if (!(protocolParserData.ElementStack.Peek() == screenElement))
            {
                var resultStack = BuildTreeToElement(screenElement, protocolParserData.CurrentScreen);

                // BuildTreeToElement returns the root on top and the target at the bottom. The
                // Stack constructor pushes in enumeration order, which turns that around, so the
                // target ends up on top and the root at the bottom.
                protocolParserData.ElementStack = new Stack<ScreenElement>(resultStack);
            }
        }

        /// <summary>
        /// Depth-first search from element down to elementToFind. On the way back out, each
        /// ancestor is pushed onto the result, so the root ends on top. Returns null when the
        /// element is not in this subtree.
        /// </summary>
        private static Stack<ScreenElement> BuildTreeToElement(ScreenElement elementToFind, ScreenElement element)
        {
            if (elementToFind == element)
            {
                Stack<ScreenElement> result = new Stack<ScreenElement>();
                result.Push(element);
                return result;
            }
            else
            {
                foreach (var child in element.Elements)
                {
                    var result = BuildTreeToElement(elementToFind, child);
                    if (result != null)
                    {
                        result.Push(element);
                        return result;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Finds the first open screen with the given program, mask and timestamp. Every screen
        /// after it is dropped, so it becomes the last one, and it is pushed back onto the element
        /// stack as the current screen. Returns null without changing anything when no screen
        /// matches.
        /// </summary>
        private static ScreenStructure SetCurrentScreenAndRemoveOthers(SessionData sessionData, ProtocolParserData protocolParserData, string programName, string maskName, string startTimeStamp)
        {
            var screenStructure = sessionData.Screens.FirstOrDefault(x => x.ProgramName == programName && x.MaskName == maskName && x.StartTimeStamp == startTimeStamp);

            if (screenStructure != null)
            {
                sessionData.Screens = sessionData.Screens.Take(sessionData.Screens.IndexOf(screenStructure) + 1).ToList();

                AddTreeElement(protocolParserData, screenStructure, true);
            }

            return screenStructure;
        }

        /// <summary>
        /// Forwards the key and value to the configuration object. All CCG branches store their
        /// settings through this method.
        /// </summary>
        private static void SetConfig(string key, string val, ConfigBase configObj)
        {
            configObj.SetValue(key, val);
        }

        /// <summary>
        /// Returns the start of a Normal or WindowSized position. For a field attached to another
        /// field, it first resolves the reference field's end position recursively. It then widens
        /// that to width 2 for right-attached fields or height 2 for fields attached below, and
        /// returns the end of the result. The reference field has to be in the screen tree, because
        /// its Position is read.
        /// </summary>
        public static string ResolvePosition(string pos, ScreenStructure screenStructure)
        {
            Position position = new Position(pos);

            if (position.FieldAttachmentBehaviour != FieldAttachmentBehaviour.Normal && position.FieldAttachmentBehaviour != FieldAttachmentBehaviour.WindowSized)
            {
                var screenField = screenStructure.Elements.FindScreenField(x => x.Name == position.ReferenzFeld);
                var result = new Position(ResolvePosition(screenField.Position.PositionEnd, screenStructure));
                switch (position.FieldAttachmentBehaviour)
                {
                    case FieldAttachmentBehaviour.RechtsMitAbstand:
                    case FieldAttachmentBehaviour.RechtsOhneAbstand:
                        result.Width = 2;
                        break;
                    case FieldAttachmentBehaviour.UntenMitTextwechselUeberschrift:
                    case FieldAttachmentBehaviour.UntenOhneTextwechselUeberschrift:
                        result.Height = 2;
                        break;
                }

                return result.PositionEnd;
            }
            else
            {
                return position.PositionStart;
            }
        }

        // *** SECURE SOCKET ***
        private static string MakeSymmetricKey(int keylen)
        {
            StringBuilder wksb;
            wksb = new StringBuilder(keylen);
            // The result is built from this 16-byte buffer, so each byte gives one character of
            // the key string. ComposeLogin asks for 16, the width of the key field in the USR
            // line.
            byte[] wkarr = new byte[16];
            using (var wkrng = new RNGCryptoServiceProvider())
            {
                byte[] wkrandom = new byte[keylen];
                wkrng.GetBytes(wkrandom);
                for (int i = 0; i < keylen; i++)
                {
                    // Each random byte is mapped into 1 to 254, so the key contains neither 0 nor
                    // 255: 0 becomes 1, 253 becomes 254, and 254 and 255 become 1 and 2.
                    wkarr[i] = Convert.ToByte((wkrandom[i] % 254) + 1);
                }
            }

            // The bytes are turned into text with code page 1252, one character per byte.
            return Encoding.GetEncoding(1252).GetString(wkarr);
        }
    }
}
