// Stand-in for the chart control of System.Windows.Forms.DataVisualization (Chart and the types around it),
// which Mono ships only as a skeleton whose members throw NotImplementedException. Own code with the members
// the AP signal monitor uses: line series with markers, one chart area with primary and secondary axes,
// custom labels and strip lines, drag zoom on the X axis, and hit testing.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
	#region Enums
	public enum SeriesChartType { Point, Line }
	public enum MarkerStyle { None, Square, Circle }
	public enum ChartElementType { Nothing, DataPoint, AxisLabels, Gridlines, PlottingArea }
	public enum AxisEnabled { Auto, True, False }
	public enum GridTickTypes { None, TickMark, Gridline, All }
	public enum ChartDashStyle { NotSet, Dash, DashDot, DashDotDot, Dot, Solid }
	#endregion

	#region Elements
	/// <summary>
	/// A collection whose changes repaint the chart; named items can be looked up by name.
	/// </summary>
	public class ChartElementCollection<T> : Collection<T>
	{
		internal Chart Chart;

		/// <summary>
		/// A name with no match makes First throw InvalidOperationException here. The library's
		/// collections throw ArgumentException instead.
		/// </summary>
		public T this[string name]
		{
			get { return this.First(item => (item as INamedElement)?.Name == name); }
		}

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			Changed();
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			Changed();
		}

		protected override void SetItem(int index, T item)
		{
			base.SetItem(index, item);
			Changed();
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			Changed();
		}

		internal void Changed()
		{
			Chart?.Invalidate();
		}
	}

	/// <summary>
	/// Element with a name.
	/// </summary>
	public interface INamedElement
	{
		string Name { get; }
	}

	public class Legend : INamedElement
	{
		public string Name { get; set; }
	}

	public class DataPoint
	{
		private MarkerStyle m_MarkerStyle;
		internal ChartElementCollection<DataPoint> Owner;

		public DataPoint()
		{
		}

		public DataPoint(double xValue, double yValue)
		{
			XValue = xValue;
			YValues = new double[] { yValue };
		}

		public double XValue { get; set; }
		public double[] YValues { get; set; } = new double[] { 0 };
		/// <summary>
		/// Only stored: no tooltip is ever shown for a point, whereas the library's chart shows it
		/// on hover.
		/// </summary>
		public string ToolTip { get; set; } = string.Empty;

		public MarkerStyle MarkerStyle
		{
			get { return m_MarkerStyle; }
			set { m_MarkerStyle = value; Owner?.Changed(); }
		}
	}

	public class DataPointCollection : ChartElementCollection<DataPoint>
	{
		public void AddXY(double xValue, double yValue)
		{
			Add(new DataPoint(xValue, yValue));
		}

		protected override void InsertItem(int index, DataPoint item)
		{
			item.Owner = this;
			base.InsertItem(index, item);
		}
	}

	public class Series : INamedElement
	{
		private bool m_Enabled = true;
		private Color m_Color = Color.Empty;

		public Series()
		{
		}

		public string Name { get; set; }
		public SeriesChartType ChartType { get; set; }
		public string ChartArea { get; set; }
		public string Legend { get; set; }
		public bool IsVisibleInLegend { get; set; }
		public MarkerStyle MarkerStyle { get; set; }
		public int BorderWidth { get; set; } = 1;
		public DataPointCollection Points { get; } = new DataPointCollection();

		public Color Color
		{
			get { return m_Color; }
			set { m_Color = value; Points.Changed(); }
		}

		public bool Enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; Points.Changed(); }
		}
	}

	public class CustomLabel
	{
		public double FromPosition { get; set; }
		public double ToPosition { get; set; }
		public string Text { get; set; }
		public Color ForeColor { get; set; } = Color.Black;
		public GridTickTypes GridTicks { get; set; }
		public int RowIndex { get; set; }
		public object Tag { get; set; }
	}

	public class StripLine
	{
		public double IntervalOffset { get; set; }
		public double Interval { get; set; }
		public string Text { get; set; } = string.Empty;
		public Color BorderColor { get; set; } = Color.Black;
		public Color ForeColor { get; set; } = Color.Black;
		public ChartDashStyle BorderDashStyle { get; set; } = ChartDashStyle.Solid;
	}

	public class Grid
	{
		public bool Enabled { get; set; } = true;
		public Color LineColor { get; set; } = Color.Black;
	}

	public class TickMark
	{
		public bool Enabled { get; set; } = true;
	}

	public class LabelStyle
	{
		public int Angle { get; set; }
	}

	public class AxisScrollBar
	{
		public bool Enabled { get; set; } = true;
	}

	/// <summary>
	/// The visible part of an axis; NaN = everything.
	/// </summary>
	public class AxisScaleView
	{
		internal Axis Axis;

		public double Position { get; set; } = double.NaN;
		internal double Size = double.NaN;

		public double ViewMinimum
		{
			get { return double.IsNaN(Position) ? Axis.Minimum : Position; }
		}

		public double ViewMaximum
		{
			get { return double.IsNaN(Position) || double.IsNaN(Size) ? Axis.Maximum : Position + Size; }
		}

		public void Zoom(double viewStart, double viewEnd)
		{
			Position = Math.Min(viewStart, viewEnd);
			Size = Math.Abs(viewEnd - viewStart);
			Axis.Area?.Chart?.Invalidate();
		}

		/// <summary>
		/// numberOfViews is ignored and the axis always returns to the full view. The library
		/// undoes that many zoom steps, and 0 resets them all.
		/// </summary>
		public void ZoomReset(int numberOfViews)
		{
			Position = double.NaN;
			Size = double.NaN;
			Axis.Area?.Chart?.Invalidate();
		}
	}

	public class Cursor
	{
		public double Interval { get; set; } = 1;
		public bool IsUserSelectionEnabled { get; set; }
		public bool AutoScroll { get; set; } = true;
	}

	public class Axis
	{
		private double m_Minimum = double.NaN;
		private double m_Maximum = double.NaN;
		internal ChartArea Area;
		internal bool IsX;

		internal Axis(bool isX, bool isSecondary)
		{
			IsX = isX;
			Enabled = isSecondary ? AxisEnabled.False : AxisEnabled.Auto;
			ScaleView = new AxisScaleView { Axis = this };
			CustomLabels = new ChartElementCollection<CustomLabel>();
			StripLines = new ChartElementCollection<StripLine>();
		}

		public string Title { get; set; } = string.Empty;
		public double Interval { get; set; } = double.NaN;
		public double IntervalOffset { get; set; }
		public AxisEnabled Enabled { get; set; }
		public Grid MajorGrid { get; } = new Grid();
		public TickMark MajorTickMark { get; } = new TickMark();
		public LabelStyle LabelStyle { get; } = new LabelStyle();
		/// <summary>
		/// No scroll bar is ever drawn when the X axis is zoomed, unlike the library's chart, which
		/// shows one by default.
		/// </summary>
		public AxisScrollBar ScrollBar { get; } = new AxisScrollBar();
		public AxisScaleView ScaleView { get; private set; }
		public ChartElementCollection<CustomLabel> CustomLabels { get; private set; }
		public ChartElementCollection<StripLine> StripLines { get; private set; }

		/// <summary>
		/// Set value, or (NaN) the one the data needs.
		/// </summary>
		public double Minimum
		{
			get { return double.IsNaN(m_Minimum) ? DataRange(true) : m_Minimum; }
			set { m_Minimum = value; }
		}

		public double Maximum
		{
			get { return double.IsNaN(m_Maximum) ? DataRange(false) : m_Maximum; }
			set { m_Maximum = value; }
		}

		private double DataRange(bool minimum)
		{
			double[] values = (Area?.Chart?.Series ?? Enumerable.Empty<Series>())
				.SelectMany(s => s.Points).Select(p => IsX ? p.XValue : p.YValues[0]).ToArray();
			if (values.Length == 0)
				return minimum ? 0 : 10;
			double step = double.IsNaN(Interval) ? 1 : Interval;
			return minimum ? Math.Floor(values.Min() / step) * step : Math.Max(values.Min() + step, Math.Ceiling(values.Max() / step) * step);
		}

		internal double ViewMin { get { return IsX ? ScaleView.ViewMinimum : Minimum; } }
		internal double ViewMax { get { return IsX ? ScaleView.ViewMaximum : Maximum; } }

		public double ValueToPixelPosition(double value)
		{
			Rectangle plot = Area.Chart.PlotRectangle;
			double ratio = (value - ViewMin) / Math.Max(1e-9, ViewMax - ViewMin);
			return IsX ? plot.Left + ratio * plot.Width : plot.Bottom - ratio * plot.Height;
		}

		public double PixelPositionToValue(double position)
		{
			Rectangle plot = Area.Chart.PlotRectangle;
			double ratio = IsX ? (position - plot.Left) / Math.Max(1, plot.Width) : (plot.Bottom - position) / Math.Max(1, plot.Height);
			return ViewMin + ratio * (ViewMax - ViewMin);
		}

		/// <summary>
		/// Step between two labels: the set interval, or about ten per axis.
		/// </summary>
		internal double LabelStep()
		{
			if (!double.IsNaN(Interval) && Interval > 0 && (ViewMax - ViewMin) / Interval <= 40)
				return Interval;
			double raw = (ViewMax - ViewMin) / 10;
			double power = Math.Pow(10, Math.Floor(Math.Log10(Math.Max(raw, 1e-9))));
			foreach (double m in new double[] { 1, 2, 5, 10 })
			{
				if (raw <= m * power)
					return m * power;
			}
			return 10 * power;
		}
	}

	public class ChartArea : INamedElement
	{
		internal Chart Chart;

		public ChartArea()
		{
			AxisX = new Axis(true, false) { Area = this };
			AxisY = new Axis(false, false) { Area = this };
			AxisX2 = new Axis(true, true) { Area = this };
			AxisY2 = new Axis(false, true) { Area = this };
		}

		public ChartArea(string name)
			: this()
		{
			Name = name;
		}

		public string Name { get; set; }
		public Axis AxisX { get; private set; }
		public Axis AxisY { get; private set; }
		public Axis AxisX2 { get; private set; }
		public Axis AxisY2 { get; private set; }
		public Cursor CursorX { get; } = new Cursor();
		public Cursor CursorY { get; } = new Cursor();
	}

	public class ChartAreaCollection : ChartElementCollection<ChartArea>
	{
		protected override void InsertItem(int index, ChartArea item)
		{
			item.Chart = Chart;
			base.InsertItem(index, item);
		}
	}

	public class SeriesCollection : ChartElementCollection<Series>
	{
		protected override void InsertItem(int index, Series item)
		{
			item.Points.Chart = Chart;
			base.InsertItem(index, item);
		}
	}

	public class HitTestResult
	{
		public ChartElementType ChartElementType { get; internal set; }
		public object Object { get; internal set; }
		public Series Series { get; internal set; }
		public ChartArea ChartArea { get; internal set; }
	}

	public class ViewEventArgs : EventArgs
	{
		public ViewEventArgs(Axis axis)
		{
			Axis = axis;
		}

		public Axis Axis { get; private set; }
	}
	#endregion

	/// <summary>
	/// Line chart control with one chart area.
	/// </summary>
	public class Chart : Control, ISupportInitialize
	{
		private int m_DragStart = -1;
		private int m_DragEnd = -1;

		public Chart()
		{
			DoubleBuffered = true;
			BackColor = Color.White;
			ChartAreas = new ChartAreaCollection { Chart = this };
			Series = new SeriesCollection { Chart = this };
			Legends = new ChartElementCollection<Legend> { Chart = this };
		}

		public ChartAreaCollection ChartAreas { get; private set; }
		public SeriesCollection Series { get; private set; }
		/// <summary>
		/// Legends and IsSoftShadows are only stored here. The library's chart draws legends and
		/// soft shadows.
		/// </summary>
		public ChartElementCollection<Legend> Legends { get; private set; }
		public bool IsSoftShadows { get; set; }

		/// <summary>
		/// Raised when the user zoomed the X axis.
		/// </summary>
		public event EventHandler<ViewEventArgs> AxisViewChanged;

		public void BeginInit()
		{
		}

		public void EndInit()
		{
			Invalidate();
		}

		internal Rectangle PlotRectangle
		{
			get { return new Rectangle(55, 32, Math.Max(10, Width - 55 - 45), Math.Max(10, Height - 32 - 48)); }
		}

		private ChartArea Area
		{
			get { return ChartAreas.Count > 0 ? ChartAreas[0] : null; }
		}

		#region Hit test
		public HitTestResult HitTest(int x, int y, bool ignoreTransparent)
		{
			HitTestResult result = new HitTestResult { ChartArea = Area };
			if (Area == null)
				return result;
			Rectangle plot = PlotRectangle;
			if (Area.AxisX2.Enabled == AxisEnabled.True && y < plot.Top && y >= plot.Top - 20)
			{
				foreach (CustomLabel label in Area.AxisX2.CustomLabels)
				{
					if (x >= Area.AxisX2.ValueToPixelPosition(label.FromPosition) && x <= Area.AxisX2.ValueToPixelPosition(label.ToPosition))
					{
						result.ChartElementType = ChartElementType.AxisLabels;
						result.Object = label;
						return result;
					}
				}
			}
			if (!plot.Contains(x, y))
				return result;
			double best = 8;
			foreach (Series series in Series.Where(s => s.Enabled))
			{
				foreach (DataPoint point in series.Points)
				{
					double dx = Area.AxisX.ValueToPixelPosition(point.XValue) - x;
					double dy = Area.AxisY.ValueToPixelPosition(point.YValues[0]) - y;
					double distance = Math.Sqrt(dx * dx + dy * dy);
					if (distance < best)
					{
						best = distance;
						result.ChartElementType = ChartElementType.DataPoint;
						result.Object = point;
						result.Series = series;
					}
				}
			}
			if (result.ChartElementType == ChartElementType.Nothing)
				result.ChartElementType = ChartElementType.PlottingArea;
			return result;
		}
		#endregion

		#region Zoom
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (Area != null && Area.CursorX.IsUserSelectionEnabled && e.Button == MouseButtons.Left && PlotRectangle.Contains(e.Location))
				m_DragStart = m_DragEnd = e.X;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (m_DragStart >= 0)
			{
				m_DragEnd = e.X;
				Invalidate();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (m_DragStart < 0)
				return;
			int start = m_DragStart;
			m_DragStart = -1;
			Invalidate();
			if (Math.Abs(e.X - start) < 5)
				return;
			Axis axis = Area.AxisX;
			double step = Area.CursorX.Interval > 0 ? Area.CursorX.Interval : 1;
			double from = Math.Round(axis.PixelPositionToValue(start) / step) * step;
			double to = Math.Round(axis.PixelPositionToValue(e.X) / step) * step;
			if (from == to)
				return;
			axis.ScaleView.Zoom(from, to);
			AxisViewChanged?.Invoke(this, new ViewEventArgs(axis));
		}
		#endregion

		#region Painting
		/// <summary>
		/// DashDot and DashDotDot come out solid here, while the library draws them with their
		/// dash-dot patterns.
		/// </summary>
		private static Pen LinePen(Color color, ChartDashStyle style, float width = 1)
		{
			Pen pen = new Pen(color, width);
			if (style == ChartDashStyle.Dash)
				pen.DashStyle = DashStyle.Dash;
			else if (style == ChartDashStyle.Dot)
				pen.DashStyle = DashStyle.Dot;
			return pen;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// Only the first chart area is drawn and hit-tested. The library lays out every area
			// in the collection.
			ChartArea area = Area;
			if (area == null)
				return;
			Graphics g = e.Graphics;
			Rectangle plot = PlotRectangle;
			StringFormat center = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
			g.FillRectangle(Brushes.White, ClientRectangle);

			// Y axis: grid and labels
			Axis ay = area.AxisY;
			// Both primary axes are drawn whatever their Enabled value says. In the library,
			// AxisEnabled.False hides an axis.
			double ystep = ay.LabelStep();
			using (Pen grid = new Pen(ay.MajorGrid.LineColor))
			{
				for (double v = Math.Ceiling(ay.Minimum / ystep) * ystep; v <= ay.Maximum + 1e-9; v += ystep)
				{
					float py = (float)ay.ValueToPixelPosition(v);
					if (ay.MajorGrid.Enabled)
						g.DrawLine(grid, plot.Left, py, plot.Right, py);
					g.DrawString(v.ToString("0.##"), Font, Brushes.Black, new RectangleF(0, py - 7, plot.Left - 4, 14), new StringFormat { Alignment = StringAlignment.Far });
				}
			}
			g.DrawString(ay.Title, Font, Brushes.Black, 2, 2);

			// X axis: labels and title
			Axis ax = area.AxisX;
			// No vertical gridlines are drawn, even though AxisX.MajorGrid.Enabled defaults to
			// true. The library draws them.
			double xstep = ax.LabelStep();
			for (double v = Math.Ceiling(ax.ViewMin / xstep) * xstep; v <= ax.ViewMax + 1e-9; v += xstep)
			{
				float px = (float)ax.ValueToPixelPosition(v);
				g.DrawLine(Pens.Gray, px, plot.Bottom, px, plot.Bottom + 4);
				g.DrawString(v.ToString("0.#"), Font, Brushes.Black, new RectangleF(px - 30, plot.Bottom + 4, 60, 14), center);
			}
			g.DrawString(ax.Title, Font, Brushes.Black, new RectangleF(0, plot.Bottom + 18, Width, 30), new StringFormat { Alignment = StringAlignment.Center });

			// secondary axes: custom labels and strip lines
			Region clip = g.Clip;
			if (area.AxisX2.Enabled == AxisEnabled.True)
			{
				g.DrawString(area.AxisX2.Title, Font, Brushes.Black, plot.Left, 2);
				foreach (CustomLabel label in area.AxisX2.CustomLabels)
				{
					float from = (float)area.AxisX2.ValueToPixelPosition(label.FromPosition);
					float to = (float)area.AxisX2.ValueToPixelPosition(label.ToPosition);
					using (Brush brush = new SolidBrush(label.ForeColor))
						g.DrawString(label.Text, Font, brush, new RectangleF(from, plot.Top - 16, Math.Max(1, to - from), 14), center);
				}
				foreach (StripLine line in area.AxisX2.StripLines)
				{
					float px = (float)area.AxisX2.ValueToPixelPosition(line.IntervalOffset);
					using (Pen pen = LinePen(line.BorderColor, line.BorderDashStyle))
						g.DrawLine(pen, px, plot.Top, px, plot.Bottom);
					using (Brush brush = new SolidBrush(line.ForeColor))
						g.DrawString(line.Text, Font, brush, px + 2, plot.Top + 2);
				}
			}
			if (area.AxisY2.Enabled == AxisEnabled.True)
			{
				foreach (CustomLabel label in area.AxisY2.CustomLabels)
				{
					float py = (float)area.AxisY2.ValueToPixelPosition((label.FromPosition + label.ToPosition) / 2);
					using (Brush brush = new SolidBrush(label.ForeColor))
						g.DrawString(label.Text, Font, brush, plot.Right + 3, py - 7);
				}
				foreach (StripLine line in area.AxisY2.StripLines)
				{
					float py = (float)area.AxisY2.ValueToPixelPosition(line.IntervalOffset);
					using (Pen pen = LinePen(line.BorderColor, line.BorderDashStyle))
						g.DrawLine(pen, plot.Left, py, plot.Right, py);
				}
			}

			// series
			g.SetClip(plot);
			g.SmoothingMode = SmoothingMode.AntiAlias;
			// ChartType is ignored, so a Point series also gets connecting lines, whereas the
			// library draws markers only. Square markers are never drawn, unlike in the library.
			foreach (Series series in Series.Where(s => s.Enabled && s.Points.Count > 0))
			{
				PointF[] points = series.Points.Select(p => new PointF((float)ax.ValueToPixelPosition(p.XValue), (float)ay.ValueToPixelPosition(p.YValues[0]))).ToArray();
				using (Pen pen = new Pen(series.Color.IsEmpty ? Color.SteelBlue : series.Color, series.BorderWidth))
				{
					if (points.Length > 1)
						g.DrawLines(pen, points);
					for (int i = 0; i < points.Length; i++)
					{
						if (series.Points[i].MarkerStyle == MarkerStyle.Circle || series.MarkerStyle == MarkerStyle.Circle)
							g.DrawEllipse(pen, points[i].X - 4, points[i].Y - 4, 8, 8);
					}
				}
			}
			g.Clip = clip;
			g.SmoothingMode = SmoothingMode.Default;
			g.DrawRectangle(Pens.Gray, plot);
			if (m_DragStart >= 0)
			{
				using (Brush selection = new SolidBrush(Color.FromArgb(60, Color.SteelBlue)))
					g.FillRectangle(selection, Math.Min(m_DragStart, m_DragEnd), plot.Top, Math.Abs(m_DragEnd - m_DragStart), plot.Height);
			}
		}
		#endregion
	}
}
