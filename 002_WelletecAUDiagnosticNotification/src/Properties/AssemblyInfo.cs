using System.Windows;

// Стиль окна отправки отчёта по умолчанию находится в Themes/Generic.xaml этой сборки.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
