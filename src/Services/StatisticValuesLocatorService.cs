using System;
using System.Collections.ObjectModel;
using System.Linq;
using Sebarf.Services.Impl;

namespace paravili.Services
{
    /// <summary>
    /// Keeps one entry a statistic name on the window's thread; a reset clears them.
    /// </summary>
    public class StatisticValuesLocatorService : IStatisticValuesLocatorService
    {
        #region Fields

        readonly ObservableCollection<StatisticValueEntry> m_statisticsValues = new ObservableCollection<StatisticValueEntry>();
        DispatcherLocatorService m_dispatcherLocator;
        IResetHandlerService m_resetHandler;

        #endregion Fields

        #region Properties

        public ObservableCollection<StatisticValueEntry> StatisticsValues
        {
            get { return m_statisticsValues; }
        }

        public DispatcherLocatorService DispatcherLocator
        {
            get { return m_dispatcherLocator; }
            set { m_dispatcherLocator = value; }
        }

        public IResetHandlerService ResetHandler
        {
            get { return m_resetHandler; }
            set
            {
                m_resetHandler = value;
                m_resetHandler.Reset += (sender, e) => m_statisticsValues.Clear();
            }
        }

        #endregion Properties

        public event EventHandler<StatisticValuesLocatorServiceEventArgs> StatisticValueEntryAdded;

        #region Public methods

        /// <summary>
        /// A new name adds its entry and raises StatisticValueEntryAdded before the value is set,
        /// so that a subscriber sees the first value change.
        /// </summary>
        public void SetValue(string name, object value)
        {
            m_dispatcherLocator.Invoke(() =>
            {
                var entry = m_statisticsValues.FirstOrDefault(e => e.Name == name);
                if (entry == null)
                {
                    entry = new StatisticValueEntry { Name = name };
                    m_statisticsValues.Add(entry);
                    StatisticValueEntryAdded?.Invoke(this, new StatisticValuesLocatorServiceEventArgs(entry));
                }

                entry.Value = value;
            });
        }

        #endregion Public methods
    }
}
