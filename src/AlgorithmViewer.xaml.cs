/*
 * Loads a processing configuration into a service locator, shows its steps, images and statistics,
 * and runs its process chain on a background worker thread against a capture source the user
 * picks. Init registers a few services by hand, lets the profile loader add the rest, resolves
 * dependencies and starts the worker. The worker pushes frames through the root step and, once per
 * wall-clock second, writes the frame count and the selected statistic values into fixed-size
 * chart series via Dispatcher.Invoke. Changing the source, saving or loading stops the worker with
 * abort and join, resets services and cleans up the old source before a new worker starts. Saving
 * writes the configuration's services and the step chain as XAML by reflecting over
 * ConfigurableValue properties, then reloads that file.
 */
namespace paravili.Ui
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    using Emgu.CV.Structure;

    using Microsoft.Win32;

    using paravili.Services;
    using paravili.Steps;

    using Sebarf.Diagnostics.Interfaces;
    using Sebarf.ProcessChains;
    using Sebarf.Profiles;
    using Sebarf.Profiles.WPF;
    using Sebarf.Services.Impl;
    using Sebarf.Utils.Interfaces;

    using Utils;

    using Visifire.Charts;

    public partial class AlgorithmViewer : Window
    {
        /// <summary>
        /// Number of points in every chart series; the write index wraps modulo this value, so each
        /// chart holds the latest 30 one-second samples as a ring, not a scrolling window.
        /// </summary>
        private const int StorageSize = 30;

        /// <summary>
        /// Working directory captured before Init changes it; Init restores it after loading, and
        /// saving looks for Template.xaml here.
        /// </summary>
        private readonly string m_rootPath;

        /// <summary>
        /// Statistic entries feeding m_series; index i here pairs with index i there, so the two
        /// arrays are always replaced together.
        /// </summary>
        private StatisticValueEntry[] m_entries = new StatisticValueEntry[0];

        /// <summary>
        /// Frames processed so far in the current wall-clock second.
        /// </summary>
        private int m_counter;

        private DataSeries m_framerateDataSeries;

        /// <summary>
        /// Count of stored seconds; taken modulo StorageSize it gives the chart slot to overwrite.
        /// </summary>
        private int m_indexCounter;

        /// <summary>
        /// Cleared only in OnClosing; the worker loop checks it on each pass.
        /// </summary>
        private bool m_isRunning = true;

        /// <summary>
        /// Set on every worker pass while the auto-mode box is unchecked, and by Button_Click; the
        /// worker clears it before each frame, so with the box checked each click yields one frame.
        /// </summary>
        private bool m_nextImage = true;

        private string m_profileId;

        /// <summary>
        /// Root of the chain; Init rejects a first chain that is not a NextImageProvider.
        /// </summary>
        private NextImageProvider m_rootStep;

        /// <summary>
        /// Second-of-minute (0 to 59) at which the last sample was stored, compared with
        /// DateTime.Now.Second to detect a new second.
        /// </summary>
        private int m_secondCounter;

        /// <summary>
        /// Holds both hand-registered and profile-loaded services; each Init replaces it.
        /// </summary>
        private ServiceRegistrationLocatorService m_serviceLocator;

        /// <summary>
        /// Holds the services registered by the loaded configuration
        /// </summary>
        private List<object> m_servicesByConfiguration = new List<object>();

        /// <summary>
        /// One chart series per selected numeric statistic, parallel to m_entries.
        /// </summary>
        private DataSeries[] m_series = new DataSeries[0];

        /// <summary>
        /// Current capture source; while null the worker idles and processes nothing.
        /// </summary>
        private ICaptureSource m_source;

        /// <summary>
        /// Background thread running the chain; a new one is created each time the old one is
        /// stopped.
        /// </summary>
        private Thread m_workerThread;

        public AlgorithmViewer(string configurationFile, string profileId)
        {
            this.InitializeComponent();
            // Captured before Init, which switches the current directory to the configuration's
            // folder.
            this.m_rootPath = Directory.GetCurrentDirectory();
            this.Init(profileId, configurationFile);
        }

        private void Init(string profileId, string configurationFile)
        {
            var algorithmFileInfo = new FileInfo(configurationFile);
            // Only the file name is kept because the current directory is switched to the file's
            // folder next, and the loader is handed the name relative to it.
            configurationFile = algorithmFileInfo.Name;

            Check.AssertException(algorithmFileInfo.Exists, "config file must exist");

            // Relative paths inside the profile are resolved from the configuration's folder while
            // it loads; the original directory is restored right after loading.
            Directory.SetCurrentDirectory(algorithmFileInfo.Directory.FullName);

            this.m_profileId = profileId;

            this.m_serviceLocator = new ServiceRegistrationLocatorService();
            this.m_serviceLocator.RegisterService(new RootPathProviderService(this.m_rootPath));
            this.m_serviceLocator.RegisterService(new ObjectHierarchyFlattenerService());
            this.m_serviceLocator.RegisterService(new ProcessChainManagerService());
            this.m_serviceLocator.RegisterService(new DispatcherLocatorService(Dispatcher));

            // Snapshot of the hand-registered services taken before loading, so the filter below
            // leaves only what the profile added; those are the services saving writes back.
            // ToList keeps the snapshot from changing as the loader registers more.
            IEnumerable<object> manualServices = this.m_serviceLocator.GetAllRegisteredServices<object>().ToList();

            var loader = new WpfProfileLoadRequestHandler();
            loader.ProcessRequest(new WpfBasedProfileLoadRequest(profileId, configurationFile), this.m_serviceLocator);

            this.m_servicesByConfiguration = this.m_serviceLocator.GetAllRegisteredServices<object>().Where(c => !manualServices.Contains(c)).ToList();

            Directory.SetCurrentDirectory(this.m_rootPath);

            // Only the first process chain is used.
            var rootStep = this.m_serviceLocator.GetRegisteredService<ProcessChainManagerService>().GetProcessChains()[0];

            this.ProcessSteps.ItemsSource = new ProcessStepFlattener(rootStep).Steps;

         
            this.m_rootStep = rootStep as NextImageProvider;
            // The as-cast gives null for any other step type, which this check turns into an
            // exception.
            Check.ArgumentNotNull(this.m_rootStep, "RootStep is not a NextImageProvider ");

            this.ImagesResults.ItemsSource = this.m_serviceLocator.GetRegisteredService<IImageLocatorService>().Images;

            // Steps in the chain get their services injected first, then every registered service
            // and every capture source get the same resolution in their own loops.
            ServiceDependencySolver.ResolveDependencies(rootStep, this.m_serviceLocator);

            var resolveDependenciesRequestHandler = new ResolveDependenciesRequestHandler();

            foreach (var service in this.m_serviceLocator.GetRegisteredServices<object>())
            {
                resolveDependenciesRequestHandler.ProcessRequest(new ResolveDependenciesRequest { ResolveMyReferences = service }, this.m_serviceLocator);
            }

            foreach (var service in this.m_serviceLocator.GetRegisteredService<ICaptureSourceLocatorService>().GetAvailableSources())
            {
                resolveDependenciesRequestHandler.ProcessRequest(new ResolveDependenciesRequest { ResolveMyReferences = service }, this.m_serviceLocator);
            }

            var captureSourceLocatorService = this.m_serviceLocator.GetRegisteredService<ICaptureSourceLocatorService>();

            // Detaching before replacing ItemsSource stops the new list from firing a selection
            // change, and the detach and reattach keep exactly one subscription when Init runs
            // again after save or load.
            this.CaptureSources.SelectionChanged -= this.CaptureSources_SelectionChanged;
            // Only sources reporting IsAvailable are offered.
            this.CaptureSources.ItemsSource =
                captureSourceLocatorService.GetAvailableSources().Where(p => p.IsAvailable).ToArray();
            this.CaptureSources.SelectionChanged += this.CaptureSources_SelectionChanged;

            this.m_serviceLocator.GetRegisteredService<IStatisticValuesLocatorService>().StatisticsValues.CollectionChanged +=
                this.StatisticsValues_CollectionChanged;

            // A fresh configuration starts without a source, so the new worker idles until the
            // user picks one.
            this.m_source = null;
            this.m_workerThread = this.CreateWorkerThread(this.m_rootStep);

            this.m_workerThread.Start();

            this.m_framerateDataSeries = new DataSeries
                                            {
                                                LabelText = "Framerate",
                                                LabelLineStyle =
                                                    LineStyles
                                                    .Solid,
                                                LineStyle
                                                    =
                                                    LineStyles
                                                    .Solid,
                                                LineThickness
                                                    = 1,
                                                RenderAs
                                                    =
                                                    RenderAs
                                                    .Line,
                                                LegendText
                                                    =
                                                    "Framerate"
                                            };
            // The series is pre-filled with 30 zero points so the worker can overwrite a point by
            // index without ever adding one.
            for (var i = 0; i < StorageSize; i++)
            {
                this.m_framerateDataSeries.DataPoints.Add(new DataPoint { XValue = i, YValue = 0 });
            }

            // Clearing drops series from a previous Init, including statistic series, before the
            // new framerate series goes in.
            this.m_chart.Series.Clear();
            this.m_chart.Series.Add(this.m_framerateDataSeries);

            ratingVisualizer.Init(m_serviceLocator);
            ratingVisualizerField.Init(m_serviceLocator);
        }

        /// <summary>
        /// Rebuilds the list from a sorted copy of the collection on every change.
        /// </summary>
        private void StatisticsValues_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.StatisticsValues.ItemsSource = this.m_serviceLocator.GetRegisteredService<IStatisticValuesLocatorService>().StatisticsValues.ToArray().OrderBy(o => o.Name);
        }

        /// <summary>
        /// Returns an unstarted thread that loops until m_isRunning is cleared; it waits without a
        /// source or without a pending frame, otherwise processes one frame and updates the charts.
        /// </summary>
        private Thread CreateWorkerThread(IProcessStep rootStep)
        {
            return new Thread(() =>
            {
                while (this.m_isRunning)
                {
                    // The checkbox belongs to the UI thread, so it is read through
                    // Dispatcher.Invoke.
                    this.Dispatcher.Invoke(() =>
                    {
                        if (!(this.m_autoMode.IsChecked ?? false))
                        {
                            this.m_nextImage = true;
                        }
                    });

                    if (!this.m_nextImage )
                    {
                        // Polls every 100 ms for the next frame request.
                        Thread.Sleep(100);
                    }
                    else
                    {
                        if (this.m_source == null)
                        {
                            Thread.Sleep(50);
                            continue;
                        }

                        // Cleared before processing, so a click that arrives during a frame
                        // requests the next one.
                        this.m_nextImage = false;

                        // Runs the whole chain synchronously on this thread.
                        rootStep.ProcessItem(this.m_source);

                        this.Dispatcher.Invoke(() =>
                        {
                            // For example, with m_secondCounter at 5, three frames during second 5
                            // raise m_counter to 3; the first frame in second 6 stores 3 and
                            // resets the count to 0 without counting itself. Seconds with no
                            // frames store no sample.
                            if (DateTime.Now.Second == this.m_secondCounter)
                            {
                                this.m_counter++;
                            }
                            else
                            {
                                // For example, when m_indexCounter is 30 the sample lands in slot
                                // 0, overwriting the oldest.
                                var index = this.m_indexCounter++ % StorageSize;
                                this.m_framerateDataSeries.DataPoints[index].YValue = this.m_counter;
                                this.m_counter = 0;

                                for (var i = 0; i < this.m_series.Length; i++)
                                {
                                    // Value is boxed, so the cast must match its exact type; the
                                    // selection handler keeps only double or int entries, so the
                                    // other branch unboxes an int.
                                    this.m_series[i].DataPoints[index].YValue =
                                        this.m_entries[i].Value is double
                                            ? (double)this.m_entries[i].Value
                                            : (int)this.m_entries[i].Value;
                                }

                                this.m_secondCounter = DateTime.Now.Second;
                            }
                        });
                    }
                }
            });
        }

        /// <summary>
        /// Switches the capture source: the new source is initialised, the worker stopped, services
        /// reset, the old source cleaned up and a fresh worker started.
        /// </summary>
        private void CaptureSources_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var addedItems = e.AddedItems;

            // Changes that only deselect are ignored.
            if (addedItems.Count <= 0)
            {
                return;
            }

            var item = addedItems[0];

            var captureSource = item as ICaptureSource;

            Check.ArgumentNotNull(captureSource, "newSource");

            if (captureSource is IDisposableCaptureSource)
            {
                (captureSource as IDisposableCaptureSource).DoInit();
            }

            // The worker is aborted and joined, so a frame in progress can stop partway, but it has
            // ended before the reset and the source change that follow.
            this.m_workerThread.Abort();
            this.m_workerThread.Join();

            // The old source is kept so it can be cleaned up after the reset and after the new
            // source is in place.
            var oldSource = this.m_source;

            this.m_serviceLocator.GetRegisteredService<IResetHandlerService>().DoReset();

            this.m_source = captureSource;

            if (oldSource != null)
            {
                if (oldSource is IDisposableCaptureSource)
                {
                    (oldSource as IDisposableCaptureSource).DoCleanUp();
                }
            }

            // A stopped Thread cannot be restarted, so a new one is created.
            this.m_workerThread = this.CreateWorkerThread(this.m_rootStep);

            this.m_workerThread.Start();
        }


        /// <summary>
        /// Resets services and clears the loop flag, then kills the process, which ends the worker
        /// and every other thread without waiting for them.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            this.m_serviceLocator.GetRegisteredService<IResetHandlerService>().DoReset();
            this.m_isRunning = false;
            base.OnClosing(e);

            Process.GetCurrentProcess().Kill();
        }

        private void m_autoMode_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Requests one frame; with auto mode checked this is the only thing that advances
        /// processing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.m_nextImage = true;
        }

        /// <summary>
        /// Rebuilds the statistic chart series from the whole current selection, not only the added
        /// items.
        /// </summary>
        private void StatisticsValues_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every previous statistic series is taken off the chart before new ones are built.
            foreach (DataSeries dataSeries in this.m_series)
            {
            
                this.m_chart.Series.Remove(dataSeries);
                this.m_entries = new StatisticValueEntry[0];
                this.m_series = new DataSeries[0];
            }



            if (e.AddedItems == null)
            {
                this.m_entries = new StatisticValueEntry[0];
                return;
            }

            var entries = new List<StatisticValueEntry>();
            var series = new List<DataSeries>();

            foreach (StatisticValueEntry result in this.StatisticsValues.SelectedItems)
            {
                // Non-numeric statistics get no series, which is what lets the worker unbox every
                // entry as double or int.
                if (!(result.Value is double) && !(result.Value is int))
                {
                    continue;
                }

                entries.Add(result);

                var dataSeries = new DataSeries
                                     {
                                         LabelText = result.Name,
                                         LabelLineStyle = LineStyles.Solid,
                                         LineStyle = LineStyles.Solid,
                                         LineThickness = 1,
                                         RenderAs = RenderAs.Line,
                                         LegendText = result.Name
                                     };
                series.Add(dataSeries);
                // Pre-filled with zero points, like the framerate series, so the worker can write
                // by index.
                for (var i = 0; i < StorageSize; i++)
                {
                    dataSeries.DataPoints.Add(new DataPoint { XValue = i, YValue = 0 });
                }

                this.m_chart.Series.Add(dataSeries);
            }

            this.m_entries = entries.ToArray();
            this.m_series = series.ToArray();
        }

        private void m_saveConfiguration_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new SaveFileDialog();
            dlg.FileName = "Algorithm";
            dlg.DefaultExt = ".xaml";
            dlg.Filter = "Xaml File (.xaml)|*.xaml";

            // Show save file dialog box
            var result = dlg.ShowDialog();

            // Process save file dialog box results
            if (result == true)
            {
                // The worker is stopped and the source cleaned up before writing, because Init
                // below builds a new locator and a new worker.
                this.m_workerThread.Abort();
                this.m_workerThread.Join();
                var oldSource = this.m_source;

                this.m_serviceLocator.GetRegisteredService<IResetHandlerService>().DoReset();

                if (oldSource != null)
                {
                    if (oldSource is IDisposableCaptureSource)
                    {
                        (oldSource as IDisposableCaptureSource).DoCleanUp();
                    }
                }

                // Save document
                var filepath = dlg.FileName;

                // Service elements and the step tree are built as separate strings and placed into
                // the template's two format slots.
                string textContent = string.Empty;

                foreach (var service in this.m_servicesByConfiguration)
                {
                    textContent = this.WriteObject(textContent, service);
                }

                string tree = this.WriteObject(string.Empty, this.m_rootStep);
                
                // The template is used as a string.Format pattern with the services in slot {0}
                // and the tree in slot {1}, so any literal braces in it must be doubled.
                string xamlTemplate = File.ReadAllText(this.m_rootPath + "\\Template.xaml");
              
                File.WriteAllText(filepath, string.Format(xamlTemplate, textContent, tree));

                // The saved file is loaded straight back under the profile id "Model".
                this.Init("Model", filepath);
            }
        }

        /// <summary>
        /// Appends XAML for obj to content and returns the result; null adds nothing and value
        /// types are appended as their ToString text.
        /// </summary>
        private string WriteObject(string content, object obj)
        {
            if (obj == null)
            {
                return content;
            }

            if (obj is ValueType)
            {
                return content + obj;
            }

            Type type = obj.GetType();
            // Each element declares its own default namespace as a clr-namespace of its assembly,
            // named by the manifest module with .dll or .exe removed, so nested elements repeat
            // the declarations.
            content += string.Format(
                "<{0}  xmlns=\"clr-namespace:{1};assembly={2}\"  xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">",
                type.Name,
                type.Namespace,
                type.Assembly.ManifestModule.Name.Replace(".dll", string.Empty).Replace(".exe", string.Empty));
            
            var properties = type.GetProperties();

            foreach (var propertyInfo in properties)
            {
                var hasAttribute = false;
                // Only public properties marked ConfigurableValue are written.
                foreach (Attribute attribute in propertyInfo.GetCustomAttributes(true))
                {
                    if (attribute is ConfigurableValue)
                    {
                        hasAttribute = true;
                    }
                }

                if (hasAttribute)
                {
                    var value = propertyInfo.GetValue(obj, null);

                    // Null values produce no element.
                    if (value == null)
                    {
                    }
                    else if (value is System.Collections.IEnumerable && !(value is string))
                    {
                        if ((value is System.Collections.IList && (value as System.Collections.IList).Count == 0) ||
                            (value is System.Collections.ICollection &&
                             (value as System.Collections.ICollection).Count == 0))
                        {
                            // skip empty lists
                            continue;
                        }

                        // Collections use property-element syntax, Type.Property, with each item
                        // written through the same method.
                        content += string.Format("<{1}.{0}>", propertyInfo.Name, type.Name);
                        foreach (var x in value as System.Collections.IEnumerable)
                        {
                            content = this.WriteObject(content, x);
                        }

                        content += string.Format("</{1}.{0}>", propertyInfo.Name, type.Name);
                    }
                    else
                    {
                        // Lab and Bgr values are left out of the output.
                        if (value is Lab || value is Bgr)
                        {
                            continue;
                        }

                        if (value is System.Drawing.Point)
                        {
                            // A Point is written as "X,Y", so (3, 7) becomes "3,7".
                            var point = string.Format("{0},{1}", ((System.Drawing.Point)value).X, ((System.Drawing.Point)value).Y);
                            content += string.Format("<{2}.{0}><![CDATA[{1}]]></{2}.{0}>", propertyInfo.Name, point, type.Name);
                        }
                        else
                        {
                            // Other values are written with their ToString text inside CDATA, so
                            // markup characters need no escaping.
                            content += string.Format("<{2}.{0}><![CDATA[{1}]]></{2}.{0}>", propertyInfo.Name, value, type.Name);
                        }
                    }
                }
            }

            // The next step is nested inside the current step's element, so the chain becomes
            // nested elements; recursion ends when GetNextStep returns null.
            if (obj is IProcessStep)
            {
                var step = obj as IProcessStep;
                content = this.WriteObject(content, step.GetNextStep());
            }

            content += string.Format("</{0}>", type.Name);

            return content;
        }

        /// <summary>
        /// Stops the worker, resets services and cleans up the source like the save path, then
        /// re-runs Init on the chosen file under the profile id "Model".
        /// </summary>
        private void m_loadConfiguration_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog();
            dlg.FileName = "Algorithm";
            dlg.DefaultExt = ".xaml";
            dlg.Filter = "Xaml File (.xaml)|*.xaml";

            // Show open file dialog box
            var result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                // Load document
                var filepath = dlg.FileName;

                this.m_workerThread.Abort();
                this.m_workerThread.Join();
                var oldSource = this.m_source;

                this.m_serviceLocator.GetRegisteredService<IResetHandlerService>().DoReset();
           
                if (oldSource != null)
                {
                    if (oldSource is IDisposableCaptureSource)
                    {
                        (oldSource as IDisposableCaptureSource).DoCleanUp();
                    }
                }

                this.Init("Model", filepath);
            }



        }
    }
}
