/*
 * Imports archives written by the exporter, through one shared instance, and merges their contents
 * under existing parent nodes. Import, ImportSection and ImportPage look up the parent by UID,
 * take an exclusive flag through Initialize and call ExtractArchive with the expected target kind.
 * They then reopen the archive and pass the deserialized objects and name lists to the parent's
 * merge method. While the flag is set, ResolvePath maps a button file name from the archive to the
 * name ExtractButtonFiles chose for it. On failure, HandleError undoes merged children, falling
 * back to deleting their files, and always ends by throwing.
 */
using com.renbeNor.aware.domain;
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using ICSharpCode.SharpZipLib.Zip;

public partial class ProjectImporter
{
    #region 静的メンバ

    /// <summary>
    /// シングルトンインスタンス
    /// </summary>
    private static ProjectImporter instance = null;

    /// <summary>
    /// staticコンストラクタを呼び出されたかのフラグ
    /// </summary>
    private static bool staticConstructorCalled = false;

    #region ファイル名定義

    /// <summary>
    /// プロジェクトファイル名
    /// </summary>
    private static string PROJECT_FILE_NAME = null;

    /// <summary>
    /// ボタンファイル名
    /// </summary>
    private static string BUTTON_FILE_NAME = null;

    /// <summary>
    /// 一時ファイル用ファイル名
    /// </summary>
    private static string TEMP_FILE_NAME = null;

    #endregion

    #endregion

    #region メンバ

    /// <summary>
    /// インポート中か
    /// </summary>
    private bool importing = false;

    /// <summary>
    /// キー：インポート前のボタンファイル名
    /// 値：インポート後のボタンファイル名
    /// </summary>
    private Hashtable buttonFileNameMappings = null;

    /// <summary>
    /// ファイル圧縮解凍クラス
    /// </summary>
    private ZipArchiveManager zipper = null;

    /// <summary>
    /// 一時ファイル用オブジェクト
    /// </summary>
    private FileStream tempFile = null;

    #endregion

    #region プロパティ

    /// <summary>
    /// インスタンス
    /// </summary>
    public static ProjectImporter Instance
    {
        get
        {
            // Lazily created and then shared, so the importing flag, name table and temporary file
            // belong to one instance used by every caller.
            if (instance == null)
            {
                //インスタンスが作成されていない場合は作成
                instance = new ProjectImporter();
            }
            return instance;
        }
    }

    /// <summary>
    /// インポート中か
    /// </summary>
    public bool IsImporting
    {
        // True from Initialize until the Release in an import method's finally; ResolvePath maps
        // names only while it is true.
        get { return this.importing; }
    }

    #endregion

    #region コンストラクタ

    /// <summary>
    /// デフォルトコンストラクタ
    /// </summary>
    private ProjectImporter()
    {
        // The static temporary names are filled once, by the first instance, and reused
        // afterwards.
        if (!ProjectImporter.staticConstructorCalled)
        {
            //staticコンストラクタを呼び出す
            this.InitializeStatics();
        }
    }

    #endregion



    #region メソッド

