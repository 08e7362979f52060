using System;
using System.Globalization;
using System.Reflection;

namespace FilterPro.DataAccessLayer
{
	/// <summary>
	/// Specifies attributes for FilterPro file from the Business layer and the Presenter layer of the system
	/// </summary>
	[Serializable]
	public class FilterProFileAttributes
	{
		private Version _filterProPresenterVersion;
		private Version _filterProBusinessLayerVersion;
		private Version _filterProDTVersion;
		private Version _filterProCommonVersion;
		/// <summary>
		/// Deserialization runs neither this initializer nor the constructor, so a file written
		/// without this field leaves it null.
		/// </summary>
		private CultureInfo _cultureInfo = new CultureInfo("en-US");

		/// <summary>
		/// Constructor
		/// </summary>
		public FilterProFileAttributes()
		{			
			// Assembly.Load throws when one of these assemblies cannot be found, so building this
			// object, and with it every save, fails.
			FilterProBusinessLayerVersion = Assembly.Load("FilterPro.BusinessLayer").GetName().Version;
			FilterProCommonVersion = Assembly.Load("FilterPro.Common").GetName().Version;
			FilterProPresenterVersion = Assembly.Load("FilterPro.Presenter").GetName().Version;
			FilterProDTVersion = Assembly.Load("FilterProDT").GetName().Version;		
			// Replaces the en-US initializer, so each saved file records the culture in use when
			// it was written.
			CultureInfo = CultureInfo.CurrentCulture;
		}

		/// <summary>
		/// Gets or sets the FilterPro presenter version
		/// </summary>
		public Version FilterProPresenterVersion
		{
			get { return _filterProPresenterVersion; }
			set { _filterProPresenterVersion = value; }
		}

		/// <summary>
		/// Gets or sets the FilterPro Business Layer version
		/// </summary>
		public Version FilterProBusinessLayerVersion
		{
			get { return _filterProBusinessLayerVersion; }
			set { _filterProBusinessLayerVersion = value; }
		}

		/// <summary>
		/// Gets or sets the FilterPro datatypes version
		/// </summary>
		public Version FilterProDTVersion
		{
			get { return _filterProDTVersion; }
			set { _filterProDTVersion = value; }
		}

		/// <summary>
		/// Gets or sets the FilterPro common version
		/// </summary>
		public Version FilterProCommonVersion
		{
			get { return _filterProCommonVersion; }
			set { _filterProCommonVersion = value; }
		}

		/// <summary>
		/// Gets or sets the CultureInfo
		/// </summary>
		public CultureInfo CultureInfo
		{
			get { return _cultureInfo; }
			set { _cultureInfo = value; }
		}
	}
}
