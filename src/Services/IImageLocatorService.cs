using System.Collections.ObjectModel;
using Emgu.CV;

namespace paravili.Services
{
    /// <summary>
    /// Holds the images that the steps publish, one entry a name.
    /// </summary>
    public interface IImageLocatorService
    {
        ObservableCollection<ImageEntry> Images { get; }

        void SetImage(string name, IImage image);
    }
}
