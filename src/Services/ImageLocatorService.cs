/*
 * Keeps one ImageEntry per name for the view to bind to, updating the collection through the
 * dispatcher so that steps running on other threads can publish images. The first SetImage call
 * for a name adds an entry. Later calls replace that entry's Image, which raises PropertyChanged.
 * DispatcherLocator must be set before SetImage is called, and assigning ResetHandler hooks up the
 * clearing.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Emgu.CV;
using Sebarf.Services.Impl;

namespace paravili.Services
{
    /// <summary>
    /// Keeps one entry an image name on the window's thread; a reset clears them.
    /// </summary>
    public class ImageLocatorService : IImageLocatorService
    {
        #region Fields

        readonly ObservableCollection<ImageEntry> m_images = new ObservableCollection<ImageEntry>();
        DispatcherLocatorService m_dispatcherLocator;
        IResetHandlerService m_resetHandler;

        #endregion Fields

        #region Properties

        public ObservableCollection<ImageEntry> Images
        {
            get { return m_images; }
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
                // The handler is attached only when this property is set, so a reset raised before
                // that leaves the images in place.
                m_resetHandler.Reset += (sender, e) => m_images.Clear();
            }
        }

        #endregion Properties

        #region Public methods

        public void SetImage(string name, IImage image)
        {
            m_dispatcherLocator.Invoke(() =>
            {
                // Names match exactly and case-sensitively. The lookup and the add run together
                // inside one dispatcher action, so a name is looked up and added in a single step.
                var entry = m_images.FirstOrDefault(e => e.Name == name);
                if (entry == null)
                {
                    m_images.Add(new ImageEntry { Name = name, Image = image });
                }
                else
                {
                    entry.Image = image;
                }
            });
        }

        #endregion Public methods
    }
}
