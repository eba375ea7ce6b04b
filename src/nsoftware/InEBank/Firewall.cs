/*
 * Wraps an engine FirewallSettings object so a property grid can edit firewall type, host, port,
 * user and password. Every property reads or writes the wrapped object and rethrows
 * EngineException as InEBankAccountException. The public constructors create fresh settings.
 * Account's Firewall getter wraps the engine's own object through the internal constructor, and
 * its setter passes Unwrap() back to the engine.
 */
using System.Windows.Forms;
using System.ComponentModel;

namespace nsoftware.InEBank {
  /// <summary>
  ///   The Firewall type.
  /// </summary>
  [Browsable(true)]
  [Category("Firewall")]
  [Description("The Firewall type.")]
  [TypeConverter(typeof(nsoftware.InEBank.FirewallFieldConverter))]
  [ParenthesizePropertyName(true)]
  public class Firewall {
	/// <summary>
	/// Never null after construction; AttachTo can replace it.
	/// </summary>
	private App.Banking.FirewallSettings objFirewall;

    /// <summary>
    /// Starts from fresh settings, then assigns through the property setters in order. If the
    /// engine rejects one value, the exception leaves the earlier fields already set.
    /// </summary>
    public Firewall(string pFirewallType, string pFirewallHost, int pFirewallPort, string pFirewallUser, string pFirewallPassword) : this(null)
    {
        FirewallType = pFirewallType;
        FirewallHost = pFirewallHost;
        FirewallPort = pFirewallPort;
        FirewallUser = pFirewallUser;
        FirewallPassword = pFirewallPassword;
    }

    public Firewall() : this(null) { }

	/// <summary>
	/// Null creates a new settings object, so each public constructor gets its own; a non-null
	/// argument is wrapped as is.
	/// </summary>
	internal Firewall(App.Banking.FirewallSettings obj){
	  objFirewall = obj;
      if (obj == null) objFirewall = new App.Banking.FirewallSettings();


	}

	/// <summary>
	/// Returns the same object this wrapper edits, so later property changes reach whatever holds
	/// it.
	/// </summary>
	internal App.Banking.FirewallSettings Unwrap() {
	  return objFirewall;
	}
	/// <summary>
	/// No null check: passing null makes the next property access throw NullReferenceException.
	/// </summary>
	internal void AttachTo(App.Banking.FirewallSettings obj) {
	  objFirewall = obj;
	}

	/// <summary>
	///   The type of firewall to use.
	/// </summary>
	[Description("The type of firewall to use.")]
	[NotifyParentProperty(true)]
	[Category("Firewall")]
	[DefaultValue("0")]
	[Browsable(true)]
	public string FirewallType {
      get {
		// The initial value is never returned on failure; either the engine's value comes back or
		// an exception is thrown.
		string ret = "";
		try {
        ret = objFirewall.GetFirewallType();
		} catch (App.Banking.EngineException ex) {
		  InEBankAccountException ee = new InEBankAccountException(ex);
          throw ee;
		}
		return ret;
	  }
      set {
		try {
          objFirewall.SetFirewallType(value);
		} catch (App.Banking.EngineException ex) {
		  InEBankAccountException ee = new InEBankAccountException(ex);
          throw ee;
		}
	  }
	}

	/// <summary>
	///   The name or IP address of a firewall (optional).
	/// </summary>
	[Description("The name or IP address of a firewall (optional).")]
	[NotifyParentProperty(true)]
	[Category("Firewall")]
	[DefaultValue("")]
	[Browsable(true)]
	public string FirewallHost {
      get {
		string ret = "";
		try {
        ret = objFirewall.GetFirewallHost();
		} catch (App.Banking.EngineException ex) {
		  InEBankAccountException ee = new InEBankAccountException(ex);
          throw ee;
		}
		return ret;
	  }
      set {
		try {
          // Forwarded unchanged; an empty host is the declared default.
          objFirewall.SetFirewallHost(value);
		} catch (App.Banking.EngineException ex) {
		  InEBankAccountException ee = new InEBankAccountException(ex);
          throw ee;
		}
	  }
	}

	/// <summary>
	///   A password to be used for authentication to the firewall (optional).
	/// </summary>
	[Description("A password to be used for authentication to the firewall (optional).")]
	[NotifyParentProperty(true)]
	[Category("Firewall")]
	[DefaultValue("")]
	[Browsable(true)]
	public string FirewallPassword {
      get {
		string ret = "";
		try {
        ret = objFirewall.GetFirewallPassword();
		} catch (App.Banking.EngineException ex) {
		  InEBankAccountException ee = new InEBankAccountException(ex);
          throw ee;
		}
		return ret;
	  }
      set {
		try {
          // Stored in the settings object like the other fields.
          objFirewall.SetFirewallPassword(value);
		} catch (App.Banking.EngineException ex) {
		  InEBankAccountException ee = new InEBankAccountException(ex);
          throw ee;
		}
	  }
	}

	/// <summary>
	///   A TCP Port for the firewall Host (optional).
	/// </summary>
	[Description("A TCP Port for the firewall Host (optional).")]
	[NotifyParentProperty(true)]
	[Category("Firewall")]
	[DefaultValue(0)]
	[Browsable(true)]
	public int FirewallPort {
      get {
		int ret = 0;
		try {
        // 0 is the declared default; this wrapper does no range check.
        ret = objFirewall.GetFirewallPort();
		} catch (App.Banking.EngineException ex) {
		  InEBankAccountException ee = new InEBankAccountException(ex);
          throw ee;
		}
		return ret;
	  }
      set {
		try {
          objFirewall.SetFirewallPort(value);
		} catch (App.Banking.EngineException ex) {
		  InEBankAccountException ee = new InEBankAccountException(ex);
          throw ee;
		}
	  }
	}

	/// <summary>
	///   An optional user name for firewall authentication.
	/// </summary>
	[Description("An optional user name for firewall authentication.")]
	[NotifyParentProperty(true)]
	[Category("Firewall")]
	[DefaultValue("")]
	[Browsable(true)]
	public string FirewallUser {
      get {
		string ret = "";
		try {
        ret = objFirewall.GetFirewallUser();
		} catch (App.Banking.EngineException ex) {
		  InEBankAccountException ee = new InEBankAccountException(ex);
          throw ee;
		}
		return ret;
	  }
      set {
		try {
          // Forwarded unchanged, with the same error conversion as the other setters.
          objFirewall.SetFirewallUser(value);
		} catch (App.Banking.EngineException ex) {
		  InEBankAccountException ee = new InEBankAccountException(ex);
          throw ee;
		}
	  }
	}

  }
}