    /// <summary>
    /// プロジェクトをインポートする
    /// ※画面精度及びキーボードをインポートする
    /// </summary>
    /// <param name="state">親となる画面精度及びキーボードオブジェクト</param>
    /// <param name="filePath">インポートしたプロジェクトファイルのパスとファイル名</param>
    /// <param name="libraryResults">インポートした画面精度の子オブジェクト（失敗時はnull）</param>
    /// <param name="projectResults">インポートしたキーボードの子オブジェクト（失敗時はnull）</param>
    public void Import(
        ConnectionState state,
        string filePath,
        out ArrayList libraryResults,
        out ArrayList projectResults)
    {
        //引数のnullチェック
        ValidationException.RequireNonNull(new object[] { state, filePath });

        projectResults = null;//結果を初期化
        // The out results are cleared first so that every exit path leaves them defined.
        libraryResults = null;//結果を初期化
        GlossaryFolder library = null;
        ProjectCollection projects = null;
        // The decoded target name is used only in the error messages built through HandleError.
        string targetName = StringDecoder.Decode("-5(1)*;9?");//対象名
        bool importStarted = false;//排他処理を開始したか
        try
        {
            //開始時刻を取得
            DateTime startTime = DateTime.Now;

            //インポート完了後、子ノードを追加する親ノードを取得
            library = (GlossaryFolder)IdentifiedObject.GetByUid(state.GetConnectionSettings().UID);
            // Parents are looked up before Initialize. A failed lookup or cast therefore reaches
            // the catch while importStarted is still false, and the finally skips Release.
            projects = (ProjectCollection)IdentifiedObject.GetByUid(state.GetProfile().UID);

            //排他処理を開始
            this.Initialize();
            // Set only after Initialize succeeds, so a refused second import does not release the
            // import already running.
            importStarted = true;

            //zipファイルを解凍し、結果を取得
            string[] resultFileNames = null;
            string[] resultButtonFileNames = null;
            // The expected kind Full is passed with the archive path. The returned array holds the
            // library contents first and the project contents second; the two out arrays hold the
            // file names and the button file names.
            object[] result = this.ExtractArchive(filePath, ProjectArchiver.ExportTarget.Full, targetName, out resultFileNames, out resultButtonFileNames);

            //画面精度とキーボードの子ノードの情報を取得
            GlossaryFolder importedLibrary = (GlossaryFolder)result[0];
            // If ExtractArchive returns other types, these casts throw and the failure goes to
            // HandleError like any other.
            ProjectCollection importedProjects = (ProjectCollection)result[1];

            //zipファイルを開いて、画面精度及びキーボードのインポート処理を呼び出す
            ZipFile zFile = new ZipFile(filePath);
            // The archive is opened a second time so the merges can read its entries directly; the
            // finally closes it whether or not a merge throws.
            try
            {
                // One table is shared by both merges. The library merge gets a clone of the file
                // name array and the project merge the original, so changes the first merge makes
                // to its copy do not reach the second.
                Hashtable buttonSrcAndDest = new Hashtable();
                libraryResults = library.MergeImportedObject(importedLibrary,
                    zFile,
                    buttonSrcAndDest,
                    (string[])resultFileNames.Clone(),
                    resultButtonFileNames);
                // Each merge result is stored in its out parameter as soon as it returns, so
                // HandleError can remove what the library merge added if the project merge then
                // fails.
                projectResults = projects.MergeImportedObject(importedProjects,
                    zFile,
                    buttonSrcAndDest,
                    resultFileNames,
                    resultButtonFileNames);
            }
            finally
            {
                zFile.Close();
            }

            //終了時刻をログに出力
            TraceLogger.GetInstance().LogMessage("" + (DateTime.Now - startTime));
        }
        catch (Exception e)
        {
            // HandleError always throws, so this inner finally runs while that exception is
            // leaving and clears both results after HandleError has used them for removal.
            try
            {
                //インポート中に作成した全てのオブジェクトを削除し、エラーを通知する
                this.HandleError(e, new DocumentItem[] { projects, library.GetTermIndex() }, new ArrayList[] { projectResults, libraryResults }, filePath, targetName);
            }
            finally
            {
                //結果を初期化
                libraryResults = null;
                projectResults = null;
            }
        }
        finally
        {
            //排他処理を終了（実行中の別のインポートは解放しない）
            if (importStarted)
            {
                // Release(true) also clears LoadedVersion once the import has ended.
                this.Release(true);
            }
        }
    }

