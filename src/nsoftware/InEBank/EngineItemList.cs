using System;
using System.Collections;
using System.Collections.Generic;
using App.Banking;

namespace nsoftware.InEBank {
	/// <summary>
	/// The plumbing of the components' lists: a live view over a list the engine keeps its records in.
	/// Each item is made when asked for and reads its record in the engine, so the list shows the
	/// engine's state at the time of the read. A list built read-only refuses Add and Clear.
	/// </summary>
	public abstract class EngineItemList<T> : IEnumerable<T> where T : class {
		private ItemList items;
		private bool readOnly;

		internal EngineItemList(ItemList items, bool readOnly) {
			this.items = items;
			this.readOnly = readOnly;
		}

		/* The item over an engine record, and (for a writable list) the record behind an item. */
		internal abstract T Wrap(object record);
		internal virtual object Unwrap(T item) { throw new NotSupportedException(); }

		public int Count {
			get { return items.GetCount(); }
		}

		public bool IsReadOnly {
			get { return readOnly; }
		}

		public T this[int index] {
			get { return Wrap(items.GetItem(index)); }
		}

		/// <summary>Adds the item's record to the engine's list.</summary>
		public void Add(T item) {
			if (readOnly) throw new NotSupportedException("The list is read-only.");
			items.Add(Unwrap(item));
		}

		public void Clear() {
			if (readOnly) throw new NotSupportedException("The list is read-only.");
			items.Clear();
		}

		public IEnumerator<T> GetEnumerator() {
			for (int i = 0; i < Count; i++) yield return this[i];
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}

	/* Runs an engine call for an item, giving its error as the public exception. */
	internal static class EngineItemCall {
		internal static void Run(Action call) {
			try {
				call();
			} catch (EngineException ex) {
				throw new InEBankException(ex);
			}
		}

		internal static R Run<R>(Func<R> call) {
			try {
				return call();
			} catch (EngineException ex) {
				throw new InEBankException(ex);
			}
		}
	}
}
