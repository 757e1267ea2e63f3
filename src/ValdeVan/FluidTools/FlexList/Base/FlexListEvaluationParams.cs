/*
 * Holds the inputs of one list evaluation: the list definition, the root object, the circuit IDs,
 * a content translator and the language code. It carries no logic.
 */
using ValdeVan.Common;
using ValdeVan.FluidTools.Table.Base;
using ValdeVan.FluidTools.FlexList.Base;

namespace ValdeVan.FluidTools.FlexList.Base
{
    public class FlexListEvaluationParams
    {
        #region Properties

        public FlexListDefinition ListDefinition { get; set; }
        public IFlexListObject RootObject { get; set; }
        public long[] circuitIDs { get; set; }
        public IContentTranslator ContentTranslator { get; set; }
        public string DkiLanguage { get; set; }

        #endregion
        #region Construction
        #endregion

        #region Methods
        #endregion
    }
}
