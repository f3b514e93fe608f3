/*
 * Stand-in for the platform helpers of C1.WPF that the viewer code calls: dispatching, the
 * display scale of PDF points, XAML loading, visual tree and keyboard queries, and template part
 * checks.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace C1.WPF
{
    public static class PlatformIndependent
    {
        /// <summary>
        /// WPF units per PDF point (96 / 72).
        /// </summary>
        public const double DPI = 96.0 / 72.0;

        public static void BeginInvoke(Dispatcher dispatcher, Action action)
        {
            dispatcher.BeginInvoke(action, DispatcherPriority.Background);
        }

        public static bool IsInVisualTree(DependencyObject element)
        {
            return PresentationSource.FromDependencyObject(element) != null;
        }

        public static T C1LoadXaml<T>(string xaml)
        {
            return (T)System.Windows.Markup.XamlReader.Parse(xaml);
        }
    }

    public static class Extensions
    {
        public static GeneralTransform C1TransformToVisual(Visual from, Visual to)
        {
            return from.TransformToVisual(to);
        }
    }

    public static class KeyboardUtil
    {
        public static bool Shift
        {
            get { return (Keyboard.Modifiers & ModifierKeys.Shift) != 0; }
        }
    }

    public static class ApplyTemplateHelper
    {
        /// <summary>
        /// Adds a line to errors when a required part is missing or a found part has the wrong type.
        /// </summary>
        public static void VerifyTemplateChild(Type expectedType, string kind, string name, object child, bool required, ref string errors)
        {
            if (child == null ? required : !expectedType.IsInstanceOfType(child))
            {
                errors += string.Format("The {0} '{1}' must be of type {2}.\n", kind, name, expectedType.Name);
            }
        }
    }
}
