// SKELETON (to be replaced): chart replacement.
using System.Collections;
using System.Collections.Generic;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class Chart : Control
    {
        public SeriesCollection Series = new SeriesCollection();
    }

    public class SeriesCollection : List<Series>
    {
        public Series this[string sName] { get { return Find(s => s.Name == sName); } }
    }

    public class Series
    {
        public string Name = "";
        public DataPointCollection Points = new DataPointCollection();
    }

    public class DataPointCollection
    {
        public void DataBindXY(IEnumerable xValues, params IEnumerable[] yValues) { }
    }
}
