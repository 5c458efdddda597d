namespace ELVAZO.NetworkClient.Model.Enums
{
    /// <summary>
    /// Represents the download status for an async resource.
    /// </summary>
    public enum AsyncResourceStatus
    {
        /// <summary>
        /// The <c>IAsyncResource</c> was initialized, but has not started yet.
        /// </summary>
        None,

        /// <summary>
        /// The <c>IAsyncResource</c> was scheduled for the next bulk start. 
        /// </summary>
        Scheduled,

        /// <summary>
        /// The <c>IAsyncResource</c> has started loading.
        /// </summary>
        Loading,

        /// <summary>
        /// The <c>IAsyncResource</c> has been started and checked with a cache and is current, not modified.
        /// </summary>
        NotModified,

        /// <summary>
        /// The <c>IAsyncResource</c> has been loaded successfully, new data is available.
        /// Use this state, when data storage has been completed successfully.
        /// </summary>
        NewData,

        /// <summary>
        /// The <c>IAsyncResource</c> has been loaded with an error.
        /// </summary>
        Error
    }

    /// <summary>
    /// Represents autodiscovery mode for HTTP file exchange.
    /// </summary>
    public enum AutodiscoverMode
    {
        /// <summary>
        /// No autodiscovery.
        /// </summary>
        None = 0,

        /// <summary>
        /// No autodiscovery available.
        /// </summary>
        NotAvailable = 1,

        /// <summary>
        /// Autodiscovery available.
        /// </summary>
        Available = 2,
    }

    /// <summary>
    /// Represents chart types that get attached to a screen.
    /// </summary>
    public enum ChartType
    {
        /// <summary>
        /// No chart.
        /// </summary>
        None = 0,

        /// <summary>
        /// Pie chart attached to a specific screen, completely cutting off the text.
        /// </summary>
        Pie = 1,

        /// <summary>
        /// Bars stacked at the bottom of the screen.
        /// </summary>
        Bars = 2,
    }

    /// <summary>
    /// Represents actions that can be performed on a container.
    /// </summary>
    public enum ContainerActionType
    {
        /// <summary>
        /// These members have no explicit values, so they are numbered 0 and 1 in declaration
        /// order. Inserting a member before Next changes its number.
        /// </summary>
        Previous,
        Next,
    }

    /// <summary>
    /// Represents a data type of a screen field.
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// Alphabetical values.
        /// </summary>
        Alpha,

        /// <summary>
        /// Numeric values.
        /// </summary>
        Numeric,

        /// <summary>
        /// Date values.
        /// </summary>
        Date,

        /// <summary>
        /// Time values.
        /// </summary>
        Time,

        /// <summary>
        /// Base 64 encoded pictures.
        /// </summary>
        Picture,

        /// <summary>
        /// HTML code as base 64 string.
        /// </summary>
        Html,
    }

    /// <summary>
    /// Represents attachment behaviours of a CANVAS field.
    /// </summary>
    public enum FieldAttachmentBehaviour
    {
        /// <summary>
        /// No attachment.
        /// </summary>
        Normal,

        /// <summary>
        /// Resize with window.
        /// </summary>
        WindowSized,

        /// <summary>
        /// Attachment to the right edge of the screen with a userdefinable margin.
        /// </summary>
        RechtsMitAbstand,

        /// <summary>
        /// Attachment to the right edge of the screen.
        /// </summary>
        RechtsOhneAbstand,

        /// <summary>
        /// Attached to the bottom of the screen with the text replacing the header.
        /// </summary>
        UntenMitTextwechselUeberschrift,

        /// <summary>
        /// Attached to the bottom of the screen with the header merging with following fields
        /// and the text replacing the header.
        /// </summary>
        UntenOhneTextwechselUeberschrift,
    }

    /// <summary>
    /// Represents the display mode of a field.
    /// </summary>
    public enum FieldDisplayMode
    {
        /// <summary>
        /// Editable field used for input.
        /// </summary>
        Editable = 0,

        /// <summary>
        /// Protected field, no input.
        /// </summary>
        Protected = 1,

        /// <summary>
        /// Display only field, looking like a protected one, but can be clicked on.
        /// </summary>
        DisplayOnly = 2,
    }

    /// <summary>
    /// Represents the font size to display a field in.
    /// </summary>
    public enum FieldFontSize
    {
        /// <summary>
        /// Small font.
        /// </summary>
        Small = 0,

        /// <summary>
        /// Normal font.
        /// </summary>
        Normal = 1,

        /// <summary>
        /// Big font.
        /// </summary>
        Big = 2,
    }

    /// <summary>
    /// Represents the font type to display a field in.
    /// </summary>
    public enum FieldFontType
    {
        /// <summary>
        /// Normal font.
        /// </summary>
        Normal = 0,

        /// <summary>
        /// Fixed font.
        /// </summary>
        Fixed = 1,
    }

    /// <summary>
    /// Represents the file copy mode.
    /// </summary>
    public enum FileCopyMode
    {
        /// <summary>
        /// Keep the original file if destination file exists.
        /// </summary>
        KeepExisting = 32,

        /// <summary>
        /// Replace existing destination file.
        /// </summary>
        OverwriteExisting = 49,

        /// <summary>
        /// Append a number with parenthesis to the destination file name if it already exists.
        /// </summary>
        CreateUniqueFileName = 50,
    }

    /// <summary>
    /// Represents import convert mode.
    /// </summary>
    public enum ImportConvertMode
    {
        /// <summary>
        /// No conversion - binary.
        /// </summary>
        None = 0,

        /// <summary>
        /// Convert PLUS layout form [BM03] into a ELVAZO XML screen layout file.
        /// </summary>
        PlusLayout = 1,

        /// <summary>
        /// Convert a binary XLSX stream into an XML representation.
        /// </summary>
        MsExcelToXml = 2
    }

    /// <summary>
    /// Represents the way how menus can be displayed.
    /// </summary>
    public enum MenuDisplayMode
    {
        /// <summary>
        /// No menu at all.
        /// </summary>
        None = 0,

        /// <summary>
        /// Big rectangles with links and bookmarks.
        /// </summary>
        Big = 1,

        /// <summary>
        /// Rectangles with links and bookmarks.
        /// </summary>
        Normal = 2,

        /// <summary>
        /// Small rectangles with links and bookmarks.
        /// </summary>
        Small = 3,

        /// <summary>
        /// Text links only.
        /// </summary>
        TextOnly = 4,

        /// <summary>
        /// Text only links, next column sorted.
        /// </summary>
        AlphaSorted = 5,
    }

    /// <summary>
    /// Represents a server answer from button press on a displayed message.
    /// </summary>
    public enum MessageAnswer
    {
        /// <summary>
        /// These values are explicit because they are exchanged as answers. Cancel is 0, so an
        /// uninitialized MessageAnswer reads as Cancel.
        /// </summary>
        Cancel = 0,
        Ok = 1,
        Yes = 2,
        No = 3,
    }

    /// <summary>
    /// Represents the button options of a message box.
    /// </summary>
    public enum MessageButtons
    {
        /// <summary>
        /// Ok is 0, so the default value of MessageButtons is a single Ok button.
        /// </summary>
        Ok = 0,
        /// <summary>
        /// YesNo and NoYes, like OkCancel and CancelOk, name the same buttons in a different order,
        /// and each order is a separate value.
        /// </summary>
        YesNo = 1,
        OkCancel = 2,
        NoYes = 3,
        CancelOk = 4,
        YesNoCancel = 5,
        NoYesCancel = 6,
        /// <summary>
        /// CancelYesNo is the highest value, 7. Any new member needs a number above it to keep the
        /// existing values unchanged.
        /// </summary>
        CancelYesNo = 7,

        /// <summary>
        /// Yes and Cancel.
        /// </summary>
        YesCancel = 8,

        /// <summary>
        /// No and Cancel.
        /// </summary>
        NoCancel = 9,

        /// <summary>
        /// Cancel and Yes.
        /// </summary>
        CancelYes = 10,

        /// <summary>
        /// No buttons of the message box (information in the screen's help).
        /// </summary>
        None = 11
    }

    /// <summary>
    /// Represents the type of a message that was sent by the server.
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// These members have no explicit values, so Information is 0 and is what an unset
        /// MessageType reads as. Reordering the members changes their numbers.
        /// </summary>
        Information,
        Warning,
        Error,
        Question,

        /// <summary>
        /// No message symbol.
        /// </summary>
        None,
    }

    /// <summary>
    /// Represents the method of starting a new program on the server.
    /// </summary>
    public enum ProgramStartType
    {
        /// <summary>
        /// Dynamics START_DISPLAY mode.
        /// </summary>
        START_DISPLAY,

        /// <summary>
        /// Dynamics START_DISPLAY_SELECT mode.
        /// </summary>
        START_DISPLAY_SELECT,

        /// <summary>
        /// Dynamics START_UPDATE_SELECT mode.
        /// </summary>
        START_UPDATE_SELECT,

        /// <summary>
        /// Dynamics START_UPDATE mode.
        /// </summary>
        START_UPDATE,
    }

    /// <summary>
    /// Represents the marking of a record for different actions like forwarding or suppression of an individual
    /// record.
    /// </summary>
    public enum RecordActionMarkierung
    {
        /// <summary>
        /// Single record.
        /// </summary>
        Einzelrecord,

        /// <summary>
        /// First of several records.
        /// </summary>
        ErsterVonMehreren,

        /// <summary>
        /// Following one of several records.
        /// </summary>
        NachfolgenderVomMehreren,
    }

    /// <summary>
    /// Represents the direction in which the container grows.
    /// </summary>
    public enum ScreenAnchor
    {
        /// <summary>
        /// These members are numbered implicitly from 0, so Top is the default anchor. Reordering
        /// them changes their numbers.
        /// </summary>
        Top,

        Bottom,

        Left,

        Right,
    }

    /// <summary>
    /// Represents the attachment mode of following fields.
    /// </summary>
    public enum ScreenCanvasFieldAlignment
    {
        /// <summary>
        /// Automatic attachment to the right.
        /// </summary>
        Rechts = 82,

        /// <summary>
        /// Automatic attachment - Record before.
        /// </summary>
        Anfuegen = 65,

        /// <summary>
        /// Automatically combined with immediately following fields.
        /// </summary>
        Vorzeichen = 86,

        /// <summary>
        /// Keep to left (move attachment mode).
        /// </summary>
        Links = 76,

        /// <summary>
        /// Merged horizontally.
        /// </summary>
        Zusammen = 90,

        /// <summary>
        /// Centred; like Rechts, the server gives the right-hand column.
        /// </summary>
        Center = 67
    }

    /// <summary>
    /// Represents effects of a screen cell.
    /// </summary>
    public enum ScreenCellEffect
    {
        /// <summary>
        /// This is not a flags enum, so a cell holds exactly one effect, and combining Bold with
        /// Italic is not a defined value. None is 0 and is the default.
        /// </summary>
        None,

        Bold,

        Italic,

        StrikeThru,
    }

    /// <summary>
    /// Represents the horizontal alignment of a table column.
    /// </summary>
    public enum ScreenColumnAlignment
    {
        /// <summary>
        /// These members are numbered implicitly, so Left is 0 and is the default alignment for a
        /// column that is never set.
        /// </summary>
        Left,

        Center,

        Right,
    }

    /// <summary>
    /// Flags to register available terminal server features.
    /// </summary>
    /// <remarks>
    /// This is a 64 bit flags enumeration to expand bounds for a reasonable amount of time.
    /// </remarks>
    [System.FlagsAttribute]
    public enum ServerFeature : long
    {
        /// <summary>
        /// No features available.
        /// </summary>
        None = 0,

        /// <summary>
        /// File server available.
        /// </summary>
        ServerStorage = 1,

        /// <summary>
        /// HTTP download supporting images available.
        /// </summary>
        WebImageDownload = 2,

        /// <summary>
        /// Server application works without menu programs (self contained, scriptable applications).
        /// </summary>
        NoMenuProgram = 2L << 32,

        /// <summary>
        /// Presentation settings are kept on the server (CCG/CCS).
        /// </summary>
        PR = 1L << 2,

        /// <summary>
        /// Server of ELVAZO 4.1 or later: menu favourites, recent entries and settings are not
        /// read from the VB6 registry.
        /// </summary>
        ElvazoVersion41 = 1L << 3,
    }

    /// <summary>
    /// Represents visual styles that can be applied to a screen.
    /// </summary>
    public enum VisualStyle
    {
        /// <summary>
        /// The screen looks like in the history which had all fields inside a rectangle.
        /// </summary>
        Default = 0,

        /// <summary>
        /// The screen used to look like in the original Unity Client Version 
        /// </summary>
        Classic = 1,

        /// <summary>
        /// The screen looks like the ones from ELVAZO EWM Client released in 2015.
        /// </summary>
        Metro = 2,

        /// <summary>
        /// Holds the latest appearance of the Modern Client. 
        /// This appearance is available for the whole 4.xx Versions of the Unity Client.
        /// </summary>
        V400 = 3,
    }
}
