/*
 * Extension methods over a list of screen elements that visit each element and then its Elements
 * recursively. The finders build on this lazy walk, so they stop at the first hit.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELVAZO.NetworkClient.Model
{
    /// <summary>
    /// Searches through a screen's element tree, depth first in tree order.
    /// </summary>
    public static class ScreenElementExtensions
    {
        public static IEnumerable<ScreenElement> WhereScreenElement(this List<ScreenElement> elements, Func<ScreenElement, bool> predicate)
        {
            foreach (var element in elements)
            {
                if (predicate(element))
                {
                    yield return element;
                }
                // Children follow their parent and come before the parent's next sibling. Each
                // element's Elements must be non-null, since the walk enumerates it.
                foreach (var child in element.Elements.WhereScreenElement(predicate))
                {
                    yield return child;
                }
            }
        }

        public static ScreenElement FindScreenElement(this List<ScreenElement> elements, Func<ScreenElement, bool> predicate)
        {
            return elements.WhereScreenElement(predicate).FirstOrDefault();
        }

        public static ScreenField FindScreenField(this List<ScreenElement> elements, Func<ScreenField, bool> predicate)
        {
            // The type test runs before the cast, so the predicate only ever sees ScreenField
            // objects; the result is null when nothing matches.
            return elements.FindScreenElement(x => x is ScreenField && predicate((ScreenField)x)) as ScreenField;
        }
    }
}
