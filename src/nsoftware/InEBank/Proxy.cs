using System.ComponentModel;

namespace nsoftware.InEBank {
  /// <summary>
  ///   The HTTP proxy settings of a connection.
  /// </summary>
  [Browsable(true)]
  [Category("Proxy")]
  [Description("A set of properties related to proxy access.")]
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class Proxy {
	private App.Banking.IProxySettings objProxy;

    public Proxy(string pServer, int pPort, string pUser, string pPassword) : this(null)
    {
        Server = pServer;
        Port = pPort;
        User = pUser;
        Password = pPassword;
    }

    public Proxy() : this(null) { }

	/// <summary>
	/// A null argument gets fresh engine settings; a non-null argument is shared, not copied.
	/// </summary>
	internal Proxy(App.Banking.IProxySettings obj) {
	  objProxy = obj;
      if (obj == null) objProxy = new App.Banking.ProxySettings();
	}

	/// <summary>
	/// Returns the live engine object; changes made through either side are seen by the other.
	/// </summary>
	internal App.Banking.IProxySettings Unwrap() {
	  return objProxy;
	}

	/// <summary>
	///   The name or IP address of the proxy server; empty for none.
	/// </summary>
	[Description("The name or IP address of the proxy server.")]
	[NotifyParentProperty(true)]
	[Category("Proxy")]
	[DefaultValue("")]
	[Browsable(true)]
	public string Server {
      get { return objProxy.GetServer(); }
      set { objProxy.SetServer(value); }
	}

	/// <summary>
	///   The TCP port of the proxy server.
	/// </summary>
	[Description("The TCP port of the proxy server.")]
	[NotifyParentProperty(true)]
	[Category("Proxy")]
	[DefaultValue(80)]
	[Browsable(true)]
	public int Port {
      get { return objProxy.GetPort(); }
      set { objProxy.SetPort(value); }
	}

	/// <summary>
	///   A user name for proxy authentication (optional).
	/// </summary>
	[Description("A user name for proxy authentication (optional).")]
	[NotifyParentProperty(true)]
	[Category("Proxy")]
	[DefaultValue("")]
	[Browsable(true)]
	public string User {
      get { return objProxy.GetUser(); }
      set { objProxy.SetUser(value); }
	}

	/// <summary>
	///   A password for proxy authentication (optional).
	/// </summary>
	[Description("A password for proxy authentication (optional).")]
	[NotifyParentProperty(true)]
	[Category("Proxy")]
	[DefaultValue("")]
	[Browsable(true)]
	public string Password {
      get { return objProxy.GetPassword(); }
      set { objProxy.SetPassword(value); }
	}
  }
}
