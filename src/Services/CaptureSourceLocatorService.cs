/*
 * Keeps the capture sources that the configuration puts into Sources and returns that same list
 * from GetAvailableSources without filtering it, so a source whose IsAvailable is false is still
 * offered.
 */
using System.Collections.Generic;
using Sebarf.Utils.Interfaces;

namespace paravili.Services
{
    /// <summary>
    /// Holds the capture sources that the configuration lists.
    /// </summary>
    public class CaptureSourceLocatorService : ICaptureSourceLocatorService
    {
        #region Fields

        readonly List<ICaptureSource> m_sources = new List<ICaptureSource>();

        #endregion Fields

        #region Properties

        /// <summary>
        /// With no setter, callers can only fill this list in place, never replace it.
        /// </summary>
        [ConfigurableValue]
        public List<ICaptureSource> Sources
        {
            get { return m_sources; }
        }

        #endregion Properties

        #region Public methods

        public IEnumerable<ICaptureSource> GetAvailableSources()
        {
            return m_sources;
        }

        #endregion Public methods
    }
}
