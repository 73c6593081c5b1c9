/*
 * Runs a chain that feeds images to a movement detector and then a rater. The chain processes an
 * all-black frame and then a frame with two separated white squares, and the test checks the
 * ratings these produce. A reset must clear the statistics and leave no earlier frame for the next
 * comparison.
 */
using System.Collections.Generic;
using System.Drawing;
using paravili.Steps;
using Xunit;

namespace paravili.Tests
{
    public class MovementTests
    {
        [Fact]
        public void TwoMovingSquaresAreRatedAndAResetForgetsThePreviousFrame()
        {
            var root = new NextImageProvider { NextStep = new MovementDetector { NextStep = new MovementCardinalRater() } };
            var squares = Chain.Frame(10, 10, new Rectangle(1, 1, 2, 2), new Rectangle(6, 6, 2, 2));
            using (var chain = new Chain(root, Chain.Frame(10, 10), squares))
            {
                var added = new List<string>();
                // Records names in the order entries are added, so repeats across passes would
                // show up.
                chain.Statistics.StatisticValueEntryAdded += (sender, e) => added.Add(e.Entry.Name);

                chain.Root.ProcessItem(chain.Source);
                chain.Root.ProcessItem(chain.Source);

                // Compared to ten decimal places.
                Assert.Equal(0.08, (double)chain.Statistic("Movement@ActivityRating"), 10);
                Assert.Equal(0.49, (double)chain.Statistic("Movement@ClusterAreaCoverageRatio"), 10);
                Assert.Equal(0.2, (double)chain.Statistic("MovementCardinal@Rating"), 10);
                // Each name appears once although two items were processed.
                Assert.Equal(new[] { "Movement@ActivityRating", "Movement@ClusterAreaCoverageRatio", "MovementCardinal@Rating" }, added);

                chain.ResetHandler.DoReset();
                Assert.Empty(chain.Statistics.StatisticsValues);

                // With no earlier frame after the reset, both ratings are expected to be zero.
                chain.Root.ProcessItem(chain.Source);
                Assert.Equal(0.0, (double)chain.Statistic("Movement@ActivityRating"));
                Assert.Equal(0.0, (double)chain.Statistic("MovementCardinal@Rating"));
            }
        }
    }
}
