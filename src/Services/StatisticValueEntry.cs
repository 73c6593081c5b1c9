/*
 * A named statistic slot for binding and charting. Every Value assignment raises PropertyChanged
 * with "Value", even when the new value equals the old, so every published sample reaches
 * listeners. Name raises nothing.
 */
using System.ComponentModel;

namespace paravili.Services
{
    /// <summary>
    /// One named statistic with its live value.
    /// </summary>
    public class StatisticValueEntry : INotifyPropertyChanged
    {
        #region Fields

        string m_name;
        object m_value;

        #endregion Fields

        #region Properties

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public object Value
        {
            get { return m_value; }
            set
            {
                m_value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
            }
        }

        #endregion Properties

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
