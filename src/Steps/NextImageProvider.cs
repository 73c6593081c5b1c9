using paravili.Services;
using Sebarf.ProcessChains;

namespace paravili.Steps
{
    /// <summary>
    /// The chain's root: its item is the capture source, whose next image it publishes and hands on.
    /// </summary>
    public class NextImageProvider : ProcessStep
    {
        #region Fields

        IImageLocatorService m_imageLocator;

        #endregion Fields

        #region Properties

        public IImageLocatorService ImageLocator
        {
            get { return m_imageLocator; }
            set { m_imageLocator = value; }
        }

        #endregion Properties

        #region Public methods

        public override void ProcessItem(object item)
        {
            var image = ((ICaptureSource)item).GetNextImage();
            m_imageLocator.SetImage("Source", image);
            if (NextStep != null)
            {
                NextStep.ProcessItem(image);
            }
        }

        #endregion Public methods
    }
}
