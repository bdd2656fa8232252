/*
 * Writes and reads zip archives with SharpZipLib, moving data in chunks through one buffer whose
 * size is fixed at construction. AddDirectory walks a tree depth first, writing each directory's
 * entry before its contents and turning characters outside printable ASCII into underscores, with
 * clashes among siblings renamed. It returns original and entry names as parallel arrays, which
 * ExtractEntries takes to write entries back under their original names. Other methods copy one
 * stream per entry, check size and CRC when reading, and pack a count followed by serialized
 * objects into one entry.
 */
using com.renbeNor.aware.collections;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip.Compression;

public class ZipArchiveManager
{
	/// <summary>
	/// Chunk buffer for every read and write in this class; its length, set by the constructor, is
	/// the most bytes moved per step.
	/// </summary>
	private byte[]						buffer		= null;
	/// <summary>
	/// Created by the first CopyEntryData call and reset at the start of each one.
	/// </summary>
	private Crc32						crc			= null;

	public ZipArchiveManager(): this(4096)
	{
	}

	/// <summary>
	/// The size is a short, so it is at most 32767 bytes; zero or less is refused.
	/// </summary>
	public ZipArchiveManager(short blockSize)
	{
		if (blockSize <= 0)
		{
			throw new ValidationException(StringDecoder.Decode(""));
		}

		buffer = new byte[blockSize];
	}

	public ZipOutputStream CreateArchive(string fileName)
	{
		return CreateArchive(fileName, 6);
	}

	public ZipOutputStream CreateUncompressedArchive(string fileName)
	{
		return CreateArchive(fileName, Deflater.NO_COMPRESSION);
	}

	/// <summary>
	/// With rootDirectory null or equal to directory, entry names start at directory's own name.
	/// Otherwise directory must lie under rootDirectory, whose name is written as an extra first
	/// entry and prefixes the names below. Index i of both out arrays describes the same entry, in
	/// written order.
	/// </summary>
	public void AddDirectory(string directory, string rootDirectory, ZipOutputStream zip, out string[] originalNames, out string[] entryNames)
	{
		object[] required = new object[2] {directory, zip};
		ValidationException.RequireNonNull(required);

		if (!zip.CanWrite)
		{
			throw new ValidationException(StringDecoder.Decode(""));
		}

		if (!Directory.Exists(directory))
		{
			throw new ValidationException(StringDecoder.Decode("") + directory + StringDecoder.Decode(""));
		}

		EntryNamePair parent = null;
		// Example: root /a/r and directory /a/r/x/d write an entry for r, then give d a parent
		// whose original name is r/x but whose entry name comes from r alone.
		ArrayList pairs = AddRootEntry(directory, rootDirectory, zip, out parent);

		string[] directories = new string[1] {directory};
		pairs.AddRange(AddEntries(null, directories, parent, zip));

		SplitNames(pairs, out originalNames, out entryNames);
	}

	public void ExtractEntries(string targetDirectory, ZipFile zip, string[] targetNames, string[] entryNames, Hashtable entryCache)
	{
		object[] required = new object[4] {targetDirectory, zip, targetNames, entryNames};
		ValidationException.RequireNonNull(required);

		if (targetNames.Length != entryNames.Length)
		{
			throw new ValidationException(StringDecoder.Decode(""));
		}

		// The cache, keyed by entry name, is filled from the archive only while it is empty; a
		// cache that already holds entries is used as it is.
		if (entryCache != null && entryCache.Count == 0)
		{
			foreach (ZipEntry cached in zip)
			{
				entryCache.Add(cached.Name, cached);
			}
		}

		Directory.CreateDirectory(targetDirectory);

		for (int i = 0; i < entryNames.Length; i++)
		{
			// A null target name skips that entry, so a caller can extract a subset by nulling the
			// rest.
			if (targetNames[i] == null)
			{
				continue;
			}

			ZipEntry entry;

			if (entryCache != null)
			{
				entry = (ZipEntry) entryCache[entryNames[i]];
			}
			else
			{
				entry = zip.GetEntry(entryNames[i]);
			}

			// Entry names not found in the archive are skipped without error.
			if (entry == null)
			{
				continue;
			}

			if (entry.IsDirectory)
			{
				Directory.CreateDirectory(Path.Combine(targetDirectory, targetNames[i]));
			}
			else
			{
				// File.Create needs its folder to exist, so a file must come after its directory's
				// entry in the arrays, which is the order AddDirectory returns.
				ExtractFile(Path.Combine(targetDirectory, targetNames[i]), entry, zip.GetInputStream(entry));
			}
		}
	}

