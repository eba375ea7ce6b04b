/*
 * Builds OFX sign-on and transaction requests from stored settings, posts them through the
 * inherited HTTP connection and reads the server's reply back into per-transaction responses.
 * SendRequest drives one exchange. BuildOfxRequest fills version-specific templates and appends
 * the queued transactions grouped by message set. The reply then goes to ProcessResponseBody,
 * which checks the sign-on status, picks up session values and MFA challenges, and otherwise hands
 * off to ReadResponseMessages to match each reply to a queued transaction by TRNUID. One
 * OfxTagWriter in Document is restarted and reused for every parse, and date, amount,
 * image-download and file-saving helpers sit on top of the same send path.
 */
using System;
using System.IO;
using System.Globalization;
using nsoftware.InEBank;

namespace App.Banking
{
	internal class OfxConnection : HttpConnection
	{
		/// <summary>
		/// The one reader and writer used for every parse. ProcessStatus, CopyResponseValue and the
		/// GetResponseVar property all move its cursor, so its position after a call is part of the
		/// state the next call relies on.
		/// </summary>
		public OfxTagWriter Document;

		/// <summary>
		/// Document is created with a null first argument and the given context. The component
		/// becomes the event sink only when it implements IEventSink; without a sink, status and
		/// error events are dropped. An EngineException from Initialize goes to ReportError instead
		/// of escaping the constructor.
		/// </summary>
		public OfxConnection(object component, object context) : base(component, context)
		{
			Document = new OfxTagWriter(null, context);
			if (component is IEventSink)
			{
				owner = (IEventSink) component;
			}
			// This pattern formats the DTCLIENT stamp in BuildOfxRequest and the output of
			// ParseDate.
			SetOfxDateFormat("YYYYMMddHHmmss.xxx[G:Z]");
			SetBytesTransferred(0L);
			debugTrace = false;
			try
			{
				this.Initialize();
			}
			catch (EngineException ex)
			{
				ReportError(ex);
			}
		}

		/// <summary>
		/// requestTypes and messageSetNames are parallel: entry i of one names a transaction type
		/// and entry i of the other names the message set it is wrapped in, so STMT, INTRA and
		/// INTER all map to BANK. WriteRequestTransactions and ReadResponseMessages both hard-code
		/// nine entries, so both arrays must keep nine items in matching order.
		/// </summary>
		private static string[] requestTypes = new string[] { "ACCTINFO", "STMT", "INTRA", "CCSTMT", "LOANSTMT", "INVSTMT", "INTER", "BILLPAY", "PROF" };

		private static string[] messageSetNames = { "SIGNUP", "BANK", "BANK", "CREDITCARD", "LOAN", "INVSTMT", "BANK", "BILLPAY", "PROF" };

		/// <summary>
		/// Each template holds text with ~n~ slots that Expand fills from a string array by index.
		/// BuildOfxRequest reloads the header, sign-on and challenge templates for the current OFX
		/// version on every call.
		/// </summary>
		private EscapedTemplate headerTemplate = new EscapedTemplate();

		private EscapedTemplate signonTemplate = new EscapedTemplate();

		private EscapedTemplate passwordChangeTemplate = new EscapedTemplate();

		private EscapedTemplate challengeTemplate = new EscapedTemplate();

		internal BatchRequest CurrentTransaction = new BatchRequest();

		internal MfaPhrase CurrentChallenge = new MfaPhrase();

		private EscapedTemplate imageTemplate = new EscapedTemplate();

		private IEventSink owner = null;

		public TextBuffer OfxVersion = new TextBuffer();

		private TextBuffer ofxDateFormat = new TextBuffer();

		public TextBuffer DateFormat = new TextBuffer();

		private TextBuffer currencyFormat = new TextBuffer();

		private TextBuffer requestUrl = new TextBuffer();

		private TextBuffer userId = new TextBuffer();

		private TextBuffer userPass = new TextBuffer();

		private TextBuffer fiOrganization = new TextBuffer();

		private TextBuffer fiId = new TextBuffer();

		private TextBuffer appId = new TextBuffer();

		private TextBuffer appVersion = new TextBuffer();

		private TextBuffer clientReference = new TextBuffer();

		private TextBuffer ofxLogPath = new TextBuffer();

		/// <summary>
		/// Filled by SetEncoding and written into the OLDFILEUID slot of the 1.x header;
		/// newFileUid, filled by SetCompression, goes into NEWFILEUID. ResetFields sets both to
		/// NONE, and the 2.x header has both fixed at NONE.
		/// </summary>
		private TextBuffer oldFileUid = new TextBuffer();

		private TextBuffer newFileUid = new TextBuffer();

		private TextBuffer sessionCookie = new TextBuffer();

		private TextBuffer clientUid = new TextBuffer();

		private TextBuffer userCred1 = new TextBuffer();

		private TextBuffer userCred2 = new TextBuffer();

		private TextBuffer accessKey = new TextBuffer();

		private TextBuffer authToken = new TextBuffer();

		private TextBuffer newPassword = new TextBuffer();

		/// <summary>
		/// DownloadImage uses this text as the base file name for a saved image.
		/// </summary>
		public TextBuffer pendingText = new TextBuffer();

		private TextBuffer responseVar = new TextBuffer();

		/// <summary>
		/// Holds the TRNUID generated most recently in BuildOfxRequest. It is overwritten each time
		/// an image, password-change or challenge block is built, so after a build it holds the
		/// last of those.
		/// </summary>
		public TextBuffer RandomNonce = new TextBuffer();

		public TextBuffer RequestBody = new TextBuffer();

		/// <summary>
		/// Static, so it is captured once, from the culture current when the type is first used.
		/// Later culture changes do not affect ParseExact in ParseDate.
		/// </summary>
		private static System.Globalization.DateTimeFormatInfo dateFormatInfo = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;

		private static System.Globalization.DateTimeStyles dateStyles = System.Globalization.DateTimeStyles.AllowWhiteSpaces;

		private int statementType = 0;

		internal TextBuffer DownloadBuffer = new TextBuffer();

		/// <summary>
		/// Holds the queued requests and, after a reply, their responses. ReadResponseMessages adds
		/// a new entry for any reply whose TRNUID matches no queued request.
		/// </summary>
		private ItemList transactions = new ItemList();

		/// <summary>
		/// One list serves both directions. ProcessResponseBody clears it and fills it with the
		/// challenge phrases a server sends, and WriteMfaAnswers writes each entry's id and value
		/// into the sign-on when UseMfaAnswers is set.
		/// </summary>
		public ItemList ChallengeAnswers = new ItemList();

		public bool IncludeImages = false;

		public bool Overwrite = false;

		/// <summary>
		/// When true, BuildOfxRequest adds a challenge request and leaves out the transactions, and
		/// ProcessResponseBody stops before reading message sets. It is set by SubmitChallenge, by
		/// a challenge block in a reply and by status code 3000, and cleared by ResetFields.
		/// </summary>
		public bool MfaRequired = false;

		public bool UseMfaAnswers = false;

		public TextBuffer ResponseBody = new TextBuffer();

		public TextBuffer ServerMessages = new TextBuffer();

		/// <summary>
		/// When non-empty, the request carries an image request instead of transactions, and
		/// SendRequest keeps the reply without parsing it as OFX.
		/// </summary>
		public TextBuffer ImageReference = new TextBuffer();

		private static object sequenceLock = new object();

		/// <summary>
		/// Seeded from the clock in milliseconds when the type is first used, then advanced by
		/// NextSequence. It is public, so code that writes it directly can repeat seeds.
		/// </summary>
		public static long SequenceNumber = GetTimestamp();

		private bool debugTrace = false;

		/// <summary>
		/// Lowercase digits, so GenerateUuid output is lowercase hex.
		/// </summary>
		private static char[] hexDigits = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f' };

		internal static long GetTimestamp()
		{
			return Clock.GetMilliseconds();
		}

		/// <summary>
		/// Monitor.Enter and Exit in try/finally behave like a lock statement. Each caller gets the
		/// value after its own increment, so concurrent callers in one process receive different
		/// numbers.
		/// </summary>
		private static long NextSequence()
		{
			object monitorTarget;
			System.Threading.Monitor.Enter(monitorTarget = sequenceLock);
			try
			{
				return SequenceNumber = SequenceNumber + 1L;
			}
			finally
			{
				System.Threading.Monitor.Exit(monitorTarget);
			}
		}

		public string GetRequestUrl()
		{
			return requestUrl.GetText();
		}

		public string GetFiOrganization()
		{
			return fiOrganization.GetText();
		}

		public string GetFiId()
		{
			return fiId.GetText();
		}

		public string GetAppId()
		{
			return appId.GetText();
		}

		public string GetAppVersion()
		{
			return appVersion.GetText();
		}

		public string GetOfxVersion()
		{
			return OfxVersion.GetText();
		}

		public string GetUserId()
		{
			return userId.GetText();
		}

		public string GetUserPass()
		{
			return userPass.GetText();
		}

		public string GetSessionCookie()
		{
			return sessionCookie.GetText();
		}

		public string GetClientUid()
		{
			return clientUid.GetText();
		}

		public string GetUserCred1()
		{
			return userCred1.GetText();
		}

		public string GetUserCred2()
		{
			return userCred2.GetText();
		}

		public string GetAccessKey()
		{
			return accessKey.GetText();
		}

		public string GetAuthToken()
		{
			return authToken.GetText();
		}

		public string GetNewPassword()
		{
			return newPassword.GetText();
		}

		public string GetPendingText()
		{
			return pendingText.GetText();
		}

		public int GetStatementType()
		{
			return statementType;
		}

		public bool IsIncludeImages()
		{
			return IncludeImages;
		}

		public ItemList GetTransactions()
		{
			return transactions;
		}

