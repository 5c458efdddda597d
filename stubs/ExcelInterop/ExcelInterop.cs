// Stand-in for the Excel automation objects (Microsoft.Office.Interop.Excel, ProgID Excel.Application) that XlsxFile uses: the workbooks are read and written with ClosedXML.
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Only files ClosedXML can read, such as .xlsx, open here, while Excel also opens older
    /// formats such as .xls.
    /// </summary>
    [ProgId("Excel.Application")]
    public class Application
    {
        public Workbooks Workbooks
        {
            get { return new Workbooks(); }
        }
    }

    public class Workbooks
    {
        public Workbook Open(string Filename)
        {
            return new Workbook(new XLWorkbook(Filename), Filename);
        }

        public Workbook Add()
        {
            // like Excel: a new workbook has one sheet
            var book = new XLWorkbook();
            // The sheet name is fixed here, while Excel names new sheets in its own language and
            // creates as many as its options set.
            book.AddWorksheet("Tabelle1");
            return new Workbook(book, null);
        }
    }

    public class Workbook
    {
        private readonly XLWorkbook book;
        private string fileName;

        internal Workbook(XLWorkbook book, string fileName)
        {
            this.book = book;
            this.fileName = fileName;
            ActiveSheet = new Worksheet(this, book.Worksheets.FirstOrDefault(x => x.TabActive) ?? book.Worksheet(1));
        }

        public Sheets Worksheets
        {
            get { return new Sheets(this, book); }
        }

        public Worksheet ActiveSheet { get; internal set; }

        /// <summary>
        /// The folder of the workbook's file, "" while it has none.
        /// </summary>
        public string Path
        {
            get { return fileName == null ? "" : System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(fileName)); }
        }

        public void SaveAs(string Filename)
        {
            book.SaveAs(Filename);
            fileName = Filename;
        }

        public void Close(bool SaveChanges)
        {
            // A workbook that has never been saved closes here without saving, where Excel asks
            // for a file name.
            if (SaveChanges && fileName != null)
            {
                book.SaveAs(fileName);
            }
            book.Dispose();
        }
    }

    public class Sheets : IEnumerable
    {
        private readonly Workbook workbook;
        private readonly XLWorkbook book;

        internal Sheets(Workbook workbook, XLWorkbook book)
        {
            this.workbook = workbook;
            this.book = book;
        }

        /// <summary>
        /// Like Excel: a new sheet before the active one, which it becomes.
        /// </summary>
        public Worksheet Add()
        {
            int number = book.Worksheets.Count + 1;
            while (book.Worksheets.Contains("Tabelle" + number))
            {
                number++;
            }
            var sheet = new Worksheet(workbook, book.Worksheets.Add("Tabelle" + number, workbook.ActiveSheet.Sheet.Position));
            sheet.Activate();
            return sheet;
        }

        public IEnumerator GetEnumerator()
        {
            return book.Worksheets.Select(x => new Worksheet(workbook, x)).GetEnumerator();
        }
    }

    public interface _Worksheet
    {
        void Activate();
    }

    public class Worksheet : _Worksheet
    {
        private readonly Workbook workbook;
        internal readonly IXLWorksheet Sheet;

        internal Worksheet(Workbook workbook, IXLWorksheet sheet)
        {
            this.workbook = workbook;
            Sheet = sheet;
        }

        public string Name
        {
            get { return Sheet.Name; }
            set { Sheet.Name = value; }
        }

        public Range Cells
        {
            get { return new Range(Sheet); }
        }

        public void Activate()
        {
            Sheet.SetTabActive();
            workbook.ActiveSheet = this;
        }
    }

    public class Range
    {
        private readonly IXLWorksheet sheet;

        internal Range(IXLWorksheet sheet)
        {
            this.sheet = sheet;
        }

        public void Clear()
        {
            sheet.Clear();
        }

        /// <summary>
        /// In this stub the indexer can only be assigned, while in Excel Cells[row, column] also
        /// returns a Range.
        /// </summary>
        public object this[int RowIndex, int ColumnIndex]
        {
            set
            {
                // like Excel: a leading apostrophe keeps the rest as text
                var text = value as string;
                if (text != null && text.StartsWith("'"))
                {
                    sheet.Cell(RowIndex, ColumnIndex).SetValue(text.Substring(1));
                }
                else
                {
                    sheet.Cell(RowIndex, ColumnIndex).Value = value;
                }
            }
        }
    }
}