	public void AddFile(string fileName, string entryName, ZipOutputStream zip)
	{
		object[] required = new object[1] {fileName};
		ValidationException.RequireNonNull(required);

		using (FileStream source = File.OpenRead(fileName))
		{
			WriteStreamEntry(source, entryName, zip);
		}
	}

	public void WriteStreamEntry(Stream source, string entryName, ZipOutputStream zip)
	{
		object[] required = new object[3] {source, entryName, zip};
		ValidationException.RequireNonNull(required);

		if (!source.CanRead || !zip.CanWrite)
		{
			throw new ValidationException(StringDecoder.Decode(""));
		}

		// The entry's size is taken from Length, so the stream must be read from its start to
		// deliver exactly that many bytes.
		if (source.Position != 0)
		{
			throw new ValidationException(StringDecoder.Decode(""));
		}

		ZipEntry entry = new ZipEntry(entryName);
		long size = source.Length;
		entry.Size = size;
		entry.DateTime = DateTime.Now;

		zip.PutNextEntry(entry);

		long written = 0;

		// Reads until Length bytes are written or the stream runs dry. Example: Length 10000 with
		// a 4096-byte buffer writes 4096, then 4096, then 1808 bytes.
		do
		{
			int read = source.Read(buffer, 0, buffer.Length);

			if (read <= 0)
			{
				break;
			}

			zip.Write(buffer, 0, read);
			zip.Flush();
			written += read;
		}
		while (written < size);

		if (written != size)
		{
			throw new ValidationException(StringDecoder.Decode(""));
		}

		zip.CloseEntry();
	}

	public void ExtractFile(string fileName, ZipEntry entry, Stream source)
	{
		object[] required = new object[1] {fileName};
		ValidationException.RequireNonNull(required);

		try
		{
			using (FileStream target = File.Create(fileName))
			{
				CopyEntryData(target, entry, source);
			}
		}
		catch (Exception)
		{
			// The partly written file is removed, and an error while deleting it is ignored so
			// that the original exception is the one rethrown.
			if (File.Exists(fileName))
			{
				try
				{
					File.Delete(fileName);
				}
				catch (Exception)
				{
				}
			}

			throw;
		}
	}

	public void CopyEntryData(Stream target, ZipEntry entry, Stream source)
	{
		object[] required = new object[3] {target, entry, source};
		ValidationException.RequireNonNull(required);

		if (!target.CanWrite || !source.CanRead)
		{
			throw new ValidationException(StringDecoder.Decode(""));
		}

		// Both checks after the copy compare against these fields, so an entry whose size or CRC
		// is negative is refused before any byte is read.
		if (entry.Size < 0 || entry.Crc < 0)
		{
			throw new ValidationException(StringDecoder.Decode(""));
		}

		if (crc == null)
		{
			crc = new Crc32();
		}

		crc.Reset();

		long copied = 0;
		int read;

		// Copies until the source ends rather than stopping at Size, so a source with more or
		// fewer bytes fails the size check below.
		while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
		{
			target.Write(buffer, 0, read);
			crc.Update(new ArraySegment<byte>(buffer, 0, read));
			copied += read;
		}

		target.Flush();

		if (entry.Size != copied)
		{
			throw new ValidationException(StringDecoder.Decode(""));
		}

		if (entry.Crc != crc.Value)
		{
			throw new ValidationException(StringDecoder.Decode(""));
		}
	}

	public void SerializeToEntry(ZipOutputStream zip, string entryName, Stream workBuffer, BinaryFormatter formatter, params object[] items)
	{
		object[] required = new object[3] {workBuffer, formatter, items};
		ValidationException.RequireNonNull(required);

		int count = items.Length;

		if (count <= 0)
		{
			throw new ValidationException(StringDecoder.Decode(""));
		}

		// Clears the work stream. The item count is written first so DeserializeObjects knows how
		// many objects follow.
		workBuffer.Position = 0;
		workBuffer.SetLength(0);

		formatter.Serialize(workBuffer, count);

		foreach (object item in items)
		{
			// An item implementing IRootSerializer writes itself to the work stream with the
			// formatter instead of being serialized whole.
			if (item is IRootSerializer)
			{
				((IRootSerializer) item).SerializeRoot(formatter, workBuffer);
			}
			else
			{
				formatter.Serialize(workBuffer, item);
			}
		}

		workBuffer.Flush();
		// Rewound because WriteStreamEntry requires position 0 and writes Length bytes.
		workBuffer.Position = 0;

		WriteStreamEntry(workBuffer, entryName, zip);

		workBuffer.Position = 0;
		workBuffer.SetLength(0);
	}

