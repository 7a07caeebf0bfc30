/*
 * Keeps a target collection of TOutput items in step with a set of lazy imports and their
 * metadata. When imports are added, each one that passes the predicate is turned into an item by
 * the factory and added, unless an item with the same Identifier is already there. Removed imports
 * take out the matching item. OnConditionChanged checks every import against the predicate again.
 * Matching always uses the Identifier read from the import's metadata, never object identity.
 */
namespace Telerik.BlackDragon.Client.Collections
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Linq;
	using System.Collections.Specialized;
	using Telerik.BlackDragon.Client.ComponentModel;

	public class ImportCollectionAdapter<TInput, TMetadata, TOutput> : IPartImportsSatisfiedNotification
		where TOutput : IIdentifiable
	{
		private readonly ICollection<TOutput> collection;
		private readonly ImportCollection<TInput> imports;
		private readonly Converter<Lazy<TInput, TMetadata>, TOutput> factory;
		private readonly Predicate<IDictionary<string, object>> predicate;

		public ImportCollection<TInput> Imports
		{
			get { return this.imports; }
		}

		/// <summary>
		/// With no predicate given, every import's metadata is accepted.
		/// </summary>
		public ImportCollectionAdapter(ICollection<TOutput> collection, Converter<Lazy<TInput, TMetadata>, TOutput> factory)
			: this(collection, factory, metadata => true)
		{
		}

		public ImportCollectionAdapter(ICollection<TOutput> collection, Converter<Lazy<TInput, TMetadata>, TOutput> factory, Predicate<IDictionary<string, object>> predicate)
		{
			this.collection = collection;
			this.factory = factory;
			this.predicate = predicate;
			this.imports = new ImportCollection<TInput>();
			
			// Subscribing here routes every later change to the imports into the target
			// collection.
			this.imports.CollectionChanged += this.OnImportsChanged;

		}

		/// <summary>
		/// Passes the composition notification on to the import collection.
		/// </summary>
		public void OnImportsSatisfied()
		{
			this.imports.OnImportsSatisfied();
		}

		private void OnImportsChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
		{
			// Only Add and Remove are handled; Replace, Move and Reset events change nothing in
			// the target collection.
			switch (eventArgs.Action)
			{

				case NotifyCollectionChangedAction.Add:
					this.ImportItems(eventArgs.NewItems);
					break;

				case NotifyCollectionChangedAction.Remove:
					this.RemoveItems(eventArgs.OldItems);
					break;

			}
		}

		private void ImportItems(System.Collections.IEnumerable items)
		{
			// The cast runs lazily during the loop, so an item of another type throws
			// InvalidCastException partway through the loop.
			var imports = items
				.Cast<Lazy<TInput, IDictionary<string, object>>>()
				.Where(this.IsSupported);

			foreach (var import in imports)
			{
				this.ImportItem(import);
			}
		}

		private void RemoveItems(System.Collections.IEnumerable items)
		{
			// Removal skips the predicate, so an item goes whether or not it still qualifies;
			// RemoveItem ignores imports that have no item.
			var imports = items.Cast<Lazy<TInput, IDictionary<string, object>>>();

			foreach (var import in imports)
			{
				this.RemoveItem(import);
			}
		}

		/// <summary>
		/// Both branches are idempotent, so calling this repeatedly neither duplicates present
		/// items nor fails on absent ones.
		/// </summary>
		public void OnConditionChanged()
		{
			foreach (var import in this.Imports)
			{
				if (this.IsSupported(import))
				{
					this.ImportItem(import);
				}
				else
				{
					this.RemoveItem(import);
				}
			}
		}

		private void ImportItem(Lazy<TInput, IDictionary<string, object>> import)
		{
			// An existing item with the same Identifier blocks the add, so a duplicate import
			// yields one item.
			if (!this.ContainsItem(import))
			{
				var item = this.CreateItem(import);

				this.collection.Add(item);
			}
		}

		private void RemoveItem(Lazy<TInput, IDictionary<string, object>> import)
		{
			var item = this.FindItem(import);

			if (item != null)
			{
				this.collection.Remove(item);
			}
		}

		private bool IsSupported(Lazy<TInput, IDictionary<string, object>> import)
		{
			return this.predicate(import.Metadata);
		}

		private bool ContainsItem(Lazy<TInput, IDictionary<string, object>> import)
		{
			var metadata = import.Metadata.ToMetadataView<IIdentifiable>();

			return this.collection.Any(item => item.Identifier == metadata.Identifier);
		}

		private TOutput FindItem(Lazy<TInput, IDictionary<string, object>> import)
		{
			var metadata = import.Metadata.ToMetadataView<IIdentifiable>();

			return this.collection.FirstOrDefault(item => item.Identifier == metadata.Identifier);
		}

		private TOutput CreateItem(Lazy<TInput, IDictionary<string, object>> import)
		{
			// The untyped metadata dictionary is turned into a TMetadata view before the factory
			// sees it.
			return this.factory(import.ToMetadataView<TInput, TMetadata>()); 
		}
	}
}
