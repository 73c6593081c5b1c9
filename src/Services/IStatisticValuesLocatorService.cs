/*
 * Declares the store of named statistics, the event that announces a newly added entry, and the
 * argument type that carries that entry to subscribers.
 */
using System;
using System.Collections.ObjectModel;

namespace paravili.Services
{
    /// <summary>
    /// Holds the statistics that the steps publish, one entry a name.
    /// </summary>
    public interface IStatisticValuesLocatorService
    {
        ObservableCollection<StatisticValueEntry> StatisticsValues { get; }

        /// <summary>
        /// In the shown implementation it is raised once per name, when the entry is first created;
        /// later values for that name only change the entry.
        /// </summary>
        event EventHandler<StatisticValuesLocatorServiceEventArgs> StatisticValueEntryAdded;

        void SetValue(string name, object value);
    }

    public class StatisticValuesLocatorServiceEventArgs : EventArgs
    {
        public StatisticValuesLocatorServiceEventArgs(StatisticValueEntry entry)
        {
            Entry = entry;
        }

        public StatisticValueEntry Entry { get; private set; }
    }
}
