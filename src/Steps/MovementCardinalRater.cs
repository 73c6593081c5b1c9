/*
 * Reads a movement mask, counts its clusters of moving pixels, publishes the count as a rating
 * between 0 and 1, then hands the unchanged item on. A pixel moves when its red channel is above
 * 127. Clusters grow by a flood fill that uses an explicit stack over the four side neighbours, so
 * pixels touching only diagonally start separate clusters. StatisticValuesLocator must be set
 * before the first item arrives.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Emgu.CV;
using paravili.Services;
using Sebarf.ProcessChains;
using Sebarf.Utils.Interfaces;

namespace paravili.Steps
{
    /// <summary>
    /// Counts the clusters of moving pixels in a movement mask, joined through their four
    /// neighbours, rates their number and hands the mask on.
    /// </summary>
    public class MovementCardinalRater : ProcessStep
    {
        #region Fields

        /// <summary>
        /// With 10, three clusters rate 0.3 and twelve are clipped to 1.
        /// </summary>
        int m_maxClusters = 10;
        IStatisticValuesLocatorService m_statisticValuesLocator;

        #endregion Fields

        #region Properties

        /// <summary>
        /// The number of clusters that rates 1.
        /// </summary>
        [ConfigurableValue]
        public int MaxClusters
        {
            get { return m_maxClusters; }
            set { m_maxClusters = value; }
        }

        public IStatisticValuesLocatorService StatisticValuesLocator
        {
            get { return m_statisticValuesLocator; }
            set { m_statisticValuesLocator = value; }
        }

        #endregion Properties

        #region Public methods

        public override void ProcessItem(object item)
        {
            var clusters = 0;
            // The bitmap is disposed at the end of the block, before the item is handed on.
            using (var mask = ((IImage)item).Bitmap)
            {
                // Marks pixels already assigned to a cluster, so each pixel is counted and pushed
                // at most once.
                var seen = new bool[mask.Width, mask.Height];
                for (var x = 0; x < mask.Width; x++)
                {
                    for (var y = 0; y < mask.Height; y++)
                    {
                        if (seen[x, y] || !IsMoving(mask, x, y))
                        {
                            continue;
                        }

                        clusters++;
                        // Marked when pushed rather than when popped, so a pixel reachable from
                        // two neighbours enters the stack only once.
                        seen[x, y] = true;
                        var open = new Stack<Point>();
                        open.Push(new Point(x, y));
                        while (open.Count > 0)
                        {
                            var pixel = open.Pop();
                            foreach (var next in new[] { new Point(pixel.X - 1, pixel.Y), new Point(pixel.X + 1, pixel.Y), new Point(pixel.X, pixel.Y - 1), new Point(pixel.X, pixel.Y + 1) })
                            {
                                // The bounds are checked before seen is indexed or the pixel is
                                // read.
                                if (next.X >= 0 && next.Y >= 0 && next.X < mask.Width && next.Y < mask.Height && !seen[next.X, next.Y] && IsMoving(mask, next.X, next.Y))
                                {
                                    seen[next.X, next.Y] = true;
                                    open.Push(next);
                                }
                            }
                        }
                    }
                }
            }

            // Double division keeps the fraction: 4 clusters with MaxClusters 10 give 0.4. With
            // MaxClusters 0, any cluster gives infinity, which Min turns into 1, while no clusters
            // give 0/0, which is NaN.
            m_statisticValuesLocator.SetValue("MovementCardinal@Rating", Math.Min(1, (double)clusters / m_maxClusters));
            if (NextStep != null)
            {
                NextStep.ProcessItem(item);
            }
        }

        #endregion Public methods

        #region Private methods

        static bool IsMoving(Bitmap mask, int x, int y)
        {
            // MovementDetector writes only white or black, so checking the red channel alone
            // against the midpoint separates them.
            return mask.GetPixel(x, y).R > 127;
        }

        #endregion Private methods
    }
}
