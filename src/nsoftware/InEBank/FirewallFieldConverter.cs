using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

namespace nsoftware.InEBank {
	/// <summary>
	/// Lets a property grid expand a Firewall into its fields.
	/// </summary>
	public class FirewallFieldConverter : System.ComponentModel.ExpandableObjectConverter {
	}
}
