/*
 * Places a marker on a canvas, with its horizontal position following an activity rating and its
 * height following a coverage ratio. Init subscribes to the statistics locator for the two entries
 * and to the reset service, which hides the marker. Both entries must be known before any change
 * moves and shows the marker.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using paravili.Services;
using Sebarf.Core.Interfaces;
using Sebarf.Diagnostics.Interfaces;

namespace paravili.Ui
{
    /// <summary>
    /// Interaction logic for ActivityRatingVisulizerField.xaml
    /// </summary>
    public partial class ActivityRatingVisulizerField : UserControl
    {
        #region Fields

        /// <summary>
        /// Both stay null until announced; an entry whose name repeats replaces the field and gains
        /// another handler.
        /// </summary>
        StatisticValueEntry m_coverageRatio;
        StatisticValueEntry m_rating;

        #endregion Fields

        #region Constructor

        public ActivityRatingVisulizerField()
        {
            InitializeComponent();
            // Hidden from the start, so nothing shows until both values exist.
            marker.Visibility = Visibility.Collapsed;
        }

        public void Init(IServiceLocatorService serviceLocator)
        {
            serviceLocator.GetRegisteredService<IStatisticValuesLocatorService>().StatisticValueEntryAdded += new EventHandler<StatisticValuesLocatorServiceEventArgs>(StatService_StatisticValueEntryAdded);            
            serviceLocator.GetRegisteredService<IResetHandlerService>().Reset += OnReset;
        }

        #endregion Constructor

        #region Event handler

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
        }

        /// <summary>
        /// Only hides the marker; the stored entries make it reappear on the next value change.
        /// </summary>
        void OnReset(object sender, EventArgs e)
        {
            marker.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Redraws on any property change; the casts throw unless each Value is a boxed double.
        /// </summary>
        void OnValueChanged(object sender, PropertyChangedEventArgs e)
        {
            if (m_rating != null && m_coverageRatio != null)
            {
                marker.Visibility = Visibility.Visible;

                double rating = (double)m_rating.Value;
                double ratio = (double)m_coverageRatio.Value;
                
                // Left and top scale by the control size. For example, width 200, height 100,
                // rating 0.25 and ratio 0.8 give left 50 and top 100 − 80 = 20, so a larger ratio
                // sits higher.
                double left = ActualWidth * rating;
                marker.SetValue(Canvas.LeftProperty, left);

                try
                {
                    double top = ActualHeight - ActualHeight * ratio;
                    // An infinite ratio would give an infinite top, so it is pinned to the canvas
                    // top instead.
                    if (double.IsNegativeInfinity(top) || double.IsPositiveInfinity(top))
                    {
                        top = 0;
                    }
                    marker.SetValue(Canvas.TopProperty, top);
                }
                catch(Exception ex)
                {
                    // The bare throw rethrows with the original stack trace after the message is
                    // logged.
                    Logger.WriteDebug(ex.Message);
                    throw;
                }
                                               
            }
        }

        #endregion Event handler
    }
}
