/*
 * Provides one shared translator that does no translation. It reports itself disabled, has no
 * target or custom language, resolves no text IDs, returns texts unchanged and ignores Refresh.
 */
namespace ValdeVan.Common
{
    //----------------------------------------------------------------------------------
    public sealed class NullContentTranslator : IContentTranslator
    {
        private static readonly NullContentTranslator instance = new NullContentTranslator();

        public static NullContentTranslator Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// An explicit static constructor stops the C# compiler from marking the type
        /// beforefieldinit, so the instance field is set up right before the type's first use.
        /// </summary>
        static NullContentTranslator()
        {
        }

        /// <summary>
        /// Private, so Instance is the only object of this type.
        /// </summary>
        private NullContentTranslator()
        {
        }

        //------------------------------------------------------------------------------
        public bool IsEnabled
        {
            get
            {
                var ret = false;
                return ret;
            }
        }

        //------------------------------------------------------------------------------
        public string TargetLanguage
        {
            get { return null; }
        }

        public string CustomLanguage
        {
            get { return null; }
        }

        //------------------------------------------------------------------------------
        public string ResolveTextId( string textId )
        {
            // Keep it simple
            string ret = null;
            // Returns null for every ID, whatever its value.
            return ret;
        }

        //------------------------------------------------------------------------------
        public string TranslateTildeText( string text )
        {
            // Keep it simple
            var ret = text;
            return ret;
        }

        public string Translate( string text )
        {
            // Keep it simple
            var ret = text;
            return ret;
        }

        public void Refresh()
        {
        }
    }
}
