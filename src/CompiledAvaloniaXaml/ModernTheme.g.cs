using System;
using System.ComponentModel;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Media.Transformation;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public partial class ModernThemeBuilder
    {
        public static void PopulateTheme(IServiceProvider serviceProvider, Styles styles)
        {
            object? Resource(string key) => styles.TryGetResource(key, null, out var value) ? value : null;

            var resources = styles.Resources;
            resources.Add("PrimaryColor", Color.FromUInt32(0xFF6366F1));
            resources.Add("PrimaryDarkColor", Color.FromUInt32(0xFF4F46E5));
            resources.Add("PrimaryLightColor", Color.FromUInt32(0xFF818CF8));
            resources.Add("AccentColor", Color.FromUInt32(0xFFF59E0B));
            resources.Add("AccentDarkColor", Color.FromUInt32(0xFFD97706));
            resources.Add("AccentLightColor", Color.FromUInt32(0xFFFCD34D));
            resources.Add("BackgroundColor", Color.FromUInt32(0xFF0F0F14));
            resources.Add("SurfaceColor", Color.FromUInt32(0xFF1A1A22));
            resources.Add("SurfaceLightColor", Color.FromUInt32(0xFF242430));
            resources.Add("SurfaceDarkColor", Color.FromUInt32(0xFF121218));
            resources.Add("BorderColor", Color.FromUInt32(0xFF2A2A3A));
            resources.Add("TextPrimaryColor", Color.FromUInt32(uint.MaxValue));
            resources.Add("TextSecondaryColor", Color.FromUInt32(0xFFA1A1AA));
            resources.Add("TextMutedColor", Color.FromUInt32(0xFF71717A));
            resources.Add("TextTertiaryColor", Color.FromUInt32(0xFF52525B));
            resources.Add("SuccessColor", Color.FromUInt32(0xFF10B981));
            resources.Add("WarningColor", Color.FromUInt32(0xFFF59E0B));
            resources.Add("ErrorColor", Color.FromUInt32(0xFFEF4444));
            resources.Add("InfoColor", Color.FromUInt32(0xFF3B82F6));

            var dictionary = (ResourceDictionary)resources;
            dictionary.AddDeferred("PrimaryBrush", _ => new ImmutableSolidColorBrush(Color.FromUInt32(0xFF6366F1)));
            dictionary.AddDeferred("PrimaryDarkBrush", _ => new ImmutableSolidColorBrush(Color.FromUInt32(0xFF4F46E5)));
            dictionary.AddDeferred("PrimaryLightBrush", _ => new ImmutableSolidColorBrush(Color.FromUInt32(0xFF818CF8)));
            dictionary.AddDeferred("AccentBrush", _ => new ImmutableSolidColorBrush(Color.FromUInt32(0xFFF59E0B)));
            dictionary.AddDeferred("AccentDarkBrush", _ => new ImmutableSolidColorBrush(Color.FromUInt32(0xFFD97706)));
            dictionary.AddDeferred("AccentLightBrush", _ => new ImmutableSolidColorBrush(Color.FromUInt32(0xFFFCD34D)));
            dictionary.AddDeferred("BackgroundBrush", _ => new ImmutableSolidColorBrush(Color.FromUInt32(0xFF0F0F14)));
            dictionary.AddDeferred("SurfaceBrush", _ => new ImmutableSolidColorBrush(Color.FromUInt32(0xFF1A1A22)));
            dictionary.AddDeferred("SurfaceLightBrush", _ => new ImmutableSolidColorBrush(Color.FromUInt32(0xFF242430)));
            dictionary.AddDeferred("SurfaceDarkBrush", _ => new ImmutableSolidColorBrush(Color.FromUInt32(0xFF121218)));
            dictionary.AddDeferred("BorderBrush", _ => new ImmutableSolidColorBrush(Color.FromUInt32(0xFF2A2A3A)));
            dictionary.AddDeferred("TextPrimaryBrush", _ => new ImmutableSolidColorBrush(Color.FromUInt32(uint.MaxValue)));
            dictionary.AddDeferred("TextSecondaryBrush", _ => new ImmutableSolidColorBrush(Color.FromUInt32(0xFFA1A1AA)));
            dictionary.AddDeferred("TextMutedBrush", _ => new ImmutableSolidColorBrush(Color.FromUInt32(0xFF71717A)));
            dictionary.AddDeferred("TextTertiaryBrush", _ => new ImmutableSolidColorBrush(Color.FromUInt32(0xFF52525B)));
            dictionary.AddDeferred("PrimaryGradientBrush", _ => new LinearGradientBrush
            {
                GradientStops =
                {
                    new GradientStop(Color.FromUInt32(0xFF6366F1), 0),
                    new GradientStop(Color.FromUInt32(0xFF4F46E5), 1)
                },
                StartPoint = new RelativePoint(0, 0, RelativeUnit.Relative),
                EndPoint = new RelativePoint(1, 1, RelativeUnit.Relative)
            });
            dictionary.AddDeferred("SurfaceGradientBrush", _ => new LinearGradientBrush
            {
                GradientStops =
                {
                    new GradientStop(Color.FromUInt32(0xFF1A1A22), 0),
                    new GradientStop(Color.FromUInt32(0xFF0E0734), 1)
                },
                StartPoint = new RelativePoint(0, 0, RelativeUnit.Relative),
                EndPoint = new RelativePoint(0, 1, RelativeUnit.Relative)
            });

            styles.Add(new Style(x => x.OfType<Button>())
            {
                Setters =
                {
                    new Setter(TemplatedControl.BackgroundProperty, Resource("PrimaryBrush")),
                    new Setter(TemplatedControl.ForegroundProperty, new ImmutableSolidColorBrush(uint.MaxValue)),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)),
                    new Setter(Layoutable.HeightProperty, 36d),
                    new Setter(Layoutable.MinWidthProperty, 80d),
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(11, 5, 11, 5)),
                    new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(6)),
                    new Setter(TemplatedControl.FontSizeProperty, 11d),
                    new Setter(TemplatedControl.FontWeightProperty, FontWeight.Medium),
                    new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand)),
                    new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center),
                    new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                    new Setter(Animatable.TransitionsProperty, new Transitions
                    {
                        new DoubleTransition { Property = Visual.OpacityProperty, Duration = TimeSpan.FromMilliseconds(150) },
                        new TransformOperationsTransition { Property = Visual.RenderTransformProperty, Duration = TimeSpan.FromMilliseconds(150) },
                        new BrushTransition { Property = TemplatedControl.BackgroundProperty, Duration = TimeSpan.FromMilliseconds(150) }
                    })
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class(":pointerover"))
            {
                Setters =
                {
                    new Setter(TemplatedControl.BackgroundProperty, Resource("PrimaryLightBrush")),
                    new Setter(Visual.RenderTransformProperty, TransformOperations.Parse("scale(1.01)"))
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class(":pressed"))
            {
                Setters =
                {
                    new Setter(TemplatedControl.BackgroundProperty, Resource("PrimaryDarkBrush")),
                    new Setter(Visual.RenderTransformProperty, TransformOperations.Parse("scale(0.99)"))
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class(":disabled"))
            {
                Setters =
                {
                    new Setter(Visual.OpacityProperty, 0.5),
                    new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Arrow))
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("small"))
            {
                Setters =
                {
                    new Setter(Layoutable.HeightProperty, 32d),
                    new Setter(Layoutable.MinWidthProperty, 64d),
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(7, 4, 7, 4)),
                    new Setter(TemplatedControl.FontSizeProperty, 10d)
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("large"))
            {
                Setters =
                {
                    new Setter(Layoutable.HeightProperty, 40d),
                    new Setter(Layoutable.MinWidthProperty, 100d),
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(13, 6, 13, 6)),
                    new Setter(TemplatedControl.FontSizeProperty, 14d)
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("accent"))
            {
                Setters =
                {
                    new Setter(TemplatedControl.BackgroundProperty, Resource("AccentBrush"))
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("accent").Class(":pointerover"))
            {
                Setters =
                {
                    new Setter(TemplatedControl.BackgroundProperty, Resource("AccentLightBrush"))
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("accent").Class(":pressed"))
            {
                Setters =
                {
                    new Setter(TemplatedControl.BackgroundProperty, Resource("AccentDarkBrush"))
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("secondary"))
            {
                Setters =
                {
                    new Setter(TemplatedControl.BackgroundProperty, Resource("SurfaceLightBrush")),
                    new Setter(TemplatedControl.ForegroundProperty, Resource("TextPrimaryBrush"))
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("secondary").Class(":pointerover"))
            {
                Setters =
                {
                    new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(0xFF3A3A4A))
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("ghost"))
            {
                Setters =
                {
                    new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFF)),
                    new Setter(TemplatedControl.ForegroundProperty, Resource("PrimaryBrush")),
                    new Setter(TemplatedControl.BorderBrushProperty, Resource("BorderBrush")),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1))
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("ghost").Class(":pointerover"))
            {
                Setters =
                {
                    new Setter(TemplatedControl.BackgroundProperty, Resource("SurfaceLightBrush")),
                    new Setter(TemplatedControl.BorderBrushProperty, Resource("PrimaryBrush"))
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("ghost").Class(":pressed"))
            {
                Setters =
                {
                    new Setter(TemplatedControl.BackgroundProperty, Resource("SurfaceBrush"))
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("icon"))
            {
                Setters =
                {
                    new Setter(Layoutable.WidthProperty, 36d),
                    new Setter(Layoutable.HeightProperty, 36d),
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(5)),
                    new Setter(Layoutable.MinWidthProperty, 36d)
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("icon").Class("small"))
            {
                Setters =
                {
                    new Setter(Layoutable.WidthProperty, 32d),
                    new Setter(Layoutable.HeightProperty, 32d),
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(4)),
                    new Setter(Layoutable.MinWidthProperty, 32d)
                }
            });

            styles.Add(new Style(x => x.OfType<Button>().Class("icon").Class("large"))
            {
                Setters =
                {
                    new Setter(Layoutable.WidthProperty, 40d),
                    new Setter(Layoutable.HeightProperty, 40d),
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(6)),
                    new Setter(Layoutable.MinWidthProperty, 40d)
                }
            });

            styles.Add(new Style(x => x.OfType<TextBox>())
            {
                Setters =
                {
                    new Setter(TemplatedControl.BackgroundProperty, Resource("SurfaceBrush")),
                    new Setter(TemplatedControl.ForegroundProperty, Resource("TextPrimaryBrush")),
                    new Setter(TemplatedControl.BorderBrushProperty, Resource("BorderBrush")),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1)),
                    new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(6)),
                    new Setter(Layoutable.HeightProperty, 36d),
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(6, 5, 6, 5)),
                    new Setter(TemplatedControl.FontSizeProperty, 11d),
                    new Setter(TextBox.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                    new Setter(Animatable.TransitionsProperty, new Transitions
                    {
                        new BrushTransition { Property = TemplatedControl.BorderBrushProperty, Duration = TimeSpan.FromMilliseconds(150) }
                    })
                }
            });

            styles.Add(new Style(x => x.OfType<TextBox>().Class(":focus"))
            {
                Setters =
                {
                    new Setter(TemplatedControl.BorderBrushProperty, Resource("PrimaryBrush")),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(2))
                }
            });

            styles.Add(new Style(x => x.OfType<ComboBox>())
            {
                Setters =
                {
                    new Setter(TemplatedControl.BackgroundProperty, Resource("SurfaceBrush")),
                    new Setter(TemplatedControl.ForegroundProperty, Resource("TextPrimaryBrush")),
                    new Setter(TemplatedControl.BorderBrushProperty, Resource("BorderBrush")),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1)),
                    new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(6)),
                    new Setter(Layoutable.HeightProperty, 36d),
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(6, 5, 6, 5)),
                    new Setter(TemplatedControl.FontSizeProperty, 11d),
                    new Setter(ComboBox.VerticalContentAlignmentProperty, VerticalAlignment.Center)
                }
            });

            styles.Add(new Style(x => x.OfType<Border>().Class("card"))
            {
                Setters =
                {
                    new Setter(Border.BackgroundProperty, Resource("SurfaceBrush")),
                    new Setter(Border.BorderBrushProperty, Resource("BorderBrush")),
                    new Setter(Border.BorderThicknessProperty, new Thickness(1)),
                    new Setter(Border.CornerRadiusProperty, new CornerRadius(8)),
                    new Setter(Decorator.PaddingProperty, new Thickness(10)),
                    new Setter(Border.BoxShadowProperty, BoxShadows.Parse("0 2 8 0 #15000000"))
                }
            });

            styles.Add(new Style(x => x.OfType<Border>().Class("card").Class(":pointerover"))
            {
                Setters =
                {
                    new Setter(Border.BoxShadowProperty, BoxShadows.Parse("0 4 16 0 #25000000")),
                    new Setter(Animatable.TransitionsProperty, new Transitions
                    {
                        new BoxShadowsTransition { Property = Border.BoxShadowProperty, Duration = TimeSpan.FromMilliseconds(300) }
                    })
                }
            });

            styles.Add(new Style(x => x.OfType<Border>().Class("section"))
            {
                Setters =
                {
                    new Setter(Border.BackgroundProperty, Resource("SurfaceGradientBrush")),
                    new Setter(Border.BorderBrushProperty, Resource("BorderBrush")),
                    new Setter(Border.BorderThicknessProperty, new Thickness(0)),
                    new Setter(Border.CornerRadiusProperty, new CornerRadius(8)),
                    new Setter(Decorator.PaddingProperty, new Thickness(12)),
                    new Setter(Layoutable.MarginProperty, new Thickness(6))
                }
            });

            styles.Add(new Style(x => x.OfType<TextBlock>().Class("heading"))
            {
                Setters =
                {
                    new Setter(TextBlock.FontSizeProperty, 18d),
                    new Setter(TextBlock.FontWeightProperty, FontWeight.Bold),
                    new Setter(TextBlock.ForegroundProperty, Resource("TextPrimaryBrush")),
                    new Setter(Layoutable.MarginProperty, new Thickness(0, 0, 0, 12))
                }
            });

            styles.Add(new Style(x => x.OfType<TextBlock>().Class("subheading"))
            {
                Setters =
                {
                    new Setter(TextBlock.FontSizeProperty, 14d),
                    new Setter(TextBlock.FontWeightProperty, FontWeight.SemiBold),
                    new Setter(TextBlock.ForegroundProperty, Resource("TextSecondaryBrush")),
                    new Setter(Layoutable.MarginProperty, new Thickness(0, 0, 0, 8))
                }
            });

            styles.Add(new Style(x => x.OfType<TextBlock>().Class("body"))
            {
                Setters =
                {
                    new Setter(TextBlock.FontSizeProperty, 11d),
                    new Setter(TextBlock.ForegroundProperty, Resource("TextSecondaryBrush")),
                    new Setter(TextBlock.LineHeightProperty, 16d)
                }
            });

            styles.Add(new Style(x => x.OfType<ProgressBar>())
            {
                Setters =
                {
                    new Setter(TemplatedControl.BackgroundProperty, Resource("SurfaceLightBrush")),
                    new Setter(TemplatedControl.ForegroundProperty, Resource("PrimaryGradientBrush")),
                    new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(4)),
                    new Setter(Layoutable.HeightProperty, 8d)
                }
            });

            styles.Add(new Style(x => x.OfType<ToggleButton>())
            {
                Setters =
                {
                    new Setter(TemplatedControl.BackgroundProperty, Resource("SurfaceLightBrush")),
                    new Setter(TemplatedControl.ForegroundProperty, Resource("TextPrimaryBrush")),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)),
                    new Setter(Layoutable.HeightProperty, 36d),
                    new Setter(TemplatedControl.PaddingProperty, new Thickness(11, 5, 11, 5)),
                    new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(6)),
                    new Setter(TemplatedControl.FontSizeProperty, 11d),
                    new Setter(TemplatedControl.FontWeightProperty, FontWeight.Medium),
                    new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand))
                }
            });

            styles.Add(new Style(x => x.OfType<ToggleButton>().Class(":checked"))
            {
                Setters =
                {
                    new Setter(TemplatedControl.BackgroundProperty, Resource("PrimaryBrush")),
                    new Setter(TemplatedControl.ForegroundProperty, new ImmutableSolidColorBrush(uint.MaxValue))
                }
            });

            styles.Add(new Style(x => x.OfType<Slider>())
            {
                Setters =
                {
                    new Setter(TemplatedControl.ForegroundProperty, Resource("PrimaryBrush")),
                    new Setter(TemplatedControl.BackgroundProperty, Resource("SurfaceLightBrush")),
                    new Setter(Layoutable.HeightProperty, 20d)
                }
            });

            styles.Add(new Style(x => x.OfType<CheckBox>())
            {
                Setters =
                {
                    new Setter(TemplatedControl.FontSizeProperty, 11d),
                    new Setter(Layoutable.MinHeightProperty, 28d),
                    new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center)
                }
            });

            styles.Add(new Style(x => x.OfType<DataGrid>())
            {
                Setters =
                {
                    new Setter(DataGrid.GridLinesVisibilityProperty, DataGridGridLinesVisibility.Horizontal),
                    new Setter(TemplatedControl.BorderBrushProperty, Resource("BorderBrush")),
                    new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1)),
                    new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(6)),
                    new Setter(DataGrid.RowHeightProperty, 32d)
                }
            });

            styles.Add(new Style(x => x.OfType<DataGridColumnHeader>())
            {
                Setters =
                {
                    new Setter(Layoutable.HeightProperty, 36d),
                    new Setter(TemplatedControl.BackgroundProperty, Resource("SurfaceDarkBrush")),
                    new Setter(TemplatedControl.ForegroundProperty, Resource("TextSecondaryBrush")),
                    new Setter(TemplatedControl.FontWeightProperty, FontWeight.SemiBold),
                    new Setter(TemplatedControl.FontSizeProperty, 11d)
                }
            });

            styles.Add(new Style(x => x.OfType<StackPanel>())
            {
                Setters =
                {
                    new Setter(StackPanel.SpacingProperty, 6d)
                }
            });

            styles.Add(new Style(x => x.OfType<WrapPanel>())
            {
                Setters =
                {
                    new Setter(WrapPanel.ItemWidthProperty, double.NaN),
                    new Setter(WrapPanel.ItemHeightProperty, double.NaN)
                }
            });
        }
    }
}
