/*
 * Draws a line chart of transfer speed against block size on a white plot area, with dashed
 * horizontal gridlines labelled in MB per second and fifteen columns from 16MB down to 1KB. Speeds
 * are kept per line colour in two sets: the current lines, drawn solid with ring markers, and a
 * previous set, drawn dashed behind them. Each public entry point changes the speed sets, then
 * runs CalculateParams before RefreshData, because pixel positions depend on the scale and plot
 * area that CalculateParams sets. Painting only reads the cached points.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FlashBench
{
    public partial class SpeedDiagram : UserControl
    {
        /// <summary>
        /// Keyed by line colour, then by block size in bytes, giving speed in bytes per second;
        /// Clear moves the current set into this one.
        /// </summary>
        private Dictionary<Color, Dictionary<Int64, double>> oldspeeds = new Dictionary<Color, Dictionary<long, double>>();
        private Dictionary<Color, Dictionary<Int64, double>> newspeeds = new Dictionary<Color, Dictionary<Int64, double>>();
        /// <summary>
        /// Running maximum over both sets. Only Clear zeroes it, so the scale never shrinks between
        /// Clear calls.
        /// </summary>
        private double maxspeed;
        /// <summary>
        /// Used only for column labels and the column count: points take their x from their
        /// position in enumeration, not from these values.
        /// </summary>
        private List<double> xaxis = new List<double>(new double[] { 16777216, 8388608, 4194304, 2097152, 1048576, 524288, 262144, 131072, 65536, 32768, 16384, 8192, 4096, 2048, 1024 });
        /// <summary>
        /// Speed between horizontal gridlines in bytes per second, always a whole number of MiB.
        /// </summary>
        private double step;
        /// <summary>
        /// Leaves 50 px on the left for speed labels, 10 px above, 20 px on the right and 30 px
        /// below for the staggered size labels.
        /// </summary>
        private Rectangle plotArea;
        private Dictionary<Color, List<PointF>> oldpoints = new Dictionary<Color, List<PointF>>();
        private Dictionary<Color, List<PointF>> newpoints = new Dictionary<Color, List<PointF>>();

        public SpeedDiagram()
        {
            InitializeComponent();
            CalculateParams();
            RefreshData();
        }

        /// <summary>
        /// Rebuilds the current lines as red for sequential writes and green for sequential reads.
        /// A later result with the same type and block size overwrites an earlier one, and an empty
        /// list leaves no current lines.
        /// </summary>
        public void UpdateData(List<SpeedTestResult> _results)
        {
            newspeeds.Clear();
            newpoints.Clear();

            if (_results.Count > 0)
            {
                newspeeds[Color.Red] = new Dictionary<long, double>();
                newspeeds[Color.Green] = new Dictionary<long, double>();
                foreach (var result in _results)
                {
                    if (result.TestType == (int)SpeedTest.TestType.WriteSequential)
                    {
                        newspeeds[Color.Red][result.BlockSize] = result.Speed;
                    }
                    if (result.TestType == (int)SpeedTest.TestType.ReadSequential)
                    {
                        newspeeds[Color.Green][result.BlockSize] = result.Speed;
                    }
				}
            }

            CalculateParams();
            RefreshData();
        }

        /// <summary>
        /// The last run becomes the dashed previous set while the next one is built; lines that
        /// were already previous are dropped. maxspeed is zeroed and then recomputed from the moved
        /// data, so the scale still fits them.
        /// </summary>
        public void Clear()
        {
            oldspeeds = newspeeds;
            oldpoints = newpoints;
            newspeeds = new Dictionary<Color, Dictionary<long, double>>();
            newpoints = new Dictionary<Color, List<PointF>>();
            maxspeed = 0;

            CalculateParams();
            RefreshData();
            Refresh();
        }

        /// <summary>
        /// Stores the caller's dictionary itself and replaces any current line of the same colour.
        /// </summary>
        public void AddLine(Color _color, Dictionary<Int64, double> _speeds)
        {
            newspeeds[_color] = _speeds;
            CalculateParams();
            RefreshData();
            Refresh();
        }

        private void CalculateParams()
        {
            foreach (Dictionary<long, double> speeds in oldspeeds.Values)
            {
                foreach (double speed in speeds.Values)
                {
                    maxspeed = Math.Max(maxspeed, speed);
                }
            }
            foreach (Dictionary<long, double> speeds in newspeeds.Values)
            {
                foreach (double speed in speeds.Values)
                {
                    maxspeed = Math.Max(maxspeed, speed);
                }
            }
            // A fifth of the maximum, rounded to whole MiB: 23 MiB/s gives 4.6 + 0.5 = 5.1, so the
            // step is 5 MiB. Math.Round sends halves to even, so a maximum of 0 gives 0.5, which
            // rounds to 0, and the step becomes 0.
            step = Math.Round(maxspeed / 1048576 / 5 + 0.5) * 1048576;
            // Depends on the current Width and Height, so it is recomputed on every resize.
            plotArea = new Rectangle(50, 10, this.Width - 70, this.Height - 40);
        }

        private void RefreshData()
        {
            foreach (Color color in newspeeds.Keys)
            {
                int i = 0;
                if (newspeeds[color].Count > 0)
                {
                    newpoints[color] = new List<PointF>();
                    foreach (long size in newspeeds[color].Keys)
                    {
                        // plotArea.Height / 5 is integer division: an 88 px plot gives 17 px per
                        // step. At a 5 MiB step, 10 MiB/s then sits 34 px above the bottom edge.
                        float y = plotArea.Y + plotArea.Height - Convert.ToInt64(newspeeds[color][size] * (plotArea.Height / 5 / step));
                        // Integer arithmetic: with a 254 px plot width, column 1 lies 254 / 14 =
                        // 18 px right of the left edge.
                        float x = plotArea.X + i * plotArea.Width / (xaxis.Count - 1);
                        newpoints[color].Add(new PointF(x, y));
                        ++i;
                    }
                }
            }
            // Previous lines are rebuilt as well, because the scale or the control size may have
            // changed since Clear moved them.
            foreach (Color color in oldspeeds.Keys)
            {
                int i = 0;
                if (oldspeeds[color].Count > 0)
                {
                    oldpoints[color] = new List<PointF>();
                    foreach (long size in oldspeeds[color].Keys)
                    {
                        float y = plotArea.Y + plotArea.Height - Convert.ToInt64(oldspeeds[color][size] * (plotArea.Height / 5 / step));
                        float x = plotArea.X + i * plotArea.Width / (xaxis.Count - 1);
                        oldpoints[color].Add(new PointF(x, y));
                        ++i;
                    }
                }
            }
        }

        private void SpeedDiagram_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            SolidBrush whiteBrush = new SolidBrush(Color.White);
            g.FillRectangle(whiteBrush, plotArea);
            whiteBrush.Dispose();

            //横线
            Pen linePen = new Pen(Color.LightGray, 1);
            SolidBrush textBrush = new SolidBrush(this.ForeColor);
            linePen.DashStyle = DashStyle.Dash;
            if (maxspeed > 0)
            {
                // Without this guard, a step of 0 would keep i at 0 and the loop would never end.
                // With a maximum of 23 MiB/s and a 5 MiB step, lines are drawn at 5, 10, 15, 20
                // and 25, so the top line is at or above the maximum.
                for (double i = step; i <= maxspeed + step; i += step)
                {
                    // The label is raised 5 px so that it sits on its gridline, and the value is
                    // shown in MiB.
                    g.DrawString(((i / 1048576).ToString() + "MB/秒"), this.Font, textBrush, new PointF(5, plotArea.Y + plotArea.Height - 5 - Convert.ToInt64(i * (plotArea.Height / 5 / step))), StringFormat.GenericDefault);
                    g.DrawLine(linePen, new PointF(plotArea.X, plotArea.Y + plotArea.Height - Convert.ToInt64(i * (plotArea.Height / 5 / step))), new PointF(plotArea.X + plotArea.Width, plotArea.Y + plotArea.Height - Convert.ToInt64(i * (plotArea.Height / 5 / step))));
                }
            }

            //竖线
            int j = 0;
            foreach (double size in xaxis)
            {
                string axisstring;
                // For example, 16777216 becomes 16MB and 524288 becomes 512KB.
                if (size >= 1048576)
                {
                    axisstring = (size / 1048576).ToString() + "MB";
                }
                else if (size >= 1024)
                {
                    axisstring = (size / 1024).ToString() + "KB";
                }
                else
                {
                    axisstring = size.ToString() + "B";
                }
                // Labels in odd columns drop 10 px so that neighbouring labels do not overlap, and
                // the -15 shifts each label left of its line.
                g.DrawString(axisstring, this.Font, textBrush, new PointF(plotArea.X + j * plotArea.Width / (xaxis.Count - 1) - 15, 10 * (j % 2) + plotArea.Y + plotArea.Height), StringFormat.GenericDefault);
                g.DrawLine(linePen, new PointF(plotArea.X + j * plotArea.Width / (xaxis.Count - 1), plotArea.Y), new PointF(plotArea.X + j * plotArea.Width / (xaxis.Count - 1), plotArea.Y + plotArea.Height));
                ++j;
            }

            //旧线
            SolidBrush pointBrush = new SolidBrush(Color.Red);
            Pen lines = new Pen(pointBrush, 1);
            lines.DashStyle = DashStyle.Dash;
            lines.Width = 1;
            // Colour.Empty entries are skipped, and a polyline is drawn only when a line has at
            // least two points.
            foreach (Color color in oldpoints.Keys)
            {
                if (color != Color.Empty)
                {
                    lines.Color = color;
                    if (oldpoints[color].Count > 1)
                    {
                        g.DrawLines(lines, oldpoints[color].ToArray());
                    }
                }
            }

            //新线
            lines.DashStyle = DashStyle.Solid;
            lines.Width = 2;
            foreach (Color color in newpoints.Keys)
            {
                if (color != Color.Empty)
                {
                    lines.Color = color;
                    if (newpoints[color].Count > 1)
                    {
                        g.DrawLines(lines, newpoints[color].ToArray());
                    }

                    //显示点
                    foreach (PointF p in newpoints[color])
                    {
                        pointBrush.Color = color;
                        g.FillEllipse(pointBrush, p.X - 4, p.Y - 4, 8, 8);
                        pointBrush.Color = Color.White;
                        g.FillEllipse(pointBrush, p.X - 3, p.Y - 3, 6, 6);
                    }
                }
            }
            linePen.Dispose();
            textBrush.Dispose();
            lines.Dispose();
            pointBrush.Dispose();
        }

        private void SpeedDiagram_SizeChanged(object sender, EventArgs e)
        {
            CalculateParams();
            RefreshData();
        }
    }
}
