/*
 * Builds a movement mask by comparing each pixel's grey value with the value kept from the
 * previous frame. Publishes the share of moving pixels and the share of the frame covered by the
 * bounding box of all moving pixels, publishes the mask as the "Movement" image, and hands that
 * mask image to the next step. The kept grey values persist between calls and are dropped by a
 * reset, so the first frame after a reset or a size change shows no movement.
 * StatisticValuesLocator and ImageLocator must be set before the first frame.
 */
using System;
using System.Drawing;
using Emgu.CV;
using Emgu.CV.Structure;
using paravili.Services;
using Sebarf.ProcessChains;
using Sebarf.Utils.Interfaces;

namespace paravili.Steps
{
    /// <summary>
    /// Compares each frame's grey values with the previous frame's: publishes how much of the frame
    /// moves and how much of it the moving area covers, and hands the movement mask on.
    /// </summary>
    public class MovementDetector : ProcessStep
    {
        #region Fields

        /// <summary>
        /// Compared with a strict greater-than on a 0 to 255 grey scale, so a change of exactly 30
        /// does not count as movement.
        /// </summary>
        int m_threshold = 30;
        /// <summary>
        /// Grey values of the last frame, indexed [x, y]; null before the first frame and after a
        /// reset.
        /// </summary>
        int[,] m_previous;
        IStatisticValuesLocatorService m_statisticValuesLocator;
        IImageLocatorService m_imageLocator;
        IResetHandlerService m_resetHandler;

        #endregion Fields

        #region Properties

        /// <summary>
        /// A pixel moves when its grey differs from the previous frame's by more than this.
        /// </summary>
        [ConfigurableValue]
        public int Threshold
        {
            get { return m_threshold; }
            set { m_threshold = value; }
        }

        public IStatisticValuesLocatorService StatisticValuesLocator
        {
            get { return m_statisticValuesLocator; }
            set { m_statisticValuesLocator = value; }
        }

        public IImageLocatorService ImageLocator
        {
            get { return m_imageLocator; }
            set { m_imageLocator = value; }
        }

        public IResetHandlerService ResetHandler
        {
            get { return m_resetHandler; }
            set
            {
                m_resetHandler = value;
                // Dropping the previous frame makes the next one a fresh start, so a newly chosen
                // source's frames are not compared with the old source's.
                m_resetHandler.Reset += (sender, e) => m_previous = null;
            }
        }

        #endregion Properties

        #region Public methods

        public override void ProcessItem(object item)
        {
            using (var frame = ((IImage)item).Bitmap)
            using (var mask = new Bitmap(frame.Width, frame.Height))
            {
                var grey = new int[frame.Width, frame.Height];
                // A previous frame of a different size is ignored rather than indexed out of
                // range.
                var hasPrevious = m_previous != null && m_previous.GetLength(0) == frame.Width && m_previous.GetLength(1) == frame.Height;
                // left and top start beyond the frame and right and bottom before it, so the first
                // moving pixel sets all four.
                int moving = 0, left = frame.Width, top = frame.Height, right = -1, bottom = -1;

                for (var x = 0; x < frame.Width; x++)
                {
                    for (var y = 0; y < frame.Height; y++)
                    {
                        var color = frame.GetPixel(x, y);
                        // Plain mean of the three channels, truncated: (200, 100, 0) gives 100.
                        grey[x, y] = (color.R + color.G + color.B) / 3;
                        // Without a previous frame no pixel moves, so the mask is all black and
                        // both ratios are 0.
                        var moves = hasPrevious && Math.Abs(grey[x, y] - m_previous[x, y]) > m_threshold;
                        mask.SetPixel(x, y, moves ? Color.White : Color.Black);
                        if (moves)
                        {
                            moving++;
                            left = Math.Min(left, x);
                            top = Math.Min(top, y);
                            right = Math.Max(right, x);
                            bottom = Math.Max(bottom, y);
                        }
                    }
                }

                // Stored only after the loop, so every comparison in this frame used the previous
                // frame's values.
                m_previous = grey;
                // A double, so both ratios divide in floating point: 50 moving pixels in a 10 by
                // 10 frame give 0.5.
                double area = frame.Width * frame.Height;
                // The bounds are inclusive: moving pixels only at (2, 3) and (5, 4) give a 4 by 2
                // box of 8 pixels. With no movement, the product of the start values would equal
                // the whole frame, so 0 is used instead.
                var coveredArea = moving == 0 ? 0 : (right - left + 1) * (bottom - top + 1);
                m_statisticValuesLocator.SetValue("Movement@ActivityRating", moving / area);
                m_statisticValuesLocator.SetValue("Movement@ClusterAreaCoverageRatio", coveredArea / area);

                // The same mask image is both published and handed on, so the next step works on
                // what the view shows.
                var maskImage = new Image<Bgr, byte>(mask);
                m_imageLocator.SetImage("Movement", maskImage);
                if (NextStep != null)
                {
                    NextStep.ProcessItem(maskImage);
                }
            }
        }

        #endregion Public methods
    }
}
