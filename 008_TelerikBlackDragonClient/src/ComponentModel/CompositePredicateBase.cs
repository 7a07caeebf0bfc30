/*
 * Combines imported interaction predicates with a logical AND. Collection change events subscribe
 * to each added predicate's ConditionChanged and unsubscribe removed ones. Each add, each removal
 * and each child condition change raises this object's own ConditionChanged, so listeners check
 * again.
 */
namespace Telerik.BlackDragon.Client.ComponentModel
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Linq;
	using System.Collections.Specialized;
	using Telerik.BlackDragon.Common;

	public abstract class CompositePredicateBase : InteractionPredicateBase, IPartImportsSatisfiedNotification
	{
		protected readonly RecomposableCollection<IInteractionPredicate> predicates;

		protected CompositePredicateBase()
		{
			this.predicates = new RecomposableCollection<IInteractionPredicate>();

			this.predicates.CollectionChanged += this.OnPredicatesChanged;
		}

		/// <summary>
		/// Passes the composition notification on to the recomposable collection.
		/// </summary>
		public void OnImportsSatisfied()
		{
			this.predicates.OnImportsSatisfied();
		}

		public override bool IsSupported(IDictionary<string, object> metadata)
		{
			// With no predicates, All returns true, so every metadata set is supported.
			return this.predicates.All(predicate => predicate.IsSupported(metadata));
		}

		private void OnPredicatesChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
		{
			switch (eventArgs.Action)
			{

			case NotifyCollectionChangedAction.Add:
				this.RegisterPredicateImports(eventArgs.NewItems);
				break;

			case NotifyCollectionChangedAction.Remove:
				this.UnregisterPredicateImports(eventArgs.OldItems);
				break;
			}
		}

		private void RegisterPredicateImports(IEnumerable imports)
		{
			var predicates = imports.Cast<IInteractionPredicate>();

			foreach (var predicate in predicates)
			{
				predicate.ConditionChanged += this.OnConditionChanged;
			}

			// Raised once per batch, after every new predicate is subscribed, because the combined
			// result may have changed.
			this.RaiseConditionChanged();
		}

		private void UnregisterPredicateImports(IEnumerable imports)
		{
			var predicates = imports.Cast<IInteractionPredicate>();

			foreach (var predicate in predicates)
			{
				// Without unsubscribing, a removed predicate would still trigger this composite's
				// ConditionChanged.
				predicate.ConditionChanged -= this.OnConditionChanged;
			}

			this.RaiseConditionChanged();
		}

		private void OnConditionChanged(object sender, EventArgs eventArgs)
		{
			this.RaiseConditionChanged();
		}
	}
}
