using System.Windows.Forms;

namespace FTLib
{
  public partial class FTComponent: FTObject
  {
  }
}
