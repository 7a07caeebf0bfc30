/*
 * Base configuration service that loads each source at most once, on first use. Subclasses supply
 * the local Configuration, from which the Ice/general section is read lazily. The two remote
 * sections are fetched one after the other by a single shared task and stored by interface type,
 * and the end of loading is signalled through a subject that SubscribeForSectionsLoaded attaches
 * to.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Everlive.Configuration;

namespace Telerik.Ice.Client.Configuration
{
	public abstract class ConfigurationServiceBase : IConfigurationService
	{
		public const string GeneralSectionName = "Ice/general";

		private readonly Lazy<System.Configuration.Configuration> clientConfiguration;
		private readonly Lazy<IGeneralSection> generalSection;
		/// <summary>
		/// A Lazy built from a delegate defaults to thread-safe single execution, so every caller
		/// shares one task, including its fault if loading fails.
		/// </summary>
		private readonly Lazy<Task<IRemoteSections>> loadRemoteSectionsTask;

		[Import]
		public IRemoteConfigurationService RemoteConfigurationService
		{
			get;
			set;
		}
		
		private System.Configuration.Configuration ClientConfiguration
		{
			get
			{
				return clientConfiguration.Value;
			}
		}

		public IGeneralSection GeneralSection
		{
			get
			{
				return generalSection.Value;
			}
		}

		protected ConfigurationServiceBase()
		{
			clientConfiguration = new Lazy<System.Configuration.Configuration>(GetClientConfiguration);
			generalSection = new Lazy<IGeneralSection>(GetGeneralSection);
			loadRemoteSectionsTask = new Lazy<Task<IRemoteSections>>(LoadRemoteSections);
		}

		public Task<IRemoteSections> GetRemoteSectionsAsync()
		{
			return loadRemoteSectionsTask.Value;
		}
		
		/// <summary>
		/// Values are ignored and action runs when registerSubject completes; an Rx Subject passes
		/// OnCompleted straight to observers that subscribe after completion.
		/// </summary>
		public IDisposable SubscribeForSectionsLoaded(Func<Task> action)
		{
			var anonymousObserver = Observer.Create<object>(
				_ => { },
				() => { action(); });

			return registerSubject.Subscribe(anonymousObserver);
		}

		protected abstract System.Configuration.Configuration GetClientConfiguration();

		private IGeneralSection GetGeneralSection()
		{
			// Returns null when the configuration file has no such section.
			return (IGeneralSection)ClientConfiguration.GetSection(GeneralSectionName);
		}

		private async Task<IRemoteSections> LoadRemoteSections()
		{
			IRemoteGeneralSection remoteGeneralSection = await RemoteConfigurationService.GetGeneralSectionAsync();

			IEverliveSection everliveSection = await RemoteConfigurationService.GetEverliveSectionAsync();

			var result = new RemoteSections();
			result.RegisterSection(remoteGeneralSection);
			result.RegisterSection(everliveSection);

			// Reached only after both remote calls succeed; if either one throws, the subscribers
			// are never notified.
			registerSubject.OnCompleted();
			return result;
		}

		/// <summary>
		/// Sections are keyed by the static type argument used at registration, here
		/// IRemoteGeneralSection and IEverliveSection, so asking for RemoteGeneralSection throws
		/// KeyNotFoundException.
		/// </summary>
		private class RemoteSections : IRemoteSections
		{
			private readonly Dictionary<Type, object> sections = new Dictionary<Type, object>();

			public void RegisterSection<T>(T section)
			{
				this.sections[typeof(T)] = section;
			}

			public T GetSection<T>()
			{
				return (T)this.sections[typeof(T)];
			}
		}

		private readonly Subject<object> registerSubject = new Subject<object>();
	}
}
