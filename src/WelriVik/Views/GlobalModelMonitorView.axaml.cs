/*
 * Avalonia user control whose constructor loads its XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace WelriVik.Views;

public class GlobalModelMonitorView : UserControl
{
    public GlobalModelMonitorView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Passing false skips the XAML load, so no markup-defined content appears.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
