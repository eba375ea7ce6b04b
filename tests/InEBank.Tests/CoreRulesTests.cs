using System;
using System.Reflection;
using App.Banking;
using Xunit;

namespace InEBank.Tests {
	public class OfxDateTimeTests {
		private static OfxDateTime Date(int hour, int offset) {
			OfxDateTime date = new OfxDateTime();
			date.SetYear(2026); date.SetMonth(1); date.SetDay(2);
			date.SetHour24(hour); date.SetMinute(4); date.SetSecond(5); date.SetMillisecond(6);
			date.SetOffsetHours(offset);
			return date;
		}

		private static string Format(OfxDateTime date, string pattern) {
			TextBuffer output = new TextBuffer();
			date.Format(output, pattern);
			return output.GetText();
		}

		[Fact]
		public void FormatsAnOfxDateWithItsTimeZone() {
			// Offset -5 is named EST and offset 0 is named GMT.
			Assert.Equal("20260102150405.006[-5:EST]", Format(Date(15, -5), "YYYYMMddHHmmss.xxx[G:Z]"));
			Assert.Equal("20260102030405.006[+0:GMT]", Format(Date(3, 0), "YYYYMMddHHmmss.xxx[G:Z]"));
		}

		private static string Parse(string text, bool zoned) {
			bool[] hasOffset = new bool[1];
			// hasOffset is a one-element array that reports whether the text held a zone.
			OfxDateTime date = OfxConnection.ParseFieldPath(null, new TextBuffer(text), hasOffset);
			Assert.Equal(zoned, hasOffset[0]);
			return Format(date, "YYYYMMddHHmmss.xxx[G]");
		}

		[Fact]
		public void ParsesOfxDatesWithAndWithoutATimeZone() {
			Assert.Equal("20260102150405.006[-5]", Parse("20260102150405.006[-5:EST]", true));
			// "-0500" is read as -5 hours, and missing milliseconds read as .000.
			Assert.Equal("20260102150405.000[-5]", Parse("20260102150405[-0500:EST]", true));
			// A date alone is midnight at offset 0, and hasOffset stays false.
			Assert.Equal("20260102000000.000[+0]", Parse("20260102", false));
			/* A field cut short is no date. */
			Assert.Null(OfxConnection.ParseFieldPath(null, new TextBuffer("2026010"), new bool[1]));
		}

		[Fact]
		public void FormatsWithoutATimeZone() {
			Assert.Equal("01/02/2026 15:04:05", Format(Date(15, -5), "MM/dd/yyyy HH:mm:ss"));
			// h is unpadded 12-hour, AA is AM/PM, MMM is the short month and yy is the two-digit
			// year.
			Assert.Equal("3:04 PM, Jan 26", Format(Date(15, 0), "h:mm AA, MMM yy"));
			// Quoted text is copied as it stands. Hour 0 is 12 AM in 12-hour form and 00 in HH.
			Assert.Equal("12 AM at 00", Format(Date(0, 0), "hh AA 'at' HH"));
		}
	}

	public class EscapedTemplateTests {
		[Fact]
		public void ExpandsNumberedFieldsAndEscapedMarkers() {
			EscapedTemplate template = new EscapedTemplate();
			template.Load("<TRNUID>~0~\r\n<ACCTID>~1~ ~~ ~0~\r\n");
			TextBuffer output = new TextBuffer();
			output.SetText("kept ");
			// false appends to the buffer's text, and true (below) replaces it. ~~ writes one ~,
			// and a field may be used twice.
			template.Expand(output, new string[] { "42", "1001" }, 2, false);
			Assert.Equal("kept <TRNUID>42\r\n<ACCTID>1001 ~ 42\r\n", output.GetText());
			template.Expand(output, new string[] { "7", "8" }, 2, true);
			Assert.Equal("<TRNUID>7\r\n<ACCTID>8 ~ 7\r\n", output.GetText());
			/* A field that ends the template is expanded as any other. */
			template.Load("<A>~0~");
			template.Expand(output, new string[] { "x" }, 1, true);
			Assert.Equal("<A>x", output.GetText());
		}

		[Fact]
		public void LeavesAnUnclosedFieldAsItsName() {
			EscapedTemplate template = new EscapedTemplate();
			template.Load("<A>~0");
			TextBuffer output = new TextBuffer();
			template.Expand(output, new string[] { "x" }, 1, true);
			// An unclosed marker writes its field name as text, not the value.
			Assert.Equal("<A>0", output.GetText());
		}
	}

	[CollectionDefinition("Time zone", DisableParallelization = true)]
	public class TimeZoneCollection { }

	/* Runs alone: it moves the process to another time zone and back. */
	[Collection("Time zone")]
	public class HalfHourZoneTests {
		private static void UseZone(string zone) {
			// TZ, the cached zone data and TimeZone's private cached zone are all reset, so both
			// zone APIs read the new zone.
			Environment.SetEnvironmentVariable("TZ", zone);
			TimeZoneInfo.ClearCachedData();
			typeof(TimeZone).GetField("currentTimeZone", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		[Fact]
		public void KeepsTheMinutesOfAHalfHourZone() {
			string saved = Environment.GetEnvironmentVariable("TZ");
			UseZone("Asia/Kolkata");
			try {
				OfxDateTime date = new OfxDateTime(new DateTime(2026, 1, 2, 15, 4, 5));
				TextBuffer output = new TextBuffer();
				date.Format(output, "YYYYMMddHHmmss[G:Z] GGG");
				// +5:30 is written "+5.30" by G and "+0530" by GGG. The zone has no name for Z.
				Assert.Equal("20260102150405[+5.30:] +0530", output.GetText());
				/* A server's date without a zone is local time, and stays so. */
				OfxConnection engine = new OfxConnection(new RecordingOwner(), new object());
				Assert.Equal("01/02/2026 15:04:05", engine.FormatDateText(new TextBuffer(), "20260102150405"));
			} finally {
				// Puts back the saved TZ. When none was set, the saved value is null.
				UseZone(saved);
			}
		}
	}
}
