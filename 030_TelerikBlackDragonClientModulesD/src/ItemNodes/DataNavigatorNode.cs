/*
 * Base class for the data navigator's tree nodes, holding the services, commands and
 * load-on-demand state that subclasses share. The constructor resolves the command, portal and app
 * portal services. It wires three commands to HandleLoadOnDemand and to the methods that open and
 * close properties. Subclasses set IsLoadOnDemandEnabled, override HandleLoadOnDemand to fetch
 * children, and finish by calling a LoadOnDemandComplete overload, which adds the children and
 * clears both load flags. Context menu items and app portal route data are built lazily through
 * virtual methods that subclasses override.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Input;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Services;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.ItemNodes
{
    public abstract class DataNavigatorNode : TreeItem<DataNavigatorNode>
    {
        private readonly System.IServiceProvider serviceProvider;
        private readonly ICommandService commandService;
        private readonly IPortalService portalService;
        private readonly IAppPortalService appPortalService;
        /// <summary>
        /// Lazy, so the virtual GetAppPortalPageRouteData runs only after the subclass constructor
        /// has finished. An override such as ApplicationNode's reads fields that would still be
        /// null if it were called from this constructor. The value is computed once and cached.
        /// </summary>
        private readonly Lazy<AppPortalPageRouteData> appPortalPageRouteData;
        /// <summary>
        /// Built on the first read of ContextMenuItems and then reused, so RegisterContextMenuItems
        /// runs at most once per node.
        /// </summary>
        private readonly Lazy<InteractionItemAdapter> contextMenuItems;
        private readonly DelegateCommand loadOnDemandCommand;
        private readonly DelegateCommand openPropertiesCommand;
        private readonly DelegateCommand closePropertiesCommand;
        /// <summary>
        /// Both load flags raise a property change only when the value actually changes, so
        /// LoadOnDemandComplete notifies at most once per flag.
        /// </summary>
        private bool isLoadOnDemandEnabled;
        private bool isLoadOnDemandPending;

        protected System.IServiceProvider ServiceProvider
        {
            get
            {
                return this.serviceProvider;
            }
        }

        public ICommand LoadOnDemandCommand
        {
            get
            {
                return this.loadOnDemandCommand;
            }
        }

        public ICommand OpenPropertiesCommand
        {
            get
            {
                return this.openPropertiesCommand;
            }
        }

        public ICommand ClosePropertiesCommand
        {
            get
            {
                return this.closePropertiesCommand;
            }
        }

        public IEnumerable<IInteractionItemContainer> ContextMenuItems
        {
            get
            {
                return this.contextMenuItems.Value;
            }
        }

        public bool IsLoadOnDemandEnabled
        {
            get
            {
                return this.isLoadOnDemandEnabled;
            }
            set
            {
                if (this.isLoadOnDemandEnabled != value)
                {
                    this.isLoadOnDemandEnabled = value;
                    this.RaisePropertyChanged("IsLoadOnDemandEnabled");
                }
            }
        }

        public bool IsLoadOnDemandPending
        {
            get
            {
                return this.isLoadOnDemandPending;
            }
            set
            {
                if (this.isLoadOnDemandPending != value)
                {
                    this.isLoadOnDemandPending = value;
                    this.RaisePropertyChanged("IsLoadOnDemandPending");
                }
            }
        }

        public virtual object DataItem
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Chooses between the opened and closed image based on IsExpanded. OnIsExpandedChanged
        /// raises the matching change so bindings refresh.
        /// </summary>
        public override string ImageUri
        {
            get
            {
                if (this.IsExpanded)
                {
                    return this.OpenedImageUri;
                }

                return this.ClosedImageUri;
            }
        }

        protected virtual string OpenedImageUri
        {
            get
            {
                return "Opened.png";
            }
        }

        protected virtual string ClosedImageUri
        {
            get
            {
                return "Closed.png";
            }
        }

        protected IPortalService PortalService
        {
            get
            {
                return this.portalService;
            }
        }

        protected IAppPortalService AppPortalService
        {
            get
            {
                return this.appPortalService;
            }
        }

        protected AppPortalPageRouteData AppPortalPageRouteData
        {
            get
            {
                return this.appPortalPageRouteData.Value;
            }
        }

        protected DataNavigatorNode(System.IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;

            // The method groups bind to virtual methods, so executing a command runs the subclass
            // override.
            this.loadOnDemandCommand = new DelegateCommand(this.HandleLoadOnDemand);
            this.openPropertiesCommand = new DelegateCommand(this.OpenDataItemProperties);
            this.closePropertiesCommand = new DelegateCommand(this.CloseDataItemProperties);

            this.commandService = this.GetService<ICommandService>();
            this.portalService = this.GetService<IPortalService>();
            this.appPortalService = this.GetService<IAppPortalService>();

            this.contextMenuItems = new Lazy<InteractionItemAdapter>(this.GetContextMenuItems);
            this.appPortalPageRouteData = new Lazy<AppPortalPageRouteData>(this.GetAppPortalPageRouteData);
        }

        public void OpenDataItemProperties()
        {
            var propertiesService = this.GetService<IPropertiesService>();

            propertiesService.OpenProperties(this);
        }

        public void CloseDataItemProperties()
        {
            var propertiesService = this.GetService<IPropertiesService>();

            propertiesService.CloseProperties();
        }

        protected virtual AppPortalPageRouteData GetAppPortalPageRouteData()
        {
            var appPortalPageRouteData = new AppPortalPageRouteData();

            return appPortalPageRouteData;
        }

        protected override void OnIsExpandedChanged()
        {
            base.OnIsExpandedChanged();

            this.RaisePropertyChanged(() => this.ImageUri);
        }

        protected virtual void HandleLoadOnDemand()
        {
            this.LoadOnDemandComplete();
        }

        /// <summary>
        /// Adds the children in enumeration order and then clears the flags. If enumeration throws,
        /// the flags stay set, so subclass catch blocks call the parameterless overload to clear
        /// them.
        /// </summary>
        protected void LoadOnDemandComplete(IEnumerable<DataNavigatorNode> dataNavigatorNodes)
        {
            foreach (var dataNavigatorNode in dataNavigatorNodes)
            {
                this.AddChild(dataNavigatorNode);
            }

            this.LoadOnDemandComplete();
        }

        /// <summary>
        /// Clearing IsLoadOnDemandEnabled stops further loads, so each node loads its children
        /// once.
        /// </summary>
        protected void LoadOnDemandComplete()
        {
            this.IsLoadOnDemandPending = false;
            this.IsLoadOnDemandEnabled = false;
        }

        /// <summary>
        /// The builder collects whatever the subclass override registers, and the adapter wraps
        /// those items for ContextMenuItems.
        /// </summary>
        private InteractionItemAdapter GetContextMenuItems()
        {
            var commandBuilder = new CommandBuilder(this.commandService);

            this.RegisterContextMenuItems(commandBuilder);

            return new InteractionItemAdapter(commandBuilder.Items);
        }

        /// <summary>
        /// Default menu with only the properties command. The overrides in the subclasses replace
        /// this method rather than call it.
        /// </summary>
        protected virtual void RegisterContextMenuItems(ICommandBuilder commandBuilder)
        {
            commandBuilder.AddCommand("DataNavigator.OpenDataItemProperties");
        }

        /// <summary>
        /// Only the message is logged, with Debug category and High priority; the stack trace and
        /// inner exceptions are not passed to the logger.
        /// </summary>
        protected void OutputErrorMessage(Exception exception)
        {
            var logger = this.GetService<ILogger>();

            logger.Log(exception.Message, Category.Debug, Priority.High);
        }

        /// <summary>
        /// Resolves services through the provider given at construction; TService must be a
        /// reference type.
        /// </summary>
        protected TService GetService<TService>()
            where TService : class
        {
            return this.serviceProvider.GetService<TService>();
        }
    }
}