		public string GetServerMessages()
		{
			return ServerMessages.GetText();
		}

		public string GetDateFormat()
		{
			return DateFormat.GetText();
		}

		public string GetOfxDateFormat()
		{
			return ofxDateFormat.GetText();
		}

		public string GetCurrencyFormat()
		{
			return currencyFormat.GetText();
		}

		public string GetResponseBody()
		{
			return ResponseBody.GetText();
		}

		/// <summary>
		/// Rebuilds RequestBody from the queued transactions only, with no header or sign-on, and
		/// replaces any text SendRequest stored there.
		/// </summary>
		public string GetRequestBody()
		{
			RequestBody.Clear();
			WriteRequestTransactions(RequestBody, false);
			return RequestBody.GetText();
		}

		public int SetRequestUrl(string value)
		{
			return requestUrl.SetText(value);
		}

		public int SetFiOrganization(string value)
		{
			return fiOrganization.SetText(value);
		}

		public int SetFiId(string value)
		{
			return fiId.SetText(value);
		}

		public int SetAppId(string value)
		{
			return appId.SetText(value);
		}

		public int SetAppVersion(string value)
		{
			return appVersion.SetText(value);
		}

		public int SetOfxVersion(string value)
		{
			return OfxVersion.SetText(value);
		}

		public int SetUserId(string value)
		{
			return userId.SetText(value);
		}

		public int SetUserPass(string value)
		{
			return userPass.SetText(value);
		}

		public int SetClientReference(string value)
		{
			return clientReference.SetText(value);
		}

		public int SetEncoding(string value)
		{
			return this.oldFileUid.SetText(value);
		}

		public int SetCompression(string value)
		{
			return newFileUid.SetText(value);
		}

		public int SetSessionCookie(string value)
		{
			return sessionCookie.SetText(value);
		}

		public int SetClientUid(string value)
		{
			return clientUid.SetText(value);
		}

		public int SetUserCred1(string value)
		{
			return userCred1.SetText(value);
		}

		public int SetUserCred2(string value)
		{
			return userCred2.SetText(value);
		}

		public int SetAccessKey(string value)
		{
			return accessKey.SetText(value);
		}

		public int SetAuthToken(string value)
		{
			return authToken.SetText(value);
		}

		public int SetNewPassword(string value)
		{
			return newPassword.SetText(value);
		}

		public int SetImageReference(string value)
		{
			return ImageReference.SetText(value);
		}

		public int SetPendingText(string value)
		{
			return pendingText.SetText(value);
		}

		public int SetIncludeImages(bool value)
		{
			IncludeImages = value;
			return 0;
		}

		/// <summary>
		/// Accepts only 0 and 1. A value such as 2 or -1 throws code 202 and leaves the stored type
		/// unchanged.
		/// </summary>
		public void SetStatementType(int value)
		{
			if (!(value < 0 ? false : value < 2))
			{
				throw new EngineException(202, "Statement type is invalid.");
			}
			statementType = value;
		}

		/// <summary>
		/// ResetFields runs first, so the user id, password, FI values and application values are
		/// cleared and the version returns to 102 before the text is parsed. The FI organization,
		/// FID and session cookie are then refilled from the reply. Empty text throws 508, and
		/// ResponseBody is set only after parsing succeeds.
		/// </summary>
		public int ReceiveResponse(string response)
		{
			ResetFields();
			if (GetTextLength(response) == 0)
			{
				throw new EngineException(508, "No response available from the server.");
			}
			ProcessResponseBody(response);
			ResponseBody.SetText(response);
			return 0;
		}

		public void SetDateFormat(string value)
		{
			DateFormat.SetText(value);
		}

		public void SetOfxDateFormat(string value)
		{
			ofxDateFormat.SetText(value);
		}

		public void SetCurrencyFormat(string value)
		{
			currencyFormat.SetText(value);
		}

		/// <summary>
		/// Picks templates by the first character of OfxVersion. 1.x uses an SGML header and
		/// elements without end tags, and 2.x uses an XML processing instruction with closing tags.
		/// The image template is loaded only for the exact version 211. ResetFields at the end sets
		/// the version to 102, and BuildOfxRequest repeats the template choice, so the choice here
		/// matters only until the first build.
		/// </summary>
		private int Initialize()
		{
			this.CurrentTransaction = new BatchRequest();
			bool skip = !OfxVersion.StartsWith("1");
			if (!skip)
			{
				headerTemplate.Load("OFXHEADER:100\r\nDATA:OFXSGML\r\nVERSION:~0~\r\nSECURITY:NONE\r\nENCODING:USASCII\r\nCHARSET:1252\r\nCOMPRESSION:NONE\r\nOLDFILEUID:~1~\r\nNEWFILEUID:~2~\r\n\r\n");
				signonTemplate.Load("<SIGNONMSGSRQV1>\r\n<SONRQ>\r\n<DTCLIENT>~6~\r\n<USERID>~0~\r\n<USERPASS>~1~\r\n<LANGUAGE>ENG\r\n<FI>\r\n<ORG>~2~\r\n~3~</FI>\r\n~7~<APPID>~4~\r\n<APPVER>~5~\r\n~8~~9~~10~~11~~12~~13~</SONRQ>\r\n~14~~15~</SIGNONMSGSRQV1>\r\n");
				challengeTemplate.Load("<MFACHALLENGETRNRQ>\r\n<TRNUID>~0~\r\n<MFACHALLENGERQ>\r\n<DTCLIENT>~1~\r\n</MFACHALLENGERQ>\r\n</MFACHALLENGETRNRQ>\r\n");
			}
			else
			{
				skip = !OfxVersion.StartsWith("2");
				if (!skip)
				{
					headerTemplate.Load("<?OFX OFXHEADER=\"200\" VERSION=\"~0~\" SECURITY=\"NONE\" OLDFILEUID=\"NONE\" NEWFILEUID=\"NONE\"?>\r\n");
					signonTemplate.Load("<SIGNONMSGSRQV1>\r\n<SONRQ>\r\n<DTCLIENT>~6~</DTCLIENT>\r\n<USERID>~0~</USERID>\r\n<USERPASS>~1~</USERPASS>\r\n<LANGUAGE>ENG</LANGUAGE>\r\n<FI>\r\n<ORG>~2~</ORG>\r\n~3~</FI>\r\n~7~<APPID>~4~</APPID>\r\n<APPVER>~5~</APPVER>\r\n~8~~9~~10~~11~~12~~13~</SONRQ>\r\n~14~~15~</SIGNONMSGSRQV1>\r\n");
					challengeTemplate.Load("<MFACHALLENGETRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<MFACHALLENGERQ>\r\n<DTCLIENT>~1~</DTCLIENT>\r\n</MFACHALLENGERQ>\r\n</MFACHALLENGETRNRQ>\r\n");
					skip = !(CompareText(OfxVersion.GetText(), "211") == 0);
					if (!skip)
					{
						imageTemplate.Load("<IMAGEMSGSRQV1>\r\n<IMAGETRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<IMAGERQ>\r\n<IMAGEREF>~1~</IMAGEREF>\r\n</IMAGERQ>\r\n</IMAGETRNRQ>\r\n</IMAGEMSGSRQV1>\r\n");
					}
				}
			}
			passwordChangeTemplate.Load("");
			SetCurrencyFormat("G");
			Document.RegisterKnownTags();
			ResetFields();
			return 0;
		}

		/// <summary>
		/// Restarts Document with text trimming, optional end tags and namespace reading. Optional
		/// end tags let the 1.x SGML form, whose elements have no closing tags, be parsed. Client
		/// UID, the two user credentials, access key, auth token, ImageReference and
		/// ChallengeAnswers are left as they are.
		/// </summary>
		private int ResetFields()
		{
			Document.StartDocument();
			Document.SetTrimText(true);
			Document.SetOptionalEndTags(true);
			Document.SetReadNamespaces(true);
			SetRequestUrl("");
			this.SetUserId("");
			SetUserPass("");
			SetFiOrganization("");
			SetFiId("");
			SetAppId("");
			SetOfxVersion("102");
			SetAppVersion("");
			SetClientReference("");
			SetEncoding("NONE");
			SetCompression("NONE");
			SetSessionCookie("");
			SetNewPassword("");
			SetIncludeImages(false);
			SetStatementType(0);
			MfaRequired = false;
			UseMfaAnswers = false;
			return 0;
		}

		/// <summary>
		/// Splits on commas and registers each piece as it stands, without trimming, so "MEMO2,
		/// DTUSER" registers " DTUSER" with its leading space.
		/// </summary>
		private void AddExtraTags(string tags)
		{
			object[] parts = tags.Split(",".ToCharArray());
			for (int index = 0; index < parts.Length; index++)
			{
				Document.RegisterTag(parts[index].ToString());
			}
		}

