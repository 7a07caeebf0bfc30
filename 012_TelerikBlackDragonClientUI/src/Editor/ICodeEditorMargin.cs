/*
 * A code editor margin reports where it sits and the WPF element it shows, and it can be disposed.
 */
using System;
using System.Windows;

namespace Telerik.BlackDragon.Client.UI.Editor
{
    public interface ICodeEditorMargin : IDisposable
    {
        MarginLocation MarginLocation { get; }
        FrameworkElement VisualElement { get; }
    }
}
