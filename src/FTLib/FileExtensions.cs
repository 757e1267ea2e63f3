/*
 * Names the program's file extensions in four forms each: lower case, upper case, and both with a
 * leading dot. It also maps the lower-case forms to tilde text keys that name their file types.
 * GetFileTypeText goes from an extension to its text key, and GetExtensions goes back from a text
 * key to every extension that carries it. The dotted and upper-case forms are computed once at
 * type initialization from the lower-case field above them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace FTLib
{
    public static class FileExtensions
    {
        public static string circ = @"circ";
        public static string CIRC = circ.ToUpper();
        public static string DotCirc = "." + circ;
        public static string DotCIRC = "." + CIRC;

        public static string fdprj = "fdprj";
        public static string FDPRJ = fdprj.ToUpper();
        public static string DotFdprj = "." + fdprj;
        public static string DotFDPRJ = "." + FDPRJ;

        public static string prj = "prj";
        public static string PRJ = prj.ToUpper();
        public static string DotPrj = "." + prj;
        public static string DotPRJ = "." + PRJ;

        public static string frm = @"frm";
        public static string FRM = frm.ToUpper();
        public static string DotFrm = "." + frm;
        public static string DotFRM = "." + FRM;

        public static string lib = @"lib";
        public static string LIB = lib.ToUpper();
        public static string DotLib = "." + lib;
        public static string DotLIB = "." + LIB;

        public static string xmldb = @"xmldb";
        public static string XMLDB = xmldb.ToUpper();
        public static string DotXmldb = "." + xmldb;
        public static string DotXMLDB = "." + XMLDB;

        public static string xmltt = @"xmltt";
        public static string XMLTT = xmltt.ToUpper();
        public static string DotXmltt = "." + xmltt;
        public static string DotXMLTT = "." + XMLTT;

        /// <summary>
        /// The member name and its value differ: rpt holds "fdrpt", so DotRpt is ".fdrpt" and RPT
        /// is "FDRPT". The fields cfg, tpl, pjt, ric and cpf follow the same "fd" pattern.
        /// </summary>
        public static string rpt = @"fdrpt";
        public static string RPT = rpt.ToUpper();
        public static string DotRpt = "." + rpt;
        public static string DotRPT = "." + RPT;

        public static string cfg = @"fdcfg";
        public static string CFG = cfg.ToUpper();
        public static string DotCfg = "." + cfg;
        public static string DotCFG = "." + CFG;

        public static string tpl = @"fdtpl";
        public static string TPL = tpl.ToUpper();
        public static string DotTpl = "." + tpl;
        public static string DotTPL = "." + TPL;

        public static string pjt = @"fdpjt";
        public static string PJT = pjt.ToUpper();
        public static string DotPjt = "." + pjt;
        public static string DotPJT = "." + PJT;

        public static string ric = @"fdric";
        public static string RIC = ric.ToUpper();
        public static string DotRic = "." + ric;
        public static string DotRIC = "." + RIC;

        public static string cpf = @"fdcpf";
        public static string CPF = cpf.ToUpper();
        public static string DotCpf = "." + cpf;
        public static string DotCPF = "." + CPF;

        public static string bak = @"bak";
        public static string BAK = bak.ToUpper();
        public static string DotBak = "." + bak;
        public static string DotBAK = "." + BAK;

        /// <summary>
        /// Keys are the lower-case extensions without a dot. Several extensions share one text (prj
        /// and fdprj, cfg and tpl). The bak extension has no entry, so it gets no file-type text.
        /// </summary>
        private static Dictionary<string, string> ExtTildeText = new Dictionary<string, string>()
        {
        { circ, "~FileTypeCircuitFiles"},
        { prj, "~FileTypeProjectFiles"},
        { fdprj, "~FileTypeProjectFiles"},

        { frm, "~FileTypeDrawingFrames"},
        { lib, "~FileTypeLibraryFiles"},
        { xmldb, "~FileTypeDataBaseFiles"},
        { xmltt, "~FileTypeDataTranslationTables"},
        { rpt, "~FileTypeReports"},
        { cfg, "~FileTypeConfigurationFile"},
        { tpl, "~FileTypeConfigurationFile"},
        { ric, "~FileTypeRibbonMenuConfigurationFiles"},
        { cpf, "~FileTypeCustomProfiles"},
        { pjt, "~FileTypeProjectTemplates"}};

        /// <summary>
        /// Strips every leading dot and lower-cases the input before the lookup, so ".CIRC" and
        /// "circ" both give "~FileTypeCircuitFiles". Null, an unknown extension or "bak" gives an
        /// empty string instead.
        /// </summary>
        public static string GetFileTypeText(string ext)
        {
            try
            {
                if (null != ext && FTLib.FileExtensions.ExtTildeText.TryGetValue(ext.TrimStart('.').ToLower(), out string text))
                    return text;
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// Does a reverse lookup by scanning all entries with an exact, case-sensitive text
        /// comparison, and returns the extensions without dots. For example,
        /// "~FileTypeProjectFiles" yields prj and fdprj. Null, an empty text, or a text no entry
        /// carries yields an empty array.
        /// </summary>
        public static string[] GetExtensions(string text)
        {
            try
            {
                if (string.IsNullOrEmpty(text) == false)
                {
                    List<string> list = new List<string>();
                    foreach (string extension in FTLib.FileExtensions.ExtTildeText.Keys)
                    {
                        if (FTLib.FileExtensions.ExtTildeText[extension] == text)
                        {
                            list.Add(extension);
                        }
                    }

                    return list.ToArray();
                }
            }
            catch { }
            return new string[] { };
        }
    }
}
