namespace FTLib
{
    public partial class FTComponent : FTObject, System.Collections.IEnumerable
    {
        /// <summary>
        /// Delivery terminal assignments of a circuit component (field _f350c_). Copying a component
        /// gives the copy a new, empty one (FTComponent.Attributes); no other member is used.
        /// </summary>
        public class TableInfo
        {
        }
    }
}
