using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace WelriVik.Views;

public class CameraDashboardView : UserControl
{
    public CameraDashboardView()
    {
        InitializeComponent();
    }

    public void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