    /// <summary>
    /// レイアウト情報をインポートする
    /// ※レイアウトのみインポートするので、他の画面精度オブジェクトの子
    /// 　の編集を行う場合は、全ての画面精度オブジェクトのインポート処理
    /// 　が全て終了してから呼び出すこと。
    /// </summary>
    /// <param name="project">親となる画面精度オブジェクト</param>
    /// <param name="filePath">インポートしたプロジェクトファイルのパスとファイル名</param>
    /// <param name="section">インポートしたオブジェクト（失敗時はnull）</param>
    public void ImportSection(AnnotatedDocument project, string filePath, out SearchQuery section)
    {
        //引数のnullチェック
        ValidationException.RequireNonNull(new object[] { project, filePath });

        section = null;//結果を初期化
        SearchGroup group = null;
        string targetName = StringDecoder.Decode(")?;(92");//対象名
        bool importStarted = false;//排他処理を開始したか
        // importedList stays null until the merge returns, so an earlier failure gives HandleError
        // a null list, which RemoveImportedChildren and DeleteImportedFiles both skip.
        ArrayList importedList = null;
        try
        {
            //開始時刻を取得
            DateTime startTime = DateTime.Now;

            //インポート完了後、子ノードを追加する親ノードを取得
            group = (SearchGroup)IdentifiedObject.GetByUid(project.GetSearchGroup().UID);

            //排他処理を開始
            this.Initialize();
            importStarted = true;

            //zipファイルを解凍し、結果を取得
            string[] resultFileNames = null;
            string[] resultButtonFileNames = null;
            // The expected kind is Section, and only the first element of the returned array is
            // used.
            object[] result = this.ExtractArchive(filePath, ProjectArchiver.ExportTarget.Section, targetName, out resultFileNames, out resultButtonFileNames);

            //画面精度の子ノードの情報を取得
            SearchQuery imported = (SearchQuery)result[0];

            //zipファイルを開いて、インポート処理を呼び出す
            ZipFile zFile = new ZipFile(filePath);
            try
            {
                ArrayList list = new ArrayList();
                list.Add(imported);
                // The single object is wrapped in a list for MergeImportedChildren, with null for
                // the shared button table, and the first element of the returned list is the
                // merged section.
                importedList = group.MergeImportedChildren(list, zFile, null,
                    resultFileNames, resultButtonFileNames);
                section = (SearchQuery)importedList[0];
            }
            finally
            {
                zFile.Close();
            }

            //終了時刻をログに出力
            TraceLogger.GetInstance().LogMessage("" + (DateTime.Now - startTime));
        }
        catch (Exception e)
        {
            //結果を初期化
            section = null;

            //インポート中に作成した全てのオブジェクトを削除し、エラーを通知する
            this.HandleError(e, new DocumentItem[] { group }, new ArrayList[] { importedList }, filePath, targetName);
        }
        finally
        {
            //排他処理を終了（実行中の別のインポートは解放しない）
            if (importStarted)
            {
                this.Release(true);
            }
        }
    }

    /// <summary>
    /// キーボード情報をインポートする
    /// ※キーボードのみインポートするので、他の画面精度オブジェクトの子の
    /// 　編集を行う場合は、全ての画面精度オブジェクトのインポート処理が
    /// 　全て終了してから呼び出すこと。
    /// </summary>
    /// <param name="project">親となる画面精度オブジェクト</param>
    /// <param name="filePath">インポートしたプロジェクトファイルのパスとファイル名</param>
    /// <param name="page">インポートしたオブジェクト（失敗時はnull）</param>
    public void ImportPage(AnnotatedDocument project, string filePath, out ResourceFolder page)
    {
        //引数のnullチェック
        ValidationException.RequireNonNull(new object[] { project, filePath });

        page = null;//結果を初期化
        // The page import follows ImportSection step for step, with the result store as parent and
        // Page as the expected kind.
        SearchResultsStore store = null;
        string targetName = StringDecoder.Decode("<56>?(");//対象名
        bool importStarted = false;//排他処理を開始したか
        ArrayList importedList = null;
        try
        {
            //開始時刻を取得
            DateTime startTime = DateTime.Now;

            //インポート完了後、子ノードを追加する親ノードを取得
            store = (SearchResultsStore)IdentifiedObject.GetByUid(project.GetResultStore().UID);

            //排他処理を開始
            this.Initialize();
            importStarted = true;

            //zipファイルを解凍し、結果を取得
            string[] resultFileNames = null;
            string[] resultButtonFileNames = null;
            object[] result = this.ExtractArchive(filePath, ProjectArchiver.ExportTarget.Page, targetName, out resultFileNames, out resultButtonFileNames);

            //キーボードの子ノードの情報を取得
            ResourceFolder imported = (ResourceFolder)result[0];

            //zipファイルを開いて、インポート処理を呼び出す
            ZipFile zFile = new ZipFile(filePath);
            try
            {
                ArrayList list = new ArrayList();
                list.Add(imported);
                // The merged page is the first element of the list returned by the store, and the
                // same list is what HandleError removes on failure.
                importedList = store.MergeImportedChildren(list, zFile, null,
                    resultFileNames, resultButtonFileNames);
                page = (ResourceFolder)importedList[0];
            }
            finally
            {
                zFile.Close();
            }

            //終了時刻をログに出力
            TraceLogger.GetInstance().LogMessage("" + (DateTime.Now - startTime));
        }
        catch (Exception e)
        {
            //結果を初期化
            page = null;

            //インポート中に作成した全てのオブジェクトを削除し、エラーを通知する
            this.HandleError(e, new DocumentItem[] { store }, new ArrayList[] { importedList }, filePath, targetName);
        }
        finally
        {
            //排他処理を終了（実行中の別のインポートは解放しない）
            if (importStarted)
            {
                this.Release(true);
            }
        }
    }

