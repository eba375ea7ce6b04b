using System.Collections.Generic;
using App.Banking;
using Xunit;

namespace InEBank.Tests {
	public class OfxReaderTests {
		private const string Sgml = "OFXHEADER:100\r\nDATA:OFXSGML\r\nVERSION:102\r\n\r\n"
			+ "<OFX>\r\n<SIGNONMSGSRSV1>\r\n<SONRS>\r\n<STATUS>\r\n<CODE>0\r\n<SEVERITY>INFO\r\n</STATUS>\r\n<LANGUAGE>ENG\r\n</SONRS>\r\n</SIGNONMSGSRSV1>\r\n"
			+ "<BANKMSGSRSV1>\r\n<STMTTRNRS>\r\n<TRNUID>1001\r\n<STMTRS>\r\n<BANKTRANLIST>\r\n<DTSTART>20260101\r\n"
			+ "<STMTTRN>\r\n<TRNAMT>-5.00\r\n<MEMO>\r\n<NAME>A &amp; B\r\n</STMTTRN>\r\n<STMTTRN>\r\n<TRNAMT>7.00\r\n<NAME>C\r\n</STMTTRN>\r\n"
			+ "</BANKTRANLIST>\r\n</STMTRS>\r\n</STMTTRNRS>\r\n</BANKMSGSRSV1>\r\n</OFX>\r\n";

		private const string Xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<?OFX OFXHEADER=\"200\" VERSION=\"211\" SECURITY=\"NONE\"?>\r\n"
			+ "<OFX xmlns=\"urn:ofx\"><SIGNONMSGSRSV1><SONRS><STATUS><CODE>0</CODE><SEVERITY>INFO</SEVERITY></STATUS>"
			+ "<b:EXT xmlns:b=\"urn:bank\"><b:NOTE>hi</b:NOTE></b:EXT><LANGUAGE>ENG</LANGUAGE></SONRS></SIGNONMSGSRSV1></OFX>";

		private static string Names(ItemList list) {
			List<string> names = new List<string>();
			for (int index = 0; index < list.GetCount(); index++) names.Add(((OfxElementInfo)list.GetItem(index)).GetName());
			return string.Join(",", names);
		}

		private static OfxTagWriter Writer(string text) {
			OfxTagWriter writer = new OfxTagWriter(null, new object());
			writer.RegisterKnownTags();
			writer.StartDocument();
			writer.SetTrimText(true); writer.SetOptionalEndTags(true); writer.SetReadNamespaces(true);
			writer.Parse(text);
			return writer;
		}

		[Fact]
		public void AggregateJobReadsAnSgmlAndAnXmlAggregateByXPath() {
			SignonRequest engine = new SignonRequest(null, new object());
			engine.Submit(Sgml);
			Assert.Equal(Sgml, engine.GetValue());
			engine.SetXPath("/OFX/SIGNONMSGSRSV1/SONRS/STATUS");
			Assert.Equal("STATUS", engine.GetElement());
			Assert.Equal("SONRS", engine.GetParent());
			Assert.Equal("CODE,SEVERITY", Names(engine.GetChildren()));
			engine.SetXPath("../LANGUAGE");
			Assert.Equal("ENG", engine.GetText());
			engine.SetXPath("/OFX/BANKMSGSRSV1/STMTTRNRS/STMTRS/BANKTRANLIST/STMTTRN");
			/* MEMO's end tag is left out and it holds no text: NAME follows it. */
			Assert.Equal("TRNAMT,MEMO,NAME", Names(engine.GetChildren()));
			engine.SetXPath("/OFX/BANKMSGSRSV1/STMTTRNRS/STMTRS/BANKTRANLIST/STMTTRN[1]/NAME");
			Assert.Equal("A & B", engine.GetText());
			Assert.True(engine.IsSet("../../STMTTRN[2]"));
			Assert.False(engine.IsSet("../../STMTTRN[3]"));
			Assert.Equal("/OFX/BANKMSGSRSV1/STMTTRNRS/STMTRS/BANKTRANLIST/STMTTRN[1]/NAME", engine.GetXPath());

			engine.Submit(Xml);
			engine.SetXPath("/OFX/SIGNONMSGSRSV1/SONRS/b:EXT");
			Assert.Equal("EXT", engine.GetElement());
			Assert.Equal("b", engine.GetPrefix());
			Assert.Equal("urn:bank", engine.GetNamespace());
			Assert.Equal("NOTE", Names(engine.GetChildren()));
			ItemList namespaces = engine.GetNamespaces();
			Assert.Equal(2, namespaces.GetCount());
			Assert.Equal("urn:ofx", ((OfxNamespaceInfo)namespaces.GetItem(0)).GetUri());
			Assert.Equal("b", ((OfxNamespaceInfo)namespaces.GetItem(1)).GetPrefix());
			engine.SetXPath("../STATUS/CODE");
			Assert.Equal("0", engine.GetText());
			Assert.Equal("urn:ofx", engine.GetNamespace());
			Assert.Equal("STATUS", engine.GetParent());
		}

