// Stand-in for ValdeVan.FluidTools.Network.MaterialInformationService (a network service that
// finds part numbers for a function and submodule): only the members FTIdentCode calls. A plain
// stand-in: no service can be reached, so no part number is found.
using System.Threading.Tasks;

namespace ValdeVan.FluidTools.Network
{
    public static class MaterialInformationService
    {
        private static string s_serviceAddress;
        private static string s_apiKey;

        public static void Initialize(string serviceAddress, string apiKey)
        {
            s_serviceAddress = serviceAddress;
            s_apiKey = apiKey;
        }

        /// <summary>The part number for a function and submodule; null: none found.</summary>
        public static Task<string> GetPartNumberFor(string function, string submodule)
        {
            return Task.FromResult<string>(null);
        }
    }
}
