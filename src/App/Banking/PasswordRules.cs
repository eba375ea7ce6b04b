/*
 * Holds the password and sign-on rules read from one OFX element. Load keeps the element's markup
 * as a key and copies each rule field into its own TextBuffer. It also maps the CHARTYPE text to a
 * slot in a four-entry table. The getters return raw text, numbers parsed with ToInt, or flags
 * that are true only for an exact "Y". Until Load runs, the buffers are fresh and the character
 * type index is 4.
 */
using System.Runtime;
using System.Security;
using System.Windows.Forms;
using App.Banking;
namespace App.Banking {
internal sealed class PasswordRules : OfxFieldHelpers {
	/// <summary>
	/// Starts at 4, one past the last table slot. If CHARTYPE matches none of the four codes, it
	/// keeps that value or the value from an earlier Load.
	/// </summary>
	private int characterTypeIndex = 4;
	private TextBuffer profileKey = new TextBuffer();
	private TextBuffer caseSensitive = new TextBuffer();
	private TextBuffer changePinFirst = new TextBuffer();
	private TextBuffer maxLength = new TextBuffer();
	private TextBuffer minLength = new TextBuffer();
	private TextBuffer pinch = new TextBuffer();
	private TextBuffer signonRealm = new TextBuffer();
	private TextBuffer spaces = new TextBuffer();
	private TextBuffer special = new TextBuffer();
	private TextBuffer userCred1Label = new TextBuffer();
	private TextBuffer userCred2Label = new TextBuffer();
	private TextBuffer clientUidRequired = new TextBuffer();
	private TextBuffer authTokenFirst = new TextBuffer();
	private TextBuffer authTokenLabel = new TextBuffer();
	private TextBuffer authTokenInfoUrl = new TextBuffer();
	private TextBuffer mfaChallengeSupported = new TextBuffer();
	private TextBuffer mfaChallengeFirst = new TextBuffer();
	/// <summary>
	/// Fills the shared static table on each construction. The order fixes the index that Load
	/// reports, so ALPHAANDNUMERIC is 3.
	/// </summary>
	public PasswordRules() {
		int index = 0;
		CharacterTypes[index++] = "ALPHAONLY";
		CharacterTypes[index++] = "NUMERICONLY";
		CharacterTypes[index++] = "ALPHAORNUMERIC";
		CharacterTypes[index++] = "ALPHAANDNUMERIC";
	}
	private static string[] CharacterTypes = new string[4];
	public void Load(OfxReader reader) {
		TextBuffer charType = new TextBuffer();
		// The markup of the element the reader stands on becomes the key that GetProfileKey
		// returns.
		profileKey.SetText(reader.GetMarkup());
		OfxFieldHelpers.ReadRequiredField(reader, "CASESEN", caseSensitive);
		OfxFieldHelpers.ReadRequiredField(reader, "CHGPINFIRST", changePinFirst);
		OfxFieldHelpers.ReadRequiredField(reader, "MAX", maxLength);
		OfxFieldHelpers.ReadRequiredField(reader, "MIN", minLength);
		OfxFieldHelpers.ReadRequiredField(reader, "PINCH", pinch);
		OfxFieldHelpers.ReadRequiredField(reader, "SIGNONREALM", signonRealm);
		OfxFieldHelpers.ReadRequiredField(reader, "SPACES", spaces);
		OfxFieldHelpers.ReadRequiredField(reader, "SPECIAL", this.special);
		// These eight optional fields use ReadField with a false flag instead of
		// ReadRequiredField.
		OfxFieldHelpers.ReadField(reader, "USERCRED1LABEL", userCred1Label, false);
		OfxFieldHelpers.ReadField(reader, "USERCRED2LABEL", userCred2Label, false);
		OfxFieldHelpers.ReadField(reader, "CLIENTUIDREQ", clientUidRequired, false);
		OfxFieldHelpers.ReadField(reader, "AUTHTOKENFIRST", authTokenFirst, false);
		OfxFieldHelpers.ReadField(reader, "AUTHTOKENLABEL", authTokenLabel, false);
		OfxFieldHelpers.ReadField(reader, "AUTHTOKENINFOURL", authTokenInfoUrl, false);
		OfxFieldHelpers.ReadField(reader, "MFACHALLENGESUPT", mfaChallengeSupported, false);
		OfxFieldHelpers.ReadField(reader, "MFACHALLENGEFIRST", mfaChallengeFirst, false);
		OfxFieldHelpers.ReadRequiredField(reader, "CHARTYPE", charType);
		// Looks for an exact match. The first hit sets the index and returns, so no hit leaves
		// characterTypeIndex unchanged.
		for (int index = 0; index < 4; index++) {
			bool noMatch = !charType.EqualsExact(CharacterTypes[index]);
			if (!noMatch) {
				characterTypeIndex = index;
				return ;
			}
		}
	}
	public string GetProfileKey() {
		return profileKey.GetText();
	}
	public string GetSignonRealm() {
		return signonRealm.GetText();
	}
	public int GetCharacterTypeIndex() {
		return characterTypeIndex;
	}
	public int GetMaxLength() {
		// Parsed from the stored text on each call, not cached.
		return maxLength.ToInt();
	}
	public int GetMinLength() {
		return minLength.ToInt();
	}
	public bool CaseSensitive() {
		// Every flag getter compares exactly with "Y", so "y", "N" or any other text gives false.
		return caseSensitive.EqualsExact("Y");
	}
	public bool ChangePinFirst() {
		return changePinFirst.EqualsExact("Y");
	}
	public bool PinchEnabled() {
		return pinch.EqualsExact("Y");
	}
	public bool HasSpaces() {
		return spaces.EqualsExact("Y");
	}
	public bool SpecialAllowed() {
		return this.special.EqualsExact("Y");
	}
	public string GetUserCred1Label() {
		return userCred1Label.GetText();
	}
	public string GetUserCred2Label() {
		return userCred2Label.GetText();
	}
	public bool ClientUidRequired() {
		return clientUidRequired.EqualsExact("Y");
	}
	public bool AuthTokenFirst() {
		return authTokenFirst.EqualsExact("Y");
	}
	public string GetAuthTokenLabel() {
		return authTokenLabel.GetText();
	}
	public string GetAuthTokenInfoUrl() {
		return authTokenInfoUrl.GetText();
	}
	public bool MfaChallengeSupported() {
		return mfaChallengeSupported.EqualsExact("Y");
	}
	public bool MfaChallengeFirst() {
		return mfaChallengeFirst.EqualsExact("Y");
	}
}
}
