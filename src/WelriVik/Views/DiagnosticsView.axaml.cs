using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace WelriVik.Views;

public class DiagnosticsView : UserControl
{
    public DiagnosticsView()
    {
        InitializeComponent();
    }

    public void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
