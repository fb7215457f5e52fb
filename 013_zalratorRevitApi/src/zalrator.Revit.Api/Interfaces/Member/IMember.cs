/*
 * Declares a contract of parameterless instance accessors returning eight text values and two
 * flags, with no behaviour of its own.
 */
namespace Contracts
{
    internal interface ITextSource
    {
        public string GetTitle();
        public string GetSubtitle();
        public bool IsVisible();
        public string GetCaption();
        public string GetDescription();
        public string GetHint();
        public bool IsEnabled();
        public string GetTooltip();
        public string GetPath();
        public string GetAlias();
    }
}
