using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.Model.Actions;
using ELVAZO.NetworkClient.WindowsFormsView;
using ELVAZO.NetworkClient.WindowsFormsView.Chart;
using ELVAZO.NetworkClient.WindowsFormsView.MultilineEditor;
using ELVAZO.NetworkClient.WindowsFormsView.Statusbar;
using ELVAZO.NetworkClient.WindowsFormsView.WindowsFormsContainer;
using Xunit;

namespace ELVAZO.Tests.Elements
{
    /// <summary>
    /// Each element kind: its screen comes from server lines (the stand-in DUCP server plays
    /// them to DUCPAdapter), its control is shown, the user acts, and the answer the server
    /// receives is checked.
    /// </summary>
    public class ElementsTests
    {
        /// <summary>
        /// Plays the scenario; each screen is shown through ScreenElementControls in a form and
        /// act returns the user's answer. Returns what the server received.
        /// </summary>
        private static string RunScreen(string[] scenario, Func<Form, ScreenElementControls, ScreenAction> act)
        {
            string file = Path.GetTempFileName();
            // Every scenario gets a closing END line so the session ends after the last screen and
            // RunSession returns.
            File.WriteAllLines(file, scenario.Concat(new[] { "END|UBIDX|" }));
            var adapter = new ELVAZO.NetworkClient.DUCPAdapter.DUCPAdapter();
            adapter.LoggedOn += (s, e) => { };
            adapter.BinaryFileLoaded += (s, e) => { };
            // The CS2 line's character set arrives through this event, and the mask saved here is
            // what the editor later exposes as InvalidCharMask.
            adapter.InvalidCharSetEvent += (s, e) => ELVAZO.NetworkClient.Resources.ResourceProvider.SaveInvalidCharSetMask(e.SessionData, e.ValidChars);
            adapter.RequestScreenEvent += (s, e) =>
            {
                using (var form = new Form { ClientSize = new Size(700, 500) })
                {
                    var panel = new Panel { Dock = DockStyle.Fill };
                    form.Controls.Add(panel);
                    ScreenAction chosen = null;
                    // 8 and 24 are pixels per column and per row. The canvas test moves a field by
                    // 10*8 and 24 pixels, and its position changes by 10 and by 1.
                    var controls = new ScreenElementControls(panel, 8, 24, a => chosen = a);
                    controls.Clear(e.SessionData);
                    AddAll(controls, e.SessionData.Screens.Last().Elements);
                    controls.Finish();
                    form.Show();
                    Application.DoEvents();
                    // A null from act lets the action a control passed to the callback stand, as a
                    // double-click or a canvas edit does.
                    e.Action = act(form, controls) ?? chosen;
                    // ReadBack runs after the user's acts, so values they changed in the controls
                    // reach the answer sent to the server.
                    controls.ReadBack();
                }
            };
            return ELVAZO.Tests.Programs.StandInServer.RunSession(file, adapter, new SessionData { ConfigClient = new ConfigClient() });
        }

        private static void AddAll(ScreenElementControls controls, IEnumerable<ScreenElement> elements)
        {
            // Functions are left out. When Add refuses an element, its children are tried instead,
            // so nested elements still get controls.
            foreach (var element in elements.Where(x => !(x is ScreenFunction)))
            {
                if (!controls.Add(element))
                {
                    AddAll(controls, element.Elements);
                }
            }
        }

        private static void Raise(Control control, string method, EventArgs e)
        {
            // The On... handlers are protected and can only be reached through reflection.
            // DoEvents then runs what they posted before the next step.
            control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
            Application.DoEvents();
        }

        private static T Find<T>(Control parent) where T : Control
        {
            // Direct children of type T are searched first, then each child's subtree; the null
            // results of subtrees without a match are skipped.
            return parent.Controls.OfType<T>().Concat(parent.Controls.Cast<Control>().Select(Find<T>)).FirstOrDefault(x => x != null);
        }

