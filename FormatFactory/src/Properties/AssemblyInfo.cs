/*
 * Tells WPF where the default styles of the project's controls live: no theme-specific
 * dictionaries, and Themes/Generic.xaml in this assembly.
 */
using System.Windows;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
