using App.Banking;

namespace nsoftware.InEBank {
	/// <summary>A child element of the current element of an OFX aggregate.</summary>
	public class XMLElement {
		private OfxElementInfo obj;
		internal XMLElement(OfxElementInfo obj) { this.obj = obj; }

		public string Name { get { return obj.GetName(); } }
		public string Namespace { get { return obj.GetNamespace(); } }
		public string Prefix { get { return obj.GetPrefix(); } }
		public string Text { get { return obj.GetText(); } }
	}

	public class XMLElementList : EngineItemList<XMLElement> {
		internal XMLElementList(ItemList items, bool readOnly) : base(items, readOnly) { }
		internal override XMLElement Wrap(object record) { return new XMLElement((OfxElementInfo)record); }
	}

	/// <summary>A namespace declared for the current element of an OFX aggregate or one of its ancestors.</summary>
	public class XMLNamespace {
		private OfxNamespaceInfo obj;
		internal XMLNamespace(OfxNamespaceInfo obj) { this.obj = obj; }

		public string Prefix { get { return obj.GetPrefix(); } }
		public string URI { get { return obj.GetUri(); } }
	}

	public class XMLNamespaceList : EngineItemList<XMLNamespace> {
		internal XMLNamespaceList(ItemList items, bool readOnly) : base(items, readOnly) { }
		internal override XMLNamespace Wrap(object record) { return new XMLNamespace((OfxNamespaceInfo)record); }
	}
}
