/*
 * Declares conversion between integers and numerals in both directions, a name, copying and
 * equality.
 */
namespace ValdeVan.FluidTools.FlexList.Base.IO
{
    public interface INumeralSystem
    {
        int GetInteger(string numeral);
        string GetNumeral(int integer);
        string GetName();
        INumeralSystem CreateCopy();
        bool IsEqualTo(INumeralSystem other);
    }
}
