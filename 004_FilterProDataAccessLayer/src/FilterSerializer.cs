using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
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
			using (Stream fs = File.Open(fileName, FileMode.Create, FileAccess.ReadWrite))
			{
				var bf = new BinaryFormatter();
				// DeserializeFromDisk reads the filter first and the attributes second; the two
				// orders must stay the same.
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
				// Every type the file names goes through this binder before an object of it is
				// made.
				bf.Binder = new DesignBinder();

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
					// The loaded filter counts as saved, at the path it was just read from.
					objFilter.IsFilterSaved = true;
					objFilter.DiskLocation = fileName;
				}
			}
		}

		/// <summary>
		/// Lets a design file name only the types a saved design is made of: those of the design's
		/// own assemblies, the lists of its stages and parts, and the version and culture records
		/// of its file attributes. Any other type is refused before an object of it is made.
		/// </summary>
		private sealed class DesignBinder : SerializationBinder
		{
			private static readonly string[] DesignAssemblies = { "FilterPro.Common", "FilterPro.BusinessLayer", "FilterPro.DataAccessLayer" };

			public override Type BindToType(string assemblyName, string typeName)
			{
				// With false, an unknown type gives null instead of throwing, and the check below
				// refuses it.
				Type type = Type.GetType(typeName + ", " + assemblyName, false);
				if (type == null || !IsDesignType(type))
				{
					throw new SerializationException(string.Format(CultureInfo.InvariantCulture, "The file names the type {0}, which is not part of a design.", typeName));
				}
				return type;
			}

			private static bool IsDesignType(Type type)
			{
				if (type.IsArray)
				{
					// An array is judged by its element type, so nested arrays recurse.
					return IsDesignType(type.GetElementType());
				}
				if (type.IsGenericType)
				{
					// List<T> is the only generic type let through, and only when every argument
					// passes.
					return type.GetGenericTypeDefinition() == typeof(List<>) && type.GetGenericArguments().All(IsDesignType);
				}
				// The whole System.Globalization namespace of the core library is admitted, so a
				// CultureInfo and the types it holds can be read.
				return DesignAssemblies.Contains(type.Assembly.GetName().Name) || type == typeof(Version) || type == typeof(Guid) ||
					(type.Assembly == typeof(CultureInfo).Assembly && type.Namespace == typeof(CultureInfo).Namespace);
			}
		}
	}
}
