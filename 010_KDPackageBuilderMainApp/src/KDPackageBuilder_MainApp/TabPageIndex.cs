namespace KDPackageBuilder_MainApp
{
	/// <summary>
	/// Indexes of the pages of MainWindow's TabControl, in their XAML order.
	/// </summary>
	public enum TabPageIndex
	{
		CONFIG = 0,
		STATE = 1,
		REPORT = 2
	}
}
