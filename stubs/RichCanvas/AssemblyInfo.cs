// Stand-in for RichCanvas (outside WPF library, not served here): theme location of its default looks.
using System.Windows;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
