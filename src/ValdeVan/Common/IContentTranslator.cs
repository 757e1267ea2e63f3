/*
 * Declares a translator that reports whether it is enabled and which languages it uses, resolves
 * text IDs, translates text, and can be refreshed.
 */
using ValdeVan.Common;

namespace ValdeVan.Common
{
    public interface IContentTranslator
    {
        bool IsEnabled { get; }

        string TargetLanguage { get; }

        string CustomLanguage { get; }

        string ResolveTextId(string textId);

        string TranslateTildeText(string text);

        string Translate(string text);

        void Refresh();
    }
}
