using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Security.Permissions;
using System.Xml.Serialization;
using ELVAZO.NetworkClient.Exceptions;
using ELVAZO.NetworkClient.Model.Enums;

namespace ELVAZO.NetworkClient.Model
{
	/// <summary>
	/// Konfigurationseinstellungen für die Darstellung im Client
	/// </summary>
	public class ConfigPresentation : ConfigBaseSpecific
	{

		/// <summary>
		/// Standardwert der Schriftgröße
		/// </summary>
		public static float FontSizeDefault { get { return SystemFonts.MessageBoxFont.Size; } }
		/// <summary>
		/// Schriftgröße in Men&uuml;s
		/// </summary>
		public static float FontSizeMenu { get { return SystemFonts.MenuFont.Size; } }
		/// <summary>
		/// Schriftart in Men&uuml;s
		/// </summary>
		public static string FontMenu { get { return SystemFonts.MenuFont.Name; } }

		/// <summary>
		/// Getter Wert der kleinen Schriftgröße
		/// </summary>
		public float FontSizeSmall { get { return FontSizeDefault + FontSizeDelta; } }
		/// <summary>
		/// Getter für normale Schriftgröße
		/// </summary>
		public float FontSizeNormal { get { return FontSizeSmall + 1.5f; } }
		/// <summary>
		/// Getter für große Schriftgröße
		/// </summary>
		public float FontSizeBig { get { return FontSizeSmall + 5f; } }
		/// <summary>
		/// Breite eines Zeichens im Darstellungsbereich
		/// </summary>
		public float FontCharWidthSmall { get; set; }

