/*
 * Exported IInteractionContext that collects every IInteractionPredicate export through a
 * recomposable ImportMany, so its IsSupported is the AND of all of them.
 */
namespace Telerik.BlackDragon.Client.ComponentModel
{
	using System.Collections.Generic;
	using System.ComponentModel.Composition;

	[Export(typeof(IInteractionContext))]
	internal class InteractionContext : CompositePredicateBase, IInteractionContext
	{
		[ImportMany(AllowRecomposition = true)]
		public ICollection<IInteractionPredicate> Predicates
		{
			get { return this.predicates; }
		}
	}
}
