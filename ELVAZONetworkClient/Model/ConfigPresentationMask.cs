/*
 * Keeps the settings of a presentation mask as named strings, read through the inherited Get and
 * written through SetModified, and turns each one into a typed value on read and back into text on
 * write. Most getters parse the stored text. If the text is missing, empty or fails to convert,
 * they log at debug level and return a fixed default, so a bad value never throws to the caller.
 * Window position, size and mode use CurrentScreenPresentationConfiguration, and the last used
 * file uses CurrentWorkstationPresentationConfiguration. The other settings use this object's own
 * store. Column settings, print column settings and print margins are stored as XML and cached in
 * private fields after the first successful read or any write.
 */
namespace ELVAZO.NetworkClient.Model
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Serialization;

    using ELVAZO.NetworkClient.Model.Enums;

    /// <summary>
    /// Get, SetModified and the two Current...PresentationConfiguration stores used below are
    /// inherited, not declared here. This class adds only typed views over their string values.
    /// </summary>
    public class ConfigPresentationMask : ConfigBaseSpecific
    {
        /// <summary>
        /// The logger is created once for the declaring type. Every parse failure below goes only
        /// to its debug output and is never rethrown.
        /// </summary>
        private static readonly IElvazoClientLog logger = ElvazoClientLogger.GetLogger(MethodBase.GetCurrentMethod()
                                                                       .DeclaringType);

        /// <summary>
        /// A plain auto-property that is not written to the string store, unlike most members
        /// below. Its default is zero, and it feeds HasValidConfig.
        /// </summary>
        public int NumberOfColumns { get; set; }

        /// <summary>
        /// Gets how many rows there are in the decoded presentation mask.
        /// By default it holds the value zero.
        /// </summary>
        public int NumberOfRows { get; set; }

        /// <summary>
        /// The config is valid only when both counts are non-zero. Negative counts also pass this
        /// test. For example, 3 columns and 0 rows gives false.
        /// </summary>
        public bool HasValidConfig
        {
            get
            {
                return this.NumberOfColumns != 0 && this.NumberOfRows != 0;
            }
        }

        /// <summary>
        /// Gets or sets the width of the content (Zeitmaskenrumpf) in pixel
        /// </summary>
        public int ContentWidth { get; set; }

        /// <summary>
        /// Gets or sets the height of the content (Zeitmaskenrumpf) in pixel
        /// </summary>
        public int ContentHeight { get; set; }

        #region "Container Preview" Config

        /// <summary>
        /// Gets or sets the size of the container header in pixel
        /// -1 => container header is hidden
        /// </summary>
        /// <value>
        /// The size of the container header.
        /// </value>
        public int ContainerSize
        {
            get
            {
                // A null or empty stored value skips parsing and falls through to the -1 default.
                var storedVal = Get("ContainerSize");
                if (!string.IsNullOrEmpty(storedVal))
                {
                    try
                    {
                        // The invariant culture matches the setter's formatting. Text such as
                        // "abc" throws a FormatException, and a number beyond the int range throws
                        // an OverflowException. Both are caught below.
                        return Convert.ToInt32(storedVal, CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex)
                    {
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "ContainerSize");
                    }
                }

                // The default -1 means the container header is hidden, as the property's
                // documentation describes.
                return -1;
            }

            set
            {
                // The setter writes with the invariant culture so that the getter's parse reads
                // back the same number.
                this.SetModified("ContainerSize", value.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// A cache for ColumnSettings. Null means nothing has been loaded or set yet, and the
        /// getter then parses the stored XML.
        /// </summary>
        private ConfigColumn[] columnSettings = null;

        /// <summary>
        /// The column order is kept as a comma-separated list of integers.
        /// </summary>
        public int[] ColumnOrders
        {
            get
            {
                var storedVal = Get("ColumnOrders");
                if (!string.IsNullOrEmpty(storedVal))
                {
                    try
                    {
                        // For example, "2,0,1" becomes {2, 0, 1}. Spaces around a number are
                        // accepted. One bad element, such as the empty one in "2,,1" or after a
                        // trailing comma, makes the whole list fail, so no partial array is ever
                        // returned.
                        return storedVal.Split(',')
                                        .ToList()
                                        .ConvertAll(x => Convert.ToInt32(x, NumberFormatInfo.InvariantInfo))
                                        .ToArray();
                    }
                    catch (Exception ex)
                    {
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "ColumnOrders");
                    }
                }

                // Returns a new empty array on every call when nothing usable is stored.
                return new int[] { };
            }

            set
            {
                // The setter writes the numbers joined by commas, the form the getter splits on.
                this.SetModified("ColumnOrders", string.Join(",", value));
            }
        }

        /// <summary>
        /// Column sizes use the same comma-separated integer format as ColumnOrders.
        /// </summary>
        public int[] ColumnSizes
        {
            get
            {
                var storedVal = Get("ColumnSizes");
                if (!string.IsNullOrEmpty(storedVal))
                {
                    try
                    {
                        // For example, "120,80,200" becomes {120, 80, 200}. Any element that is
                        // not an integer discards the whole list in favour of an empty array.
                        return storedVal.Split(',')
                                        .ToList()
                                        .ConvertAll(x => Convert.ToInt32(x, NumberFormatInfo.InvariantInfo))
                                        .ToArray();
                    }
                    catch (Exception ex)
                    {
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "ColumnSizes");
                    }
                }
                return new int[] { };
            }

            set
            {
                // Each size is formatted with the invariant culture before joining, so the getter
                // reads it back the same way.
                this.SetModified("ColumnSizes", string.Join(",", value.Select(f => f.ToString(NumberFormatInfo.InvariantInfo))));
            }
        }

        /// <summary>
        /// containerPreviewColumnSizes
        ///  option containerVorschauColumnSizes for elevator
        /// </summary>
        public float[] ColumnSizesEH
        {
            get
            {
                // Holds fractional sizes, so each element is a float rather than an int.
                var storedVal = Get("ColumnSizesEH");
                if (!string.IsNullOrEmpty(storedVal))
                {
                    try
                    {
                        // The invariant culture fixes the decimal point as '.'. A culture that
                        // uses ',' as its decimal separator would clash with the ',' that
                        // separates the values. For example, "1.5,2.25" becomes {1.5f, 2.25f}.
                        return storedVal.Split(',')
                                        .ToList()
                                        .ConvertAll(x => Convert.ToSingle(x, NumberFormatInfo.InvariantInfo))
                                        .ToArray();
                    }
                    catch (Exception ex)
                    {
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "ColumnSizesEH");
                    }
                }

                return new float[] { };
            }

            set
            {
                // The setter uses the invariant format for the same reason as the getter: a
                // culture decimal comma would split one value into two.
                this.SetModified("ColumnSizesEH", string.Join(",", value.Select(f => f.ToString(NumberFormatInfo.InvariantInfo))));
            }
        }

        public ConfigColumn[] ColumnSettings
        {
            get
            {
                // This empty array is returned whenever nothing is cached and the stored XML
                // cannot be read.
                var storedVal = new ConfigColumn[] { };

                // Once cached, the getter does not look at the stored string again.
                if (this.columnSettings != null)
                {
                    storedVal = this.columnSettings;
                }
                else
                {
                    try
                    {
                        var x = new XmlSerializer(typeof(ConfigColumn[]));
                        // XmlSerializer raises this event for each element it cannot map onto
                        // ConfigColumn itself. The handler copies elements named Index, Name and
                        // Width into the column by hand and ignores any other unknown element. A
                        // malformed Index or Width number throws here, and the whole read then
                        // lands in the catch below.
                        x.UnknownElement += (sender, e) =>
                            {
                                if (e.ObjectBeingDeserialized is ConfigColumn)
                                {
                                    var col = e.ObjectBeingDeserialized as ConfigColumn;
                                    if (e.Element.Name == "Index")
                                    {
                                        col.Index = Convert.ToInt32(e.Element.InnerText, CultureInfo.InvariantCulture);
                                    }
                                    else if (e.Element.Name == "Name")
                                    {
                                        col.Name = e.Element.InnerText;
                                    }
                                    else if (e.Element.Name == "Width")
                                    {
                                        col.Width = Convert.ToSingle(e.Element.InnerText, CultureInfo.InvariantCulture);
                                    }
                                }
                            };

                        // If nothing is stored, StringReader gets null and throws, or Deserialize
                        // finds no root element in an empty string. Both end in the catch.
                        // Failures are not cached, so each later get tries to parse again and logs
                        // again.
                        using (TextReader reader = new StringReader(Get("ColumnSettings")))
                        {
                            storedVal = x.Deserialize(reader) as ConfigColumn[];
                            // Only a successful read is cached.
                            this.columnSettings = storedVal;
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "ColumnSettings");
                    }
                }

                return storedVal;
            }

            set
            {
                // No XML declaration and no indentation, so the stored value is one compact line
                // of XML.
                var settings = new XmlWriterSettings()
                {
                    OmitXmlDeclaration = true,
                    Indent = false
                };

                // The writer writes into ms, and sr later reads the same bytes back as a string.
                using (var ms = new MemoryStream())
                {
                    using (var writer = XmlWriter.Create(ms, settings))
                    {
                        using (var sr = new StreamReader(ms))
                        {
                            var x = new XmlSerializer(typeof(ConfigColumn[]));
                            var ns = new System.Xml.Serialization.XmlSerializerNamespaces();
                            // An empty prefix mapped to the empty namespace keeps the serializer
                            // from adding xsi and xsd namespace declarations to the root element.
                            ns.Add(string.Empty, string.Empty);

                            // The serializer flushes the writer when it finishes, so the XML is
                            // already in ms before the stream is rewound.
                            x.Serialize(writer, value, ns);

                            // Without rewinding, the reader would start at the end of the stream
                            // and ReadToEnd would return an empty string.
                            ms.Position = 0;

                            this.SetModified("ColumnSettings", sr.ReadToEnd());
                            // The cache keeps the caller's own array. Later changes to its
                            // elements show up in the getter, but they are not written to the
                            // store until the property is set again.
                            this.columnSettings = value;

                            writer.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the container preview in cm
        /// default is 1.5cm (1.5f)
        /// </summary>
        public float ContainerPreviewWidth
        {
            get
            {
                // The preview width is a float in centimetres, parsed with the invariant culture,
                // so "1.5" is read as one and a half.
                var storedVal = Get("ContainerPreviewWidth");
                if (!string.IsNullOrEmpty(storedVal))
                {
                    try
                    {
                        return Convert.ToSingle(storedVal, CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex)
                    {
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "ContainerPreviewWidth");
                    }
                }

                // The default of 1.5 applies when nothing is stored or the value is not a number.
                return 1.5f;
            }

            set
            {
                this.SetModified("ContainerPreviewWidth", value.ToString(CultureInfo.InvariantCulture));
            }
        }

        public bool ExpandRecords
        {
            get
            {
                var storedVal = Get("ExpandRecords");
                if (!string.IsNullOrEmpty(storedVal))
                {
                    try
                    {
                        // Convert.ToBoolean accepts "True" or "false" in any letter case, with
                        // surrounding spaces. Text such as "1" or "yes" throws and yields the
                        // default false.
                        return Convert.ToBoolean(storedVal, CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex)
                    {
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "ExpandRecords");
                    }
                }

                return false;
            }

            set
            {
                // bool.ToString gives "True" or "False", which the getter parses back.
                this.SetModified("ExpandRecords", value.ToString());
            }
        }
        #endregion

        /// <summary>
        /// The interval in ms %RE>Aktualisierung!
        /// </summary>
        public int RefreshTimer
        {
            get
            {
                // The refresh interval is stored as an integer. The default 0 is used when it is
                // missing or not an integer.
                var storedVal = Get("RefreshTimer");
                if (!string.IsNullOrEmpty(storedVal))
                {
                    try
                    {
                        return Convert.ToInt32(storedVal, CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex)
                    {
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "RefreshTimer");
                    }
                }

                return 0;
            }

            set
            {
                this.SetModified("RefreshTimer", value.ToString(CultureInfo.InvariantCulture));
            }
        }

        #region Workstation-Speicherung

        /// <summary>
        /// Fensterposition der Zeitmaske
        /// </summary>
        public Point WindowPosition
        {
            get
            {
                // Reads from the per-screen store, not from this object's own settings.
                var storedVal = this.CurrentScreenPresentationConfiguration.Get("WindowPosition");
                if (!string.IsNullOrEmpty(storedVal))
                {
                    try
                    {
                        // The text "120,80" becomes the numbers {120, 80}.
                        var points = storedVal.Split(',')
                                              .ToList()
                                              .ConvertAll(x => Convert.ToInt32(x, NumberFormatInfo.InvariantInfo))
                                              .ToArray();
                        // With fewer than two numbers, indexing throws and the catch returns (0,
                        // 0). Numbers after the second are ignored.
                        return new Point(points[0], points[1]);
                    }
                    catch (Exception ex)
                    {
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "WindowPosition");
                    }
                }

                // A default Point is (0, 0).
                return new Point();
            }

            set
            {
                // Writes "X,Y" with invariant digits, the form the getter splits.
                this.CurrentScreenPresentationConfiguration.SetModified(
                    "WindowPosition",
                    value.X.ToString(CultureInfo.InvariantCulture) + "," + value.Y.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Fenstergröße der Zeitmaske
        /// </summary>
        public Size WindowSize
        {
            get
            {
                // The window size shares the per-screen store and the "a,b" format with
                // WindowPosition. For example, "800,600" gives an 800 × 600 size.
                var storedVal = this.CurrentScreenPresentationConfiguration.Get("WindowSize");
                if (!string.IsNullOrEmpty(storedVal))
                {
                    try
                    {
                        var sizes = storedVal.Split(',')
                                             .ToList()
                                             .ConvertAll(x => Convert.ToInt32(x, NumberFormatInfo.InvariantInfo))
                                             .ToArray();
                        return new Size(sizes[0], sizes[1]);
                    }
                    catch (Exception ex)
                    {
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "WindowSize");
                    }
                }

                // The default is an empty size of 0 × 0, also used when fewer than two numbers are
                // stored.
                return new Size();
            }

            set
            {
                this.CurrentScreenPresentationConfiguration.SetModified("WindowSize", value.Width.ToString(CultureInfo.InvariantCulture) + "," + value.Height.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Option fenstermodus
        ///  0 - Normal
        ///  1 - Maximiert
        ///
        /// additional:
        ///   2 - pinned
        /// </summary>
        public int Fenstermodus
        {
            get
            {
                // The mode is read from the per-screen store. Any integer is accepted without a
                // range check.
                var storedVal = this.CurrentScreenPresentationConfiguration.Get("Fenstermodus");
                if (!string.IsNullOrEmpty(storedVal))
                {
                    try
                    {
                        return Convert.ToInt32(storedVal, NumberFormatInfo.InvariantInfo);
                    }
                    catch (Exception ex)
                    {
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "Fenstermodus");
                    }
                }

                return 0;
            }

            set
            {
                this.CurrentScreenPresentationConfiguration.SetModified("Fenstermodus", value.ToString(CultureInfo.InvariantCulture));
            }
        }
        #endregion

        /// <summary>
        /// Last used FM file
        ///
        ///   Note: we don't save the password for the FileMaker file,
        ///   so the user has to enter it everytime
        /// </summary>
        public string LastUsedFileMakerFile
        {
            get
            {
                // Reads from the per-workstation store. The value is returned as stored, with no
                // parsing, and a null or empty value becomes an empty string.
                var storedVal = this.CurrentWorkstationPresentationConfiguration.Get("LastUsedFileMakerFile");
                if (!string.IsNullOrEmpty(storedVal))
                {
                    return storedVal;
                }

                return @"";
            }

            set
            {
                // The value is passed to the store unchanged, with no check on its content.
                this.CurrentWorkstationPresentationConfiguration.SetModified("LastUsedFileMakerFile", value);
            }
        }

        /// <summary>
        /// Automatisch minimieren bei geöffneten Programm
        /// </summary>
        public bool AutoHide
        {
            get
            {
                // Stored as "True" or "False". A missing or unreadable value means false.
                var storedVal = Get("AutoHide");
                if (!string.IsNullOrEmpty(storedVal))
                {
                    try
                    {
                        return Convert.ToBoolean(storedVal, CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex)
                    {
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "AutoHide");
                    }
                }

                return false;
            }

            set
            {
                this.SetModified("AutoHide", value.ToString());
            }
        }

        /// <summary>
        /// Menuanzeigemodus
        ///  0 - Normal
        ///  1 - Kompakt
        ///  2 - Einzeilig
        /// </summary>
        public MenuDisplayMode DisplayMode
        {
            get
            {
                var storedVal = Get("DisplayMode");
                if (!string.IsNullOrEmpty(storedVal))
                {
                    try
                    {
                        // The number is cast to the enum without checking that it is defined, so
                        // "7" yields MenuDisplayMode 7 rather than Normal. Only text that is not a
                        // number, or is outside the short range, falls back to Normal.
                        return (MenuDisplayMode)Convert.ToInt16(storedVal, CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex)
                    {
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "DisplayMode");
                    }
                }

                return MenuDisplayMode.Normal;
            }

            set
            {
                // Stored as the numeric short value, not the enum name, so the getter's
                // Convert.ToInt16 can read it.
                this.SetModified("DisplayMode", ((short)value).ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// open all groups in the menu view
        /// </summary>
        public bool OpenGroups
        {
            get
            {
                // Stored as "True" or "False". A missing or unreadable value means false.
                var storedVal = Get("OpenGroups");
                if (!string.IsNullOrEmpty(storedVal))
                {
                    try
                    {
                        return Convert.ToBoolean(storedVal, CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex)
                    {
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "OpenGroups");
                    }
                }

                return false;
            }

            set
            {
                this.SetModified("OpenGroups", value.ToString());
            }
        }

        /// <summary>
        /// Apps minimieren auf das Systray beim Starten des Programmes
        /// </summary>
        public bool MinimizeToSystray
        {
            get
            {
                // Stored as "True" or "False". A missing or unreadable value means false.
                var storedVal = Get("MinimizeToSystray");
                if (!string.IsNullOrEmpty(storedVal))
                {
                    try
                    {
                        return Convert.ToBoolean(storedVal, CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex)
                    {
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "MinimizeToSystray");
                    }
                }

                return false;
            }

            set
            {
                this.SetModified("MinimizeToSystray", value.ToString());
            }
        }

        #region "Container Druck" Config

        /// <summary>
        /// how to scale the pages when printing
        /// </summary>
        public short ContainerPrintScaleMode
        {
            get
            {
                var storedVal = Get("ContainerPrintScaleMode");
                if (!string.IsNullOrEmpty(storedVal))
                {
                    try
                    {
                        // Parsed as a 16-bit number. A value such as "40000" overflows, is caught,
                        // and gives the default 0.
                        return Convert.ToInt16(storedVal, CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex)
                    {
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "ContainerPrintScaleMode");
                    }
                }

                return 0;
            }

            set
            {
                this.SetModified("ContainerPrintScaleMode", value.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether container print should hide colors.
        /// </summary>
        public bool ContainerPrintHideColors
        {
            get
            {
                // Stored as "True" or "False". A missing or unreadable value means false.
                var storedVal = Get("ContainerPrintHideColors");
                if (!string.IsNullOrEmpty(storedVal))
                {
                    try
                    {
                        return Convert.ToBoolean(storedVal, CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex)
                    {
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "ContainerPrintHideColors");
                    }
                }

                return false;
            }

            set
            {
                this.SetModified("ContainerPrintHideColors", value.ToString(CultureInfo.InvariantCulture));
            }

        }

        /// <summary>
        /// Gets or sets a value indicating whether container print columns should be autosized.
        /// </summary>

        public bool ContainerPrintAutoSizeColumns
        {
            get
            {
                // Stored as "True" or "False". A missing or unreadable value means false.
                var storedVal = Get("ContainerPrintAutoSizeColumns");
                if (!string.IsNullOrEmpty(storedVal))
                {
                    try
                    {
                        return Convert.ToBoolean(storedVal, CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex)
                    {
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "ContainerPrintAutoSizeColumns");
                    }
                }

                return false;
            }

            set
            {
                this.SetModified("ContainerPrintAutoSizeColumns", value.ToString(CultureInfo.InvariantCulture));
            }

        }

        /// <summary>
        /// A cache for ContainerPrintColumnSettings, with the same rules as columnSettings: null
        /// until a successful read or a set.
        /// </summary>
        private ConfigColumnPrint[] columnSettingsPrint = null;

        /// <summary>
        /// Gets or sets containerDruckColumnSettings
        /// </summary>
        /// <value>
        /// The Container Drucken column settings.
        /// </value>
        public ConfigColumnPrint[] ContainerPrintColumnSettings
        {
            get
            {
                var storedVal = new ConfigColumnPrint[] { };

                if (this.columnSettingsPrint != null)
                {
                    storedVal = this.columnSettingsPrint;
                }
                else
                {
                    try
                    {
                        // Unlike ColumnSettings, no UnknownElement handler is attached, so
                        // elements the serializer cannot map are skipped without any value being
                        // copied.
                        var x = new XmlSerializer(typeof(ConfigColumnPrint[]));

                        // A missing or empty stored value makes this throw into the catch. The
                        // result is an empty array, and the next get tries again.
                        using (TextReader reader = new StringReader(Get("ContainerPrintColumnSettings")))
                        {
                            storedVal = x.Deserialize(reader) as ConfigColumnPrint[];
                            this.columnSettingsPrint = storedVal;
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "ContainerPrintColumnSettings");
                    }
                }

                return storedVal;
            }

            set
            {
                var settings = new XmlWriterSettings()
                {
                    OmitXmlDeclaration = true,
                    Indent = false
                };

                using (var ms = new MemoryStream())
                {
                    using (var writer = XmlWriter.Create(ms, settings))
                    {
                        using (var sr = new StreamReader(ms))
                        {
                            var x = new XmlSerializer(typeof(ConfigColumnPrint[]));
                            var ns = new System.Xml.Serialization.XmlSerializerNamespaces();
                            ns.Add(string.Empty, string.Empty);

                            // The XML is written without a declaration, indentation or extra
                            // namespace declarations, then read back from the start of ms, as in
                            // the ColumnSettings setter.
                            x.Serialize(writer, value, ns);

                            ms.Position = 0;

                            this.SetModified("ContainerPrintColumnSettings", sr.ReadToEnd());
                            // The caller's array becomes the cached value that later gets return
                            // directly.
                            this.columnSettingsPrint = value;

                            writer.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether container print should print in landscape mode
        /// </summary>
        public bool ContainerPrintLandscape
        {
            get
            {
                // Stored as "True" or "False". A missing or unreadable value means portrait, that
                // is false.
                var storedVal = Get("ContainerPrintLandscape");
                if (!string.IsNullOrEmpty(storedVal))
                {
                    try
                    {
                        return Convert.ToBoolean(storedVal, CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex)
                    {
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "ContainerPrintLandscape");
                    }
                }

                return false;
            }

            set
            {
                this.SetModified("ContainerPrintLandscape", value.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// A cache for ContainerPrintMargins. Null means it is not yet loaded or set.
        /// </summary>
        private System.Drawing.Printing.Margins containerPrintMargins = null;

        /// <summary>
        /// Gets or sets the container print margins.
        /// </summary>
        /// <value>
        /// The container print margins.
        /// </value>
        public System.Drawing.Printing.Margins ContainerPrintMargins
        {
            get
            {
                // Margins takes left, right, top and bottom. This default of 60 hundredths of an
                // inch on each side is returned when nothing is cached and the stored XML cannot
                // be read.
                var storedVal = new System.Drawing.Printing.Margins(60, 60, 60, 60);

                if (this.containerPrintMargins != null)
                {
                    storedVal = this.containerPrintMargins;
                }
                else
                {
                    try
                    {
                        var x = new XmlSerializer(typeof(System.Drawing.Printing.Margins));

                        // A failed read leaves the cache null, so the 60-unit default is rebuilt
                        // and the parse is retried on every get until a value is set.
                        using (TextReader reader = new StringReader(Get("ContainerPrintMargins")))
                        {
                            storedVal = x.Deserialize(reader) as System.Drawing.Printing.Margins;
                            this.containerPrintMargins = storedVal;
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value of 60", "ContainerPrintMargins");
                    }
                }

                return storedVal;
            }

            set
            {
                var settings = new XmlWriterSettings()
                {
                    OmitXmlDeclaration = true,
                    Indent = false
                };

                using (var ms = new MemoryStream())
                {
                    using (var writer = XmlWriter.Create(ms, settings))
                    {
                        using (var sr = new StreamReader(ms))
                        {
                            var x = new XmlSerializer(typeof(System.Drawing.Printing.Margins));
                            var ns = new System.Xml.Serialization.XmlSerializerNamespaces();
                            ns.Add(string.Empty, string.Empty);

                            // The margins are serialized into ms without a declaration,
                            // indentation or extra namespace declarations, then read back after
                            // rewinding.
                            x.Serialize(writer, value, ns);

                            ms.Position = 0;

                            this.SetModified("ContainerPrintMargins", sr.ReadToEnd());
                            // The cache holds the caller's Margins instance. Changes made to it
                            // later are seen by the getter but are not stored.
                            this.containerPrintMargins = value;

                            writer.Close();
                        }
                    }
                }
            }
        }
        #endregion


        /// <summary>
        /// sets new option for field
        /// </summary>
        public void SetFieldModified(ScreenField field, string key, string value)
        {
            // A per-field option shares the store with the settings above, under a key made of the
            // option name and the field name. For example, key "Width" and a field named "Total"
            // give "Width_Total".
            this.SetModified(key + "_" + field.Name, value);
        }

        /// <summary>
        /// gets option from field
        /// </summary>
        public string GetField(ScreenField field, string key)
        {
            // Builds the same composite key as SetFieldModified and returns the raw stored string,
            // with no parsing or default.
            return Get(key + "_" + field.Name);
        }
    }
}
