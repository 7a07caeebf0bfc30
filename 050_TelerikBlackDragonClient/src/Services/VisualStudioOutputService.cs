/*
 * Keeps a list of output writers, raises OutputAdded and OutputRemoved as they change, and pushes
 * the ActivateOutputOnNewData flag from device logger settings onto each writer. Settings arrive
 * three ways: a default read in the constructor, a full asynchronous load in InitializeSettings,
 * and later updates. Both the load and the updates go through OnSettingsChanged. It replaces the
 * cached settings and rewrites the flag on every listed writer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Services
{
	[Export(typeof(IOutputService))]
	internal class VisualStudioOutputService : IOutputService
	{
		private readonly IList<IOutputWriter> outputs;
		private readonly ISelnoRex selnoRex;
		private readonly IUserSettingsService userSettingsService;
		private DeviceLoggerSettings deviceLoggerSettings;

		[ImportingConstructor]
		public VisualStudioOutputService(ISelnoRex selnoRex, IUserSettingsService userSettingsService)
		{
			this.outputs = new List<IOutputWriter>();

			this.selnoRex = selnoRex;
			this.userSettingsService = userSettingsService;
			// The update subscription is attached only once the DeviceLoggerSettings type is
			// registered.
			this.userSettingsService.SubscribeForSettingsTypeRegistered<DeviceLoggerSettings>(() => this.userSettingsService.AttachToSettingsUpdates(this.OnSettingsChanged));
			// The default is cached so AddOutput has a value before the asynchronous load
			// finishes.
			this.deviceLoggerSettings = this.userSettingsService.GetSettingOrDefault<DeviceLoggerSettings>();

			this.InitializeSettings();
		}

		/// <summary>
		/// The constructor does not await this, so writers added before the load completes start
		/// with the default flag until OnSettingsChanged updates them.
		/// </summary>
		public async void InitializeSettings()
		{
			var settings = await this.userSettingsService.GetSettings();
			this.OnSettingsChanged(settings);
		}

		public IOutputWriter AddOutput(OutputInfo outputInfo)
		{
			var outputWriter = new VisualStudioOutputWriter(selnoRex, outputInfo);
			// Later changes to the flag reach this writer through OnSettingsChanged, because it is
			// kept in the list.
			outputWriter.ActivateOutputOnNewData = this.deviceLoggerSettings.ActivateOutputOnNewData;
			this.AddOutput(outputWriter);

			return outputWriter;
		}

		public void AddOutput(IOutputWriter outputWriter)
		{
			this.outputs.Add(outputWriter);
			this.RaiseOutputAdded(outputWriter);
		}

		public void RemoveOutput(IOutputWriter outputWriter)
		{
			// OutputRemoved is raised even when the writer was not in the list.
			this.outputs.Remove(outputWriter);
			this.RaiseOutputRemoved(outputWriter);
		}

		public event EventHandler<EventArgs<IOutputWriter>> OutputAdded;

		public event EventHandler<EventArgs<IOutputWriter>> OutputRemoved;

		private void RaiseOutputAdded(IOutputWriter writer)
		{
			EventHelper.RaiseEvent(this, this.OutputAdded, new EventArgs<IOutputWriter>(writer));
		}

		private void RaiseOutputRemoved(IOutputWriter writer)
		{
			EventHelper.RaiseEvent(this, this.OutputRemoved, new EventArgs<IOutputWriter>(writer));
		}

		private void OnSettingsChanged(Common.Settings.ISettings settings)
		{
			this.deviceLoggerSettings = settings.Get<DeviceLoggerSettings>();

			// Each entry is cast to VisualStudioOutputWriter, so this loop relies on the list
			// holding only that type.
			foreach (VisualStudioOutputWriter outputWriter in this.outputs)
			{
				outputWriter.ActivateOutputOnNewData = this.deviceLoggerSettings.ActivateOutputOnNewData;
			}
		}
	}
}
