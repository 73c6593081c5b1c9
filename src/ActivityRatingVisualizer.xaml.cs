/*
 * Positions the m_visualizer element inside this control by setting its top margin from a weighted
 * mean of three statistic entries, and keeps it hidden until all three are known. Init hooks two
 * services: the statistics locator announces new entries, and the reset service hides the element
 * again. Each matching entry is stored in a field and subscribed to. Any change on any of the
 * three recomputes the margin once all are present.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using paravili.Services;
using Sebarf.Core.Interfaces;

namespace paravili.Ui
{
    /// <summary>
    /// Interaction logic for ActivityRatingVisualizer.xaml
    /// </summary>
    public partial class ActivityRatingVisualizer : UserControl
    {
        #region Fields

        /// <summary>
        /// Set when the matching entry is announced; each of these fields stays null until then,
        /// which keeps OnValueChanged from drawing.
        /// </summary>
        StatisticValueEntry m_cardinalRating;
        StatisticValueEntry m_coverageRatio;
        double m_maxRating;
        StatisticValueEntry m_rating;

        #endregion Fields

        #region Constructor

        public ActivityRatingVisualizer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must run after construction so m_visualizer exists; the control learns about entries
        /// only through the event subscribed here.
        /// </summary>
        public void Init(IServiceLocatorService serviceLocator)
        {
            m_visualizer.Visibility = Visibility.Collapsed;
            serviceLocator.GetRegisteredService<IStatisticValuesLocatorService>().StatisticValueEntryAdded += new EventHandler<StatisticValuesLocatorServiceEventArgs>(StatService_StatisticValueEntryAdded);
            serviceLocator.GetRegisteredService<IResetHandlerService>().Reset += OnReset;
        }

        #endregion Constructor

        #region Event handler

        /// <summary>
        /// Only hides the element; the stored entries stay, so the next value change shows it
        /// again.
        /// </summary>
        void OnReset(object sender, EventArgs e)
        {
            m_visualizer.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// If an entry with the same name is announced again, the field is replaced and a handler
        /// is added to the new entry, while the earlier entry keeps its own handler.
        /// </summary>
        void StatService_StatisticValueEntryAdded(object sender, StatisticValuesLocatorServiceEventArgs e)
        {
            if (e.Entry.Name == "Movement@ActivityRating")
            {
                m_rating = e.Entry;
                m_rating.PropertyChanged += new PropertyChangedEventHandler(OnValueChanged);
            }

            if (e.Entry.Name == "Movement@ClusterAreaCoverageRatio")
            {
                m_coverageRatio = e.Entry;
                m_coverageRatio.PropertyChanged += new PropertyChangedEventHandler(OnValueChanged);
            }

            if(e.Entry.Name == "MovementCardinal@Rating")
            {
                m_cardinalRating = e.Entry;
                m_cardinalRating.PropertyChanged += new PropertyChangedEventHandler(OnValueChanged);
            }
        }

        /// <summary>
        /// Ignores which property changed, so any notification redraws. The unboxing casts throw
        /// unless each Value holds a double.
        /// </summary>
        void OnValueChanged(object sender, PropertyChangedEventArgs e)
        {
            if (m_rating != null && m_coverageRatio != null && m_cardinalRating != null)
            {
                m_visualizer.Visibility = Visibility.Visible;

                double locRating = (double)m_rating.Value;
                double cardRating = (double)m_cardinalRating.Value;
                double ratio = (double)m_coverageRatio.Value;
                
                // Both ratings weigh twice and the ratio once. Example: 0.5, 0.5 and 1.0 give
                // (0.5+0.5+0.5+0.5+1.0)/5 = 0.6, so the top margin is 0.4 × ActualHeight; a mean
                // of 1 or more gives a margin of 0.
                double mean = (locRating + locRating + cardRating + cardRating + ratio) / 5;
                m_visualizer.Margin = new Thickness(2,
                    Math.Max(0.0, 1.0 - Math.Min(1, mean)) * ActualHeight, 2, 2);
            }
        }

        #endregion Event handler
    }
}
