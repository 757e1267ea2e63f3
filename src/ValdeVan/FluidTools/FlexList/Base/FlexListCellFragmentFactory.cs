using System;
using System.Diagnostics;

namespace ValdeVan.FluidTools.FlexList.Base
{
    /// <summary>
    /// The factory is responsible to setup the factory chain and to return an IFlexListCellFragment based on the given input string.
    /// If the string does not belong to a certain type, it must be wrapped into a default IFlexListCellFragment (which gets returned).
    /// </summary>
    internal class FlexListCellFragmentFactory
    {
        #region Construction

        /// <summary>
        /// Ctor
        /// </summary>
        public FlexListCellFragmentFactory()
        {
            SetupFactoryChain();
        }

        #endregion

        #region Methods


        /// <summary>
        /// Creates the factory chain
        /// </summary>
        protected virtual void SetupFactoryChain()
        {
            try
            {
                var regexParentMethod = new CombineParser();
                // Order matters: each parser is tried before the next, so combine and concat claim
                // function calls before quotes, variables or property paths can match parts of
                // them, and the fallback comes last to take whatever remains.
                var regexLiteral = regexParentMethod.SetNext(new ConcatParser());
                var regexTextInQuotes = regexLiteral.SetNext(new FlexListRegexChainItemCellFragmentTextInQuotes());
                var regexUserDefinedVariables = regexTextInQuotes.SetNext(new FlexListRegexChainPredefinedVariables());
                var regexProperty = regexUserDefinedVariables.SetNext(new FlexListRegexChainItemCellFragmentProperties());
                var itemLast = regexProperty.SetNext(new FlexListRegexChainItemFallbackCellFragmentOther());

                // The chain's first item is its root, and the combine and concat parsers reparse
                // their arguments through it.
                m_FactoryChainRoot = regexParentMethod;

                // append current chain to make it a circular list
                m_FactoryChainRoot.SetRoot(m_FactoryChainRoot);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception in FlexListCellFragmentFactory.SetupFactoryChain: " + ex.Message);
            }
        }
        /// <summary>
        /// Creates a fragment for the given string, which is processed via reg-ex.
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public IFlexListCellFragment CreateFragment(string param)
        {
            // If chain setup threw, the root is null and this call throws a
            // NullReferenceException.
            var retFragment = m_FactoryChainRoot.Parse(param);
            return retFragment;
        }

        /// <summary>
        /// Creates from all parameter values a list <see cref="IFlexListCellFragment"/>.
        /// </summary>
        /// <param name="param"> collection of parameter strings </param>
        /// <returns> </returns>
        public IFlexListCellFragment[] CreateFragment(string[] param)
        {
            // Null input returns null while an empty array returns an empty array, so callers must
            // tell the two apart.
            if (param == null)
            {
                return null;
            }
            if (param.Length == 0)
            {
                return new IFlexListCellFragment[0];
            }

            var ret = new IFlexListCellFragment[param.Length];
            for (int i = 0; i < param.Length; ++i)
            {
                ret[i] = m_FactoryChainRoot.Parse(param[i]);
            }
            return ret;
        }
        #endregion

        #region private Data

        private FlexListCellFragmentParser m_FactoryChainRoot;

        #endregion
    }
}
