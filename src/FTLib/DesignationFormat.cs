/*
 * Holds one designation convention: three format strings, four flags and a bracket switch, plus an
 * inherit flag and four further settings. The constructors keep the field initialisers, take the
 * values from arguments, or read them from SharedResources settings. Equals compares the stored
 * values pairwise, and IsUniform checks that the three strings and their three matching flags
 * agree with one another. The static members test a string for the %CM% placeholder and build the
 * message text for an invalid convention.
 */
namespace FTLib
{
    public class DesignationFormat
    {
        /// <summary>
        /// Every field is a bool, int or string, so the memberwise copy shares nothing that can be
        /// changed through the original.
        /// </summary>
        public DesignationFormat Clone()
        {
            DesignationFormat clone = (DesignationFormat)MemberwiseClone();
            return clone;
        }
        /// <summary>
        /// str must not be null, since Contains is called on it directly; the match is
        /// case-sensitive.
        /// </summary>
        public static bool ContainsComponentPlaceholder(string str)
        {
            bool exists = str.Contains("%CM%");
            return exists;
        }
        /// <summary>
        /// Looked up again through SharedResources.TransProg on each read; the %COMPONENT%
        /// placeholder in the message is replaced by the text looked up for the component title
        /// key.
        /// </summary>
        public static string InvalidConventionMessage => SharedResources.TransProg("~MessageInvalidDesignationConvention").Replace("%COMPONENT%", SharedResources.TransProg("~TitleComponent"));

        /// <summary>
        /// True when the three format strings are equal to one another (two nulls count as equal)
        /// and the three matching flags agree; flag_free, no_brackets and inherit play no part.
        /// </summary>
        public bool IsUniform
        {
            get
            {
                try
                {
                    return fluidic == electric && electric == utility && flag_fluidic == flag_electric && flag_electric == flag_utility;
                }
                catch { }
                return false;
            }
        }

        /// <summary>
        /// Compares inherit, the three strings and the five flags in turn and stops at the first
        /// difference; the four fields declared after no_brackets are not compared here. other must
        /// not be null.
        /// </summary>
        public bool Equals(DesignationFormat other)
        {
            if (inherit != other.inherit)
            {
                return false;
            }
            if (fluidic != other.fluidic)
            {
                return false;
            }
            if (electric != other.electric)
            {
                return false;
            }
            if (utility != other.utility)
            {
                return false;
            }
            if (flag_fluidic != other.flag_fluidic)
            {
                return false;
            }
            if (flag_electric != other.flag_electric)
            {
                return false;
            }
            if (flag_utility != other.flag_utility)
            {
                return false;
            }
            if (flag_free != other.flag_free)
            {
                return false;
            }
            if (no_brackets != other.no_brackets)
            {
                return false;
            }
            return true;
        }

        public bool inherit = true;

        public string fluidic = null;

        public string electric = null;

        public string utility = null;

        public bool flag_fluidic = FTConst.UseInstallation;
        public bool flag_electric = FTConst.UseLocation;

        public bool flag_utility = FTConst.UseComponent;

        public bool flag_free = FTConst.UseConnection;
        public bool no_brackets = false;
        // Compared by FTCompare.DesignationFormatEqual; nothing else sets or reads them.
        public bool use_page = false;
        public bool hose_use_page = false;
        public bool hose_use_plant = false;
        public int reset_mode = 0;

        public DesignationFormat()
        {
        }

        /// <summary>
        /// Any instance built here is non-inherited, because inherit is cleared before the
        /// arguments are stored in the order of the fields.
        /// </summary>
        public DesignationFormat(string f, string e, string u, bool ffl, bool fel, bool fus, bool ffr, bool nbc)
        {
            inherit = false;
            fluidic = f;
            electric = e;
            utility = u;
            flag_fluidic = ffl;
            flag_electric = fel;
            flag_utility = fus;
            flag_free = ffr;
            no_brackets = nbc;
        }

        /// <summary>
        /// With false the instance keeps the field initialisers, including inherit = true; with
        /// true it is marked non-inherited and each of the eight format fields is read from a
        /// SharedResources setting at the time of the call.
        /// </summary>
        public DesignationFormat(bool set_to_user_defaults)
        {
            if (set_to_user_defaults)
            {
                inherit = false;
                fluidic = SharedResources.CustomLangFileName;
                electric = SharedResources.CustomDbFileName;
                utility = SharedResources.CustomTemplateFileName;
                flag_fluidic = SharedResources.SymbolsMissingReport;
                flag_electric = SharedResources.ConnectorsMissingReport;
                flag_utility = SharedResources.FullTableOutput;
                flag_free = SharedResources.ExtendedTableOutput;
                no_brackets = SharedResources.OptionFlag16;
            }
        }
    }
}
