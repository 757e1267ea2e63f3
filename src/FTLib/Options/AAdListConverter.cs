using System.ComponentModel;

namespace FTLib.Options
{
    /// <summary>
    /// The type converter AutoAttribDisplayOption registers for its entry array. The first commit
    /// gives no text form for these entries, so this is the framework's array converter: the
    /// entries are shown and edited one by one, and a text value does not convert (SetNewValue
    /// then reports false).
    /// </summary>
    public class AAdListConverter : ArrayConverter
    {
    }
}
