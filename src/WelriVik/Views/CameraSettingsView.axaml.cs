using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace WelriVik.Views;

public partial class CameraSettingsView : UserControl
{
    public CameraSettingsView()
    {
        InitializeComponent();
    }

    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
