/*
 * A named image slot for binding. Only Image raises PropertyChanged, so a view refreshes when the
 * picture is replaced but not when Name changes, which the locator sets only at creation.
 */
using System.ComponentModel;
using Emgu.CV;

namespace paravili.Services
{
    /// <summary>
    /// One named result image; its picture is replaced each frame.
    /// </summary>
    public class ImageEntry : INotifyPropertyChanged
    {
        #region Fields

        string m_name;
        IImage m_image;

        #endregion Fields

        #region Properties

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public IImage Image
        {
            get { return m_image; }
            set
            {
                m_image = value;
                // The event passes "Image" as a literal string, so renaming the property without
                // changing this string stops bound views from updating.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Image"));
            }
        }

        #endregion Properties

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
