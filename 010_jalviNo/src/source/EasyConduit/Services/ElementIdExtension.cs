/*
 * Resolves element ids against a document and narrows elements to a requested Element subtype.
 */
using System;
using Autodesk.Revit.DB;

namespace jalviNo.Services;

public static class ElementIdExtension
{
    public static Element ToElement(this ElementId elementId, Document document)
    {
        return document.GetElement(elementId);
    }

    public static TElement ToElement<TElement>(this ElementId elementId, Document document) where TElement : Element
    {
        // Returns null when the id resolves to nothing or to an element of another type.
        return elementId.ToElement(document).OfType<TElement>();
    }

    public static TElement OfType<TElement>(this Element element) where TElement : Element
    {
        return element as TElement;
    }
    /// <summary>
    /// Runs the action only when the element is a TElement and reports whether it matched, even
    /// when the action is null.
    /// </summary>
    public static bool OfType<TElement>(this Element element, Action<TElement> action) where TElement : Element
    {
        if(element is TElement value)
        {
            action?.Invoke(value);
            return true;
        }
        return false;
    }
}