	public object[] DeserializeFromEntry(ZipFile zip, string entryName, Stream workBuffer, BinaryFormatter formatter)
	{
		object[] required = new object[2] {zip, entryName};
		ValidationException.RequireNonNull(required);

		ZipEntry entry = zip.GetEntry(entryName);

		if (entry == null)
		{
			throw new ValidationException(StringDecoder.Decode("") + entryName);
		}

		return DeserializeObjects(zip.GetInputStream(entry), entry, workBuffer, formatter);
	}

	public object[] DeserializeObjects(Stream source, ZipEntry entry, Stream workBuffer, BinaryFormatter formatter)
	{
		object[] required = new object[2] {workBuffer, formatter};
		ValidationException.RequireNonNull(required);

		workBuffer.Position = 0;
		workBuffer.SetLength(0);

		// The whole entry is copied into the work stream first, so its size and CRC are checked
		// before anything is deserialized.
		CopyEntryData(workBuffer, entry, source);

		workBuffer.Position = 0;

		// The leading count, written by SerializeToEntry, must be at least one.
		int count = (int) formatter.Deserialize(workBuffer);

		if (count <= 0)
		{
			throw new ValidationException(StringDecoder.Decode(""));
		}

		object[] items = new object[count];

		for (int i = 0; i < count; i++)
		{
			items[i] = formatter.Deserialize(workBuffer);
		}

		workBuffer.Position = 0;
		workBuffer.SetLength(0);

		return items;
	}

	private ZipOutputStream CreateArchive(string fileName, int level)
	{
		object[] required = new object[1] {fileName};
		ValidationException.RequireNonNull(required);

		ZipOutputStream zip = null;

		try
		{
			zip = new ZipOutputStream(File.Create(fileName));
			// entry names are written as given, as file paths they need not be
			zip.NameTransform = null;
			zip.SetLevel(level);
			return zip;
		}
		catch (Exception)
		{
			// The output stream is closed and the new file deleted, then the exception is
			// rethrown.
			if (zip != null)
			{
				zip.Close();
				File.Delete(fileName);
			}

			throw;
		}
	}

	private ArrayList AddRootEntry(string directory, string rootDirectory, ZipOutputStream zip, out EntryNamePair parent)
	{
		parent = null;
		ArrayList pairs = new ArrayList();

		if (rootDirectory == null)
		{
			return pairs;
		}

		if (!Directory.Exists(rootDirectory))
		{
			throw new ValidationException(StringDecoder.Decode("") + rootDirectory + StringDecoder.Decode(""));
		}

		directory = directory.TrimEnd(Path.DirectorySeparatorChar);
		rootDirectory = rootDirectory.TrimEnd(Path.DirectorySeparatorChar);

		if (!directory.StartsWith(rootDirectory))
		{
			throw new ValidationException(StringDecoder.Decode("") + rootDirectory + StringDecoder.Decode("") + directory);
		}

		if (directory.Equals(rootDirectory))
		{
			return pairs;
		}

		string rootName = Path.GetFileName(rootDirectory);
		// The root's entry name is its sanitized name, or its own name when every character is
		// already printable ASCII.
		string rootEntryName = SanitizeName(rootName);

		if (rootEntryName == null)
		{
			rootEntryName = rootName;
		}

		EntryNamePair pair = new EntryNamePair(null, rootName, rootEntryName, true);

		ZipEntry entry = new ZipEntry(pair.GetEntryName());
		entry.ExternalFileAttributes = (int) FileAttributes.Directory;
		zip.PutNextEntry(entry);
		zip.CloseEntry();
		pairs.Add(pair);

		string parentDirectory = Path.GetDirectoryName(directory).TrimEnd(Path.DirectorySeparatorChar);

		// When directory is not a direct child of the root, the parent pair's original name gains
		// the relative path between them.
		if (rootDirectory.Length != parentDirectory.Length)
		{
			string relative = parentDirectory.Substring(rootDirectory.Length).TrimStart(Path.DirectorySeparatorChar);
			pair = new EntryNamePair(null, Path.Combine(rootName, relative), rootEntryName, true);
		}

		parent = pair;
		return pairs;
	}

