/*
 * Base for predicates that judge export metadata and announce through ConditionChanged when their
 * answer may change. The generic variant turns the raw dictionary into a typed view before
 * IsSupportedCore runs.
 */
namespace Telerik.BlackDragon.Client.ComponentModel
{
	using System.Collections.Generic;

	public abstract class InteractionPredicateBase : IInteractionPredicate
	{
		public abstract bool IsSupported(IDictionary<string, object> metadata);

		public event System.EventHandler ConditionChanged;

		protected void RaiseConditionChanged()
		{
			// Copying to a local means a handler that unsubscribes between the null check and the
			// call cannot cause a null invocation.
			var handler = this.ConditionChanged;

			if (handler != null)
			{
				handler(this, System.EventArgs.Empty);
			}
		}
	}

	public abstract class InteractionPredicateBase<TMetadata> : InteractionPredicateBase
	{
		public override bool IsSupported(IDictionary<string, object> metadata)
		{
			var metadataView = metadata.ToMetadataView<TMetadata>();

			return this.IsSupportedCore(metadataView);
		}

		protected abstract bool IsSupportedCore(TMetadata metadata);
	}
}
