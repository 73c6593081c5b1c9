// Stand-in for the Emgu CV library, which no registry serves: only the members that the viewer calls.
using System.Drawing;

namespace Emgu.CV
{
    /// <summary>
    /// An image that hands out its pixels as a bitmap.
    /// </summary>
    public interface IImage
    {
        Bitmap Bitmap { get; }
    }

    /// <summary>
    /// An image held as a bitmap of its own.
    /// </summary>
    public class Image<TColor, TDepth> : IImage
    {
        #region Fields

        private readonly Bitmap m_bitmap;

        #endregion Fields

        #region Constructor

        public Image(Bitmap bitmap)
        {
            m_bitmap = new Bitmap(bitmap);
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// A new copy on each call: the caller disposes it.
        /// </summary>
        public Bitmap Bitmap
        {
            get
            {
                lock (m_bitmap)
                {
                    return new Bitmap(m_bitmap);
                }
            }
        }

        #endregion Properties
    }
}

namespace Emgu.CV.Structure
{
    public struct Bgr
    {
    }

    public struct Lab
    {
    }
}
