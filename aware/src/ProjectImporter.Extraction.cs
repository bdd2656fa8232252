using com.renbeNor.aware.domain;
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using ICSharpCode.SharpZipLib.Zip;

public partial class ProjectImporter
{
    /// <summary>
    /// Unpacks an archive written by ProjectArchiver: checks that it holds the expected kind of data,
    /// restores the extracted text files and reads the objects back.
    /// </summary>
    /// <param name="filePath">The archive.</param>
    /// <param name="target">The kind of data the archive must hold.</param>
    /// <param name="targetName">The name of that kind, for messages.</param>
    /// <param name="resultFileNames">The paths of the archived files, relative to the user folder.</param>
    /// <param name="resultButtonFileNames">The names of the archive entries holding those files.</param>
    /// <returns>The objects that were archived.</returns>
    private object[] ExtractArchive(string filePath, ProjectArchiver.ExportTarget target, string targetName, out string[] resultFileNames, out string[] resultButtonFileNames)
    {
        ValidationException.RequireNonNull(new object[] { filePath, targetName });

        this.ExtractHeaderFiles(filePath, ProjectImporter.PROJECT_FILE_NAME, ProjectImporter.BUTTON_FILE_NAME);

        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Binder = new ArchiveTypeBinder();
        ZipFile projectFile = new ZipFile(ProjectImporter.PROJECT_FILE_NAME);
        try
        {
            Version version = (Version)this.zipper.DeserializeFromEntry(projectFile, StringDecoder.Decode(";-;(?z,?()354"), this.tempFile, formatter)[0];
            string kind = (string)this.zipper.DeserializeFromEntry(projectFile, StringDecoder.Decode("5eb63bbbe01eeed093cb22bb8f5acdc3"), this.tempFile, formatter)[0];
            if (kind != target.ToString())
            {
                throw new MessageException("The file " + filePath + " does not hold a " + targetName + ".");
            }
            AwareEnvironment.LoadedVersion = version;

            this.ExtractButtonFiles(ProjectImporter.BUTTON_FILE_NAME);

            object[] names = this.zipper.DeserializeFromEntry(projectFile, StringDecoder.Decode(""), this.tempFile, formatter);
            resultFileNames = this.StripTempPrefix((string[])names[0]);
            resultButtonFileNames = (string[])names[1];

            return this.zipper.DeserializeFromEntry(projectFile, StringDecoder.Decode("580?9.)"), this.tempFile, formatter);
        }
        finally
        {
            projectFile.Close();
        }
    }

    /// <summary>
    /// Binds only the types that the program's own archives hold: the types of the program's
    /// assemblies, and the framework's simple values, collections, versions, paths and addresses
    /// that they are made of. Any other type in an archive is refused, and no other assembly is loaded.
    /// </summary>
    private class ArchiveTypeBinder : SerializationBinder
    {
        private static readonly Assembly[] ownAssemblies = { typeof(ProjectImporter).Assembly, typeof(AwareEnvironment).Assembly, typeof(SearchResult).Assembly };

        private static readonly Assembly[] frameworkAssemblies = { typeof(object).Assembly, typeof(Uri).Assembly };

        private static readonly Type[] frameworkTypes = { typeof(string), typeof(decimal), typeof(DateTime), typeof(TimeSpan), typeof(Version), typeof(Uri),
            typeof(FileInfo), typeof(DirectoryInfo), typeof(ArrayList), typeof(Hashtable), typeof(SortedList) };

        public override Type BindToType(string assemblyName, string typeName)
        {
            string name = new AssemblyName(assemblyName).Name;
            foreach (Assembly assembly in ownAssemblies)
            {
                Type type = assembly.GetName().Name == name ? assembly.GetType(typeName) : null;
                if (type != null)
                {
                    return type;
                }
            }
            foreach (Assembly assembly in frameworkAssemblies)
            {
                Type type = assembly.GetName().Name == name ? assembly.GetType(typeName) : null;
                Type element = type;
                while (element != null && element.IsArray)
                {
                    element = element.GetElementType();
                }
                // A nested type of an admitted collection is one of its own views (e.g. SortedList's value list).
                if (element != null && (element.IsPrimitive || Array.IndexOf(frameworkTypes, element) >= 0 || Array.IndexOf(frameworkTypes, element.DeclaringType) >= 0))
                {
                    return type;
                }
            }
            throw new SerializationException("The archive holds a type that archives do not hold: " + typeName);
        }
    }
}