        [Fact]
        public void ContainerDoubleClickOnRecordAnswersRecordAction()
        {
            string received = RunScreen(new[]
            {
                "DSP|PGLISTE|LISTE1||1|Kundenliste|20240102030406|",
                "COL|Nr|R|6|Kundennummer|",
                "COL|Name|L|30|Kundenname|",
                "REC|K001|1|1|Müller AG",
                "REC|K002|1|2|Meier GmbH",
                "POP|ANZ|Anzeigen|",
                "POP|MUT|Ändern|",
                "GET|",
            }, (form, controls) =>
            {
                var container = controls.Container;
                var info = container.ContainerRenderInfo;
                // The header height plus the first record's height lands on the top of the second
                // record, and +3 moves inside it, so the click hits K002.
                int y = info.HeaderHeight + info.RecordInfos.Values.First().CurrentHeight + 3;
                // The mouse-down selects the record first; the double-click then answers for it
                // with ANZ, the first POP entry.
                Raise(container, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 40, y, 0));
                Raise(container, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 40, y, 0));
                return null;
            });
            Assert.Contains("C< REC|K002|ANZ|0|1|", received);
        }

        [Fact]
        public void ChartClickOnBarRaisesItemClickedWithItsItem()
        {
            var clicked = new List<string>();
            RunScreen(new[]
            {
                "DSP|PGGRAF|GRAF1||1|Umsatz|20240102030407|",
                "FLD|JAN|10|10|N|1|0|0|Januar|||B2|O|0||1200|",
                "FLD|FEB|10|10|N|1|0|0|Februar|||B3|O|0||1500|",
                "CHT|D2|Z20|2|JAN|*FIELD|FEB|Feb.",
                "GET|",
            }, (form, controls) =>
            {
                var chart = Find<ChartControl>(form);
                Assert.Equal(new[] { 1200.0, 1500.0 }, chart.Items.Select(x => x.Value));
                chart.ItemClicked += (s, e) => clicked.Add(e.Item.Text);
                var inner = chart.Controls[0];
                // Clicking every 4 pixels across the middle hits each bar at least once. Distinct
                // reduces repeated hits to one per bar, in order.
                for (int x = 0; x < inner.Width; x += 4)
                {
                    Raise(inner, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, x, inner.Height / 2, 0));
                }
                return new EnterAction();
            });
            // *FIELD takes JAN's label "Januar"; FEB has its text "Feb." given in the CHT line.
            Assert.Equal(new[] { "Januar", "Feb." }, clicked.Distinct());
        }

        [Fact]
        public void FieldEditorAcceptsCharacterU0100AndSendsItsText()
        {
            char masked;
            using (var textBox = new TextBox { UseSystemPasswordChar = true })
            {
                // The password character of a TextBox with UseSystemPasswordChar is the character
                // expected in place of one outside the server's set.
                masked = textBox.PasswordChar;
            }
            // the server's character set: the Windows-1252 characters from 32 on (without | { })
            string charset = System.Text.Encoding.GetEncoding(1252).GetString(Enumerable.Range(32, 224).Select(x => (byte)x).ToArray());
            // '|' separates fields in a server line, so it and the braces are kept out of the set.
            charset = charset.Replace('|', ' ').Replace('{', ' ').Replace('}', ' ');
            string received = RunScreen(new[]
            {
                "CS2|" + charset + "|",
                "DSP|PGTEXT|TEXT1||1|Notiz|20240102030408|",
                "FLD|NOTIZ|60|20|A|3|0|0|Notiz|||B2|B|0||alt|",
                "GET|",
            }, (form, controls) =>
            {
                var editor = Find<ucFieldEditor>(form);
                Assert.Equal("alt", editor.Text);
                Assert.True(editor.InvalidCharMask['A']);
                editor.Text = "A\u0100B";
                return new EnterAction();
            });
            Assert.Contains("C< DTA|NOTIZ|A" + masked + "B|", received);
        }

        [Fact]
        public void FieldEditorCtrlBackspaceOnSecondLineKeepsTheLineBreak()
        {
            RunScreen(new[]
            {
                "DSP|PGTEXT|TEXT1||1|Notiz|20240102030408|",
                "FLD|NOTIZ|60|20|A|3|0|0|Notiz|||B2|B|0||alt|",
                "GET|",
            }, (form, controls) =>
            {
                var editor = Find<ucFieldEditor>(form);
                var entry = Find<TextEntry>(editor);
                foreach (var text in new[] { "eins\r\nzwei", "eins zwei\r\ndrei" })
                {
                    editor.Text = text;
                    // The caret goes to the end, so Ctrl+Backspace works on the last word of the
                    // second line.
                    entry.SelectionStart = entry.TextLength;
                    Raise(entry, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.Back));
                    // Only the last line's word is removed, and the "\r\n" before it stays: "eins
                    // zwei\r\ndrei" becomes "eins zwei\r\n".
                    Assert.Equal(text.Substring(0, text.IndexOf('\n') + 1), editor.Text);
                }
                return new EnterAction();
            });
        }

        /// <summary>
        /// The status bar as the screen window sets it (Information, then Attention): a message
        /// clicked away lets the pending one roll in, drawn as if it alone had been set.
        /// </summary>
        [Fact]
        public void StatusbarRollsInThePendingMessageWhenTheShownOneIsClickedAway()
        {
            using (var form = new Form { ClientSize = new Size(700, 500) })
            {
                // bars[0] holds only the information and bars[1] only the attention; bars[2] gets
                // both and must then draw exactly like one of them.
                var bars = Enumerable.Range(0, 3).Select(x => new ucStatusbar { Dock = DockStyle.Bottom }).ToArray();
                foreach (var bar in bars)
                {
                    bar.Height = bar.GetPreferredControlHeight(32);
                    form.Controls.Add(bar);
                }
                form.Show();
                bars[0].Information = "Datensatz gespeichert";
                bars[1].Attention = "Wert fehlt";
                bars[2].Information = "Datensatz gespeichert";
                bars[2].Attention = "Feld ist leer";
                Roll(bars);
                // Clicking away the shown attention lets the information roll in, so bars[2] must
                // look like bars[0].
                Raise(bars[2], "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                Roll(bars);
                Assert.Equal(Render(bars[0]), Render(bars[2]));

                // An attention set while the information is shown waits as pending; the click
                // removes the information and the attention rolls in.
                bars[2].Attention = "Wert fehlt";
                Raise(bars[2], "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                Roll(bars);
                Assert.Equal(Render(bars[1]), Render(bars[2]));
            }
        }

        [Fact]
        public void StatusbarRaisesResize()
        {
            using (var bar = new ucStatusbar { Size = new Size(700, 50) })
            {
                int resized = 0;
                bar.Resize += (s, e) => resized++;
                // One width change must raise Resize exactly once.
                bar.Width = 800;
                Assert.Equal(1, resized);
            }
        }

        /// <summary>
        /// Runs the bars' roll timer through the wait and the roll (150 ticks of 20 ms).
        /// </summary>
        private static void Roll(IEnumerable<ucStatusbar> bars)
        {
            // The timer's handler is invoked directly, so the test does not wait on real time.
            var tick = typeof(ucStatusbar).GetMethod("rollingTimer_Tick", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (var bar in bars)
            {
                for (int i = 0; i < 150; i++)
                {
                    tick.Invoke(bar, new object[] { null, EventArgs.Empty });
                }
            }
        }

        private static int[] Render(Control control)
        {
            using (var bitmap = new Bitmap(control.Width, control.Height))
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    Raise(control, "OnPaint", new PaintEventArgs(g, control.ClientRectangle));
                }
                // Pixels are taken row by row as ARGB values, so Assert.Equal compares whole
                // images.
                return Enumerable.Range(0, bitmap.Width * bitmap.Height).Select(i => bitmap.GetPixel(i % bitmap.Width, i / bitmap.Width).ToArgb()).ToArray();
            }
        }

        [Fact]
        public void MatrixSendsEditedCellsWithSums()
        {
            string received = RunScreen(new[]
            {
                "DSP|PGMATR|MATR1||1|Matrix|20240102030411|",
                "MAT|Umsatz|2|1|1|0|1|0|8|N|Jan|Feb|Nord|Gesamt|",
                "MTE|M_01_01_01|B|100|",
                "MTE|M_01_01_02|P|200|",
                "GET|",
            }, (form, controls) =>
            {
                var grid = Find<DataGridView>(form);
                // Cell 2 holds the row sum: 100 + 200 = 300, and after the edit 150 + 200 = 350.
                Assert.Equal("300", grid.Rows[0].Cells[2].Value);
                grid.Rows[0].Cells[0].Value = "150";
                Assert.Equal("350", grid.Rows[0].Cells[2].Value);
                return new EnterAction();
            });
            // The edited cell is sent with its new value, directly followed by FKT 0000.
            Assert.Contains("C< DTA|M_01_01_01|150|\nC< FKT|0000|", received);
        }

        [Fact]
        public void CanvasFieldMovedByMouseAnswersItsPositionAndOpensSettingsPage()
        {
            string received = RunScreen(new[]
            {
                "DSP|PGDSGN|DSGN1||1|Designer|20240102030414|",
                "CNV|8|60|B|",
                "CEM|F1|Kundenname|20|x|L|1|1|x|x|LR|2|3|",
                "GET|",
                "CED|1|",
            }, (form, controls) =>
            {
                var box = Find<Label>(form);
                Raise(box, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0));
                // A move of 10*8 pixels right and 24 pixels down shifts the field by 10 and by 1,
                // so 2 and 3 from the CEM line are answered as 003 and 013.
                Raise(box, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 2 + 10 * 8, 2 + 24, 0));
                // The double-click opens the settings page: after CES 000, the server's CED line
                // is answered with the new position, the alignment L and the width 020 from the
                // CEM line.
                Raise(box, "OnDoubleClick", EventArgs.Empty);
                return null;
            });
            Assert.Contains("C< CES|000|\nS> CED|1|\nC< 003013L020|", received);
        }

        [Fact]
        public void ServerImageIsLoadedWithFilAndShown()
        {
            // A random name keeps separate runs from sharing a file in the temp folder.
            string name = "bild" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".ico";
            using (var file = File.Create(Path.Combine(Path.GetTempPath(), name)))
            {
                SystemIcons.Application.Save(file);
            }
            int shown = 0;
            string received = RunScreen(new[]
            {
                "DSP|PGIFS|IFS1||1|IFS-Bild|20240102030416|",
                "IMG|" + name + "||B2|F8|1|",
                "GET|",
            }, (form, controls) =>
            {
                // The first request is answered with the file load, sent as FIL. The image is
                // shown on the second request, so shown must end at 2.
                if (shown++ == 0)
                {
                    return controls.TakeFileLoad();
                }
                var picture = Find<PictureBox>(form);
                // The image can arrive after the handler starts, so it is polled for up to 20
                // times 50 ms.
                for (int i = 0; i < 20 && picture.Image == null; i++)
                {
                    System.Threading.Thread.Sleep(50);
                    Application.DoEvents();
                }
                Assert.Equal(32, picture.Image.Width);
                return new EnterAction();
            });
            Assert.Contains("C< FIL|" + name + "|", received);
            Assert.Equal(2, shown);
        }

        /// <summary>
        /// Two columns shown in reverse order, with sub-records (expander area) and the first
        /// shown column hidden: each column is measured from its own cells, and the column
        /// colour and the separator lines lie under and beside the cells.
        /// </summary>
        [Fact]
        public void ContainerRendersColumnsFromTheirOwnCellsWhenHiddenOrReordered()
        {
            // HasSubRecords adds the expander area, so the columns start at ExpandingAreaWidth.
            var container = new ScreenContainer { HasSubRecords = true };
            var number = new ScreenColumn { TextWide = "Nr", TextSmall = "Nr", Width = 2 };
            var name = new ScreenColumn { TextWide = "Name", TextSmall = "Name", Width = 2, AlternativeColor = Color.Lime };
            container.Columns.Add(number);
            container.Columns.Add(name);
            var record = new ScreenRecord { Key = "K1", Selectable = true };
            record.Cells.Add(new ScreenCell("1"));
            record.Cells.Add(new ScreenCell("Ein sehr langer Kundenname"));
            record.SubRecords.Add(new ScreenRecord { Key = "K1a", Selectable = true });
            container.Records.Add(record);

            using (var control = new ucContainer(container, null) { Size = new Size(400, 200) })
            using (var bitmap = new Bitmap(400, 200))
            using (var g = Graphics.FromImage(bitmap))
            {
                var info = control.ContainerRenderInfo;
                // In reverse order, each column must still be sized from its own cells, so the
                // long name column ends up more than three times as wide as the number column.
                info.OrderedColumns = new List<ScreenColumn> { name, number };
                info.Font = control.Font;
                info.ClipRectangle = new Rectangle(0, 0, 400, 200);
                ContainerRenderer.CalcDefaultSizes(g, info);
                ContainerRenderer.CalcColumnWidths(g, info, false, false);
                ContainerRenderer.CalcRowHeights(g, container, info);
                Assert.True(info.ColumnInfos[number].CurrentWidth * 3 < info.ColumnInfos[name].CurrentWidth);

                // With the order restored and the number column hidden, the name column starts
                // right after the expander area.
                info.OrderedColumns = new List<ScreenColumn> { number, name };
                info.ColumnInfos[number].Visible = false;
                ContainerRenderer.DrawContainer(g, container, info);
                // right lies 3 pixels inside the name column's right edge, and y is one pixel
                // below the header, inside the first record's cells.
                int right = info.ExpandingAreaWidth + info.ColumnInfos[name].CurrentWidth - 3;
                int y = info.HeaderHeight + 1;
                Assert.Equal(Color.Lime.ToArgb(), bitmap.GetPixel(right, y).ToArgb());
                // the separator lines lie on the left and right edges of the shown column's cells
                Assert.Equal(Color.LightGray.ToArgb(), bitmap.GetPixel(info.ExpandingAreaWidth - 1, y).ToArgb());
                // right + 2 is the name column's last pixel, and ExpandingAreaWidth - 1 is the
                // pixel just before the column.
                Assert.Equal(Color.LightGray.ToArgb(), bitmap.GetPixel(right + 2, y).ToArgb());
            }
        }
    }
}
