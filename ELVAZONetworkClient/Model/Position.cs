namespace ELVAZO.NetworkClient.Model
{
    using System;
    using System.Drawing;
    using System.Globalization;

    using ELVAZO.NetworkClient.Model.Enums;

    /// <summary>
    /// Holds the position of an <see cref="ScreenField"/>
    /// </summary>
    public class Position
    {
        /// <summary>
        /// Gets or sets the field attachment behaviour.
        /// </summary>
        public FieldAttachmentBehaviour FieldAttachmentBehaviour { get; set; }

        public ScreenAnchor ScreenAnchor { get; set; }

        /// <summary>
        /// Gets or sets the row.
        /// </summary>
        /// <value>
        /// The row.
        /// </value>
        public int Row { get; set; }

        /// <summary>
        /// Gets or sets the column.
        /// </summary>
        /// <value>
        /// The column.
        /// </value>
        public int Column { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>
        /// The width.
        /// </value>
        public int Width { get; set; }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>
        /// The height.
        /// </value>
        public int Height { get; set; }

        /// <summary>
        /// Gets or sets the reference field.
        /// </summary>
        /// <value>
        /// The reference field.
        /// </value>
        public string ReferenzFeld { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [without borders].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [without borders]; otherwise, <c>false</c>.
        /// </value>
        public bool WithoutBorders { get; set; }

        /// <summary>
        /// additional col from the DLL wich tells us the proposed size of the container
        /// </summary>
        public Size ProposedContainerSize { get; set; }

        /// <summary>
        /// Gets or sets the position start.
        /// </summary>
        /// <value>
        /// The position start.
        /// </value>
        public string PositionStart
        {
            get
            {
                return GetFormattedPosition(this);
            }

            set
            {
                // Parse returns null for null or empty text, so setting an empty value throws
                // here.
                var p = Parse(value);

                // Width and Height are left as they are; only PositionEnd sets them.
                this.Row = p.Row;
                this.Column = p.Column;

                this.FieldAttachmentBehaviour = p.FieldAttachmentBehaviour;

                this.ReferenzFeld = p.ReferenzFeld;

                this.ScreenAnchor = p.ScreenAnchor;
            }
        }

        /// <summary>
        /// Gets or sets the position end.
        /// </summary>
        /// <value>
        /// The position end.
        /// </value>
        public string PositionEnd
        {
            get
            {
                return GetFormattedEndPosition(this);
            }

            set
            {
                // Only normal cells get a size. Other kinds keep their current Width and Height.
                var p = Parse(value);

                // set width/height if its a normal cell
                if (p.FieldAttachmentBehaviour == FieldAttachmentBehaviour.Normal)
                {
                    // Inclusive span measured from this start, so the start must be set first.
                    // Example: start B2 (column 1, row 1) and end D5 (column 3, row 4) give width
                    // 3 and height 4.
                    this.Width = p.Column + Math.Max(p.Width, 1) - this.Column;
                    this.Height = p.Row + Math.Max(p.Height, 1) - this.Row;
                }
            }
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="Position"/> class from being created.
        /// </summary>
        private Position()
        {
            this.Width = 0;
            this.Height = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Position"/> class.
        /// </summary>
        /// <param name="position">The position.</param>
        public Position(string position)
            : this()
        {
            this.PositionStart = position;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Position"/> class.
        /// </summary>
        /// <param name="positionStart">The position start.</param>
        /// <param name="positionEnd">The position end.</param>
        public Position(string positionStart, string positionEnd)
            : this(positionStart)
        {
            // An empty end leaves the size at 0 x 0.
            if (!string.IsNullOrEmpty(positionEnd))
            {
                this.PositionEnd = positionEnd;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Position"/> class.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="column">The column.</param>
        public Position(int row, int column)
            : this()
        {
            this.FieldAttachmentBehaviour = FieldAttachmentBehaviour.Normal;
            this.Row = row;
            this.Column = column;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Position"/> class.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="column">The column.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        public Position(int row, int column, int width, int height)
        {
            // Does not chain to the private constructor; the size comes from the arguments.
            this.FieldAttachmentBehaviour = FieldAttachmentBehaviour.Normal;
            this.Row = row;
            this.Column = column;
            this.Width = width;
            this.Height = height;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Position"/> class.
        /// </summary>
        /// <param name="containerAnchor">The container anchor.</param>
        public Position(ScreenAnchor containerAnchor)
            : this()
        {
            this.FieldAttachmentBehaviour = FieldAttachmentBehaviour.WindowSized;
            this.ScreenAnchor = containerAnchor;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Position"/> class.
        /// </summary>
        /// <param name="fieldBehaviour">The field behaviour.</param>
        /// <param name="referenzFeld">The referenz feld.</param>
        public Position(FieldAttachmentBehaviour fieldBehaviour, string referenzFeld)
            : this()
        {
            this.FieldAttachmentBehaviour = fieldBehaviour;
            this.ReferenzFeld = referenzFeld;
        }

        #region "Public Methods"

        /// <summary>
        /// Determines whether [is bigger than one field].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is bigger than one field]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsBiggerThanOneField()
        {
            if (this.Height > 1 || this.Width > 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A normal cell is formatted as a letter plus a 1-based row, e.g. column 2, row 4 gives
        /// "C5". Attached kinds give their marker character followed by the reference field name.
        /// </summary>
        private static string GetFormattedPosition(Position position)
        {
            char c = ' ';

            switch (position.FieldAttachmentBehaviour)
            {
                case FieldAttachmentBehaviour.RechtsOhneAbstand:
                    c = '*';
                    break;
                case FieldAttachmentBehaviour.RechtsMitAbstand:
                    c = '%';
                    break;
                case FieldAttachmentBehaviour.UntenMitTextwechselUeberschrift:
                    c = '&';
                    break;
                case FieldAttachmentBehaviour.UntenOhneTextwechselUeberschrift:
                    c = '#';
                    break;
                case FieldAttachmentBehaviour.WindowSized:
                    c = position.ScreenAnchor == ScreenAnchor.Bottom ? '#' : '%';
                    break;
                default:
                    // Column 0 maps to 'A' (code 65). Columns above 25 go past 'Z' into other
                    // characters.
                    c = (char)(position.Column + 65);
                    break;
            }

            if (position.FieldAttachmentBehaviour == FieldAttachmentBehaviour.Normal)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}{1}", c, position.Row + 1);
            }
            else
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}{1}", c, position.ReferenzFeld);
            }
        }

        private static string GetFormattedEndPosition(Position position)
        {
            if (position.FieldAttachmentBehaviour == FieldAttachmentBehaviour.Normal)
            {
                // Last covered column, e.g. column 1 with width 3 gives 'D'.
                char c = (char)(position.Column + position.Width - 1 + 65);

                // Row is 0-based, so Row + Height is already the 1-based last row, e.g. row 1 with
                // height 4 gives 5.
                int i = position.Row + position.Height;

                return string.Format(CultureInfo.InvariantCulture, "{0}{1}", c, i);
            }
            else
            {
                // dont return Width/Height if its not normal 
                // because we would get cut off columns
                return position.PositionStart;
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        ///   A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            if (this.IsBiggerThanOneField())
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}-{1}", this.PositionStart, this.PositionEnd);
            }

            return this.PositionStart;
        }

        /// <summary>
        /// Parses the specified position.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>New instance of <see cref="Position"/></returns>
        public static Position Parse(string position)
        {
            if (position != null && position.Length > 0)
            {
                // A range such as "B2-D5" is split at the first '-'. Because iPos must be > 0, a
                // leading '-' is not treated as a range.
                int iPos = position.IndexOf('-');

                if (iPos > 0)
                {
                    var start = Parse(position.Substring(0, iPos));
                    var end = Parse(position.Substring(iPos + 1));

                    // The end is reformatted and passed through PositionEnd, so the size is
                    // derived from the start's row and column.
                    start.PositionEnd = end.PositionStart;

                    return start;
                }

                Position result = new Position();

                switch (position[0])
                {
                    case '*':
                        result.FieldAttachmentBehaviour = FieldAttachmentBehaviour.RechtsOhneAbstand;
                        break;
                    case '%':
                        // A lone '%' anchors to the right window edge. With text after it, the
                        // field is attached to the field named there.
                        if (position.Substring(1).Length > 0)
                        {
                            result.FieldAttachmentBehaviour = FieldAttachmentBehaviour.RechtsMitAbstand;
                        }
                        else
                        {
                            result.FieldAttachmentBehaviour = FieldAttachmentBehaviour.WindowSized;
                            result.ScreenAnchor = ScreenAnchor.Right;
                        }
                        break;
                    case '&':
                        result.FieldAttachmentBehaviour = FieldAttachmentBehaviour.UntenMitTextwechselUeberschrift;
                        break;
                    case '#':
                        // Likewise, a lone '#' anchors to the bottom window edge.
                        if (position.Substring(1).Length > 0)
                        {
                            result.FieldAttachmentBehaviour = FieldAttachmentBehaviour.UntenOhneTextwechselUeberschrift;
                        }
                        else
                        {
                            result.FieldAttachmentBehaviour = FieldAttachmentBehaviour.WindowSized;
                            result.ScreenAnchor = ScreenAnchor.Bottom;
                        }
                        break;
                    default:
                        result.FieldAttachmentBehaviour = FieldAttachmentBehaviour.Normal;
                        break;
                }

                if (result.FieldAttachmentBehaviour == FieldAttachmentBehaviour.Normal)
                {
                    // Example: "C5" gives column 2 and row 4. A row part that is not numeric
                    // throws FormatException.
                    result.Column = position[0] - 65;
                    result.Row = Convert.ToInt32(position.Substring(1), NumberFormatInfo.InvariantInfo) - 1;
                }
                else
                {
                    result.ReferenzFeld = position.Substring(1);
                }

                return result;
            }

            // Returns null for null or empty input.
            return null;
        }

        #endregion
    }
}