		[Fact]
		public void TagWriterClosesLeafElementsAndKeepsAggregatesOpen() {
			OfxTagWriter writer = Writer(Sgml);
			writer.MoveTo("/OFX/BANKMSGSRSV1/STMTTRNRS/STMTRS/BANKTRANLIST/STMTTRN");
			/* MEMO holds no text, yet it is closed before NAME. */
			Assert.Equal("<STMTTRN><TRNAMT>-5.00</TRNAMT><MEMO></MEMO><NAME>A &amp; B</NAME></STMTTRN>", writer.GetMarkup());
			/* The aggregate text reads back the same. */
			OfxReader again = new OfxReader(null, new object());
			again.Parse(writer.GetMarkup());
			again.MoveTo("NAME");
			Assert.Equal("A & B", again.GetText());
		}

		[Fact]
		public void TagWriterRefusesAnAggregateItDoesNotKnowUntilItIsRegistered() {
			string text = "<OFX><SIGNONMSGSRSV1><SONRS><XBANK.INFO><ID>7</XBANK.INFO></SONRS></SIGNONMSGSRSV1></OFX>";
			Assert.Equal(201, Assert.Throws<EngineException>(() => Writer(text)).GetCode());
			OfxTagWriter writer = new OfxTagWriter(null, new object());
			writer.RegisterKnownTags();
			writer.RegisterTag("XBANK.INFO");
			writer.SetTrimText(true); writer.SetOptionalEndTags(true); writer.SetReadNamespaces(true);
			writer.Parse(text);
			writer.MoveTo("SIGNONMSGSRSV1/SONRS/XBANK.INFO/ID");
			Assert.Equal("7", writer.GetText());
		}

		[Fact]
		public void IndexedRelativeAndRootPaths() {
			OfxTagWriter writer = Writer(Sgml);
			Assert.Equal("OFX", writer.GetElementName());
			Assert.Equal(2, writer.GetChildCount());
			writer.MoveTo("[2]/[1]/[2]/[1]");
			Assert.Equal("BANKTRANLIST", writer.GetElementName());
			/* [n] counts every child from 1, NAME[n] the children of that name. */
			writer.MoveTo("[2]");
			writer.MoveTo("TRNAMT");
			Assert.Equal("-5.00", writer.GetText());
			writer.MoveTo("../../STMTTRN[2]/NAME");
			Assert.Equal("C", writer.GetText());
			string path = writer.GetCurrentPath();
			writer.MoveTo("/");
			Assert.Equal("OFX", writer.GetElementName());
			writer.MoveTo(path);
			Assert.Equal("C", writer.GetText());
			/* "." is the current element; an empty path names none and moves nowhere. */
			Assert.True(writer.HasElement("."));
			Assert.False(writer.HasElement(""));
			writer.MoveTo("");
			Assert.Equal(path, writer.GetCurrentPath());
			writer.MoveTo("/OFX");
			/* No parent above the root, and a path that does not exist: the element stays. */
			Assert.False(writer.HasElement(".."));
			Assert.Equal(207, Assert.Throws<EngineException>(() => writer.MoveTo("..")).GetCode());
			Assert.False(writer.HasElement("SIGNONMSGSRSV1/SONRS/STATUS[2]"));
			Assert.False(writer.HasElement("[0]"));
			Assert.Equal(207, Assert.Throws<EngineException>(() => writer.MoveTo("BANKMSGSRSV1/NOSUCH")).GetCode());
			Assert.Equal("/OFX", writer.GetCurrentPath());
		}

		[Theory]
		[InlineData("HTTP/1.1 500 Internal Server Error\r\nThe server failed.", 207)]
		[InlineData("OFXHEADER:100\r\nDATA:OFXSGML\r\n", 207)]
		[InlineData("<OFX><SIGNONMSGSRSV1><SONRS>", 207)]
		[InlineData("<OFX></OFX><OFX></OFX>", 207)]
		[InlineData("<OFX><STATUS><CODE>0</SEVERITY></STATUS></OFX>", 201)]
		[InlineData("<OFX><STATUS", 207)]
		public void MalformedInputIsRefused(string text, int code) {
			Assert.Equal(code, Assert.Throws<EngineException>(() => new OfxReader(null, null).Parse(text)).GetCode());
		}
	}
}
