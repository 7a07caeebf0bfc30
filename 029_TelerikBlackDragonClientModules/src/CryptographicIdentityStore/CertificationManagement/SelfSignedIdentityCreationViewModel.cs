/*
 * Backs a form for creating a self-signed cryptographic identity from a chosen purpose, a validity
 * window and the subject name held by the imported DistinguishedNameViewModel. The start date, end
 * date and purpose validate one another, so each date setter rechecks the other date and the
 * purpose. Purpose validation builds generation data from the whole form and asks the purpose to
 * judge it. The create command is enabled only while neither this model nor the subject-name model
 * has errors.
 */
namespace Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore.CertificationManagement
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Core;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore.Services;
    using Telerik.BlackDragon.Client.Security;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.UI;
    using Telerik.BlackDragon.Client.UI.Commands;
    using Telerik.BlackDragon.Client.UI.ViewModels;
    using Telerik.BlackDragon.Common;
    using Telerik.BlackDragon.Common.Collections;
    using Telerik.BlackDragon.Common.Data.IdentityStoreService;

    /// <summary>
    /// With the NonShared creation policy, MEF gives every importer its own instance, so form state
    /// is not shared between importers.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SelfSignedIdentityCreationViewModel : BusyViewModel, IPartImportsSatisfiedNotification
    {
        private readonly DelegateCommand createIdentityCommand;
        private ICryptographicIdentityPurpose selectedPurpose;
        private DateTime? startDate;
        private DateTime? endDate;

        [Import]
        public DistinguishedNameViewModel DistinguishedNameViewModel { get; set; }

        [CustomValidation(typeof(SelfSignedIdentityCreationViewModel), "ValidatePurpose")]
        public ICryptographicIdentityPurpose SelectedPurpose
        {
            get
            {
                return this.selectedPurpose;
            }

            set
            {
                if (this.selectedPurpose != value)
                {
                    this.selectedPurpose = value;
                    this.ValidateAndRaisePropertyChanged(() => this.SelectedPurpose, value);

                    if (this.selectedPurpose != null)
                    {
                        this.OnPurposeChanged(this.selectedPurpose);
                    }
                }
            }
        }

        /// <summary>
        /// Moves EndDate forward when it falls short of the purpose's minimum expiration. For
        /// example, an end one year out and a minimum two years out sets the end to two years out.
        /// Going through the EndDate setter also revalidates StartDate and the purpose. A null
        /// EndDate makes the lifted comparison false, so it is left unchanged.
        /// </summary>
        private void OnPurposeChanged(ICryptographicIdentityPurpose newPurpose)
        {
            if (newPurpose.MinimumExpirationDate.HasValue)
            {
                if (this.EndDate < newPurpose.MinimumExpirationDate)
                {
                    this.EndDate = newPurpose.MinimumExpirationDate;
                }
            }
        }

        [Display(Name = "Start Date")]
        [CustomValidation(typeof(SelfSignedIdentityCreationViewModel), "ValidateStartDate")]
        [Required]
        public DateTime? StartDate
        {
            get
            {
                return this.startDate;
            }

            set
            {
                if (this.startDate != value)
                {
                    this.startDate = value;
                    
                    this.ValidateAndRaisePropertyChanged(() => this.StartDate, value);
                    // The end date's rule depends on the start date, so it is rechecked here.
                    this.ValidateProperty(() => this.EndDate, this.EndDate);

                    // Purposes judge both dates, so a date change can make the chosen purpose
                    // valid or invalid.
                    this.TryValidatePurpose();
                }
            }
        }

        [Display(Name = "End Date")]
        [CustomValidation(typeof(SelfSignedIdentityCreationViewModel), "ValidateEndDate")]
        [Required]
        public DateTime? EndDate
        {
            get
            {
                return this.endDate;
            }

            set
            {
                if (this.endDate != value)
                {
                    this.endDate = value;
                    
                    this.ValidateAndRaisePropertyChanged(() => this.EndDate, value);
                    this.ValidateProperty(() => this.StartDate, this.StartDate);

                    this.TryValidatePurpose();
                }
            }
        }

        public ICommand CreateIdentityCommand
        {
            get
            {
                return this.createIdentityCommand;
            }
        }

        public IObservableEnumerable<ICryptographicIdentityPurpose> Purposes
        {
            get
            {
                return this.PurposeRegistry.Purposes;
            }
        }

        [Import]
        public ICryptographicIdentityStoreService CryptographicIdentityStoreService { get; set; }

        [Import]
        public PurposeRegistry PurposeRegistry { get; set; }

        public SelfSignedIdentityCreationViewModel()
        {
            this.createIdentityCommand = new DelegateCommand(this.ExecuteCreateIdentityCommand, this.CreateIdentityCommandCanExecute);

            // StartDate is set while EndDate is still null, so it passes validation. Setting
            // EndDate afterward rechecks StartDate. No purpose is selected yet, so
            // TryValidatePurpose checks nothing until OnImportsSatisfied picks one.
            this.StartDate = DateTime.Today;
            this.EndDate = DateTime.Today.AddYears(1);
            this.TryValidatePurpose();
        }

        /// <summary>
        /// The purpose is attached separately because GetGenerationData collects only the subject
        /// name and dates. A continuation clears IsBusy once the task completes. The original task
        /// is returned, so callers still see its result or exception.
        /// </summary>
        public Task<ICryptographicIdentity> CreateIdentityAsync()
        {
            var identityGenerationData = this.GetGenerationData();
            identityGenerationData.SetPurpose(this.SelectedPurpose);

            this.IsBusy = true;
            var generateTask = this.CryptographicIdentityStoreService.GenerateSelfSignedIdentityAsync(identityGenerationData);

            generateTask.ContinueOnSynchronizationContextWith(t => this.IsBusy = false);
            
            return generateTask;
        }

        private void ExecuteCreateIdentityCommand()
        {
        }

        /// <summary>
        /// MEF calls this once imports are set, so the subject-name model and registry are usable
        /// here but not in the constructor. Subject-name changes rerun purpose validation, because
        /// generation data includes the name values. The first registered purpose is selected, or
        /// none if the registry is empty.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.DistinguishedNameViewModel.ErrorsChanged += (o, e) => this.createIdentityCommand.RaiseCanExecuteChanged();
            this.DistinguishedNameViewModel.PropertyChanged += (o, e) =>
                {
                    this.TryValidatePurpose();
                };

            this.SelectedPurpose = this.PurposeRegistry.Purposes.FirstOrDefault();
        }

        /// <summary>
        /// Any change in this model's errors, including date or purpose errors, re-queries whether
        /// the create command can run.
        /// </summary>
        protected override void OnErrorsChanged(Client.DataErrorsChangedEventArgs e)
        {
            base.OnErrorsChanged(e);

            this.createIdentityCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The null check keeps ValidatePurpose from running without a purpose, since it calls
        /// Validate on it.
        /// </summary>
        private void TryValidatePurpose()
        {
            if (this.SelectedPurpose != null)
            {
                this.ValidateProperty(() => this.SelectedPurpose, this.SelectedPurpose);
            }
        }

        private bool CreateIdentityCommandCanExecute()
        {
            return !this.HasErrors && !this.DistinguishedNameViewModel.HasErrors;
        }

        /// <summary>
        /// A null date falls back to default(DateTime), the earliest representable value.
        /// </summary>
        private IdentityGenerationData GetGenerationData()
        {
            return new IdentityGenerationData()
            {
                SubjectNameValues = this.DistinguishedNameViewModel.GetDistinguishedNameValues(),
                StartDate = (this.StartDate ?? new DateTime()),
                EndDate = (this.EndDate ?? new DateTime())
            };
        }

        /// <summary>
        /// Checks against the model's current EndDate. A start equal to the end fails, so the
        /// window must be at least one tick long. A null EndDate makes the lifted comparison false,
        /// so the start passes.
        /// </summary>
        public static ValidationResult ValidateStartDate(DateTime newValue, ValidationContext context)
        {
            var model = (SelfSignedIdentityCreationViewModel)context.ObjectInstance;
            var newStartDate = newValue;
            var newEndDate = model.EndDate;

            if (newStartDate >= newEndDate)
            {
                return new ValidationResult("Start Date must be before End Date.", new[]{ context.DisplayName });
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// Applies the same rule from the end side: an end on or before StartDate fails, and a null
        /// StartDate passes.
        /// </summary>
        public static ValidationResult ValidateEndDate(DateTime newValue, ValidationContext context)
        {
            var model = (SelfSignedIdentityCreationViewModel)context.ObjectInstance;
            var newEndDate = newValue;
            var newStartDate = model.StartDate;

            if (newEndDate <= newStartDate)
            {
                return new ValidationResult("End Date must be after Start Date.", new[] { context.DisplayName });
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// The result depends on the dates and subject name as well as on the purpose.
        /// </summary>
        public static ValidationResult ValidatePurpose(ICryptographicIdentityPurpose purpose, ValidationContext context)
        {
            var model = (SelfSignedIdentityCreationViewModel)context.ObjectInstance;
            var generationData = model.GetGenerationData();
            var validationResult = purpose.Validate(generationData);

            if (!validationResult.IsValid)
            {
                return new ValidationResult(validationResult.Error, new[] { context.DisplayName });
            }

            return ValidationResult.Success;
        }
    }
}
