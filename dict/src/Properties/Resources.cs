namespace dict.Properties
{
	/// <summary>
	/// The client's images, embedded in the assembly: the search button's image is a blank
	/// placeholder.
	/// </summary>
	internal static class Resources
	{
		internal static System.Drawing.Bitmap search
		{
			get { return new System.Drawing.Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("dict.search.png")); }
		}
	}
}
