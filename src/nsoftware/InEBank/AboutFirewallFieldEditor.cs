using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;

namespace nsoftware.InEBank {
}
