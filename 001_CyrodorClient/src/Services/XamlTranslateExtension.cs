/*
 * XAML markup extension that turns a key into a one-way binding on the localization manager's
 * indexer, so the text can refresh when that source reports a change.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System.Resources;
using System;

namespace Cyrodor.Client.Services;

[ContentProperty(nameof(Name))]
[AcceptEmptyServiceProvider]
public class XamlTranslateExtension : IMarkupExtension<BindingBase>
{
    public string Name { get; set; }

    public BindingBase ProvideValue(IServiceProvider serviceProvider)
    {
        
        return new Binding
        {
            Mode = BindingMode.OneWay,
            Path = "[" + Name + "]",
            Source = LocalizationResourceManager.Instance
        };
    }

    /// <summary>
    /// The non-generic interface form passes the call to the typed version.
    /// </summary>
    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
    {
        return ProvideValue(serviceProvider);
    }
}
