/*
 * Builds a processing chain over images written to disk so tests can drive it frame by frame. The
 * constructor writes each bitmap to a fresh temporary folder, points the folder source at it and
 * registers the shared services with one locator. It then resolves the root step's dependencies
 * and each service's own references before initializing the source. Tests read results back
 * through the statistics service, and Dispose removes the folder.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Threading;
using paravili.Services;
using paravili.Steps;
using Sebarf.ProcessChains;
using Sebarf.Services.Impl;

namespace paravili.Tests
{
    /// <summary>
    /// The configuration's services, a folder source and a chain, joined as AlgorithmViewer.Init
    /// joins them, over frames written to a temporary folder.
    /// </summary>
    sealed class Chain : IDisposable
    {
        /// <summary>
        /// A random name under the temp path keeps concurrent chains from sharing files.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        public readonly ImageLocatorService Images = new ImageLocatorService();
        public readonly StatisticValuesLocatorService Statistics = new StatisticValuesLocatorService();
        public readonly ResetHandlerService ResetHandler = new ResetHandlerService();
        public readonly ImageFolderCaptureSource Source = new ImageFolderCaptureSource();
        /// <summary>
        /// The step passed to the constructor, kept so tests can call ProcessItem on it with
        /// Source.
        /// </summary>
        public readonly IProcessStep Root;

        public Chain(IProcessStep root, params Bitmap[] frames)
        {
            Directory.CreateDirectory(Folder);
            for (var i = 0; i < frames.Length; i++)
            {
                // Frames are named by their index in the argument list, so frame0.png holds the
                // first bitmap.
                frames[i].Save(Path.Combine(Folder, "frame" + i + ".png"), ImageFormat.Png);
            }

            Source.Path = Folder;
            var sources = new CaptureSourceLocatorService();
            sources.Sources.Add(Source);

            var locator = new ServiceRegistrationLocatorService();
            // The dispatcher is taken from the thread running the constructor.
            locator.RegisterService(new DispatcherLocatorService(Dispatcher.CurrentDispatcher));
            foreach (var service in new object[] { ResetHandler, Images, Statistics, sources })
            {
                locator.RegisterService(service);
            }

            Root = root;
            // The root is wired first; the loop below then resolves references held by the
            // registered services themselves.
            ServiceDependencySolver.ResolveDependencies(root, locator);
            var handler = new ResolveDependenciesRequestHandler();
            foreach (var service in locator.GetRegisteredServices<object>())
            {
                handler.ProcessRequest(new ResolveDependenciesRequest { ResolveMyReferences = service }, locator);
            }

            // Initialization runs last, after the folder path is set and every service is wired.
            Source.DoInit();
        }

        /// <summary>
        /// Returns a black bitmap with each given rectangle filled white; the caller owns and
        /// disposes it.
        /// </summary>
        public static Bitmap Frame(int width, int height, params Rectangle[] white)
        {
            var frame = new Bitmap(width, height);
            using (var graphics = Graphics.FromImage(frame))
            {
                graphics.Clear(Color.Black);
                foreach (var rectangle in white)
                {
                    graphics.FillRectangle(Brushes.White, rectangle);
                }
            }

            return frame;
        }

        /// <summary>
        /// Scans linearly and returns the value of the first entry with that exact name, or null if
        /// none matches, so casting the result to double throws when the statistic is absent.
        /// </summary>
        public object Statistic(string name)
        {
            foreach (var entry in Statistics.StatisticsValues)
            {
                if (entry.Name == name)
                {
                    return entry.Value;
                }
            }

            return null;
        }

        public void Dispose()
        {
            // Deletes recursively, removing the saved frames along with the folder.
            Directory.Delete(Folder, true);
        }
    }
}
