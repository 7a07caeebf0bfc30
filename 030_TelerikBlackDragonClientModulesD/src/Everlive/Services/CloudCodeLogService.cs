namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Descriptors;
    using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ViewModels;
    using Telerik.BlackDragon.Client.Services;

    /// <summary>
    /// Keeps one cloud code log output per application name, each with its own pane of the output service, where the
    /// log it loads is written.
    /// </summary>
    [Export(typeof(ICloudCodeLogService))]
    internal class CloudCodeLogService : ICloudCodeLogService
    {
        private readonly IDictionary<string, ICloudCodeLogOutput> outputs = new Dictionary<string, ICloudCodeLogOutput>();

        [Import]
        public IOutputService OutputService { get; set; }

        [Import]
        public ExportFactory<CloudCodeLogViewModel> ViewModelFactory { get; set; }

        /// <summary>
        /// The output already open under the info's name, or a new one over its own log view model.
        /// </summary>
        public ICloudCodeLogOutput OpenOutput(OutputInfo outputInfo)
        {
            ICloudCodeLogOutput output;
            if (!this.outputs.TryGetValue(outputInfo.Name, out output))
            {
                output = new CloudCodeLogOutput(this.ViewModelFactory.CreateExport().Value, this.OutputService.AddOutput(outputInfo))
                {
                    Name = outputInfo.Name,
                    Title = outputInfo.Title,
                    CanClose = outputInfo.CanClose
                };
            }

            this.OpenOutput(output);
            return output;
        }

        public void OpenOutput(ICloudCodeLogOutput cloudCodeLog)
        {
            if (!this.outputs.ContainsKey(cloudCodeLog.Name))
            {
                this.outputs.Add(cloudCodeLog.Name, cloudCodeLog);
            }
        }

        public void CloseOutput(ICloudCodeLogOutput cloudCodeLog)
        {
            var output = cloudCodeLog as CloudCodeLogOutput;
            if (this.outputs.Remove(cloudCodeLog.Name) && output != null)
            {
                this.OutputService.RemoveOutput(output.Writer);
            }
        }

        /// <summary>
        /// An output whose content is the log view model; the context and the load and clear requests go to it, and
        /// the entries it holds are written to the pane each time they change.
        /// </summary>
        private class CloudCodeLogOutput : ICloudCodeLogOutput
        {
            private readonly CloudCodeLogViewModel viewModel;

            public CloudCodeLogOutput(CloudCodeLogViewModel viewModel, IOutputWriter writer)
            {
                this.viewModel = viewModel;
                this.Writer = writer;
                this.viewModel.ItemsChanged += (sender, e) => this.WriteLog();
            }

            public IOutputWriter Writer { get; }

            public string Name { get; set; }

            public string Title { get; set; }

            public bool CanClose { get; set; }

            public object Content
            {
                get { return this.viewModel; }
            }

            public ICloudCodeLogContext OutputContext
            {
                get { return this.viewModel.OutputContext; }
                set { this.viewModel.OutputContext = value; }
            }

            public void LoadCloudCodeLog()
            {
                this.viewModel.LoadCloudCodeLog();
            }

            public void ClearCloudCodeLog()
            {
                this.viewModel.ClearCloudCodeLog();
            }

            private void WriteLog()
            {
                this.Writer.Clear();
                foreach (CloudCodeLogDescriptor log in this.viewModel.Items)
                {
                    this.Writer.WriteLine("{0} {1} {2}: {3}", log.RequestDate, log.EventType, log.ResultType, log.ConsoleOutput);
                }
            }
        }
    }
}