    /// <summary>
    /// ボタンファイルのソースファイルから、インポート後のファイル名を取得する
    /// </summary>
    /// <param name="path">インポート前のボタンファイルのパスとファイル名</param>
    /// <returns>インポート後のボタンファイル名</returns>
    public string ResolvePath(string path)
    {
        // Outside an import, or for null, the path is returned as given. During an import only its
        // file name part is looked up, so a name missing from the table yields null rather than
        // the input.
        if (this.importing && path != null)
        {
            //インポートを行っていて、
            //ボタンファイルのソースファイルがnull以外の場合は、
            //インポート後のファイル名を取得
            string key = Path.GetFileName(path);
            // Keys are the bare names stored by the exporter's WriteTrackedFiles; values are the
            // names ExtractButtonFiles chose, either a newly created file name or the
            // NoExtractFile path.
            return (string)this.buttonFileNameMappings[key];
        }
        return path;
    }

    #endregion

    #region プライベートメソッド

    /// <summary>
    /// staticコンストラクタ
    /// ※staticコンストラクタが初期化されていないクラス以外からは呼ばないこと
    /// </summary>
    private void InitializeStatics()
    {
        // Each name comes from GetUniqueTempFilePath. The flag is set only after all three
        // succeed, so a failure lets the next Instance access try again.
        PROJECT_FILE_NAME = AwareEnvironment.GetUniqueTempFilePath(StringDecoder.Decode(">;.;\u001834\u0013"), true);
        BUTTON_FILE_NAME = AwareEnvironment.GetUniqueTempFilePath(StringDecoder.Decode("?\".(\u001834\u0013"), true);
        TEMP_FILE_NAME = AwareEnvironment.GetUniqueTempFilePath(StringDecoder.Decode(".?7*\r5(1\u0013"), true);

        staticConstructorCalled = true;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private void Initialize()
    {
        if (this.importing)
        {
            // A second import while one is running is refused; the ValidationException reaches
            // HandleError through the import method's catch and is rethrown unchanged.
            throw new ValidationException(StringDecoder.Decode("bfc17ca3b2bab3af50554013bec3afe7"));
        }
        // Release(false) drops leftovers of an earlier run without clearing LoadedVersion. The
        // name table then stays null until ExtractButtonFiles fills it.
        this.Release(false);

        this.zipper = new ZipArchiveManager();
        this.tempFile = File.Create(ProjectImporter.TEMP_FILE_NAME);

        this.buttonFileNameMappings = null;

        this.importing = true;
    }

    /// <summary>
    /// 状態を初期化し、一時ファイルを閉じる
    /// </summary>
    /// <param name="releaseFolders">保存先の状態を初期化するか</param>
    private void Release(bool releaseFolders)
    {
        try
        {
            this.importing = false;
            // Only the Release in an import's finally passes true, so LoadedVersion keeps its
            // value across Initialize and is cleared when the import ends.
            if (releaseFolders)
            {
                AwareEnvironment.LoadedVersion = null;
            }
            this.buttonFileNameMappings = null;
            this.zipper = null;
        }
        finally
        {
            // Closing in the finally and then setting the field to null lets a later Release skip
            // the close.
            if (this.tempFile != null)
            {
                this.tempFile.Close();
                this.tempFile = null;
            }
        }
    }

    /// <summary>
    /// zipファイルからデータファイルを解凍する
    /// </summary>
    /// <param name="archivePath">インポートするzipファイルのパスとファイル名</param>
    /// <param name="projectPath">プロジェクトファイルの展開先</param>
    /// <param name="buttonPath">ボタンファイルの展開先</param>
    private void ExtractHeaderFiles(string archivePath, string projectPath, string buttonPath)
    {
        //引数のnullチェック
        ValidationException.RequireNonNull(new object[] { archivePath, projectPath, buttonPath });

        // All three fixed-name entries written by the exporter's WriteArchiveEntries must be
        // present. They are matched by exact name, and any other entry is ignored here.
        bool directoryEntryFound = false;//ディレクトリエントリが存在したか
        bool projectFileExtracted = false;//プロジェクトファイルを展開したか
        bool buttonFileExtracted = false;//ボタンファイルを展開したか

        ZipFile zFile = new ZipFile(archivePath);
        try
        {
            foreach (ZipEntry entry in zFile)
            {
                string name = entry.Name;
                if (name == StringDecoder.Decode(";-;(?\u0005)#).?7u"))
                {
                    //ディレクトリエントリの場合
                    directoryEntryFound = true;
                }
                else if (name == StringDecoder.Decode(";-;(?\u0005)#).?7u>;.;t834"))
                {
                    //プロジェクトファイルの場合
                    this.zipper.ExtractFile(projectPath, entry, zFile.GetInputStream(entry));
                    projectFileExtracted = true;
                }
                else if (name == StringDecoder.Decode(";-;(?\u0005)#).?7u?\".(t834"))
                {
                    //ボタンファイルの場合
                    this.zipper.ExtractFile(buttonPath, entry, zFile.GetInputStream(entry));
                    buttonFileExtracted = true;
                }
            }
        }
        catch (Exception e)
        {
            if (e is ValidationException)
            {
                // Validation errors pass unchanged. Any other failure, including an unreadable
                // archive, becomes a MessageException naming the archive, whose text HandleError
                // uses as is.
                throw e;
            }
            throw new MessageException(
                "pF[^t@C(" +
                archivePath +
                ")s");

        }
        finally
        {
            // The archive is closed before the completeness check below runs.
            zFile.Close();
        }

        //必要なエントリが揃っていない場合は、エラー
        if (!directoryEntryFound || !projectFileExtracted || !buttonFileExtracted)
        {
            // For example, an archive with both data entries but no empty marker entry leaves
            // directoryEntryFound false and is rejected here.
            throw new MessageException(
                "" +
                archivePath +
                "S4601Goݩ");
        }
    }

    /// <summary>
    /// zip圧縮されたボタンファイルを解凍し、各データファイルへ展開する
    /// </summary>
    /// <param name="archivePath">解凍するボタンファイルのパスとファイル名</param>
    private void ExtractButtonFiles(string archivePath)
    {
        using (ZipInputStream input = new ZipInputStream(File.OpenRead(archivePath)))
        {
            // The stream is read in order, matching WriteTrackedFiles: the first entry must be the
            // serialized array of file names.
            ZipEntry entry = input.GetNextEntry();//１つめのエントリを取得
            //１つ目のエントリは必ずファイル名一覧
            if (entry.Name != StringDecoder.Decode("7cf3bea036fb0327448c8c59b69135ef"))
            {
                throw new MessageException(
                    "p[h`Ԏ̈1ڂ̃t@Cug^fVv̊gqłB");
            }
            string[] listOfButtonFileNames = null;
            // The names are deserialized with ArchiveTypeBinder set as the formatter's binder,
            // through the shared temporary file stream.
            object[] result = this.zipper.DeserializeObjects(input, entry, this.tempFile,
                new BinaryFormatter() { Binder = new ArchiveTypeBinder() });
            listOfButtonFileNames = (string[])result[0];

            //エントリストリームを解放
            input.CloseEntry();

            // An entry whose name equals the file name of NoExtractFile is not extracted; it is
            // mapped to that existing path instead.
            string markerPath = AwareEnvironment.NoExtractFile;
            string pushedButtonFileName = Path.GetFileName(markerPath);

            //全てのエントリを各データファイルへ展開する
            Hashtable newButtonFileNames = new Hashtable();
            // Each following entry must carry exactly the next listed name. If a list of two names
            // meets a second entry with another name, or an archive that ends after one entry, a
            // MessageException is thrown. Entries after the listed ones are never read.
            foreach (string oldFileName in listOfButtonFileNames)
            {
                //エントリを取得
                entry = input.GetNextEntry();

                //エントリが取得できなかったか、ファイル名が一致しなかった場合
                //エラー
                if (entry == null || entry.Name != oldFileName)
                {
                    throw new MessageException(
                        "Goi[Wݎ̃GgY̐tsȂ");
                }

                string newFileName = null;
                if (oldFileName == pushedButtonFileName)
                {
                    //展開せず、既存のファイル名を使用
                    newFileName = markerPath;
                }
                else
                {
                    //新しいファイル名でファイルを展開
                    newFileName = TextConverter.CreateFileName();
                    // Every other entry is written to a fresh name from CreateFileName and then
                    // marked read-only.
                    this.zipper.ExtractFile(newFileName, entry, input);
                    File.SetAttributes(newFileName, FileAttributes.ReadOnly);
                }
                // Hashtable.Add throws on a repeated key, so a list that names the same file twice
                // fails here.
                newButtonFileNames.Add(oldFileName, newFileName);
            }
            // The table replaces the field only after every entry was handled, so a failure part
            // way leaves the field unchanged.
            this.buttonFileNameMappings = newButtonFileNames;

        }//using、ここでストリームを解放

    }

    /// <summary>
    /// 一時ディレクトリ名で始まるファイル名から、その部分を取り除く
    /// </summary>
    /// <param name="names">変換するファイル名の配列</param>
    /// <returns>変換後のファイル名の配列</returns>
    private string[] StripTempPrefix(string[] names)
    {
        string s = Path.GetFileName(AwareEnvironment.UserDir);
        // Each name must start with the last segment of the user directory; that segment plus one
        // separator character is cut off. For example, with a last segment of user, length is 5,
        // so user\a\b becomes a\b, and a name equal to user gives null.
        int length = s.Length + 1;
        string[] resultNames = new string[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            string name = names[i];
            if (!name.StartsWith(s))
            {
                // A name that does not start with that segment raises a ValidationException.
                throw new ValidationException(
                    "Anp[Včꍇ̓VXeiug^fV" +
                    "3^IƂȂyƏ\\Ehkw\\e" +
                    "ItB؁x蓖ĂȂ");
            }
            if (name.Length >= length)
            {
                resultNames[i] = name.Substring(length);
            }
            else
            {
                resultNames[i] = null;
            }
        }
        return resultNames;
    }

    /// <summary>
    /// エクセプションの情報を解析し、エラーメッセージを作成して、
    /// オブジェクトを削除し、インポート処理を中断し、画面にエラーを通知する
    /// </summary>
    /// <param name="e">発生したエクセプション</param>
    /// <param name="parents">インポートしたオブジェクトの親</param>
    /// <param name="children">インポート時に作成したオブジェクト</param>
    /// <param name="fileName">ファイル名</param>
    /// <param name="targetName">対象名</param>
    private void HandleError(
        Exception e,
        DocumentItem[] parents,
        ArrayList[] children,
        string fileName,
        string targetName)
    {
        //オブジェクトの削除を行う
        int index;
        try
        {
            //引数の整合性を確認
            if (parents.Length != children.Length)
            {
                // parents[i] pairs with children[i]. Arrays of different length raise a
                // ValidationException, which the catch below turns into the file deletion path.
                throw new ValidationException("GeB[O\bhsBύX܂ǁi_djڍu5vj");
            }

            //オブジェクトの削除
            for (index = 0; index < children.Length; index++)
            {
                // Each pair is undone through RemoveImportedChildren, which skips a null parent or
                // list.
                this.RemoveImportedChildren(parents[index], children[index]);
            }
        }
        catch (Exception removeError)
        {
            //オブジェクトの削除に失敗した場合は、ファイルを直接削除する
            try
            {
                // If removal fails, the fallback deletes the imported files and directories
                // directly.
                for (index = 0; index < children.Length; index++)
                {
                    this.DeleteImportedFiles(children[index]);
                }
            }
            catch (Exception deleteError)
            {
                //呼出し元からの例外
                if (e is ValidationException)
                {
                    // When deletion fails too, a ValidationException from the import is rethrown
                    // as is. Otherwise a new ValidationException carries both failure messages,
                    // with the import exception as its inner exception.
                    throw e;
                }
                //一般／入力例外
                throw new ValidationException(
                    "C^tFCXbNNł܂łB" +
                    targetName +
                    "=Goi[poȂB" +
                    removeError.Message +
                    StringDecoder.Decode("`z") +
                    deleteError.Message, e);
            }

            //呼出し元からの例外
            if (e is ValidationException)
            {
                // Deletion worked after a failed removal, but the import exception is still
                // reported, either as is or wrapped with the removal message.
                throw e;
            }

            //一般／入力例外
            throw new ValidationException(
                "" +
                targetName +
                "0" +
                (removeError.Message + ""), e);
        }

        //呼出し元からの例外
        if (e is ValidationException)
        {
            // Removal worked: validation errors pass unchanged, a MessageException supplies its
            // own text, and other exceptions go through BuildErrorMessage. A generic text is used
            // when that returns null, and all but validation errors end as a CategorizedException.
            throw e;
        }
        //エラーメッセージを生成
        string str = null;
        if (e is MessageException)
        {
            str = e.Message;
        }
        else
        {
            str = this.BuildErrorMessage(e, fileName, targetName);
        }
        if (str == null)
        {
            str = "p[h`Ć" + targetName + StringDecoder.Decode("z<(57z") + fileName;
        }

        //エラー例外
        throw new CategorizedException(str, e);
    }

    /// <summary>
    /// エクセプションを解析し、メッセージを返す
    /// </summary>
    /// <param name="e">エクセプション</param>
    /// <param name="fileName">エラーの対象のパス</param>
    /// <param name="targetName">対象名</param>
    /// <returns>エラーメッセージ</returns>
    private string BuildErrorMessage(Exception e, string fileName, string targetName)
    {
        string result = null;
        // Same scheme as the exporter's BuildErrorMessage, but with a FileNotFoundException case
        // tested before the exact IOException type. There is no IOException case when the path is
        // absent from the text, and null means no case matched.
        if (e.Message.IndexOf(fileName) >= 0)
        {
            if (e is UnauthorizedAccessException ||
                e is System.Security.SecurityException)
            {
                result = "s\u038c^t@Cufvku" +
                            fileName +
                            "f^t@C \\̓tH_ւ̃Ay" +
                            "Xǂ݉B";
            }
            else if (e is PathTooLongException)
            {
                result = "s\u0389A^t@Cufvkw" +
                            fileName +
                            "f΃p nbVA92܂łɂ肭" +
                            "B";
            }
            else if (e is DirectoryNotFoundException)
            {
                result = "脛^t@Cufvkw" +
                            fileName +
                            "I͐̂ꂩ^fBNg܂͌pȂՈłB";
            }
            else if (e is FileNotFoundException)
            {
                result = StringDecoder.Decode("") +
                            fileName +
                            StringDecoder.Decode("t");
            }
            else if (e.GetType().Equals(typeof(IOException)))
            {
                result = "t@C͎gsB" +
                            fileName +
                            "I^t@C͕ꗘppłĂ\\" +
                            "ނ邽߁umKodevւsłB";
            }
        }
        else
        {
            // With a 248-character path and a PathTooLongException whose text lacks the path, this
            // message is chosen; at 247 characters null is returned.
            if (e is PathTooLongException && fileName.Length >= 248)
            {
                result = "^t@C̑kɎs" +
                            fileName +
                            "fBŽݥ38oCg܂񂩂 or 210oCgg߂Ă" +
                            "Bb}^fBNg500Ȃ̌fߌ\\B";
            }
        }
        return result;
    }

    /// <summary>
    /// インポートした子オブジェクトを親から取り除く
    /// </summary>
    /// <param name="parent">親オブジェクト</param>
    /// <param name="children">インポートした子オブジェクト</param>
    private void RemoveImportedChildren(DocumentItem parent, ArrayList children)
    {
        if (parent == null || children == null)
        {
            // There is nothing to undo for a missing parent or a missing list.
            return;
        }
        CompositeCommand command = new CompositeCommand((UndoableCommand.LogBlock)null);
        // Removal commands are queued from the last child to the first, so children are removed in
        // reverse of their merge order, all within one composite command executed once.
        for (int i = children.Count - 1; i >= 0; i--)
        {
            FileSystemNode child = (FileSystemNode)children[i];
            command.Add(new DocumentItem.RemoveChildCommand(parent, child, command.Log()));
        }
        command.Execute();
    }

    /// <summary>
    /// インポートしたオブジェクトのファイル及びディレクトリを削除する
    /// </summary>
    /// <param name="children">インポートした子オブジェクト</param>
    private void DeleteImportedFiles(ArrayList children)
    {
        if (children == null)
        {
            return;
        }
        foreach (FileSystemNode child in children)
        {
            // DocumentBase is tested first, so a node that is both is deleted as a file. Other
            // DocumentItem nodes are removed as whole directories, nodes of neither type are
            // skipped, and each failed delete is ignored.
            if (child is DocumentBase)
            {
                try
                {
                    File.Delete(child.FullPath());
                }
                catch (Exception)
                {
                }
            }
            else if (child is DocumentItem)
            {
                try
                {
                    Directory.Delete(child.FullPath(), true);
                }
                catch (Exception)
                {
                }
            }
        }
    }

    #endregion
}
