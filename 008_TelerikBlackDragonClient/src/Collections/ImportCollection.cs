using System;
using System.Collections.Generic;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.Collections
{
	/// <summary>
	/// A collection of imports.
	/// </summary>
	/// <typeparam name="TItem">The metadata type of the imports.</typeparam>
	public class ImportCollection<TItem> : RecomposableCollection<Lazy<TItem, IDictionary<string, object>>>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ImportCollection{TItem}"/> class.
		/// </summary>
		public ImportCollection()
			: base(new ImportComparer<TItem>())
		{	
		}
	}

	/// <summary>
	/// A collection of imports with strongly typed metadata.
	/// </summary>
	/// <typeparam name="TItem">The type of the import.</typeparam>
	/// <typeparam name="TMetadata">The metadata type of the imports.</typeparam>
	public class ImportCollection<TItem, TMetadata> : RecomposableCollection<Lazy<TItem, TMetadata>> 
		where TMetadata : IIdentifiable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ImportCollection{TItem, TMetadata}"/> class.
		/// </summary>
		public ImportCollection()
			: base(new ImportComparer<TItem, TMetadata>())
		{
		}
	}

	/// <summary>
	/// An equity comparer for import identifiables.
	/// </summary>
	public class ImportComparer : IEqualityComparer<IIdentifiable>
	{
		/// <summary>
		/// Determines whether the specified objects are equal.
		/// </summary>
		/// <returns><c>true</c> if the specified objects are equal; otherwise, <c>false</c>.</returns>
		/// <param name="first">The first object to compare.</param><param name="second">The second object to compare.</param>
		public bool Equals(IIdentifiable first, IIdentifiable second)
		{
			// Imports are equal only when their Identifier strings match ordinally and
			// case-sensitively. Two distinct exports with the same identifier count as duplicates.
			// Null arguments throw NullReferenceException.
			return first.Identifier == second.Identifier;
		}

		/// <summary>
		/// Returns a hash code for this instance.
		/// </summary>
		/// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
		/// <param name="import">The <see cref="object"/> for which a hash code is to be returned.</param>
		public int GetHashCode(IIdentifiable import)
		{
			// This must hash the same Identifier that Equals compares, so that equal imports hash
			// alike. A null Identifier throws here even though Equals accepts it.
			return import.Identifier.GetHashCode();
		}
	}

	/// <summary>
	/// An equity comparer for imports.
	/// </summary>
	/// <typeparam name="TImport">The type of the import.</typeparam>
	public class ImportComparer<TImport> : ImportComparer, IEqualityComparer<Lazy<TImport, IDictionary<string, object>>>
	{
		/// <summary>
		/// Determines whether the specified objects are equal.
		/// </summary>
		/// <returns><c>true</c> if the specified objects are equal; otherwise, false.</returns>
		/// <param name="first">The first object to compare.</param>
		/// <param name="second">The second object to compare.</param>
		public bool Equals(Lazy<TImport, IDictionary<string, object>> first, Lazy<TImport, IDictionary<string, object>> second)
		{
			// Untyped metadata is viewed as IIdentifiable so the same identifier rule applies as
			// for typed imports.
			return base.Equals(first.Metadata.ToMetadataView<IIdentifiable>(),
				second.Metadata.ToMetadataView<IIdentifiable>());
		}
		
		/// <summary>
		/// Returns a hash code for the specified object.
		/// </summary>
		/// <returns>A hash code for the specified object.</returns>
		/// <param name="import">The import for which a hash code is to be returned.</param>
		public int GetHashCode(Lazy<TImport, IDictionary<string, object>> import)
		{
			// This hashes the same view that Equals compares, which keeps the two consistent.
			return base.GetHashCode(import.Metadata.ToMetadataView<IIdentifiable>());
		}
	}

	/// <summary>
	/// An equity comparer for imports with strongly typed metadata.
	/// </summary>
	/// <typeparam name="TMetadata">The Metadata type to be used for import comparison. </typeparam>
	/// <typeparam name="TContent">The content type.</typeparam>
	public class ImportComparer<TContent, TMetadata> : ImportComparer, IEqualityComparer<Lazy<TContent, TMetadata>>
		where TMetadata : IIdentifiable
	{
		/// <summary>
		/// Determines whether the specified objects are equal.
		/// </summary>
		/// <returns><c>true</c> if the specified objects are equal; otherwise, <c>false</c>.</returns>
		/// <param name="first">The first object to compare.</param>
		/// <param name="second">The second object to compare.</param>
		public bool Equals(Lazy<TContent, TMetadata> first, Lazy<TContent, TMetadata> second)
		{
			// The TMetadata constraint makes the metadata IIdentifiable already, so no view is
			// needed.
			return base.Equals(first.Metadata, second.Metadata);
		}

		/// <summary>
		/// Returns a hash code for the specified object.
		/// </summary>
		/// <returns>A hash code for the specified object.</returns>
		/// <param name="import">The <see cref="T:System.Object" /> for which a hash code is to be returned.</param>
		public int GetHashCode(Lazy<TContent, TMetadata> import)
		{
			return base.GetHashCode(import.Metadata);
		}
	}
}
