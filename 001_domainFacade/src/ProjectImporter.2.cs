using com.renbeNor.aware.domain;
using System;
using System.IO;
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
        object[] paramObjects = { filePath, targetName };
        ValidationException.RequireNonNull(paramObjects);

        this.ExtractHeaderFiles(filePath, ProjectImporter.PROJECT_FILE_NAME, ProjectImporter.BUTTON_FILE_NAME);

        BinaryFormatter formatter = new BinaryFormatter();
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
}
