// Stand-in for Panuon.WPF.UI (outside WPF control library, not served here): assembly-level XAML mapping and theme location.
using System.Windows;
using System.Windows.Markup;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: XmlnsDefinition("https://opensource.panuon.com/wpf-ui", "Panuon.WPF.UI")]
[assembly: XmlnsDefinition("https://opensource.panuon.com/wpf-ui", "Panuon.WPF")]
[assembly: XmlnsPrefix("https://opensource.panuon.com/wpf-ui", "pu")]