		/// <summary>
		/// Each known name is answered in place. A get returns the current value, with booleans as
		/// "True" or "False", and a set stores the value and falls through to return "".
		/// ServerMessage ignores sets, GuiAvailable is given to Document and then to the base for
		/// either direction, and names not listed here go to the base.
		/// </summary>
		protected internal override string HandleProperty(RequestContext property)
		{
			bool skip = !property.IsNamed("Overwrite");
			if (!skip)
			{
				skip = !property.IsGet();
				if (!skip)
				{
					return Overwrite ? "True" : "False";
				}
				Overwrite = property.GetBoolValue();
			}
			else
			{
				skip = !property.IsNamed("OFXLog");
				if (!skip)
				{
					skip = !property.IsGet();
					if (!skip)
					{
						return ofxLogPath.GetText();
					}
					ofxLogPath.SetText(property.GetValue());
				}
				else
				{
					skip = !property.IsNamed("DebugTrace");
					if (!skip)
					{
						skip = !property.IsGet();
						if (!skip)
						{
							return debugTrace ? "True" : "False";
						}
						debugTrace = property.GetBoolValue();
					}
					else
					{
						skip = !property.IsNamed("IncludeImages");
						if (!skip)
						{
							skip = !property.IsGet();
							if (!skip)
							{
								return IncludeImages ? "True" : "False";
							}
							IncludeImages = property.GetBoolValue();
						}
						else
						{
							skip = !property.IsNamed("DateFormat");
							if (!skip)
							{
								skip = !property.IsGet();
								if (!skip)
								{
									return GetDateFormat();
								}
								SetDateFormat(property.GetValue());
							}
							else
							{
								skip = !property.IsNamed("OFXDateFormat");
								if (!skip)
								{
									skip = !property.IsGet();
									if (!skip)
									{
										return GetOfxDateFormat();
									}
									SetOfxDateFormat(property.GetValue());
								}
								else
								{
									skip = !property.IsNamed("CurrencyFormat");
									if (!skip)
									{
										skip = !property.IsGet();
										if (!skip)
										{
											return GetCurrencyFormat();
										}
										SetCurrencyFormat(property.GetValue());
									}
									else
									{
										skip = !property.IsNamed("OFXData");
										if (!skip)
										{
											skip = !property.IsGet();
											if (!skip)
											{
												// A get returns the raw response bytes converted to
												// text, while a set parses the given text as a reply
												// through ProcessOfxData.
												return CertificateConverter.BytesToText(base.GetResponseData());
											}
											ProcessOfxData(property.GetValue());
										}
										else
										{
											skip = !property.IsNamed("ExtraTags");
											if (!skip)
											{
												skip = !property.IsGet();
												if (!skip)
												{
													return Document.GetTagList();
												}
												AddExtraTags(property.GetValue());
											}
											else
											{
												skip = !property.IsNamed("NewPassword");
												if (!skip)
												{
													skip = !property.IsGet();
													if (!skip)
													{
														return GetNewPassword();
													}
													SetNewPassword(property.GetValue());
												}
												else
												{
													skip = !property.IsNamed("ClientUId");
													if (!skip)
													{
														skip = !property.IsGet();
														if (!skip)
														{
															return GetClientUid();
														}
														SetClientUid(property.GetValue());
													}
													else
													{
														skip = !property.IsNamed("UserCred1A");
														if (!skip)
														{
															skip = !property.IsGet();
															if (!skip)
															{
																return GetUserCred1();
															}
															SetUserCred1(property.GetValue());
														}
														else
														{
															skip = !property.IsNamed("UserCred2A");
															if (!skip)
															{
																skip = !property.IsGet();
																if (!skip)
																{
																	return this.GetUserCred2();
																}
																SetUserCred2(property.GetValue());
															}
															else
															{
																skip = !property.IsNamed("AuthToken");
																if (!skip)
																{
																	skip = !property.IsGet();
																	if (!skip)
																	{
																		return GetAuthToken();
																	}
																	SetAuthToken(property.GetValue());
																}
																else
																{
																	skip = !property.IsNamed("ServerMessage");
																	if (!skip)
																	{
																		skip = !property.IsGet();
																		if (!skip)
																		{
																			return GetServerMessages();
																		}
																		return "";
																	}
																	skip = !property.IsNamed("SESSCOOKIE");
																	if (!skip)
																	{
																		skip = !property.IsGet();
																		if (!skip)
																		{
																			return this.GetSessionCookie();
																		}
																		SetSessionCookie(property.GetValue());
																	}
																	else
																	{
																		skip = !property.IsNamed("GuiAvailable");
																		if (!skip)
																		{
																			skip = Document == null;
																			if (!skip)
																				Document.SetGuiAvailable(property);
																			return base.HandleProperty(property);
																		}
																		// Runs only when a value is supplied. The value is a
																		// path into the parsed reply, and the text there is
																		// returned, or "" when the path is absent, since
																		// CopyResponseValue clears the buffer for a missing
																		// optional element.
																		skip = !property.IsNamed("GetResponseVar") || property.IsGet();
																		if (!skip)
																		{
																			CopyResponseValue(responseVar, Document, property.GetValue(), false);
																			return responseVar.GetText();
																		}
																		return base.HandleProperty(property);
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return "";
		}

		/// <summary>
		/// Parses with the invariant culture, so the input must use '.' as its decimal point, then
		/// formats with the current culture and currencyFormat. For example, "12.345" with format
		/// "F1" becomes "12.3". Input that does not parse, empty input or an empty format returns
		/// the text unchanged.
		/// </summary>
		public string FormatAmount(string amount)
		{
			bool skip = currencyFormat.GetLength() <= 0;
			if (!skip)
			{
				skip = amount.Length <= 0;
				if (!skip)
				{
					try
					{
						amount = decimal.Parse(amount, System.Globalization.CultureInfo.InvariantCulture).ToString(currencyFormat.GetText());
					}
					catch (System.Exception)
					{
					}
				}
			}
			return amount;
		}

		/// <summary>
		/// Reads an OFX date of the form yyyyMMddHHmmss, optionally followed by .xxx and
		/// [offset:zone], into date. Returns null for empty text or when a field runs short.
		/// Tracing "20240115103000.123[-5:EST]": the year takes four characters, then month, day,
		/// hour, minute and second take two each; '.' switches to a three-character millisecond
		/// field; '[' leads to the offset part, which reads "-5", so the offset is set to -5 hours
		/// and hasOffset[0] is true.
		/// </summary>
		public static OfxDateTime ParseFieldPath(OfxDateTime date, TextBuffer text, bool[] hasOffset)
		{
			hasOffset[0] = false;
			TextBuffer field;
			int position, part, width;
			bool skip = !(text.GetLength() == 0);
			if (!skip) return null;
			skip = !(date == null);
			if (!skip) date = new OfxDateTime();
			field = new TextBuffer();
			position = 0;
			part = 0;
			width = 4;
			while (position < text.GetLength())
			{
				// Fills the current field to its width. If the text ends first, as in "2024011",
				// where the day has one character, the whole parse yields null. A date-only
				// "20240115" ends cleanly after the day, with later fields untouched.
				while (field.GetLength() < width)
				{
					skip = !(position == text.GetLength());
					if (!skip) return null;
					field.AppendChar(text.CharAt(position++));
				}
				switch (part)
				{
					case 0:
						date.SetYear(field.ToInt());
						width = 2;
						break;
					case 1:
						date.SetMonth(field.ToInt());
						break;
					case 2:
						date.SetDay(field.ToInt());
						break;
					case 3:
						date.SetHour24(field.ToInt());
						break;
					case 4:
						date.SetMinute(field.ToInt());
						break;
					// After the seconds, '.' leads to a three-digit millisecond field. '[' skips
					// straight to the offset: part is advanced here and again at the bottom of the
					// loop, so part 6 is skipped.
					case 5:
						date.SetSecond(field.ToInt());
						skip = position >= text.GetLength();
						if (!skip)
						{
							switch (text.CharAt(position))
							{
								case '.':
									position++;
									width = 3;
									break;
								case '[':
									part++;
									position++;
									width = 0;
									break;
							}
						}
						break;
					// Width 0 makes the next pass skip the fill loop, so case 7 reads the offset
					// itself up to ':' or ']'.
					case 6:
						date.SetMillisecond(field.ToInt());
						skip = position >= text.GetLength() || !(text.CharAt(position) == '[');
						if (!skip) position++;
						width = 0;
						break;
					case 7:
						while (position < text.GetLength() && text.CharAt(position) != ':' && text.CharAt(position) != ']')
						{
							field.AppendChar(text.CharAt(position++));
						}
						skip = position >= text.GetLength() || !(text.CharAt(position) == ':');
						if (!skip) position++;
						// An offset ending in "00" is divided by 100, so -500 gives -5 hours;
						// other values, such as -5, are taken as hours directly.
						date.SetOffsetHours(field.EndsWith("00") ? field.ToInt() / 100 : field.ToInt());
						hasOffset[0] = true;
						break;
				}
				// Parsing stops after the offset, so the zone name and closing bracket are never
				// read.
				if (part == 7) break;
				part++;
				field.Clear();
			}
			return date;
		}

		public string FormatDate(TextBuffer output, TextBuffer value)
		{
			return FormatDateText(output, value.GetText());
		}

		/// <summary>
		/// An empty DateFormat is replaced permanently with "MM/dd/yyyy HH:mm:ss", so later calls
		/// and the DateFormat property see that default.
		/// </summary>
		public string FormatDateText(TextBuffer output, string value)
		{
			if (DateFormat.GetLength() == 0)
			{
				DateFormat.SetText("MM/dd/yyyy HH:mm:ss");
			}
			ConvertDate(output, value, DateFormat);
			return output.GetText();
		}

		/// <summary>
		/// Converts an OFX date to the given .NET format. Empty input clears output and returns 0.
		/// The format "OFXDATE" passes the value through, as does text that ParseFieldPath rejects
		/// or that fails to convert.
		/// </summary>
		public int ConvertDate(TextBuffer output, string value, TextBuffer format)
		{
			output.Clear();
			TextBuffer input = new TextBuffer();
			input.SetText(value);
			OfxDateTime date;
			bool[] hasOffset;
			System.DateTime localTime;
			bool skip = !(input.GetLength() == 0);
			if (!skip)
			{
				return 0;
			}
			else
			{
				skip = !(CompareText(format.GetText(), "OFXDATE") == 0);
				if (!skip)
				{
					return output.SetText(value);
				}
				else
				{
					date = new OfxDateTime();
					bool[] flags = new bool[1];
					hasOffset = flags;
					skip = !(ParseFieldPath(date, input, hasOffset) == null);
					if (!skip)
					{
						return output.SetText(value);
					}
					else
					{
						// When the text carries no [offset], ComputeOffset supplies one, and any
						// failure there is ignored so the value is still converted.
						skip = hasOffset[0];
						if (!skip)
						{
							try
							{
								date.ComputeOffset();
							}
							catch (System.Exception)
							{
							}
						}
						try
						{
							localTime = date.ToLocalDateTime();
							output.SetText(localTime.ToString(format.GetText()));
						}
						catch (System.Exception)
						{
							return output.SetText(value);
						}
						return 0;
					}
				}
			}
		}

		/// <summary>
		/// Converts a caller date into OFX text, the reverse of ConvertDate. "OFXDATE" passes the
		/// value through, an empty DateFormat lets DateTime.Parse read the value in the current
		/// culture, and any other format must match exactly, with white space allowed. The result
		/// is written using ofxDateFormat.
		/// </summary>
		public int ParseDate(TextBuffer output, string value)
		{
			TextBuffer input = new TextBuffer();
			input.SetText(value);
			output.Clear();
			OfxDateTime date;
			bool skip = !(input.GetLength() == 0);
			if (!skip) return 0;
			else
			{
				date = new OfxDateTime();
				try
				{
					skip = !(CompareText(DateFormat.GetText(), "OFXDATE") == 0);
					if (!skip)
					{
						return output.SetText(value);
					}
					skip = !(DateFormat.GetLength() == 0);
					if (!skip) date = new OfxDateTime(System.DateTime.Parse(value)); else date = new OfxDateTime(System.DateTime.ParseExact(value, DateFormat.GetText(), dateFormatInfo, dateStyles));
					output.Clear();
					date.Format(output, ofxDateFormat.GetText());
				}
				catch
				{
					// Every failure in the block, including one from the final Format call,
					// becomes code 676.
					throw new EngineException(676, "Cannot parse date.");
				}
				return 0;
			}
		}

		/// <summary>
		/// Writes the raw response bytes. An IOException while creating or writing becomes code
		/// 306; a failure while closing is ignored.
		/// </summary>
		public void WriteOfxFile(string path)
		{
			OutputFile file = null;
			try
			{
				file = new OutputFile(path, false);
				file.Write(base.GetResponseData());
			}
			catch (System.IO.IOException)
			{
				throw new EngineException(306, "Cannot create OFX data file.");
			}
			finally
			{
				try
				{
					if (file != null)
						file.Close();
				}
				catch (System.IO.IOException)
				{
				}
			}
		}

		/// <summary>
		/// Parses the file through Document, then sends the markup through ProcessResponseBody,
		/// which restarts Document and parses that markup again. Code 207 becomes 2002 and 201
		/// becomes 2003, each wrapping the original; other EngineExceptions are rethrown wrapped.
		/// </summary>
		public void ProcessRawResponse(string response)
		{
			try
			{
				this.ClearRequest();
				Document.ParseFile(response);
				ProcessResponseBody(Document.GetMarkup());
				ResponseBody.SetText(Document.GetMarkup());
			}
			catch (EngineException ex)
			{
				bool skip = !(ex.GetCode() == 207);
				if (!skip)
				{
					throw new EngineException(ex, 2002, "Invalid OFX response.");
				}
				skip = !(ex.GetCode() == 201);
				if (!skip)
				{
					throw new EngineException(ex, 2003, "OFX response contains unknown element tags.");
				}
				throw new EngineException(ex);
			}
		}

		/// <summary>
		/// Builds the request again with the credentials masked, so the log shows the placeholder
		/// user id and password, and writes it between BEGIN and END banners.
		/// </summary>
		private void WriteRequestLog()
		{
			TextBuffer request = new TextBuffer();
			BuildOfxRequest(request, false);
			System.IO.TextWriter writer = null;
			try
			{
				writer = new OutputFile(ofxLogPath.GetText(), false).GetWriter();
				writer.Write("================= BEGIN OFX REQUEST =================\r\n\r\n");
				writer.Write(request.GetText());
				writer.Write("\r\n\r\n================== END OFX REQUEST ==================\r\n\r\n");
			}
			catch (System.IO.IOException)
			{
				throw new EngineException(306, "Cannot create OFX log file.");
			}
			finally
			{
				try
				{
					if (writer != null)
					{
						writer.Close();
					}
				}
				catch (System.IO.IOException)
				{
				}
			}
		}

		/// <summary>
		/// Writes the raw response text after the request written by WriteRequestLog to the same
		/// path, between its own banners. Failures become code 304.
		/// </summary>
		private void WriteResponseLog()
		{
			System.IO.TextWriter writer = null;
			try
			{
				writer = new OutputFile(ofxLogPath.GetText(), true).GetWriter();
				writer.Write("\r\n\r\n================ BEGIN OFX RESPONSE =================\r\n\r\n");
				writer.Write(ReadResponseText());
				writer.Write("\r\n\r\n================= END OFX RESPONSE ==================");
			}
			catch (System.IO.IOException)
			{
				throw new EngineException(304, "Cannot append to OFX log file.");
			}
			finally
			{
				try
				{
					if (writer != null)
					{
						writer.Close();
					}
				}
				catch (System.IO.IOException)
				{
				}
			}
		}

		/// <summary>
		/// ResetFields, then clears the stored challenge. ClearExchange is an inherited method
		/// given 4.
		/// </summary>
		public virtual void Reset()
		{
			ResetFields();
			CurrentChallenge.ClearPhrase();
			ClearExchange(4);
		}

		/// <summary>
		/// Clears only the parse state and the message and body buffers; the queued transactions
		/// and connection settings stay.
		/// </summary>
		public virtual int ClearRequest()
		{
			Document.StartDocument();
			Document.SetTrimText(true);
			Document.SetOptionalEndTags(true);
			Document.SetReadNamespaces(true);
			ServerMessages.Clear();
			RequestBody.Clear();
			ResponseBody.Clear();
			return 0;
		}

		/// <summary>
		/// Seeds a new Random from the next sequence number and writes 4, 2, 2, 2 and then 2 plus 4
		/// random bytes as hex, giving the 8-4-4-4-12 layout of 36 characters. Always returns 0.
		/// </summary>
		public int GenerateUuid(TextBuffer output)
		{
			int result = 0;
			output.Clear();
			System.Random random = new System.Random((int)NextSequence());
			AppendHex(output, random.Next(int.MaxValue), 4);
			output.AppendChar('-');
			AppendHex(output, random.Next(32767), 2);
			output.AppendChar('-');
			AppendHex(output, random.Next(32767), 2);
			output.AppendChar('-');
			AppendHex(output, random.Next(32767), 2);
			output.AppendChar('-');
			AppendHex(output, random.Next(32767), 2);
			AppendHex(output, random.Next(int.MaxValue), 4);
			return result;
		}

		/// <summary>
		/// Writes byteCount bytes from the lowest byte up, each as two hex digits with the high
		/// nibble first. For value 0x1234 and byteCount 2 the output is "3412".
		/// </summary>
		public static int AppendHex(TextBuffer output, int value, int byteCount)
		{
			for (int index = 0; index < byteCount; index++, value >>= 8)
			{
				output.AppendChar(hexDigits[(value >> 4) & 15]);
				output.AppendChar(hexDigits[value & 15]);
			}
			return 0;
		}

		/// <summary>
		/// The first missing field throws code 2000, in this order: user id, password, application
		/// id, application version, FI organization. Asking for images on a 1.x version then throws
		/// 202.
		/// </summary>
		private void ValidateRequest()
		{
			bool skip = !(GetTextLength(GetUserId()) == 0);
			if (!skip) throw new EngineException(2000, "Missing required field: OFX User Id is missing in the request.");
			skip = !(GetTextLength(GetUserPass()) == 0);
			if (!skip) throw new EngineException(2000, "Missing required field: OFX Password is missing in the request.");
			skip = !(GetTextLength(GetAppId()) == 0);
			if (!skip) throw new EngineException(2000, "Missing required field: OFX Application Id is missing in the request.");
			skip = !(GetTextLength(GetAppVersion()) == 0);
			if (!skip) throw new EngineException(2000, "Missing required field: OFX Application Version is missing in the request.");
			skip = !(GetTextLength(GetFiOrganization()) == 0);
			if (!skip) throw new EngineException(2000, "Missing required field: FI Organization Name is missing in the request.");
			skip = !(GetTextLength(GetUserId()) == 0);
			if (!skip) throw new EngineException(2000, "Missing required field: OFX User Id is missing in the request.");
			skip = !IsIncludeImages() || !OfxVersion.StartsWith("1");
			if (!skip) throw new EngineException(202, "Transaction Images are not available for OFX Version(s) 1.x.");
		}

		/// <summary>
		/// One MFACHALLENGEANSWER block per list entry, in list order. The closing tags for the
		/// phrase id and answer are written only for 2.x.
		/// </summary>
		public void WriteMfaAnswers(TextBuffer output)
		{
			MfaPhrase answer = null;
			for (int index = 0; index < ChallengeAnswers.GetCount(); index++)
			{
				answer = (MfaPhrase)ChallengeAnswers.GetItem(index);
				output.Append("<MFACHALLENGEANSWER>\r\n");
				output.Append("<MFAPHRASEID>");
				output.Append(answer.GetPhraseId());
				bool skip = !OfxVersion.StartsWith("2");
				if (!skip)
				{
					output.Append("</MFAPHRASEID>");
				}
				output.Append("\r\n");
				output.Append("<MFAPHRASEA>");
				output.Append(answer.GetPhraseValue());
				skip = !OfxVersion.StartsWith("2");
				if (!skip)
				{
					output.Append("</MFAPHRASEA>");
				}
				output.Append("\r\n");
				output.Append("</MFACHALLENGEANSWER>\r\n");
			}
		}

		/// <summary>
		/// Sign-on slots: 0 user id, 1 password, 2 FI organization, 3 FID element, 4 application
		/// id, 5 application version, 6 DTCLIENT, 7 session cookie, 8 client UID, 9 and 10 user
		/// credentials, 11 auth token, 12 access key, 13 MFA answers, 14 password change, 15
		/// challenge. Optional slots stay empty when their source is empty.
		/// </summary>
		public void BuildOfxRequest(TextBuffer output, bool includeCredentials)
		{
			string[] headerValues, signonValues, passwordValues, challengeValues, imageValues;
			TextBuffer fiIdText, clientUidText, cred1Text, cred2Text, authTokenText, accessKeyText, mfaText, clientDate, sessionCookieText, imageText, passwordText, challengeText;
			bool skip = !OfxVersion.StartsWith("1");
			if (!skip)
			{
				headerTemplate.Load("OFXHEADER:100\r\nDATA:OFXSGML\r\nVERSION:~0~\r\nSECURITY:NONE\r\nENCODING:USASCII\r\nCHARSET:1252\r\nCOMPRESSION:NONE\r\nOLDFILEUID:~1~\r\nNEWFILEUID:~2~\r\n\r\n");
				signonTemplate.Load("<SIGNONMSGSRQV1>\r\n<SONRQ>\r\n<DTCLIENT>~6~\r\n<USERID>~0~\r\n<USERPASS>~1~\r\n<LANGUAGE>ENG\r\n<FI>\r\n<ORG>~2~\r\n~3~</FI>\r\n~7~<APPID>~4~\r\n<APPVER>~5~\r\n~8~~9~~10~~11~~12~~13~</SONRQ>\r\n~14~~15~</SIGNONMSGSRQV1>\r\n");
				challengeTemplate.Load("<MFACHALLENGETRNRQ>\r\n<TRNUID>~0~\r\n<MFACHALLENGERQ>\r\n<DTCLIENT>~1~\r\n</MFACHALLENGERQ>\r\n</MFACHALLENGETRNRQ>\r\n");
			}
			else
			{
				skip = !OfxVersion.StartsWith("2");
				if (!skip)
				{
					headerTemplate.Load("<?OFX OFXHEADER=\"200\" VERSION=\"~0~\" SECURITY=\"NONE\" OLDFILEUID=\"NONE\" NEWFILEUID=\"NONE\"?>\r\n");
					signonTemplate.Load("<SIGNONMSGSRQV1>\r\n<SONRQ>\r\n<DTCLIENT>~6~</DTCLIENT>\r\n<USERID>~0~</USERID>\r\n<USERPASS>~1~</USERPASS>\r\n<LANGUAGE>ENG</LANGUAGE>\r\n<FI>\r\n<ORG>~2~</ORG>\r\n~3~</FI>\r\n~7~<APPID>~4~</APPID>\r\n<APPVER>~5~</APPVER>\r\n~8~~9~~10~~11~~12~~13~</SONRQ>\r\n~14~~15~</SIGNONMSGSRQV1>\r\n");
					challengeTemplate.Load("<MFACHALLENGETRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<MFACHALLENGERQ>\r\n<DTCLIENT>~1~</DTCLIENT>\r\n</MFACHALLENGERQ>\r\n</MFACHALLENGETRNRQ>\r\n");
					skip = !(CompareText(OfxVersion.GetText(), "211") == 0);
					if (!skip)
					{
						imageTemplate.Load("<IMAGEMSGSRQV1>\r\n<IMAGETRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<IMAGERQ>\r\n<IMAGEREF>~1~</IMAGEREF>\r\n</IMAGERQ>\r\n</IMAGETRNRQ>\r\n</IMAGEMSGSRQV1>\r\n");
					}
				}
			}
			headerValues = new string[3];
			signonValues = new string[16];
			passwordValues = new string[3];
			challengeValues = new string[2];
			imageValues = new string[2];
			headerValues[0] = GetOfxVersion();
			headerValues[1] = this.oldFileUid.GetText();
			headerValues[2] = newFileUid.GetText();
			// With includeCredentials false, both user id and password become the masked
			// placeholder; the log and the debug trace use that form.
			skip = !includeCredentials;
			if (!skip)
			{
				signonValues[0] = GetUserId();
				signonValues[1] = this.GetUserPass();
			}
			else
			{
				signonValues[0] = "******anon";
				signonValues[1] = "******anon";
			}
			signonValues[2] = GetFiOrganization();
			fiIdText = new TextBuffer();
			// Each optional element follows one pattern: it is written only when its value is
			// non-empty, it gets a closing tag only for 2.x, and it ends with CRLF.
			skip = fiId.GetLength() <= 0;
			if (!skip)
			{
				fiIdText.SetText("<FID>");
				fiIdText.Append(fiId.GetText());
				skip = !OfxVersion.StartsWith("2");
				if (!skip)
				{
					fiIdText.Append("</FID>");
				}
				fiIdText.Append("\r\n");
			}
			signonValues[3] = fiIdText.GetText();
			signonValues[4] = GetAppId();
			signonValues[5] = GetAppVersion();
			clientUidText = new TextBuffer();
			skip = clientUid.GetLength() <= 0;
			if (!skip)
			{
				clientUidText.SetText("<CLIENTUID>");
				clientUidText.Append(clientUid.GetText());
				skip = !OfxVersion.StartsWith("2");
				if (!skip)
				{
					clientUidText.Append("</CLIENTUID>");
				}
				clientUidText.Append("\r\n");
			}
			signonValues[8] = clientUidText.GetText();
			cred1Text = new TextBuffer();
			skip = userCred1.GetLength() <= 0;
			if (!skip)
			{
				cred1Text.SetText("<USERCRED1>");
				cred1Text.Append(userCred1.GetText());
				skip = !OfxVersion.StartsWith("2");
				if (!skip)
				{
					cred1Text.Append("</USERCRED1>");
				}
				cred1Text.Append("\r\n");
			}
			signonValues[9] = cred1Text.GetText();
			cred2Text = new TextBuffer();
			skip = userCred2.GetLength() <= 0;
			if (!skip)
			{
				cred2Text.SetText("<USERCRED2>");
				cred2Text.Append(userCred2.GetText());
				skip = !OfxVersion.StartsWith("2");
				if (!skip)
				{
					cred2Text.Append("</USERCRED2>");
				}
				cred2Text.Append("\r\n");
			}
			signonValues[10] = cred2Text.GetText();
			authTokenText = new TextBuffer();
			skip = authToken.GetLength() <= 0;
			if (!skip)
			{
				authTokenText.SetText("<AUTHTOKEN>");
				authTokenText.Append(authToken.GetText());
				skip = !OfxVersion.StartsWith("2");
				if (!skip)
				{
					authTokenText.Append("</AUTHTOKEN>");
				}
				authTokenText.Append("\r\n");
			}
			signonValues[11] = authTokenText.GetText();
			accessKeyText = new TextBuffer();
			skip = accessKey.GetLength() <= 0;
			if (!skip)
			{
				accessKeyText.SetText("<ACCESSKEY>");
				accessKeyText.Append(accessKey.GetText());
				skip = !OfxVersion.StartsWith("2");
				if (!skip)
				{
					accessKeyText.Append("</ACCESSKEY>");
				}
				accessKeyText.Append("\r\n");
			}
			signonValues[12] = accessKeyText.GetText();
			mfaText = new TextBuffer();
			skip = !UseMfaAnswers || !(ChallengeAnswers.GetCount() > 0);
			if (!skip)
			{
				WriteMfaAnswers(mfaText);
			}
			signonValues[13] = mfaText.GetText();
			clientDate = new TextBuffer();
			// The current time in ofxDateFormat; the same stamp is reused as DTCLIENT in the
			// challenge request.
			OfxDateTime.FormatWith(clientDate, ofxDateFormat.GetText());
			signonValues[6] = clientDate.GetText();
			sessionCookieText = new TextBuffer();
			skip = sessionCookie.GetLength() <= 0;
			if (!skip)
			{
				sessionCookieText.SetText("<SESSCOOKIE>");
				sessionCookieText.Append(sessionCookie.GetText());
				skip = !OfxVersion.StartsWith("2");
				if (!skip)
				{
					sessionCookieText.Append("</SESSCOOKIE>");
				}
				sessionCookieText.Append("\r\n");
			}
			signonValues[7] = sessionCookieText.GetText();
			imageText = new TextBuffer();
			skip = ImageReference.GetLength() <= 0;
			if (!skip)
			{
				GenerateUuid(RandomNonce);
				imageValues[0] = RandomNonce.GetText();
				imageValues[1] = ImageReference.GetText();
				imageTemplate.Expand(imageText, imageValues, 2, true);
			}
			// The user id in slot 1 comes from signonValues[0], so it is masked along with the
			// rest. Without credentials, the new password is replaced by the masked password as
			// well.
			passwordText = new TextBuffer();
			skip = newPassword.GetLength() <= 0;
			if (!skip)
			{
				GenerateUuid(RandomNonce);
				passwordValues[0] = RandomNonce.GetText();
				passwordValues[1] = signonValues[0];
				skip = !includeCredentials;
				if (!skip)
					passwordValues[2] = GetNewPassword();
				else
					passwordValues[2] = signonValues[1];
				passwordChangeTemplate.Expand(passwordText, passwordValues, 3, true);
			}
			signonValues[14] = passwordText.GetText();
			challengeText = new TextBuffer();
			skip = !MfaRequired;
			if (!skip)
			{
				GenerateUuid(RandomNonce);
				challengeValues[0] = RandomNonce.GetText();
				challengeValues[1] = clientDate.GetText();
				challengeTemplate.Expand(challengeText, challengeValues, 2, false);
			}
			signonValues[15] = challengeText.GetText();
			// Order of the request: header, <OFX>, then the sign-on with the password-change and
			// challenge blocks inside it through slots 14 and 15, then either the image block or
			// the transactions, then </OFX>.
			headerTemplate.Expand(output, headerValues, 3, true);
			output.Append("<OFX>\r\n");
			signonTemplate.Expand(output, signonValues, 16, false);
			// An image reference takes precedence over transactions, and MfaRequired leaves
			// transactions out entirely.
			skip = ImageReference.GetLength() <= 0;
			if (!skip)
			{
				output.Append(imageText.GetText());
			}
			else
			{
				skip = MfaRequired;
				if (!skip)
				{
					WriteRequestTransactions(output, true);
				}
			}
			output.Append("</OFX>");
		}

		/// <summary>
		/// Returns silently when the file name is empty or the buffer gives no bytes. An existing
		/// file without Overwrite throws code 8. An open failure gives 303 for an existing file and
		/// 306 for a new one, and a write failure gives 304. The file is closed before any stored
		/// error is thrown.
		/// </summary>
		public void SaveDownload(string fileName, TextBuffer data)
		{
			byte[] bytes = data.GetBytes();
			WritableFile file;
			EngineException error;
			bool exists;
			bool skip = fileName.Length != 0 && bytes != null;
			if (!skip) return;
			file = null;
			error = null;
			exists = new DiskPath(fileName).Exists();
			skip = Overwrite || !exists;
			if (!skip)
			{
				throw new EngineException(8, "File \"" + fileName + "\" exists and Overwrite is set to false.");
			}
			try
			{
				file = new OutputFile(fileName);
			}
			catch (System.IO.IOException)
			{
				skip = !exists;
				if (!skip) error = new EngineException(303, "Cannot open file \"" + fileName + "\"."); else error = new EngineException(306, "Cannot create file \"" + fileName + "\".");
			}
			skip = !(error == null);
			if (!skip)
			{
				try
				{
					file.Write(bytes);
				}
				catch (System.IO.IOException)
				{
					error = new EngineException(304, "Cannot write to file \"" + fileName + "\".");
				}
			}
			skip = file == null;
			if (!skip)
			{
				try
				{
					file.Close();
				}
				catch (System.IO.IOException)
				{
				}
			}
			file = null;
			skip = error == null;
			if (!skip) throw new EngineException(error);
		}

		/// <summary>
		/// Goes through the nine types in array order, not queue order. For each type with at least
		/// one queued request it writes the wrapper tag and every matching request. For queued
		/// CCSTMT and STMT requests, the output is the BANK block with STMT first, then the
		/// CREDITCARD block.
		/// </summary>
		public virtual void WriteRequestTransactions(TextBuffer output, bool forSending)
		{
			for (int typeIndex = 0; typeIndex < 9; typeIndex++)
			{
				bool found = false;
				BatchRequest request = null;
				for (int index = 0; index < transactions.GetCount(); index++)
				{
					request = (BatchRequest)transactions.GetItem(index);
					if (CompareText(request.GetRequestType(), requestTypes[typeIndex]) == 0)
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					continue;
				}
				output.Append("<");
				output.Append(messageSetNames[typeIndex]);
				output.Append("");
				output.Append(">\r\n");
				for (int index = 0; index < transactions.GetCount(); index++)
				{
					request = (BatchRequest)transactions.GetItem(index);
					// Checks every queued request, not only the matching ones. An empty TRNUID
					// throws code 2000 during the first type that has a match, after earlier
					// blocks have already been appended to output.
					bool skip = !(GetTextLength(request.GetTransactionId()) == 0);
					if (!skip)
					{
						throw new EngineException(2000, "Missing required field: OFXRequest must contain a valid transaction id (TRNUID).");
					}
					skip = !(CompareText(request.GetRequestType(), requestTypes[typeIndex]) == 0);
					if (!skip)
					{
						output.Append(request.GetRequest());
					}
				}
				output.Append("</");
				output.Append(messageSetNames[typeIndex]);
				output.Append("");
				output.Append(">\r\n");
			}
		}

		/// <summary>
		/// Same flow as ProcessRawResponse, but the text is parsed directly, without reading a
		/// file. Codes 207 and 201 become new exceptions, 2002 and 2003, without the original
		/// attached; others are rethrown as they are.
		/// </summary>
		public void ProcessOfxData(string data)
		{
			try
			{
				this.ClearRequest();
				ProcessResponseBody(data);
				ResponseBody.SetText(data);
			}
			catch (EngineException ex)
			{
				int code = ex.GetCode();
				bool skip = !(code == 207);
				if (!skip)
				{
					throw new EngineException(2002, "Invalid OFX response.");
				}
				skip = !(code == 201);
				if (!skip)
				{
					throw new EngineException(2003, "OFX response contains unknown element tags.");
				}
				throw ex;
			}
		}

		/// <summary>
		/// Setting MfaRequired first makes the built request carry only the sign-on with a
		/// challenge request, and makes ProcessResponseBody skip message reading.
		/// </summary>
		public int SubmitChallenge()
		{
			MfaRequired = true;
			this.ValidateRequest();
			return SendRequest();
		}

		/// <summary>
		/// Sends an image request on version 211 and returns the bytes received. The version stays
		/// 211 after the call. Validation runs before sending, so missing credentials throw code
		/// 2000.
		/// </summary>
		public byte[] DownloadImage(string imageRef, string imageType)
		{
			DownloadBuffer.SetText("");
			TextBuffer fileName = new TextBuffer();
			fileName.SetText(GetPendingText());
			SetOfxVersion("211");
			SetImageReference(imageRef);
			this.ValidateRequest();
			int code;
			TextBuffer message;
			bool skip = !(GetTextLength(imageType) == 0);
			if (!skip) imageType = "OPAQUE";
			// Only OPAQUE is sent; an empty type counts as OPAQUE, and any other type returns the
			// empty buffer without sending.
			skip = !(CompareText(imageType, "OPAQUE") == 0);
			if (!skip)
			{
				// The finally block clears ImageReference even when sending fails, so the next
				// SendRequest builds a normal request.
				try { SendRequest(); } finally { SetImageReference(""); }
				DownloadBuffer.SetBytes(base.GetResponseData());
				// Any content type other than application/x-ofx is treated as image data. It is
				// saved only when pendingText gave a name, with an extension for JPEG, TIFF, PNG
				// or PDF and none for other types.
				skip = CompareText(base.GetResponseContentType(), "application/x-ofx") == 0;
				if (!skip)
				{
					skip = !(fileName.GetLength() > 0);
					if (!skip)
					{
						skip = !(CompareText(base.GetResponseContentType(), "image/jpeg") == 0);
						if (!skip) fileName.Append(".jpeg"); else
						{
							skip = !(CompareText(base.GetResponseContentType(), "image/tiff") == 0);
							if (!skip) fileName.Append(".tiff"); else
							{
								skip = !(CompareText(base.GetResponseContentType(), "image/png") == 0);
								if (!skip) fileName.Append(".png"); else
								{
									skip = !(CompareText(base.GetResponseContentType(), "Application/pdf") == 0);
									if (!skip) fileName.Append(".pdf");
								}
							}
						}
						this.SaveDownload(fileName.GetText(), DownloadBuffer);
					}
				}
				else
				{
					// An OFX reply must match one of these status strings exactly.
					// "OFX-STATUS=16511" throws 16511 with "Image expired."; any other body throws
					// 2001 with an empty message.
					code = 2001;
					message = new TextBuffer();
					skip = !(CompareText(DownloadBuffer.GetText(), "OFX-STATUS=15000") == 0);
					if (!skip)
					{
						code = 15000;
						message.SetText("Must change USERPASS.");
					}
					else
					{
						skip = !(CompareText(DownloadBuffer.GetText(), "OFX-STATUS=15500") == 0);
						if (!skip)
						{
							code = 15500;
							message.SetText("Signon Invalid.");
						}
						else
						{
							skip = !(CompareText(DownloadBuffer.GetText(), "OFX-STATUS=15502") == 0);
							if (!skip)
							{
								code = 15502;
								message.SetText("USERPASS Lockout.");
							}
							else
							{
								skip = !(CompareText(DownloadBuffer.GetText(), "OFX-STATUS=16510") == 0);
								if (!skip)
								{
									code = 16510;
									message.SetText("Image not available yet. Try again later.");
								}
								else
								{
									skip = !(CompareText(DownloadBuffer.GetText(), "OFX-STATUS=16511") == 0);
									if (!skip)
									{
										code = 16511;
										message.SetText("Image expired.");
									}
									else
									{
										skip = !(CompareText(DownloadBuffer.GetText(), "OFX-STATUS=16512") == 0);
										if (!skip)
										{
											code = 16512;
											message.SetText("Image Reference Identifier not found.");
										}
										else
										{
											skip = !(CompareText(DownloadBuffer.GetText(), "OFX-STATUS=16513") == 0);
											if (!skip)
											{
												code = 16513;
												message.SetText("Image server is not available. Try again later.");
											}
										}
									}
								}
							}
						}
					}
					throw new EngineException(code, message.GetText());
				}
			}
			return DownloadBuffer.GetBytes();
		}

		/// <summary>
		/// One full exchange. It builds the request with real credentials, stores it as post data,
		/// logs it, validates, posts, logs the response and then parses it. Every catch path
		/// throws, so the method returns 0 whenever it returns normally.
		/// </summary>
		public int SendRequest()
		{
			TextBuffer request = new TextBuffer();
			SetRequestContentType("application/x-ofx");
			this.ClearRequest();
			BuildOfxRequest(request, true);
			TextBuffer traceRequest = new TextBuffer();
			EngineException error;
			string response;
			int status;
			bool skip = !debugTrace;
			if (!skip)
			{
				// The trace uses a second, masked build, so events never carry the real user id or
				// password.
				BuildOfxRequest(traceRequest, false);
				RaiseConnectionStatus("REQUEST", 0, traceRequest.GetText());
			}
			Document.StartDocument();
			Document.SetTrimText(true);
			Document.SetOptionalEndTags(true);
			Document.SetReadNamespaces(true);
			skip = !debugTrace;
			if (!skip)
			{
				RaiseConnectionStatus("REQUEST", 0, traceRequest.GetText());
			}
			// The post data and RequestBody hold the unmasked request.
			SendBytes(request);
			RequestBody.SetText(request.GetText());
			skip = ofxLogPath.GetLength() <= 0;
			if (!skip)
			{
				WriteRequestLog();
			}
			// Validation runs after the request is built and stored but before Post, so a missing
			// field stops the exchange before anything is sent.
			this.ValidateRequest();
			try
			{
				((IRequestPoster)this).Post(GetRequestUrl());
			}
			finally
			{
				// The response is logged in finally, so a failed post still appends whatever
				// response data the connection holds.
				skip = ofxLogPath.GetLength() <= 0;
				if (!skip)
				{
					this.WriteResponseLog();
				}
			}
			response = ReadResponseText();
			skip = !debugTrace;
			if (!skip)
			{
				RaiseConnectionStatus("RESPONSE", 0, response);
			}
			status = 0;
			try
			{
				/* The answer to an image request is the image (or OFX-STATUS=code), read by DownloadImage, not OFX. */
				if (ImageReference.GetLength() <= 0) ProcessResponseBody(response);
				ResponseBody.SetText(response);
				SetConnected(false);
			}
			catch (EngineException ex)
			{
				error = ex;
				status = error.GetCode();
				skip = !(status == 207);
				if (!skip)
					throw new EngineException(2002, "Invalid OFX response.");
				skip = !(status == 201);
				if (!skip)
					throw new EngineException(2003, "OFX response contains unknown element tags.");
				throw error;
			}
			return status;
		}

		/// <summary>
		/// Walks the children of the current element by 1-based [n] paths. For each message set
		/// whose name starts with an entry of messageSetNames, it reads the replies whose names
		/// start with the paired request type, INTRA or INTER, takes each TRNUID and stores the
		/// reply markup in the matching transaction.
		/// </summary>
		public virtual int ReadResponseMessages()
		{
			TextBuffer securityList = new TextBuffer();
			TextBuffer combined = new TextBuffer();
			TextBuffer transactionUid, elementName;
			bool found;
			BatchRequest request;
			BatchRequest added;
			bool skip = !Document.HasElement("");
			if (!skip)
			{
				Document.MoveTo("");
				securityList.SetText(Document.GetMarkup());
				Document.MoveTo("..");
			}
			transactionUid = new TextBuffer();
			elementName = new TextBuffer();
			for (int messageIndex = 1; messageIndex <= Document.GetChildCount(); messageIndex++)
			{
				elementName.SetText("[");
				elementName.AppendInt(messageIndex);
				elementName.Append("]");
				Document.MoveTo(elementName.GetText());
				elementName.SetText(Document.GetElementName());
				for (int typeIndex = 0; typeIndex < 9; typeIndex++)
				{
					// A name starting with BANK matches three entries, so its children are scanned
					// three times; the TRNUID lookup makes the later scans update the same
					// transaction instead of adding copies.
					skip = !elementName.StartsWith(messageSetNames[typeIndex]);
					if (skip)
					{
						continue;
					}
					for (int responseIndex = 1; responseIndex <= Document.GetChildCount(); responseIndex++)
					{
						elementName.SetText("[");
						elementName.AppendInt(responseIndex);
						elementName.Append("]");
						Document.MoveTo(elementName.GetText());
						elementName.SetText(Document.GetElementName());
						skip = !elementName.StartsWith(requestTypes[typeIndex]) && !elementName.StartsWith("INTRA") && !elementName.StartsWith("INTER");
						if (!skip)
						{
							Document.MoveTo("TRNUID");
							transactionUid.SetText(Document.GetText());
							Document.MoveTo("..");
							found = false;
							request = null;
							// Stops at the first transaction whose id matches. When none matches,
							// a new BatchRequest is added, so a reply is kept even without a
							// queued request.
							for (int index = 0; index < transactions.GetCount() && !found; index++)
							{
								request = (BatchRequest)transactions.GetItem(index);
								found = CompareText(transactionUid.GetText(), request.GetTransactionId()) == 0;
							}
							skip = found;
							if (!skip)
							{
								added = new BatchRequest();
								transactions.Add(added);
								request = (BatchRequest)transactions.GetLast();
							}
							request.SetResponse(Document.GetMarkup());
							request.SetTransactionId(transactionUid.GetText());
							skip = !elementName.StartsWith("");
							if (!skip)
							{
								combined.SetText("<INVSECLIST>");
								combined.Append(request.GetResponse());
								combined.Append(securityList.GetText());
								combined.Append("</INVSECLIST>");
								request.SetResponse(combined.GetText());
								request.SetSecurityList(securityList.GetText());
							}
						}
						Document.MoveTo("..");
					}
				}
				// Returns to the parent after each message set, so the next [n] path is resolved
				// from the same level.
				Document.MoveTo("../");
			}
			return 0;
		}

		/// <summary>
		/// Restarts Document, registers the known tags and parses from the root. The sign-on
		/// status, FI organization, FID, session cookie and access key are then read, and a
		/// challenge block, if present, fills ChallengeAnswers. When MfaRequired is set by any
		/// route, it returns 0 without reading message sets.
		/// </summary>
		public int ProcessResponseBody(string response)
		{
			Document.StartDocument();
			Document.SetTrimText(true);
			Document.SetOptionalEndTags(true);
			Document.SetReadNamespaces(true);
			Document.RegisterKnownTags();
			Document.Parse(response);
			Document.MoveTo("/");
			TextBuffer element;
			MfaPhrase phrase, challenge;
			bool skip = !Document.HasElement("");
			if (!skip)
			{
				ProcessStatus("", true);
				CopyResponseValue(fiOrganization, Document, "SIGNONMSGSRSV1/SONRS/FI/ORG", false);
				// Resolved relative to ORG, where the previous copy left the cursor, so it reads
				// the FID beside it.
				CopyResponseValue(fiId, Document, "../FID", false);
				skip = fiOrganization.GetLength() <= 0 && !(fiId.GetLength() > 0);
				if (!skip)
				{
					// CopyResponseValue moves the cursor only when it finds the element, so the
					// cursor is reset to /OFX only in that case, before the next path under OFX is
					// read.
					Document.MoveTo("/OFX");
				}
				skip = !Document.HasElement("");
				if (!skip)
				{
					CopyResponseValue(sessionCookie, Document, "SIGNONMSGSRSV1/SONRS/SESSCOOKIE", false);
					Document.MoveTo("/OFX");
				}
				CopyResponseValue(accessKey, Document, "SIGNONMSGSRSV1/SONRS/ACCESSKEY", false);
				skip = accessKey.GetLength() <= 0;
				if (!skip)
				{
					Document.MoveTo("/OFX");
				}
			}
			skip = !Document.HasElement("");
			if (!skip)
			{
				MfaRequired = true;
				Document.MoveTo("");
				ProcessStatus("", true);
				Document.MoveTo("");
				element = new TextBuffer();
				// Refilled from [1] upward; the loop ends at the first index with no element, so
				// the count equals the number of consecutive phrases.
				ChallengeAnswers.Clear();
				while (true)
				{
					element.SetText("[");
					element.AppendInt(ChallengeAnswers.GetCount() + 1);
					element.Append("]");
					skip = !Document.HasElement(element.GetText());
					if (skip)
					{
						break;
					}
					phrase = new MfaPhrase();
					ChallengeAnswers.Add(phrase);
					challenge = (MfaPhrase)ChallengeAnswers.GetLast();
					Document.MoveTo(element.GetText());
					challenge.ReadMfaPhrase(Document);
					Document.MoveTo("..");
				}
			}
			skip = !MfaRequired;
			if (!skip) return 0; else return ReadResponseMessages();
		}

		/// <summary>
		/// Only stores the bytes as post data; nothing is sent here.
		/// </summary>
		public void SendBytes(TextBuffer request)
		{
			SetPostData(request.GetBytes());
		}

		/// <summary>
		/// Passing false leaves the cursor on path after the check.
		/// </summary>
		public int CheckStatus(string path)
		{
			return ProcessStatus(path, false);
		}

		/// <summary>
		/// Reads CODE, SEVERITY and MESSAGE under STATUS at path. With keepPosition true the cursor
		/// returns to where it started; with false it stays at path. Code 0 does nothing more, and
		/// code 3000 sets MfaRequired.
		/// </summary>
		public int ProcessStatus(string path, bool keepPosition)
		{
			TextBuffer previousPath = new TextBuffer();
			previousPath.SetText(Document.GetCurrentPath());
			int code;
			string message;
			TextBuffer severity, text;
			bool skip = GetTextLength(path) <= 0;
			if (!skip)
			{
				Document.MoveTo(path);
			}
			skip = keepPosition;
			if (!skip)
			{
				previousPath.SetText(Document.GetCurrentPath());
			}
			code = 0;
			message = "";
			severity = new TextBuffer();
			text = new TextBuffer();
			skip = !Document.HasElement("STATUS/CODE");
			if (!skip)
			{
				Document.MoveTo("STATUS/CODE");
				code = ParseInt(Document.GetText());
			}
			// These relative paths assume the cursor is on CODE, so SEVERITY and MESSAGE are found
			// as siblings inside STATUS.
			skip = !Document.HasElement("../SEVERITY");
			if (!skip)
			{
				Document.MoveTo("../SEVERITY");
				severity.Append(Document.GetText());
			}
			skip = !Document.HasElement("../MESSAGE");
			if (!skip)
			{
				Document.MoveTo("../MESSAGE");
				message = Document.GetText();
			}
			else
			{
				// Without a MESSAGE element the text comes from DescribeStatusCode, or "Unknown
				// server error." for a code it does not list.
				message = DescribeStatusCode(code);
			}
			skip = !(code == 3000);
			if (!skip)
			{
				MfaRequired = true;
			}
			skip = code == 0;
			if (!skip)
			{
				// INFO and WARN raise an error event and are added to ServerMessages without
				// stopping. Any other severity, including an empty one, throws.
				skip = CompareText(severity.GetText(), "INFO") != 0 && CompareText(severity.GetText(), "WARN") != 0;
				if (!skip)
				{
					text.Append(severity.GetText());
					text.Append(": ");
					text.Append(message);
					this.RaiseError(code, text.GetText());
					ServerMessages.AppendLine(text);
				}
				else
				{
					// Code 15500 with severity ERROR and no MESSAGE throws 2001 with "OFX server
					// error (15500): Signon (user ID or password) invalid".
					text.Append("OFX server error (");
					text.AppendInt(code);
					text.Append("): ");
					text.Append(message);
					throw new EngineException(2001, text.GetText());
				}
			}
			Document.MoveTo(previousPath.GetText());
			return 0;
		}

		/// <summary>
		/// On success the reader is left on path. A missing element throws 2000 when required,
		/// otherwise clears target to "".
		/// </summary>
		public void CopyResponseValue(TextBuffer target, OfxReader reader, string path, bool required)
		{
			bool skip = !reader.HasElement(path);
			if (!skip)
			{
				reader.MoveTo(path);
				target.SetText(reader.GetText());
			}
			else
			{
				skip = !required;
				if (!skip)
				{
					throw new EngineException(2000, "Expected element missing from server response.");
				}
				target.SetText("");
			}
		}

		/// <summary>
		/// Returns the 1-based position of the first child of path with the given name, or 0 when
		/// none matches or navigation throws. The reader is left on path when the search completes.
		/// </summary>
		public int FindResponseIndex(OfxReader reader, string path, string name)
		{
			int found = 0;
			int count = 0;
			try
			{
				reader.MoveTo(path);
				count = reader.GetChildCount();
				for (int index = 1; index <= count; index++)
				{
					string element = "[" + index + "]";
					reader.MoveTo(element);
					bool skip = !(CompareText(reader.GetElementName(), name) == 0);
					if (!skip)
					{
						found = index;
						reader.MoveTo("..");
						break;
					}
					reader.MoveTo("..");
				}
				return found;
			}
			catch (EngineException)
			{
				return 0;
			}
		}

		/// <summary>
		/// Maps a server status code to the text ProcessStatus uses when the reply has no MESSAGE;
		/// any code not listed gets the default.
		/// </summary>
		private static string DescribeStatusCode(int code)
		{
			switch (code)
			{
				case 1:
					return "Client is up-to-date .";
				case 2000:
					return "General error";
				case 2001:
					return "Invalid account";
				case 2002:
					return "General account error";
				case 2003:
					return "Account not found";
				case 2004:
					return "Account closed";
				case 2005:
					return "Account not authorized";
				case 2006:
					return "Source account not found";
				case 2007:
					return "Source account closed";
				case 2008:
					return "Source account not authorized";
				case 2009:
					return "Destination account not found";
				case 2010:
					return "Destination account closed";
				case 2011:
					return "Destination account not authorized";
				case 2012:
					return "Invalid amount";
				case 2014:
					return "Date too soon";
				case 2015:
					return "Date too far in future";
				case 2016:
					return "Already committed";
				case 2017:
					return "Already canceled";
				case 2018:
					return "Unknown server ID";
				case 2019:
					return "Duplicate request";
				case 2020:
					return "Invalid date";
				case 2021:
					return "Unsupported version";
				case 2022:
					return "Invalid TAN";
				case 2023:
					return "Unknown FITID. BILLID not found in the billing message sets.";
				case 2025:
					return "Branch ID missing. This is required for this country system.";
				case 2026:
					return "Bank name does not match Bank ID.";
				case 2027:
					return "Invalid date range.";
				case 2028:
					return "Requested element unknown (WARNING). One or more elements of the request were not recognized by the server or the server (as noted in the FI Profile) does not support the elements. The server executed the element transactions it understood and supported.";
				case 3000:
					return "MFA Challenge authentication required. User credentials are correct, but further authentication is required by your FI. Please call RequestChallengeQuestions method in FIProfile component.";
				case 3001:
					return "MFA Challenge answers contain invalid information.";
				case 6500:
					return "<REJECTIFMISSING>Y invalid without <TOKEN>.";
				case 6501:
					return "Embedded transactions in request failed to process: Out of date (WARNING). <REJECTIFMISSING>Y and embedded transactions appeared in the request sync wrapper and the provided <TOKEN> was out of date.";
				case 6502:
					return "Unable to process embedded transaction due to out-of-date Token.";
				case 10000:
					return "Stop check in process (INFO).";
				case 10500:
					return "Too many checks to process";
				case 10501:
					return "Invalid payee";
				case 10502:
					return "Invalid payee address";
				case 10503:
					return "Invalid payee account number";
				case 10504:
					return "Insufficient funds";
				case 10505:
					return "Cannot modify element";
				case 10506:
					return "Cannot modify source account";
				case 10507:
					return "Cannot modify destination account";
				case 10508:
					return "Invalid frequency";
				case 10509:
					return "Model already canceled";
				case 10510:
					return "Invalid payee ID";
				case 10511:
					return "Invalid payee city";
				case 10512:
					return "Invalid payee state";
				case 10513:
					return "Invalid payee postal code";
				case 10514:
					return "Bank payment already processed";
				case 10515:
					return "Payee not modifiable by client";
				case 10516:
					return "Wire beneficiary invalid";
				case 10517:
					return "Invalid payee name";
				case 10518:
					return "Unknown model ID";
				case 10519:
					return "Invalid payee list ID";
				case 10600:
					return "Table type not found. The specified table type is not recognized or does not exist.";
				case 12250:
					return "Investment transaction download not supported";
				case 12251:
					return "Investment position download not supported";
				case 12252:
					return "Investment positions for specified date not available";
				case 12253:
					return "Investment open order download not supported";
				case 12254:
					return "Investment balances download not supported";
				case 12255:
					return "401(k) not available for this account.";
				case 12500:
					return "One or more securities not found";
				case 13000:
					return "User ID & password will be sent out-of-band (INFO)";
				case 13500:
					return "Unable to enroll user";
				case 13501:
					return "User already enrolled";
				case 13502:
					return "Invalid service";
				case 13503:
					return "Cannot change user information";
				case 13504:
					return "FI information is missing or invalid in <SONRQ>.";
				case 14500:
					return "1099 forms not available for the tax year requested.";
				case 14501:
					return "1099 forms not available for user ID.";
				case 14600:
					return "W2 forms not available for the tax year requested.";
				case 14601:
					return "W2 forms not available for user ID.";
				case 14700:
					return "1098 forms not available for the tax year requested.";
				case 14701:
					return "1098 forms not available for user ID.";
				case 15000:
					return "Must change user password";
				case 15500:
					return "Signon (user ID or password) invalid";
				case 15501:
					return "Customer account already in use";
				case 15502:
					return "USERPASS lockout";
				case 15503:
					return "Could not change password";
				case 15504:
					return "Could not provide random data";
				case 15505:
					return "Server does not support the country specified in the <COUNTRY> field of the <SONRQ> aggregate.";
				case 15506:
					return "Empty signon transaction not supported.";
				case 15507:
					return "Signon invalid without supporting pin change request.";
				case 15508:
					return "Transaction not authorized.";
				case 15509:
					return "Multiple accounts not supported . 1-Way server does not support returning multiple accounts in response.";
				case 15510:
					return "CLIENTUID error.";
				case 15511:
					return "User should contact financial institution.";
				case 15512:
					return "OFX server requires AUTHTOKEN in signon during the next session.";
				case 15513:
					return "AUTHTOKEN invalid.";
				case 16500:
					return "HTML not allowed";
				case 16501:
					return "Unknown mail To:";
				case 16502:
					return "Invalid URL";
				case 16503:
					return "Unable to get URL";
				case 16510:
					return "Image not available yet. Try again later.";
				case 16511:
					return "Image expired and is no longer available.";
				case 16512:
					return "Image Reference Identifier not found.";
				case 16513:
					return "Image server not available. Try again later.";
				default:
					return "Unknown server error.";
			}
		}

		/// <summary>
		/// Converts the current response bytes to text with ByteText.
		/// </summary>
		public string ReadResponseText()
		{
			return ByteText.GetString(base.GetResponseData());
		}

		/// <summary>
		/// Forwards to the sink without the extra argument; with no sink the event is dropped.
		/// </summary>
		public override void OnConnectionStatus(string eventName, int code, string description, string extra)
		{
			if (owner != null)
			{
				owner.FireConnectionStatus(eventName, code, description);
			}
		}

		/// <summary>
		/// Called by ProcessStatus for INFO and WARN statuses; with no sink the message still goes
		/// to ServerMessages but no event fires.
		/// </summary>
		public virtual void RaiseError(int code, string message)
		{
			if (owner != null)
			{
				owner.FireError(code, message);
			}
		}

		public void RaiseConnectionStatus(string eventName, int code, string description)
		{
			OnConnectionStatus(eventName, code, description, "");
		}
	}
}
