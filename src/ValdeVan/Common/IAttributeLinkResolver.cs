/*
 * Resolves an attribute link for one owner ID, or for several owner IDs with a flag set when their
 * values differ.
 */
namespace ValdeVan.Common
{
    public interface IAttributeLinkResolver
    {
        string ResolveAttributeLink(string attributeLink, long ownerObjectId);
        string ResolveAttributeLink(string attributeLink, long[] ownerObjectIds, out bool hasMultipleValues);
    }
}
