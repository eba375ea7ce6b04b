using System.Windows.Forms;

namespace nsoftware.InEBank {
}
