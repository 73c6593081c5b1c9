/*
 * Runs a capture chain over a temporary folder of generated frames and checks the published
 * images, the source's availability and the effect of a reset. Each test builds its chain in a
 * using block so the chain is disposed when the test ends.
 */
using System.IO;
using paravili.Steps;
using Xunit;

namespace paravili.Tests
{
    public class CaptureTests
    {
        [Fact]
        public void ChainPublishesTheFolderFramesInNameOrderAndWrapsAround()
        {
            using (var chain = new Chain(new NextImageProvider(), Chain.Frame(1, 1), Chain.Frame(2, 2), Chain.Frame(3, 3)))
            {
                // The expected widths follow the frames in the order given, and the fourth call
                // checks the wrap back to the first frame.
                foreach (var width in new[] { 1, 2, 3, 1 })
                {
                    chain.Root.ProcessItem(chain.Source);
                    // Exactly one entry is expected because every frame is published under the
                    // same name, Source, which replaces that entry's image.
                    var entry = Assert.Single(chain.Images.Images);
                    using (var bitmap = entry.Image.Bitmap)
                    {
                        Assert.Equal(width, bitmap.Width);
                    }
                }
            }
        }

        [Fact]
        public void FolderSourceIsAvailableOnlyWithAnImage()
        {
            using (var chain = new Chain(new NextImageProvider(), Chain.Frame(1, 1)))
            {
                Assert.True(chain.Source.IsAvailable);
                // Removing the only image and adding a file with an unlisted extension leaves the
                // folder non-empty yet unavailable.
                File.Delete(Path.Combine(chain.Folder, "frame0.png"));
                File.WriteAllText(Path.Combine(chain.Folder, "notes.txt"), "no image");
                Assert.False(chain.Source.IsAvailable);
                // The path becomes absolute, and a folder that does not exist reports unavailable
                // instead of throwing.
                chain.Source.Path = Path.Combine(chain.Folder, "missing");
                Assert.False(chain.Source.IsAvailable);
            }
        }

        [Fact]
        public void ResetEmptiesImagesAndStatistics()
        {
            // MovementDetector publishes its statistics even on the first frame, where both are 0,
            // so both collections are non-empty before the reset.
            using (var chain = new Chain(new NextImageProvider { NextStep = new MovementDetector() }, Chain.Frame(2, 2)))
            {
                chain.Root.ProcessItem(chain.Source);
                Assert.NotEmpty(chain.Images.Images);
                Assert.NotEmpty(chain.Statistics.StatisticsValues);

                chain.ResetHandler.DoReset();

                Assert.Empty(chain.Images.Images);
                Assert.Empty(chain.Statistics.StatisticsValues);
            }
        }
    }
}
