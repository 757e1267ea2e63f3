using System.Collections.Generic;

namespace FTLib
{
    /// <summary>
    /// Property of one part of the parts catalogue, by part number and ident codes (FTObject.GetUserAttributeText asks it
    /// for a user attribute the object itself does not hold). The catalogue and its property names are product data that
    /// is not in the first commit: the name table is empty, so every name maps to NA and the lookup is never made.
    /// </summary>
    public class PartCatalogueProperty
    {
        public class PropertyNameTable
        {
            public enum _f450c_
            {
                NA = 0
            }

            // catalogue property name -> property (product data, not in the first commit)
            private static readonly Dictionary<string, _f450c_> properties = new Dictionary<string, _f450c_>();

            public static _f450c_ _f450d_(string name)
            {
                _f450c_ property;
                return (name != null && properties.TryGetValue(name, out property)) ? property : _f450c_.NA;
            }
        }

        private readonly string language;
        private readonly string part_nr;
        private readonly string ident_code1;
        private readonly string ident_code2;

        public PartCatalogueProperty(string language, string part_nr, string ident_code1, string ident_code2)
        {
            this.language = language;
            this.part_nr = part_nr;
            this.ident_code1 = ident_code1;
            this.ident_code2 = ident_code2;
        }

        /// <summary>
        /// The value of the property for this part; null, as no catalogue is at hand.
        /// </summary>
        public string _f450b_(PropertyNameTable._f450c_ property)
        {
            return null;
        }
    }
}