	private ArrayList AddEntries(string[] files, string[] directories, EntryNamePair parent, ZipOutputStream zip)
	{
		int fileCount = files == null ? 0 : files.Length;
		int directoryCount = directories == null ? 0 : directories.Length;

		string[] names = new string[fileCount + directoryCount];
		int index = 0;

		for (; index < fileCount; index++)
		{
			names[index] = Path.GetFileName(files[index]);
		}

		for (int i = 0; i < directoryCount; i++, index++)
		{
			names[index] = Path.GetFileName(directories[i]);
		}

		CaseInsensitiveHashtable entryNameMap = MapEntryNames(names);
		ArrayList pairs = new ArrayList();

		for (index = 0; index < names.Length; index++)
		{
			string name = names[index];
			string entryName = (string) entryNameMap[name];

			if (entryName == null)
			{
				throw new ValidationException(StringDecoder.Decode("") + name);
			}

			bool isDirectory = index >= fileCount;
			EntryNamePair pair = new EntryNamePair(parent, name, entryName, isDirectory);

			if (isDirectory)
			{
				ZipEntry entry = new ZipEntry(pair.GetEntryName());
				// a directory is marked by its attributes, its name need not end in a separator
				entry.ExternalFileAttributes = (int) FileAttributes.Directory;
				zip.PutNextEntry(entry);
				zip.CloseEntry();
				pairs.Add(pair);

				string subDirectory = directories[index - fileCount];
				// Recursion writes the subdirectory's contents right after its own entry, which
				// keeps the pairs list depth first with every directory ahead of its contents.
				pairs.AddRange(AddEntries(Directory.GetFiles(subDirectory), Directory.GetDirectories(subDirectory), pair, zip));
			}
			else
			{
				AddFile(files[index], pair.GetEntryName(), zip);
				pairs.Add(pair);
			}
		}

		return pairs;
	}

	private CaseInsensitiveHashtable MapEntryNames(string[] names)
	{
		CaseInsensitiveHashtable entryNameMap = new CaseInsensitiveHashtable(names.Length);
		// Names needing a change wait in a case-insensitive sorted list, so clashes are settled in
		// a fixed order whatever order the disk returned.
		SortedList pending = CollectionsUtil.CreateCaseInsensitiveSortedList();
		string sanitized = null;

		foreach (string name in names)
		{
			// Names that need no change keep their own name and are placed first, so they win over
			// any sanitized name that equals them.
			if ((sanitized = SanitizeName(name)) == null)
			{
				entryNameMap.Add(name, name);
			}
			else
			{
				pending.Add(name, sanitized);
			}
		}

		if (pending.Count > 0)
		{
			CaseInsensitiveHashlist usedNames = new CaseInsensitiveHashlist();

			foreach (string used in entryNameMap.Values)
			{
				usedNames.Add(used);
			}

			ArrayList resolved = new ArrayList();

			foreach (DictionaryEntry entry in pending)
			{
				sanitized = (string) entry.Value;

				// The first pending name, in sorted order, whose sanitized form is still free
				// takes that form.
				if (!usedNames.Contains(sanitized))
				{
					resolved.Add(entry.Key);
					entryNameMap.Add(entry.Key, sanitized);
					usedNames.Add(sanitized);
				}
			}

			foreach (string name in resolved)
			{
				pending.Remove(name);
			}

			if (entryNameMap.Count != usedNames.Count || names.Length != entryNameMap.Count + pending.Count)
			{
				throw new ValidationException(StringDecoder.Decode(""));
			}

			char counter = '0';

			foreach (DictionaryEntry entry in pending)
			{
				string unique = MakeUniqueName((string) entry.Value, usedNames, ref counter);
				usedNames.Add(unique);
				entryNameMap.Add(entry.Key, unique);
			}
		}

		if (entryNameMap.Count != names.Length)
		{
			throw new ValidationException(StringDecoder.Decode(""));
		}

		return entryNameMap;
	}

