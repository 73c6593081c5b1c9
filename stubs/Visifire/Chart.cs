// Stand-in for the Visifire chart control, which no registry serves: it holds its series and
// points and draws nothing.
using System.Collections.Generic;
using System.Windows.Controls;

namespace Visifire.Charts
{
    public enum LineStyles
    {
        Solid
    }

    public enum RenderAs
    {
        Line
    }

    public class Chart : Control
    {
        #region Fields

        private readonly List<DataSeries> m_series = new List<DataSeries>();

        #endregion Fields

        #region Properties

        public List<DataSeries> Series
        {
            get { return m_series; }
        }

        #endregion Properties
    }

    public class DataSeries
    {
        #region Fields

        private readonly List<DataPoint> m_dataPoints = new List<DataPoint>();

        #endregion Fields

        #region Properties

        public string LabelText { get; set; }

        public LineStyles LabelLineStyle { get; set; }

        public LineStyles LineStyle { get; set; }

        public double LineThickness { get; set; }

        public RenderAs RenderAs { get; set; }

        public string LegendText { get; set; }

        public List<DataPoint> DataPoints
        {
            get { return m_dataPoints; }
        }

        #endregion Properties
    }

    public class DataPoint
    {
        #region Properties

        public double XValue { get; set; }

        public double YValue { get; set; }

        #endregion Properties
    }
}
