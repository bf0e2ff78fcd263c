// Replaces System.Windows.Forms.DataVisualization.Charting (Mono's throws NotImplementedException): a Chart
// control drawn with GDI+, holding only what Form1 and ChildResults use. The chart's Text is drawn as its title;
// the first series' ChartType chooses pie (with a legend of names and values), columns (each with its name and
// value) or lines (every series, sharing one scale).
using System.Collections;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum SeriesChartType { Line, Column, Pie }

    public class Chart : Control
    {
        private static readonly Color[] arrPalette = { Color.SeaGreen, Color.Orange, Color.Crimson, Color.RoyalBlue, Color.MediumPurple, Color.Teal, Color.Gold, Color.SaddleBrown, Color.HotPink, Color.Gray };
        public SeriesCollection Series;

        public Chart()
        {
            Series = new SeriesCollection(this);
            BackColor = Color.White;
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle rcArea = new Rectangle(4, 4, Width - 8, Height - 8);
            using (Font fntTitle = new Font(Font, FontStyle.Bold))
            {
                g.DrawString(Text, fntTitle, Brushes.Black, rcArea.X, rcArea.Y);
                rcArea.Y += fntTitle.Height + 4;
                rcArea.Height -= fntTitle.Height + 4;
            }
            if (Series.Count == 0 || rcArea.Width < 20 || rcArea.Height < 20)
            {
                return;
            }
            if (Series[0].ChartType == SeriesChartType.Pie)
            {
                DrawPie(g, Series[0].Points, rcArea);
            }
            else if (Series[0].ChartType == SeriesChartType.Column)
            {
                DrawColumns(g, Series[0].Points, rcArea);
            }
            else
            {
                DrawLines(g, rcArea);
            }
        }

        private void DrawPie(Graphics g, DataPointCollection dpcPoints, Rectangle rcArea)
        {
            double dTotal = 0d;
            foreach (DataPoint dpPoint in dpcPoints)
            {
                dTotal += Math.Max(0d, dpPoint.YValues[0]);
            }
            int iDiameter = Math.Min(rcArea.Height, rcArea.Width / 2);
            float fStart = -90f;
            for (int iIndex = 0; iIndex < dpcPoints.Count; iIndex++)
            {
                double dValue = dpcPoints[iIndex].YValues[0];
                using (SolidBrush sbBrush = new SolidBrush(arrPalette[iIndex % arrPalette.Length]))
                {
                    if (dTotal > 0d && dValue > 0d)
                    {
                        float fSweep = (float)(360d * dValue / dTotal);
                        g.FillPie(sbBrush, rcArea.X, rcArea.Y, iDiameter, iDiameter, fStart, fSweep);
                        fStart += fSweep;
                    }
                    int iY = rcArea.Y + iIndex * Font.Height;
                    g.FillRectangle(sbBrush, rcArea.X + iDiameter + 8, iY + 2, 10, 10);
                    g.DrawString(dpcPoints[iIndex].AxisLabel + ": " + dValue, Font, Brushes.Black, rcArea.X + iDiameter + 22, iY);
                }
            }
        }

        private void DrawColumns(Graphics g, DataPointCollection dpcPoints, Rectangle rcArea)
        {
            if (dpcPoints.Count == 0)
            {
                return;
            }
            double dMax = 1d;
            foreach (DataPoint dpPoint in dpcPoints)
            {
                dMax = Math.Max(dMax, dpPoint.YValues[0]);
            }
            float fSlot = (float)rcArea.Width / dpcPoints.Count;
            int iNameHeight = Font.Height * 3;
            int iBarSpace = rcArea.Height - iNameHeight - Font.Height;
            StringFormat sfCenter = new StringFormat();
            sfCenter.Alignment = StringAlignment.Center;
            for (int iIndex = 0; iIndex < dpcPoints.Count; iIndex++)
            {
                DataPoint dpPoint = dpcPoints[iIndex];
                float fX = rcArea.X + iIndex * fSlot;
                float fBar = (float)(iBarSpace * Math.Max(0d, dpPoint.YValues[0]) / dMax);
                float fTop = rcArea.Bottom - iNameHeight - fBar;
                using (SolidBrush sbBrush = new SolidBrush(arrPalette[iIndex % arrPalette.Length]))
                {
                    g.FillRectangle(sbBrush, fX + fSlot * 0.2f, fTop, fSlot * 0.6f, fBar);
                }
                g.DrawString(dpPoint.YValues[0].ToString(), Font, Brushes.Black, new RectangleF(fX, fTop - Font.Height, fSlot, Font.Height), sfCenter);
                g.DrawString(dpPoint.AxisLabel, Font, Brushes.Black, new RectangleF(fX, rcArea.Bottom - iNameHeight + 2, fSlot, iNameHeight), sfCenter);
            }
        }

        private void DrawLines(Graphics g, Rectangle rcArea)
        {
            double dMax = 1d;
            foreach (Series sSeries in Series)
            {
                foreach (DataPoint dpPoint in sSeries.Points)
                {
                    dMax = Math.Max(dMax, dpPoint.YValues[0]);
                }
            }
            int iLeft = rcArea.X + (int)g.MeasureString(dMax.ToString(), Font).Width + 2;
            g.DrawString(dMax.ToString(), Font, Brushes.Black, rcArea.X, rcArea.Y);
            g.DrawString("0", Font, Brushes.Black, rcArea.X, rcArea.Bottom - Font.Height);
            g.DrawLines(Pens.Gray, new Point[] { new Point(iLeft, rcArea.Y), new Point(iLeft, rcArea.Bottom), new Point(rcArea.Right, rcArea.Bottom) });
            foreach (Series sSeries in Series)
            {
                int iCount = sSeries.Points.Count;
                if (iCount < 2)
                {
                    continue;
                }
                PointF[] arrPoints = new PointF[iCount];
                for (int iIndex = 0; iIndex < iCount; iIndex++)
                {
                    arrPoints[iIndex] = new PointF(iLeft + (float)(rcArea.Right - iLeft) * iIndex / (iCount - 1), rcArea.Bottom - (float)(rcArea.Height * sSeries.Points[iIndex].YValues[0] / dMax));
                }
                using (Pen pnPen = new Pen(sSeries.Color, 2f))
                {
                    g.DrawLines(pnPen, arrPoints);
                }
            }
        }
    }

    public class SeriesCollection : Collection<Series>
    {
        private readonly Chart chOwner;

        public SeriesCollection(Chart chOwner)
        {
            this.chOwner = chOwner;
        }

        /// <summary>
        /// A name that no series has gives null in this stub, unlike the library, whose collection
        /// throws an ArgumentException.
        /// </summary>
        public Series this[string sName]
        {
            get
            {
                foreach (Series sSeries in this)
                {
                    if (sSeries.Name == sName)
                    {
                        return sSeries;
                    }
                }
                return null;
            }
        }

        protected override void InsertItem(int iIndex, Series sSeries)
        {
            sSeries.Points.ctlOwner = chOwner;
            base.InsertItem(iIndex, sSeries);
        }
    }

    public class Series
    {
        public string Name = "";
        public SeriesChartType ChartType = SeriesChartType.Column;
        /// <summary>
        /// Every series is RoyalBlue unless set in this stub; in the library the color starts empty
        /// and the chart's palette picks one per series.
        /// </summary>
        public Color Color = Color.RoyalBlue;
        public DataPointCollection Points = new DataPointCollection();
    }

    public class DataPoint
    {
        public string AxisLabel = "";
        /// <summary>
        /// Null until set in this stub, while the library's DataPoint starts with one Y value of
        /// zero; painting here reads YValues[0] of every point.
        /// </summary>
        public double[] YValues;
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        internal Control ctlOwner;

        /// <summary>Binds the pairs of the two arrays; a pair whose name is null or empty is left out.</summary>
        public void DataBindXY(IEnumerable xValues, IEnumerable yValues)
        {
            Clear();
            IEnumerator enY = yValues.GetEnumerator();
            foreach (object oX in xValues)
            {
                if (!enY.MoveNext())
                {
                    break;
                }
                if (!string.IsNullOrEmpty(oX as string))
                {
                    Add(new DataPoint { AxisLabel = (string)oX, YValues = new double[] { Convert.ToDouble(enY.Current) } });
                }
            }
            ctlOwner?.Invalidate();
        }

        public void DataBindY(IEnumerable yValues)
        {
            Clear();
            foreach (object oY in yValues)
            {
                Add(new DataPoint { YValues = new double[] { Convert.ToDouble(oY) } });
            }
            ctlOwner?.Invalidate();
        }
    }
}