	/// <summary>
	/// Example: with _.txt taken and counter '0', the first underscore is tried as 0, 1 and onward
	/// to Z; 0.txt is returned if free and counter becomes '1'. The second loop runs only when all
	/// 36 characters clash at every underscore.
	/// </summary>
	private string MakeUniqueName(string name, CaseInsensitiveHashlist usedNames, ref char counter)
	{
		char current = counter;
		int index = -1;

		while (true)
		{
			int start = index + 1;

			if ((index = name.IndexOf('_', start)) < 0)
			{
				break;
			}

			char[] chars = name.ToCharArray();
			// Each underscore is tried with up to 36 characters, starting at the current one and
			// stopping when the cycle comes back to it; earlier underscores stay as they were.
			char first = current;

			do
			{
				chars[index] = current;
				current = NextChar(current);

				string candidate = new string(chars);

				if (!usedNames.Contains(candidate))
				{
					counter = current;
					return candidate;
				}
			}
			while (current != first);
		}

		string baseName = null;
		string extension = null;

		index = name.LastIndexOf('.');

		if (index > 0)
		{
			baseName = name.Substring(0, index);
			extension = name.Substring(index);
		}
		else if (index == 0)
		{
			baseName = StringDecoder.Decode("");
			extension = name;
		}
		else
		{
			baseName = name;
			extension = StringDecoder.Decode("");
		}

		uint number = 0;
		string suffix = StringDecoder.Decode("");
		current = '0';

		while (true)
		{
			StringBuilder builder = new StringBuilder(baseName);
			builder.Append(suffix);
			builder.Append(current);
			builder.Append(extension);

			current = NextChar(current);

			if (!usedNames.Contains(builder.ToString()))
			{
				return builder.ToString();
			}

			// After each full cycle of 36 characters the suffix becomes the next decimal number:
			// 0, then 1, and so on.
			if (current == '0')
			{
				suffix = Convert.ToString(number++);
			}
		}
	}

	/// <summary>
	/// Steps through 0 to 9, then A to Z, and wraps from Z back to 0, a cycle of 36 characters.
	/// </summary>
	private char NextChar(char value)
	{
		switch (value)
		{
			case '9':
				return 'A';
			case 'Z':
				return '0';
			default:
				return (char) (value + 1);
		}
	}

	private string SanitizeName(string name)
	{
		// Works per UTF-16 unit, so a character outside the Basic Multilingual Plane becomes two
		// underscores. Returns null when nothing changed. Example: Ü.txt gives _.txt.
		char[] chars = name.ToCharArray();
		bool changed = false;

		for (int i = 0; i < chars.Length; i++)
		{
			// Codes below 32 and above 126 become underscores: control characters, DEL and
			// anything outside ASCII.
			if (chars[i] < 32 || chars[i] > 126)
			{
				chars[i] = '_';
				changed = true;
			}
		}

		if (changed)
		{
			return new string(chars);
		}

		return null;
	}

	private void SplitNames(ArrayList pairs, out string[] originalNames, out string[] entryNames)
	{
		int count = pairs.Count;
		string[] originals = new string[count];
		string[] entries = new string[count];

		for (int i = 0; i < count; i++)
		{
			EntryNamePair pair = (EntryNamePair) pairs[i];
			originals[i] = pair.GetOriginalName();
			entries[i] = pair.GetEntryName();
		}

		originalNames = originals;
		entryNames = entries;
	}

	private class EntryNamePair
	{
		private string				originalName;
		private string				entryName;

		/// <summary>
		/// Original names are joined with Path.Combine. Entry names are plain concatenation onto
		/// the parent's entry name, which, as a directory's, already carries the suffix added
		/// below.
		/// </summary>
		public EntryNamePair(EntryNamePair parentNamePair, string childOriginalName, string childEntryName, bool isDirectory)
		{
			if (parentNamePair != null)
			{
				originalName = Path.Combine(parentNamePair.originalName, childOriginalName);
				entryName = parentNamePair.entryName + childEntryName;
			}
			else
			{
				originalName = childOriginalName;
				entryName = childEntryName;
			}

			if (isDirectory)
			{
				entryName += StringDecoder.Decode("");
			}
		}

		public string GetOriginalName()
		{
			return originalName;
		}

		public string GetEntryName()
		{
			return entryName;
		}
	}
}