		private static readonly IElvazoClientLog logger = ElvazoClientLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Konstruktor
		/// </summary>
		public ConfigPresentation() {
			// Defaults: light red for invalid fields, and both uniform sizes and column settings
			// switched on.
			this.ColorFieldError = Color.FromArgb(255, 128, 128);
			this.UseUniformSizes = true;
			this.UseColumnSettings = true;
		}
		/// <summary>
		/// Getter/Setter für Status der Preview
		/// </summary>
		public bool PreviewVisible {
			get
			{
				string value = Get("PreviewVisible");
				if (!string.IsNullOrEmpty(value))
				{
					try
					{
                        return Convert.ToBoolean(value, System.Globalization.CultureInfo.InvariantCulture);
					}
					catch (Exception ex)
					{
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "PreviewVisible");
					}
				}
				// A missing or unparsable value means the preview is shown.
				return true;
			}
			set
			{
				SetModified("PreviewVisible", value.ToString());
			}
		}
		/// <summary>
		/// Wert weicher die Schriftgröße von der Standardgröße abweichen soll
		/// </summary>
		public float FontSizeDelta {
			get
			{
                // The font settings and VisualStyle live in the per-screen presentation
                // configuration. The last-used paths live in the workstation configuration, and
                // everything else lives in this object's own store.
                string value = this.CurrentScreenPresentationConfiguration.Get("FontSizeDelta");
				if (!string.IsNullOrEmpty(value))
				{
					try
					{
                        // Read and written with the invariant culture, so "1.5" reads back under
                        // any decimal separator.
                        return Convert.ToSingle(value, CultureInfo.InvariantCulture);
					}
					catch (Exception ex)
					{
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "FontSizeDelta");
					}
				}
				return 0;
			}
			set {
                this.CurrentScreenPresentationConfiguration.SetModified("FontSizeDelta", value.ToString(CultureInfo.InvariantCulture));
			}
		}
		/// <summary>
		/// Name des Schrifttyps in Normal
		/// </summary>
		public string FontNormal {
			get
			{
                string value = CurrentScreenPresentationConfiguration.Get("FontNormal");
				return !string.IsNullOrEmpty(value) ? value : SystemFonts.MessageBoxFont.Name;
			}
			set {
                CurrentScreenPresentationConfiguration.SetModified("FontNormal", value);
			}
		}

		/// <summary>
		/// Name der Schiftart in Fester Breite
		/// </summary>
		public string FontFixed {
			get
			{
                string value = CurrentScreenPresentationConfiguration.Get("FontFixed");
				return !string.IsNullOrEmpty(value) ? value : "Lucida Console";
			}
			set {
                CurrentScreenPresentationConfiguration.SetModified("FontFixed", value);
			}
		}
		/// <summary>
		/// Name der Schriftart in Dropdown
		/// </summary>
		public string FontDropdown {
			get
			{
                string value = CurrentScreenPresentationConfiguration.Get("FontDropdown");
				return !string.IsNullOrEmpty(value) ? value : "Lucida Console";
			}
			set {
                CurrentScreenPresentationConfiguration.SetModified("FontDropdown", value);
			}
		}
		/// <summary>
		/// Größe der Think-Cell Sidebar Symbole
		/// </summary>
		public int SlidebarIconSize {
			get
			{
                string value = this.CurrentScreenPresentationConfiguration.Get("SlidebarIconSize");

				if (string.IsNullOrEmpty(value)) {
					// 32 is the icon size whenever nothing is stored.
					return 32;
				}

				try {
					int intValue = Convert.ToInt32(value, CultureInfo.InvariantCulture);

					// A value below 1 is thrown here and caught just below, so it falls back to 32
					// exactly like unparsable text.
					if (intValue < 1) {
						throw new NetworkClientException("Sliderbar Icon Size darf nicht kleiner als 1 sein.");
					}

					return intValue;
				}
				catch (Exception ex)
				{
                    logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "SlidebarIconSize");
					return 32;
				}
			}
			set {
                CurrentScreenPresentationConfiguration.SetModified("SlidebarIconSize", value.ToString(CultureInfo.InvariantCulture));
			}
		}

		private Icon customIconCache = null;
		private Icon recognitionIcon = null;
		private Bitmap recognitionBitmap = null;
		/// <summary>
		/// Text für Markierung von Anwendungen
		/// </summary>
		/// 
		public string RecognitionText {
			get
			{
                string value = Get("RecognitionText");
                // Never returns null, only an empty string when nothing is stored.
                return !string.IsNullOrEmpty(value) ? value : string.Empty;
			}
			set
			{
				SetModified("RecognitionText", value);
			}
		}
		/// <summary>
		/// Farbe für Markierung von Anwendungen
		/// </summary>
		/// 
		public Color? RecognitionColor
		{
			get {
                string value = Get("RecognitionColor");
				if (!string.IsNullOrEmpty(value))
				{
					try
					{
                        // The colour is stored as its ARGB value written as an invariant-culture
                        // integer, so opaque red is stored as -65536.
                        return Color.FromArgb(Convert.ToInt32(value, CultureInfo.InvariantCulture));
					}
					catch (Exception ex)
					{
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "RecognitionColor");
					}
				}
				return null;
			}
			set
			{
                if (value.HasValue) {
                    // A cleared colour is stored as an empty string, which the getter reads back
                    // as null.
                    SetModified("RecognitionColor", value.Value.ToArgb().ToString(CultureInfo.InvariantCulture));
                } else {
                    SetModified("RecognitionColor", String.Empty);
                }

				// Both cached images are dropped so the next read of RecognitionBitmap or
				// MakeRecognitionIconForTaskbar redraws them in the new colour.
				this.recognitionIcon = null;
				this.recognitionBitmap = null;
			}
		}

		/// <summary>
		/// Bitmap der aktuellen Farbe
		/// </summary>
		public Bitmap RecognitionBitmap
		{
			[PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
			get
			{
				// The bitmap is built once per colour and then reused. While no colour is set this
				// returns null.
				if (this.recognitionBitmap == null && this.RecognitionColor.HasValue)
				{
					this.recognitionBitmap = new Bitmap(16, 16);
					using (var g = Graphics.FromImage(recognitionBitmap))
						g.Clear(this.RecognitionColor.Value);
				}
				return this.recognitionBitmap;
			}
		}
		/// <summary>
		/// Container padding in pixels
		/// </summary>
		public int ContainerPadding
		{
			get
			{
				string value = Get("ContainerPadding");
				if (!string.IsNullOrEmpty(value))
				{
					try
					{
						return Convert.ToInt32(value, CultureInfo.InvariantCulture);
					}
					catch (Exception ex)
					{
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "ContainerPadding");
					}
				}
				// The default padding is 2 pixels when the value is missing or unparsable.
				return 2;
			}
			set
			{
				SetModified("ContainerPadding", value.ToString(CultureInfo.InvariantCulture));
			}
		}
		/// <summary>
		/// Abwechselnde Farben in Containern
		/// </summary>
		public bool ContainerAlternatingColors
		{
			get
			{
				string value = Get("ContainerAlternatingColors");
				if (!string.IsNullOrEmpty(value))
				{
					try
					{
						return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
					}
					catch (Exception ex)
					{
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "ContainerAlternatingColors");
					}
				}
				return false;
			}
			set
			{
				SetModified("ContainerAlternatingColors", value.ToString(CultureInfo.InvariantCulture));
			}
		}
		
		/// <summary>
		/// Visueller Stil der Darstellung
		/// </summary>
		public VisualStyle VisualStyle {
			get
			{
                var visualStyleString = CurrentScreenPresentationConfiguration.Get("VisualStyle");
                var tmpVisualStyle = VisualStyle.Default;
				if (!string.IsNullOrEmpty(visualStyleString))
				{
					if (!Enum.TryParse(visualStyleString, out tmpVisualStyle))
					{
                        // Log warning
                        logger.DebugFormat("Invalid format stored for {0}, using default value", "VisualStyle");                        
					}
				}

                // Only Default and V400 are accepted, and any other parsed style is forced to
                // V400. If parsing fails, TryParse leaves the enum's zero value, which then goes
                // through the same check.
                if (tmpVisualStyle != VisualStyle.Default && tmpVisualStyle != VisualStyle.V400)
                {
                    logger.DebugFormat("Nur Default und V400 wird zurzeit für VisualStyle Unterstützt");
                    tmpVisualStyle = VisualStyle.V400;
                }              
                return tmpVisualStyle;
			}
			set
			{
                CurrentScreenPresentationConfiguration.SetModified("VisualStyle", value.ToString());
			}
		}

		/// <summary>
		/// Vollbilddisplay des Darstellungsfensters
		/// </summary>
		public string FullscreenDevice {
			get
			{
                string value = CurrentScreenPresentationConfiguration.Get("FullscreenDevice");
                // An empty stored value is returned as null, not as an empty string.
                return !string.IsNullOrEmpty(value) ? value : null;
			}
			set
			{
				CurrentScreenPresentationConfiguration.SetModified("FullscreenDevice", value);
			}
		}																	  
		/// <summary>
		/// Getter/Setter: Ermöglicht das Anzeigen von FieldTipps
		/// </summary>
		public bool FieldtippsEnabled
		{
			get
			{
				string value = Get("FieldtippsEnabled");
				if (!string.IsNullOrEmpty(value))
				{
					try
					{
						return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
					}
					catch (Exception ex)
					{
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "FieldtippsEnabled");
					}
				}
				// Field tips stay enabled unless a parsable false is stored.
				return true;
			}
			set
			{
				SetModified("FieldtippsEnabled", value.ToString());
			}
		}


		/// <summary>
		/// Getter/Setter: Fenster übereinanderlegen
		/// </summary>
		public bool StackWindows
		{
			get
			{
				string value = Get("StackWindows");
				if (!string.IsNullOrEmpty(value))
				{
					try
					{
						return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
					}
					catch (Exception ex)
					{
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "StackWindows");
					}
				}
				return false;
			}
			set
			{
				SetModified("StackWindows", value.ToString());
			}
		}

		/// <summary>
		/// Getter/Setter: Fenster gruppieren
		/// </summary>
		public bool GroupApplications
		{
			get
			{
				string value = Get("GroupApplications");
				if (!string.IsNullOrEmpty(value))
				{
					try
					{
						return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
					}
					catch (Exception ex)
					{
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "GroupApplications");
					}
				}
				return false;
			}
			set
			{
				SetModified("GroupApplications", value.ToString());
			}
		}
		/// <summary>
		/// Getter/Setter: Option der letzten Auswahl im Draucken Dialog
		/// </summary>
		public bool LastUsedPrintLandscape
		{
			get
			{
				string value = Get("LastUsedPrintLandscape");
				if (!string.IsNullOrEmpty(value))
				{
					try
					{
						return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
					}
					catch (Exception ex)
					{
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "LastUsedPrintLandscape");
					}
				}
				// Landscape is assumed for printing when nothing valid is stored.
				return true;
			}
			set
			{
				SetModified("LastUsedPrintLandscape", value.ToString());
			}
		}
		/// <summary>
		/// Getter/Setter Zuletzt benutzter Speicherpfad
		/// </summary>
		public string LastUsedSavePath {
			get {
                string value = this.CurrentWorkstationPresentationConfiguration.Get("LastUsedSavePath");
                // Missing paths come back as null. LastUsedFileMakerPath and
                // LastUsedFileMakerPathDat instead return an empty string.
                return !string.IsNullOrEmpty(value) ? value : null;
			}
			set {
                this.CurrentWorkstationPresentationConfiguration.SetModified("LastUsedSavePath", value);
			}
		}
		/// <summary>
		/// Getter/Setter zuletzt benutzter Importpfad
		/// </summary>
		public string LastUsedOpenPath {
			get {
                string value = this.CurrentWorkstationPresentationConfiguration.Get("LastUsedOpenPath");
                return !string.IsNullOrEmpty(value) ? value : null;
			}
			set {
                this.CurrentWorkstationPresentationConfiguration.SetModified("LastUsedOpenPath", value);
			}
		}
		/// <summary>
		/// Getter/Setter zuletzt benutzter Pfad für NCM 
		/// </summary>
		public string LastUsedNcmPath {
			get {
                string value = this.CurrentWorkstationPresentationConfiguration.Get("LastUsedNcmPath");
                return !string.IsNullOrEmpty(value) ? value : null;
			}
			set {
                this.CurrentWorkstationPresentationConfiguration.SetModified("LastUsedNcmPath", value);
			}
		}
		/// <summary>
		/// Getter/Setter zuletzt benutzter Pfad für FileMaker
		/// </summary>
		public string LastUsedFileMakerPath {
			get {
                string value = this.CurrentWorkstationPresentationConfiguration.Get("LastUsedFileMakerPath");
                // Returns an empty string rather than null, unlike the other last-used paths.
                return !string.IsNullOrEmpty(value) ? value : string.Empty;
			}
			set {
                this.CurrentWorkstationPresentationConfiguration.SetModified("LastUsedFileMakerPath", value);
			}
		}

        /// <summary>
        /// Getter/Setter zuletzt benutzter Pfad für FileMaker
        /// </summary>
        public string LastUsedFileMakerPathDat
        {
            get
            {
                string value = this.CurrentWorkstationPresentationConfiguration.Get("LastUsedFileMakerPathDat");
                return !string.IsNullOrEmpty(value) ? value : string.Empty;
            }
            set
            {
                this.CurrentWorkstationPresentationConfiguration.SetModified("LastUsedFileMakerPathDat", value);
            }
        }

		/// <summary>
		/// Zuletzt gewähter Dateityp 
		/// </summary>
		public int LastUsedFileMakerFilterIndex
		{
			get
			{
				// Unlike the FileMaker paths, the filter index is kept in this object's own store.
				// It defaults to 0.
				string value = Get("LastUsedFileMakerFilterIndex");
				if (!string.IsNullOrEmpty(value))
				{
					try
					{
						return Convert.ToInt32(value, CultureInfo.InvariantCulture);
					}
					catch (Exception ex)
					{
                        logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "LastUsedFileMakerFilterIndex");
					}
				}
				return 0;
			}
			set
			{
				SetModified("LastUsedFileMakerFilterIndex", value.ToString(CultureInfo.InvariantCulture));
			}
		}
		/// <summary>
		/// Getter/Setter für zuletzt benutzte Template Datei
		/// </summary>
		public string LastUsedTemplateFile {
			get {
                string value = this.CurrentWorkstationPresentationConfiguration.Get("LastUsedTemplateFile");
                return !string.IsNullOrEmpty(value) ? value : null;
			}
			set
			{
				this.CurrentWorkstationPresentationConfiguration.SetModified("LastUsedTemplateFile", value);
			}
		}
		/// <summary>
		/// Liste der letzten Favoriten im Menu
		/// </summary>
		public MenufileItem[] MenuFavorites {
			get {
				// When nothing is cached and reading fails, an empty array is returned. The cache
				// is filled only on success, so a failed read is retried on every access.
				MenufileItem[] list = new MenufileItem[0];
				if (this.menuFavorites != null) {
					list = this.menuFavorites;
				} else {
					try {
						var serializer = new XmlSerializer(typeof(MenufileItem[]));
                        using (var reader = new StringReader(this.Get("MenuFavorites"))) {
							list = serializer.Deserialize(reader) as MenufileItem[];

							this.menuFavorites = list;
						}
					}
					catch (Exception ex)
					{
						logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "MenuFavorites");
					}
				}

				return list;
			}
			set {
				var serializer = new XmlSerializer(typeof(MenufileItem[]));
				using (var stream = new MemoryStream()) {
					// The reader wraps the same stream the serializer writes to. The position must
					// be reset to 0 before ReadToEnd, otherwise it returns nothing.
					using(var reader = new StreamReader(stream)) {
                        serializer.Serialize(stream, value);

                        stream.Position = 0;

                        // Line breaks are removed so the stored setting is a single line of XML.
                        var cfg = reader.ReadToEnd().Replace(System.Environment.NewLine, string.Empty);
                        this.SetModified("MenuFavorites", cfg);
						// The cache is updated so the getter returns this array without parsing
						// again.
						this.menuFavorites = value;
					}
				}
			}
		}

        /// <summary>
        /// Liste der zuletzt benutzten Einträge im Menu
        /// </summary>
        public MenufileItem[] MenuRecents
        {
            get
            {
                // Same caching rule as MenuFavorites: an empty array on failure, and the cache is
                // set only after a successful parse.
                MenufileItem[] list = new MenufileItem[0];
                if (this.menuRecents != null)
                {
                    list = this.menuRecents;
                }
                else
				{
					try
					{
						var serializer = new XmlSerializer(typeof(MenufileItem[]));
						using(var reader = new StringReader(this.Get("MenuRecents")))
						{
							list = serializer.Deserialize(reader) as MenufileItem[];

							this.menuRecents = list;
						}
					}
					catch (Exception ex)
					{
						logger.DebugFormatException(ex, "Invalid format stored for {0}, using default value", "MenuRecents");
					}
				}

                return list;
            }
            set
            {
				var serializer = new XmlSerializer(typeof(MenufileItem[]));
				using (var stream = new MemoryStream()) {
					using(var reader = new StreamReader(stream)) {
						serializer.Serialize(stream, value);

						stream.Position = 0;
						// As with MenuFavorites, the position is reset before reading and line
						// breaks are removed so the value is stored on one line.
						SetModified("MenuRecents", reader.ReadToEnd().Replace(System.Environment.NewLine, string.Empty));
						this.menuRecents = value;
					}
				}
            }
        }

        /// <summary>
        /// Konfiguration für OS/P Wechsel
        /// </summary>
        public ConfigOSP OSPConfig
        {
            get {
                string value = Get("*DDXP");
                if (!string.IsNullOrEmpty(value))
				{
					// The value is padded to 19 characters so the three Substring calls cannot run
					// past its end. Layout: characters 0–7 are the Adressnummer, 8–17 the password
					// (trimmed) and 18 the default flag, where only "1" counts as true. For
					// example, a stored "12345678" yields that Adressnummer, an empty password and
					// IsDefault false.
					string cfg = value.PadRight(19);
					return new ConfigOSP
					{
						Adressnummer = cfg.Substring(0, 8),
						Password = cfg.Substring(8, 10).Trim(),
						IsDefault = cfg.Substring(18, 1) == "1"
					};
				}
                else return null;
			}
        }

		/// <summary>
		/// Gibt das Icon für die Taskleiste mit der aktuellen Erkennungsmarkierung zurück
		/// </summary>
		/// <returns></returns>
		[PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
		public Icon MakeRecognitionIconForTaskbar(Icon customIcon = null)
		{
			// The icon is rebuilt when a different custom icon is passed (compared by reference)
			// or when nothing is cached yet. Without a recognition colour nothing is drawn at all.
			if ((this.customIconCache != customIcon || this.recognitionIcon == null)
				&& this.RecognitionColor.HasValue)
			{
				this.customIconCache = customIcon;

				int iconHeight = 16;
				int iconWidth = 16;

				var icon = new Bitmap(iconWidth, iconHeight);
				Graphics g = Graphics.FromImage(icon);

				if (customIcon != null)
				{
					using (var customBitmap = customIcon.ToBitmap())
						g.DrawImageUnscaled(customBitmap, 0, 0);
				}

				// A 10x10 square is drawn from (6,6) to the bottom-right corner of the 16x16
				// image, so the custom icon stays visible above and to the left of the marker.
				using (var brush = new SolidBrush(this.RecognitionColor.Value))
					g.FillRectangle(brush, new Rectangle(6, 6, 10, 10));
				g.Dispose();

				this.recognitionIcon = Icon.FromHandle(icon.GetHicon());
				icon.Dispose();
			}

			// With no recognition colour the caller's icon comes back unchanged, which is null if
			// none was passed.
			return this.recognitionIcon ?? customIcon;
		}

		/// <summary>
		/// Maximale Länge des Titeltextes bevor er abgeschnitten wird.
		/// </summary>
		public int TitleMaxLength { get; set; }

		private MenufileItem[] menuFavorites = null;
		private MenufileItem[] menuRecents = null;

		/// <summary>
		/// Farbe für ungültige Eingabefelder
		/// </summary>
		public Color ColorFieldError { get; set; }

		/// <summary>
		/// Erlaubte Symbole pro Spalte im Eingabefeld
		/// </summary>
		public bool[] InvalidCharMask { get; set; }

		/// <summary>
		/// Wert ob die Fenstergrößen der letzten Fenstergröße angepasst sollen
		/// </summary>
		public bool UseUniformSizes { get; set; }

		/// <summary>
		/// Hiermit wird gesteuert ob beim ersten Aufbau die default Spaltengrößen benutzt werden. Guter Wert für den ThinClient
		/// </summary>
		public bool UseColumnSettings { get; set; }

		/// <summary>
		/// Standardbreite einer Zelle im Client (in Pixel)
		/// </summary>
		public int CellSizeWidth { get; set; }
		
		/// <summary>
		/// Standardhöhe einer Zelle im Client (in Pixel)
		/// </summary>
		public int CellSizeHeight { get; set; }

        /// <summary>
        /// Horizontale Randbreite um einzelne Zellen im Client (in Pixel)
        /// </summary>
        public int CellBorderX { get; set; }
        
        /// <summary>
        /// Vertikale Randbreite um einzelne Zellen im Client (in Pixel)
        /// </summary>
        public int CellBorderY { get; set; }

		/// <summary>
		/// Abstand zwischen Titel und Eingabefeld (in Pixel)
		/// </summary>
		public int TitleFieldSpace { get; set; }

		/// <summary>
		/// Unterer Rand des Feldbereichs (in Pixel)
		/// </summary>
		public int FieldBorderBottom { get; set; }
		
		/// <summary>
		/// Höhe des Inhalts im Feld (in Pixel)
		/// </summary>
		public int FieldContentHeight { get; set; }

		/// <summary>
		/// Separator Abstand zwischen Bildschirminhalt und Fusszeile
		/// </summary>
		public int GridSpace { get; set; }		
	}
}
