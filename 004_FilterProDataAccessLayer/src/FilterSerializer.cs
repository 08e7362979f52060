using System.Globalization;
using System.Runtime.Serialization.Formatters.Binary;
using FilterPro.Common;
using System.IO;

namespace FilterPro.DataAccessLayer
{
	/// <summary>
	/// Saves and reads a filter to and from a file.
	/// </summary>
	public class FilterSerializer
	{
		/// <summary>
		/// Saves an object to a file.
		/// </summary>
		/// <param name="serFilter"></param>
		/// <param name="fileName"></param>
		public void SerializeToDisk(Filter serFilter, string fileName)
		{
			using (Stream fs = File.Open(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite))
			{
				var bf = new BinaryFormatter();
				bf.Serialize(fs, serFilter);		// filter info
				bf.Serialize(fs, new FilterProFileAttributes());
			}
		}

		/// <summary>
		/// Reads an object from a file
		/// </summary>
		/// <param name="fileName">The filename containing the filter (includes paths)</param>
		/// <param name="objFilter">Returns the filter data</param>
		/// <param name="fileAttributes"></param>
		public void DeserializeFromDisk(string fileName, ref Filter objFilter, ref FilterProFileAttributes fileAttributes)
		{
			using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				var bf = new BinaryFormatter();

				// filter
				objFilter = bf.Deserialize(fs) as Filter;	// filter info

				// FilterPro file attributes
				fileAttributes = (bf.Deserialize(fs) as FilterProFileAttributes);

				// files without a stored CultureInfo field in the file attributes need a fallback
				if (fileAttributes != null && fileAttributes.CultureInfo == null)
				{
					fileAttributes.CultureInfo = new CultureInfo("en-US");    	// will assume it is en-US for now
				}

				if (objFilter != null)
				{
					objFilter.IsFilterSaved = true;
					objFilter.DiskLocation = fileName;
				}
			}
		}
	}
}
