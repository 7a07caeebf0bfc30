/*
 * Tracks which adornments belong to which container and hands each real change to abstract hooks
 * that a derived class implements to place, move or remove the visual. Each public method first
 * checks or updates a private map from container to a set of adornments. It calls AddCore,
 * UpdateCore or RemoveCore only when that map shows the change applies. So a duplicate add, an
 * update of an unknown pair or a removal of an absent pair returns false without touching the
 * hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Telerik.BlackDragon.Client.UI.Editor;

namespace Telerik.BlackDragon.Client.UI.Services
{
	public abstract class AdornmentServiceBase<TContainer, TAdornment> : IAdornmentService<TContainer, TAdornment>
	{
		#region Dictionary Implementation

		/// <summary>
		/// A container's entry is created on its first add and stays after its last adornment is
		/// removed, so enumerating containers can yield ones with empty sets.
		/// </summary>
		private class AdornmentDictionary : IEnumerable<TContainer>
		{
			private readonly IDictionary<TContainer, AdornmentCollection> dictionary;

			public AdornmentDictionary()
			{
				this.dictionary = new Dictionary<TContainer, AdornmentCollection>();
			}

			/// <summary>
			/// Returns the stored set itself rather than a copy, or an empty sequence for a
			/// container that was never added.
			/// </summary>
			public IEnumerable<TAdornment> GetAdornments(TContainer container)
			{
				AdornmentCollection value;
				if (this.dictionary.TryGetValue(container, out value))
				{
					return value;
				}

				return Enumerable.Empty<TAdornment>();
			}

			public bool HasAdornment(TContainer container, TAdornment adornment)
			{
				AdornmentCollection value;
				return this.dictionary.TryGetValue(container, out value) && value.HasAdornment(adornment);
			}

			/// <summary>
			/// Creates the set on first use; returns false when the adornment is already in that
			/// container's set, just as HashSet.Add does.
			/// </summary>
			public bool AddAdornment(TContainer container, TAdornment adornment)
			{
				AdornmentCollection value;
				if (!this.dictionary.TryGetValue(container, out value))
				{
					value = new AdornmentCollection();
					this.dictionary.Add(container, value);
				}

				return value.AddAdornment(adornment);
			}

			public bool RemoveAdornment(TContainer container, TAdornment adornment)
			{
				AdornmentCollection value;
				return this.dictionary.TryGetValue(container, out value) && value.RemoveAdornment(adornment);
			}

			public void ClearAdornments()
			{
				this.dictionary.Clear();
			}

			public IEnumerator<TContainer> GetEnumerator()
			{
				return this.dictionary.Keys.GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.dictionary.Keys.GetEnumerator();
			}
		}

		/// <summary>
		/// Backed by a HashSet, so membership follows TAdornment's default equality and each
		/// adornment appears at most once per container, though the same adornment may sit under
		/// several containers.
		/// </summary>
		private class AdornmentCollection : IEnumerable<TAdornment>
		{
			private readonly ISet<TAdornment> collection;

			public AdornmentCollection()
			{
				this.collection = new HashSet<TAdornment>();
			}

			public bool HasAdornment(TAdornment adornment)
			{
				return this.collection.Contains(adornment);
			}

			public bool AddAdornment(TAdornment adornment)
			{
				return this.collection.Add(adornment);
			}

			public bool RemoveAdornment(TAdornment adornment)
			{
				return this.collection.Remove(adornment);
			}

			public IEnumerator<TAdornment> GetEnumerator()
			{
				return this.collection.GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return this.collection.GetEnumerator();
			}
		}

		#endregion

		private readonly AdornmentDictionary dictionary;

		public AdornmentServiceBase()
		{
			this.dictionary = new AdornmentDictionary();
		}

		public IEnumerable<TAdornment> GetAdornments(TContainer container)
		{
			return this.dictionary.GetAdornments(container);
		}

		public bool HasAdornment(TContainer container, TAdornment adornment)
		{
			return this.dictionary.HasAdornment(container, adornment);
		}

		/// <summary>
		/// AddCore runs only after the pair has been recorded, so adding the same pair a second
		/// time leaves the visual alone and returns false.
		/// </summary>
		public bool AddAdornment(TContainer container, TAdornment adornment, Point location, AdornmentPlacement placement)
		{
			if (this.dictionary.AddAdornment(container, adornment))
			{
				this.AddCore(container, adornment, location, placement);
				return true;
			}

			return false;
		}

		public bool UpdateAdornment(TContainer container, TAdornment adornment, Point location, AdornmentPlacement placement)
		{
			if (this.dictionary.HasAdornment(container, adornment))
			{
				this.UpdateCore(container, adornment, location, placement);
				return true;
			}

			return false;
		}

		public bool RemoveAdornment(TContainer container, TAdornment adornment)
		{
			if (this.dictionary.RemoveAdornment(container, adornment))
			{
				this.RemoveCore(container, adornment);
				return true;
			}

			return false;
		}

		/// <summary>
		/// RemoveCore is called while the containers and their sets are being enumerated, so
		/// overrides must not add or remove adornments on this service during a clear; the map is
		/// emptied only after every pair has been passed to RemoveCore.
		/// </summary>
		public void ClearAdornments()
		{
			foreach (var container in this.dictionary)
			{
				var adornments = this.dictionary.GetAdornments(container);
				foreach (var adornment in adornments)
				{
					this.RemoveCore(container, adornment);
				}
			}

			this.dictionary.ClearAdornments();
		}

		protected abstract void AddCore(TContainer container, TAdornment adornment, Point location, AdornmentPlacement placement);

		protected abstract void UpdateCore(TContainer container, TAdornment adornment, Point location, AdornmentPlacement placement);

		protected abstract void RemoveCore(TContainer container, TAdornment adornment);
	}
}
