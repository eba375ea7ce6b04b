using System.Collections;

namespace App.Banking {
	/* The list the engines keep their records in. */
	internal sealed class ItemList {
		private ArrayList items = new ArrayList();

		public int Add(object item) { return items.Add(item); }
		public void Clear() { items.Clear(); }

		public int GetCount() { return items.Count; }

		public object GetItem(int index) { return items[index]; }

		/* The last item, or null when the list is empty. */
		public object GetLast() { return items.Count == 0 ? null : items[items.Count - 1]; }
	}
}
