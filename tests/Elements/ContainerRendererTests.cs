using System.Collections.Generic;
using System.Drawing;
using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.WindowsFormsView.WindowsFormsContainer;
using Xunit;

namespace ELVAZO.Tests.Elements
{
    // Container drawing (015 ContainerRenderer) of a container as ucContainer sets it up.
    public class ContainerRendererTests
    {
        /// <summary>
        /// With sub-records (expander area) and the first shown column hidden, the header's
        /// separator lines lie on the left and right edges of the cells of the shown column.
        /// </summary>
        [Fact]
        public void HeaderLinesUpWithCellsWhenFirstColumnIsHidden()
        {
            var container = new ScreenContainer { HasSubRecords = true };
            var number = new ScreenColumn { TextWide = "Nr", TextSmall = "Nr", Width = 2 };
            var name = new ScreenColumn { TextWide = "Name", TextSmall = "Name", Width = 10 };
            container.Columns.Add(number);
            container.Columns.Add(name);
            var record = new ScreenRecord { Key = "K1", Selectable = true };
            record.Cells.Add(new ScreenCell("1"));
            record.Cells.Add(new ScreenCell("Meier GmbH"));
            record.SubRecords.Add(new ScreenRecord { Key = "K1a", Selectable = true });
            container.Records.Add(record);

            using (var control = new ucContainer(container, null) { Size = new Size(400, 200) })
            using (var bitmap = new Bitmap(400, 200))
            using (var g = Graphics.FromImage(bitmap))
            {
                var info = control.ContainerRenderInfo;
                info.OrderedColumns = new List<ScreenColumn> { number, name };
                info.ColumnInfos[number].Visible = false;
                info.Font = control.Font;
                info.ClipRectangle = new Rectangle(0, 0, 400, 200);
                ContainerRenderer.CalcDefaultSizes(g, info);
                ContainerRenderer.CalcColumnWidths(g, info, false, false);
                ContainerRenderer.CalcRowHeights(g, container, info);
                ContainerRenderer.DrawContainer(g, container, info);

                int left = info.ExpandingAreaWidth - 1;
                int right = info.ExpandingAreaWidth + info.ColumnInfos[name].CurrentWidth - 1;
                int y = info.HeaderHeight + 1;
                Assert.Equal(Color.LightGray.ToArgb(), bitmap.GetPixel(left, y).ToArgb());
                Assert.Equal(Color.LightGray.ToArgb(), bitmap.GetPixel(right, y).ToArgb());
            }
        }
    }
}
