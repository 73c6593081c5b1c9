using Emgu.CV;
using Emgu.CV.Structure;

namespace paravili.Services
{
    /// <summary>
    /// A source of frames that the chain runs over.
    /// </summary>
    public interface ICaptureSource
    {
        bool IsAvailable { get; }

        Image<Bgr, byte> GetNextImage();
    }

    /// <summary>
    /// A source that is made ready when picked and released when left.
    /// </summary>
    public interface IDisposableCaptureSource : ICaptureSource
    {
        void DoInit();

        void DoCleanUp();
    }
}
