// Stand-in for FTIdent.IMX of the ident-code engine (not in the sources): the catalogue that
// builds symbol circuits from part numbers. Only the members FTIdentCode calls; a plain stand-in
// that knows no part number, so every lookup answers "not available".
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace FTIdent
{
    public class IMX
    {
        /// <summary>Result codes of CreateCircuitAsync; _e31e9_ is success, _e31e0_ and _e31e8_ mean
        /// "not available" (as FTIdentCode.Imx reads them).</summary>
        public enum _f571f_
        {
            _e31e0_, _e31e1_, _e31e2_, _e31e3_, _e31e4_, _e31e5_, _e31e6_, _e31e7_, _e31e8_, _e31e9_
        }

        /// <summary>What CreateCircuitAsync hands back: the result code, the circuits made (name,
        /// main function, two numbers, the circuit document) and a message.</summary>
        public class _c320_
        {
            public _f571f_ Error { get; set; }
            public List<(string, string, int, int, XDocument)> Circuits { get; set; }
            public string _f5720_ { get; set; }
        }

        /// <summary>Builds the catalogue from its tables (each stream may be null). The stand-in
        /// keeps no table.</summary>
        public static IMX _f5716_(Stream circTypes, Stream class2Sym, Stream matId2Sym, Stream obj2Main, Stream sym2Conn,
            Stream dock, Stream imxParts, Stream symGroups, Stream config, Stream partNumberMapping)
        {
            return new IMX();
        }

        /// <summary>Does the catalogue know this part number?</summary>
        public bool _f5718_(string partNumber)
        {
            return false;
        }

        public string[] FindDomainsOfPartNumber(string partNumber)
        {
            return new string[0];
        }

        public Task<_c320_> CreateCircuitAsync(string identCode, string identCode2, string planType,
            CancellationToken cancellationToken, Dictionary<string, string> parameters)
        {
            return Task.FromResult(new _c320_ { Error = _f571f_._e31e0_, Circuits = null, _f5720_ = null });
        }
    }
}
