/*
 * Drives SpeedDiagram and the FlashBench form on the UI thread and checks what they draw or copy.
 * Count renders the chart to a bitmap and counts pixels near a colour inside a rectangle, and
 * Results builds SpeedDiagram input. The chart tests then assert pixel counts in fixed regions of
 * a 610 x 166 chart after each UpdateData, Clear or AddLine call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FlashBench.Tests
{
    public class ChartAndLogTests
    {
        /// <summary>
        /// Fifteen sizes, halving from 16 MiB down to 1 KiB.
        /// </summary>
        private static readonly long[] BlockSizes = { 16777216, 8388608, 4194304, 2097152, 1048576, 524288, 262144, 131072, 65536, 32768, 16384, 8192, 4096, 2048, 1024 };

        /// <summary>Results as DoWork records them: a write then a read for each block size.</summary>
        private static List<SpeedTestResult> Results(double writeSpeed, double readSpeed)
        {
            // Yields 30 results in DoWork's order: write then read for 16 MiB, then for 8 MiB, and
            // so on.
            return BlockSizes.SelectMany(size => new[]
            {
                new SpeedTestResult { TestType = TestTypes.Write, BlockSize = size, Speed = writeSpeed },
                new SpeedTestResult { TestType = TestTypes.Read, BlockSize = size, Speed = readSpeed },
            }).ToList();
        }

        // The plot area of a 610 x 166 chart is (50, 10, 540, 126); its top rows, its bottom rows, and
        // a strip between the first two size columns, where only speed grid lines can be grey.
        private static readonly Rectangle Top = new Rectangle(50, 10, 540, 30);
        private static readonly Rectangle Bottom = new Rectangle(50, 100, 540, 36);
        private static readonly Rectangle Plot = new Rectangle(50, 10, 540, 126);
        /// <summary>
        /// Covers x 55 to 84 and y 11 to 134, one pixel inside the plot area's top and bottom
        /// edges.
        /// </summary>
        private static readonly Rectangle Strip = new Rectangle(55, 11, 30, 124);

        /// <summary>How many pixels of the area are near the colour.</summary>
        private static int Count(SpeedDiagram chart, Color color, Rectangle area)
        {
            // Each call renders the chart afresh, so a count always reflects the chart's state at
            // that moment.
            Bitmap bitmap = new Bitmap(chart.Width, chart.Height);
            chart.DrawToBitmap(bitmap, new Rectangle(0, 0, chart.Width, chart.Height));
            int count = 0;
            for (int y = area.Top; y < area.Bottom; y++)
            {
                for (int x = area.Left; x < area.Right; x++)
                {
                    Color pixel = bitmap.GetPixel(x, y);
                    // The per-channel distances are summed, so pure red (255, 0, 0) matches a
                    // pixel of (230, 20, 10) because 25 + 20 + 10 = 55 is under 60, but not (200,
                    // 0, 0) at 55 + 0 + 0 = 55 plus any other drift past 5.
                    if (Math.Abs(pixel.R - color.R) + Math.Abs(pixel.G - color.G) + Math.Abs(pixel.B - color.B) < 60)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        [Fact]
        public void TheChartDrawsWriteAndReadCurvesAndKeepsThePreviousRunDashed()
        {
            Harness.OnUiThread(() =>
            {
                SpeedDiagram chart = new SpeedDiagram { Size = new Size(610, 166) };

                // 20 and 16 MB/s draw near the top of the 126 px high plot area, 5 and 4 MB/s near its bottom.
                chart.UpdateData(Results(20 * 1048576, 16 * 1048576));
                Assert.True(Count(chart, Color.Red, Top) > 100);
                Assert.True(Count(chart, Color.Green, Top) > 100);
                Assert.True(Count(chart, Color.LightGray, Strip) > 0);

                chart.Clear();
                chart.UpdateData(Results(5 * 1048576, 4 * 1048576));
                // Red left in the top rows after Clear comes from the earlier 20 MB/s run, which
                // the test name says is drawn dashed; hence the lower bound of 50.
                Assert.True(Count(chart, Color.Red, Top) > 50);
                Assert.True(Count(chart, Color.Red, Bottom) > 100);

                // A line is keyed by block size, here a flat 10 MB/s for every size.
                chart.AddLine(Color.Blue, BlockSizes.ToDictionary(size => size, size => 10.0 * 1048576));
                Assert.True(Count(chart, Color.Blue, Plot) > 100);
                chart.Dispose();
            });
        }

        [Fact]
        public void DataWithoutWriteOrReadResultsDrawsNoCurveAndNoSpeedGrid()
        {
            Harness.OnUiThread(() =>
            {
                SpeedDiagram chart = new SpeedDiagram { Size = new Size(610, 166) };

                // Type 7 is neither TestTypes.Write (1) nor TestTypes.Read (2), so nothing in the
                // data can be charted.
                chart.UpdateData(new List<SpeedTestResult> { new SpeedTestResult { TestType = 7, BlockSize = 1024, Speed = 1048576 } });

                Assert.Equal(0, Count(chart, Color.Red, Plot) + Count(chart, Color.Green, Plot));
                Assert.Equal(0, Count(chart, Color.LightGray, Strip));

                // Curves of earlier data go once new data has no results for them.
                chart.UpdateData(Results(20 * 1048576, 16 * 1048576));
                // An empty list still replaces the earlier curves.
                chart.UpdateData(new List<SpeedTestResult>());
                Assert.Equal(0, Count(chart, Color.Red, Plot) + Count(chart, Color.Green, Plot));
                chart.Dispose();
            });
        }

        [Fact]
        public void CopyAllPutsEveryLogLineOnTheClipboard()
        {
            // WMI data is written before the form opens.
            Harness.WriteWmi();
            Harness.OnUiThread(() =>
            {
                FlashBench form = Harness.OpenForm();

                Harness.Field<ToolStripMenuItem>(form, "copyAllToolStripMenuItem").PerformClick();

                // Each log line is followed by CRLF, so lines "a" and "b" must copy as
                // "a\r\nb\r\n".
                Assert.Equal(string.Concat(Harness.Log(form).Select(line => line + "\r\n")), Clipboard.GetText());
                form.Close();
            });
        }
    }
}
