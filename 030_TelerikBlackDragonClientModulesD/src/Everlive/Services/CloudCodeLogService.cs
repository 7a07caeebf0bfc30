namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ViewModels;
    using Telerik.BlackDragon.Client.Services;

    /// <summary>
    /// Keeps one cloud code log output per application name in the output manager; opening an output makes it the
    /// current one.
    /// </summary>
    [Export(typeof(ICloudCodeLogService))]
    internal class CloudCodeLogService : ICloudCodeLogService
    {
        private readonly IDictionary<string, ICloudCodeLogOutput> outputs = new Dictionary<string, ICloudCodeLogOutput>();

        [Import]
        public IOutputManager OutputManager { get; set; }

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
                output = new CloudCodeLogOutput(this.ViewModelFactory.CreateExport().Value)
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
                this.OutputManager.AddOutput(cloudCodeLog);
            }

            this.OutputManager.CurrentOutput = cloudCodeLog;
        }

        public void CloseOutput(ICloudCodeLogOutput cloudCodeLog)
        {
            if (this.outputs.Remove(cloudCodeLog.Name))
            {
                this.OutputManager.RemoveOutput(cloudCodeLog);
            }
        }

        /// <summary>
        /// An output whose content is the log view model; the context and the load and clear requests go to it.
        /// </summary>
        private class CloudCodeLogOutput : ICloudCodeLogOutput
        {
            private readonly CloudCodeLogViewModel viewModel;

            public CloudCodeLogOutput(CloudCodeLogViewModel viewModel)
            {
                this.viewModel = viewModel;
            }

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
        }
    }
}
