using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Automation;

namespace zalrator.Automation
{
    /// <summary>
    /// Finds, reads and drives UI Automation elements.
    /// </summary>
    public static class AutomationElementExtension
    {
        /// <summary>
        /// The element's children.
        /// </summary>
        public static IEnumerable<AutomationElement> FindChilds(this AutomationElement element)
        {
            return element.FindAll(TreeScope.Children, Condition.TrueCondition).Cast<AutomationElement>();
        }

        /// <summary>
        /// All the element's descendants.
        /// </summary>
        public static IEnumerable<AutomationElement> GetAllChilds(this AutomationElement element)
        {
            return element.FindAll(TreeScope.Descendants, Condition.TrueCondition).Cast<AutomationElement>();
        }

        /// <summary>
        /// The element's descendants that support the pattern <typeparamref name="TPattern"/> (InvokePattern, ValuePattern...).
        /// </summary>
        public static IEnumerable<AutomationElement> GetAllChilds<TPattern>(this AutomationElement element) where TPattern : BasePattern
        {
            var pattern = typeof(TPattern).GetField("Pattern", BindingFlags.Public | BindingFlags.Static).GetValue(null) as AutomationPattern;
            return element.GetAllChilds().Where(e => e.TryGetCurrentPattern(pattern, out _));
        }

        public static AutomationElement FindFirstAutomationId(this AutomationElement element, string automationId)
        {
            return element.FindFirst(TreeScope.Descendants, new PropertyCondition(AutomationElement.AutomationIdProperty, automationId));
        }

        public static AutomationElement FindFirstAutomationId(this IEnumerable<AutomationElement> elements, string automationId)
        {
            return elements.FirstOrDefault(e => e.GetAutomationId() == automationId);
        }

        public static string GetAutomationId(this AutomationElement element)
        {
            return element.Current.AutomationId;
        }

        public static bool IsEnabled(this AutomationElement element)
        {
            return element.Current.IsEnabled;
        }

        /// <summary>
        /// Presses the element; false when it cannot be pressed.
        /// </summary>
        public static bool Invoke(this AutomationElement element)
        {
            if (element.TryGetCurrentPattern(InvokePattern.Pattern, out var invoke))
            {
                ((InvokePattern)invoke).Invoke();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the value of an editable element, or selects the item named <paramref name="value"/> of a list;
        /// false when it can do neither.
        /// </summary>
        public static bool Invoke(this AutomationElement element, string value)
        {
            if (element.TryGetCurrentPattern(ValuePattern.Pattern, out var valuePattern) && !((ValuePattern)valuePattern).Current.IsReadOnly)
            {
                ((ValuePattern)valuePattern).SetValue(value);
                return true;
            }
            if (element.TryGetCurrentPattern(SelectionPattern.Pattern, out _))
            {
                var item = element.FindFirst(TreeScope.Descendants, new PropertyCondition(AutomationElement.NameProperty, value));
                if (item != null && item.TryGetCurrentPattern(SelectionItemPattern.Pattern, out var selectionItem))
                {
                    ((SelectionItemPattern)selectionItem).Select();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The value of the element (ValuePattern), or the name of its selected item (SelectionPattern), or null.
        /// </summary>
        public static object GetValue(this AutomationElement element)
        {
            if (element.TryGetCurrentPattern(ValuePattern.Pattern, out var valuePattern))
                return ((ValuePattern)valuePattern).Current.Value;
            if (element.TryGetCurrentPattern(SelectionPattern.Pattern, out var selectionPattern))
                return ((SelectionPattern)selectionPattern).Current.GetSelection().FirstOrDefault()?.Current.Name;
            return null;
        }

        /// <summary>
        /// The element's name, automation id and control type; with details, also its class name, state and patterns.
        /// </summary>
        public static string AsString(this AutomationElement element, bool details)
        {
            var current = element.Current;
            var text = $"{current.Name} [{current.AutomationId}] {current.ControlType?.ProgrammaticName}";
            if (details)
            {
                var patterns = string.Join(", ", element.GetSupportedPatterns().Select(e => e.ProgrammaticName));
                text += $" {current.ClassName} Enabled={current.IsEnabled} Patterns=({patterns})";
            }
            return text;
        }
    }
}
