// Stand-in for ValdeVan.FluidTools.Network.AttributeValueService (a network service that answers
// named attribute values, e.g. service addresses): only the members FTIdentCode calls. There is no
// server: a value comes from the resolvers the caller hands to Initialize, asked in turn.
using System;
using System.Threading.Tasks;

namespace ValdeVan.FluidTools.Network
{
    public static class AttributeValueService
    {
        private static Func<string, string> s_firstResolver;
        private static Func<string, string> s_secondResolver;

        public static void Initialize(Func<string, string> firstResolver, Func<string, string> secondResolver)
        {
            s_firstResolver = firstResolver;
            s_secondResolver = secondResolver;
        }

        /// <summary>The value of the named attribute; null when no resolver knows it.</summary>
        public static Task<string> GetAttributeAsync(string name)
        {
            string value = s_firstResolver?.Invoke(name);
            if (value == null)
                value = s_secondResolver?.Invoke(name);
            return Task.FromResult(value);
        }
    }
}
