using AWARE;
using System;
using System.IO;
using System.Net;
using com.renbeNor.aware.collections;
using com.renbeNor.aware.domain;

/// <summary>
/// Fetches resources named by a URI into local files, and moves local files
/// into folders under names that are not yet in use there.
/// </summary>
public static class DownloadHelper
{
	private static readonly object		syncRoot	= new object();

	/// <summary>
	/// Moves a file into a directory under a name not yet used there.
	/// </summary>
	/// <param name="directory">the directory to move the file into</param>
	/// <param name="filePath">the file to move</param>
	/// <param name="namingOptions">the names already used in the directory; the new name is added</param>
	/// <returns>the new path of the file</returns>
	public static string MoveFileToDirectory(string directory, string filePath, CaseInsensitiveHashlist namingOptions)
	{
		ValidationException.RequireNonNull(directory, filePath, namingOptions);

		lock (syncRoot)
		{
			string path = ReserveName(directory, Path.GetFileName(filePath), namingOptions);
			File.Move(filePath, path);
			return path;
		}
	}

	/// <summary>
	/// Stores the resource at the URI in a new file of the directory, named
	/// after the URI and not yet used there.
	/// </summary>
	/// <param name="converterName">the content type of the resource, or for
	/// a local file its extension</param>
	/// <returns>the path of the new file</returns>
	public static string DownloadResource(Uri fileLocation, string directory, CaseInsensitiveHashlist namingOptions, out string converterName)
	{
		ValidationException.RequireNonNull(fileLocation, directory, namingOptions);

		string path;
		try
		{
			lock (syncRoot)
			{
				path = ReserveName(directory, GetFileNameFromUri(fileLocation), namingOptions);
				new FileStream(path, FileMode.CreateNew).Close();
			}
		}
		catch (Exception e)
		{
			throw Failure(fileLocation, e);
		}

		try
		{
			DownloadToFile(fileLocation, path, out converterName);
		}
		catch
		{
			File.Delete(path);
			throw;
		}
		return path;
	}

	/// <summary>
	/// Stores the resource at the URI in the file, replacing its content.
	/// </summary>
	/// <param name="converterName">the content type of the resource, or for
	/// a local file its extension</param>
	public static void DownloadToFile(Uri fileLocation, string localPath, out string converterName)
	{
		ValidationException.RequireNonNull(fileLocation, localPath);

		try
		{
			if (fileLocation.IsFile)
			{
				File.Copy(fileLocation.LocalPath, localPath, true);
				converterName = Path.GetExtension(fileLocation.LocalPath);
				return;
			}

			WebRequest request = WebRequest.Create(fileLocation);
			using (WebResponse response = request.GetResponse())
			{
				using (Stream input = response.GetResponseStream())
				{
					using (FileStream output = new FileStream(localPath, FileMode.Create))
					{
						byte[] buffer = new byte[8192];
						int read;
						while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
						{
							output.Write(buffer, 0, read);
						}
					}
				}
				converterName = response.ContentType;
			}
		}
		catch (Exception e)
		{
			throw Failure(fileLocation, e);
		}

		// The registry knows bare types: "text/html; charset=utf-8" is "text/html".
		if (converterName != null && converterName.IndexOf(';') >= 0)
		{
			converterName = converterName.Substring(0, converterName.IndexOf(';')).Trim();
		}
		if (converterName == null || converterName.Length == 0)
		{
			converterName = Path.GetExtension(localPath);
		}
	}

	/// <summary>
	/// The file name the URI points at: the last part of its path, or its host
	/// when the path names none.
	/// </summary>
	public static string GetFileNameFromUri(Uri fileLocation)
	{
		ValidationException.RequireNonNull(fileLocation);

		string name = fileLocation.IsFile ? Path.GetFileName(fileLocation.LocalPath)
			: Uri.UnescapeDataString(fileLocation.Segments[fileLocation.Segments.Length - 1]).TrimEnd('/');
		if (name.Length == 0)
		{
			name = fileLocation.Host;
		}
		foreach (char c in Path.GetInvalidFileNameChars())
		{
			name = name.Replace(c, '_');
		}
		return name;
	}

	/// <summary>
	/// Picks the path for the name in the directory: the name itself when it is
	/// free there, else a numbered one, and adds it to the used names.
	/// </summary>
	private static string ReserveName(string directory, string name, CaseInsensitiveHashlist namingOptions)
	{
		string path = Path.Combine(directory, name);
		if (namingOptions.Contains(name) || File.Exists(path) || Directory.Exists(path))
		{
			path = AwareEnvironment.GetUniqueName(namingOptions, directory, name);
		}
		if (!namingOptions.Contains(Path.GetFileName(path)))
		{
			namingOptions.Add(Path.GetFileName(path));
		}
		return path;
	}

	private static CriticalException Failure(Uri fileLocation, Exception e)
	{
		if (e is CriticalException)
		{
			return (CriticalException) e;
		}
		return new FailedUriException(string.Format(Resources.CannotOpenResource, fileLocation), e, fileLocation);
	}
}
