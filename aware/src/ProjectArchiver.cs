/*
 * Exports user data into a single zip file through one shared instance. Export, ExportSection and
 * ExportPage each check their arguments and choose four things: a target kind, a decoded directory
 * name used only in messages, a source directory, and the objects to serialize. They then call
 * ExportCore, which holds an exclusive flag from Initialize to Release; while that flag is set,
 * AddFile collects file paths. ExportCore writes a header archive and an archive of the collected
 * files to fixed temporary paths. It then adds the source directory to the output archive and
 * copies both temporary archives into it.
 */
using com.renbeNor.aware.collections;
using com.renbeNor.aware.domain;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using ICSharpCode.SharpZipLib.Zip;


public partial class ProjectArchiver
{
    #region 静的メンバ

    /// <summary>
    /// シングルトンインスタンス
    /// </summary>
    private static ProjectArchiver instance = null;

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

    #region プロパティ

    /// <summary>
    /// インスタンス
    /// </summary>
    public static ProjectArchiver Instance
    {
        // The instance is created on first access and then returned unchanged. Every caller
        // therefore shares the same exporting flag, tracked list and temporary files, and creating
        // it also runs InitializeStatics through the constructor.
        get
        {
            if (instance == null)
            {
                //インスタンスが作成されていない場合は作成
                instance = new ProjectArchiver();
            }
            return instance;
        }
    }

    /// <summary>
    /// エクスポート中か
    /// </summary>
    public bool IsExporting
    {
        // True only between Initialize and Release inside ExportCore, which is also the only span
        // in which AddFile records anything.
        get { return this.exporting; }
    }

    #endregion

    #region メンバ

    /// <summary>
    /// エクスポート中か
    /// </summary>
    private bool exporting = false;

    /// <summary>
    /// エクスポート対象として登録されたファイル
    /// </summary>
    private CaseInsensitiveHashlist trackedFiles = null;

    /// <summary>
    /// ファイル圧縮解凍用クラス
    /// </summary>
    private ZipArchiveManager zipper = null;

    /// <summary>
    /// 一時ファイル用オブジェクト
    /// </summary>
    private System.IO.FileStream tempFile = null;

    #endregion

    #region コンストラクタ

    /// <summary>
    /// デフォルトコンストラクタ
    /// </summary>
    private ProjectArchiver()
    {
        // The shared temporary file names are filled only once; any later instance reuses the
        // names set by the first one.
        if (!staticConstructorCalled)
        {
            //staticコンストラクタを呼び出す
            this.InitializeStatics();
        }
    }

    #endregion



    #region メソッド

    /// <summary>
    /// プロジェクトデータ、ボタンデータをファイルにエクスポートする
    /// </summary>
    /// <param name="state">画面精度・キーボードのオブジェクト</param>
    /// <param name="filePath">出力ファイルのパスとファイル名</param>
    public void Export(ConnectionState state, string filePath)
    {
        //引数のnullチェック
        object[] paramObjects = new object[2];
        paramObjects[0] = state;
        paramObjects[1] = filePath;
        // Both arguments are checked in one array before anything else, so a null state or path
        // fails before the exclusive flag is taken or any file is touched.
        ValidationException.RequireNonNull(paramObjects);

        // Settings and profile are assured before ExportCore starts, so a failure here is not
        // caught by ExportCore's cleanup and leaves no partial output file.
        state.GetConnectionSettings().Assure();
        ((DocumentItem)state.GetProfile()).Assure();

        //出力対象の情報を設定
        ExportTarget target = ExportTarget.Full;//エクスポート対象の種類
        // The decoded directory name only appears in error messages built by ExportCore; it does
        // not choose what gets archived.
        string dirName = StringDecoder.Decode("-5(1)*;9?");//ディレクトリ名
        string outputPath = filePath;//出力ファイルのパス
        // A full export archives the whole user directory, while section and page exports use the
        // node's own path.
        string targetDir = AwareEnvironment.UserDir;//エクスポート対象のディレクトリのパス
        paramObjects = new object[2];
        paramObjects[0] = state.GetConnectionSettings();
        // The same array is refilled with the objects to serialize: two here, settings then
        // profile, and one in the section and page exports. ExportCore writes them together as one
        // entry.
        paramObjects[1] = state.GetProfile();

        //エクスポートメソッドを呼び出す       
        this.ExportCore(target, dirName, outputPath, targetDir, paramObjects);
    }

    /// <summary>
    /// プロジェクトデータ、ボタンデータをファイルにエクスポートする
    /// </summary>
    /// <param name="search">画面精度オブジェクト</param>
    /// <param name="filePath">出力ファイルのパスとファイル名</param>
    public void ExportSection(SearchQuery search, string filePath)
    {
        //引数のnullチェック
        object[] paramObjects = new object[2];
        paramObjects[0] = search;
        paramObjects[1] = filePath;
        // Same argument check as Export, done before the node is cast and assured.
        ValidationException.RequireNonNull(paramObjects);

        ((DocumentItem)search).Assure();

        //出力対象の情報を設定
        ExportTarget target = ExportTarget.Section;//エクスポート対象の種類
        string dirName = StringDecoder.Decode(")?;(92");//ディレクトリ名
        string outputPath = filePath;//出力ファイルのパス
        // Only the query's own directory is archived, but AddDirectory still receives the user
        // directory as its second argument, as in the full export.
        string targetDir = ((FileSystemNode)search).FullPath();//エクスポート対象のディレクトリのパス
        paramObjects = new object[1];
        paramObjects[0] = search;

        //エクスポートメソッドを呼び出す       
        this.ExportCore(target, dirName, outputPath, targetDir, paramObjects);
    }

    /// <summary>
    /// プロジェクトデータ、ボタンデータをファイルにエクスポートする
    /// </summary>
    /// <param name="folder">キーボードオブジェクト</param>
    /// <param name="filePath">出力ファイルのパスとファイル名</param>
    public void ExportPage(ResourceFolder folder, string filePath)
    {
        //引数のnullチェック
        object[] paramObjects = new object[2];
        paramObjects[0] = folder;
        paramObjects[1] = filePath;
        ValidationException.RequireNonNull(paramObjects);

        ((DocumentItem)folder).Assure();

        //出力対象の情報を設定
        ExportTarget target = ExportTarget.Page;//エクスポート対象の種類
        string dirName = StringDecoder.Decode("<56>?(");//ディレクトリ名
        string outputPath = filePath;//出力ファイルのパス
        // As in ExportSection, the page's own directory is the source and the page alone is the
        // object to serialize.
        string targetDir = ((FileSystemNode)folder).FullPath();//エクスポート対象のディレクトリのパス
        paramObjects = new object[1];
        paramObjects[0] = folder;

        //エクスポートメソッドを呼び出す       
        this.ExportCore(target, dirName, outputPath, targetDir, paramObjects);
    }

    /// <summary>
    /// エクスポート中の場合、出力するファイルを登録する
    /// </summary>
    /// <param name="path">ファイルのパス</param>
    public void AddFile(string path)
    {
        // Registration is ignored outside an export and for null paths, and a path the list's
        // Contains already reports is not added twice. Initialize replaces the list with a new
        // one, so nothing carries over between exports.
        if (this.exporting && path != null && !this.trackedFiles.Contains(path))
        {
            this.trackedFiles.Add(path);
        }
    }

    #endregion

    #region プライベートメソッド

    /// <summary>
    /// staticコンストラクタ
    /// ※staticコンストラクタが初期化されていないクラス以外からは呼ばないこと
    /// </summary>
    private void InitializeStatics()
    {
        // Each temporary name comes from GetUniqueTempFilePath with its own decoded base name,
        // giving three separate files that every later export on this instance overwrites.
        ProjectArchiver.PROJECT_FILE_NAME = AwareEnvironment.GetUniqueTempFilePath(StringDecoder.Decode(">;.;\u001834\u001F"), true);
        ProjectArchiver.BUTTON_FILE_NAME = AwareEnvironment.GetUniqueTempFilePath(StringDecoder.Decode("?\".(\u001834\u001F"), true);
        ProjectArchiver.TEMP_FILE_NAME = AwareEnvironment.GetUniqueTempFilePath(StringDecoder.Decode(".?7*\r5(1\u001F"), true);

        // The flag is set last, so if building a name throws, the constructor fails, no instance
        // is stored, and the next Instance access tries again.
        staticConstructorCalled = true;
    }

    /// <summary>
    /// プロジェクトデータ、ボタンデータをファイルにエクスポートする
    /// </summary>
    /// <param name="target">エクスポート対象の種類</param>
    /// <param name="dirName">出力対象のディレクトリ名</param>
    /// <param name="filePath">出力ファイルのパス</param>
    /// <param name="targetDir">出力対象のパス</param>
    /// <param name="paramObjects">配列に格納された引数</param>
    private void ExportCore(
        ExportTarget target,
        string dirName,
        string filePath,
        string targetDir,
        params object[] paramObjects)
    {
        bool outputStarted = false;//出力ファイルの作成を開始した場合はtrue
        // These flags record how far the run got. The catch deletes the output only once this call
        // created it, and the finally releases shared state only if this call took the exclusive
        // flag.
        bool exportStarted = false;//排他処理を開始したか

        try
        {
            //開始時刻を取得
            DateTime startTime = DateTime.Now;

            //排他処理開始
            this.Initialize();
            // Set only after Initialize returns; when Initialize refuses because an export is
            // already running, this stays false and the running export's state is left as it is.
            exportStarted = true;

            //シリアライズを行うオブジェクトを生成
            BinaryFormatter formatter = new BinaryFormatter();

            //zip圧縮ファイル生成
            using (ZipOutputStream zout = this.zipper.CreateUncompressedArchive(ProjectArchiver.PROJECT_FILE_NAME))
            {
                //ヘッダ情報を出力する
                this.zipper.SerializeToEntry(zout, StringDecoder.Decode(";-;(?z,?()354"), this.tempFile, formatter,
                    new object[] { Assembly.GetExecutingAssembly().GetName().Version });
                // The header archive receives entries in a fixed order: the executing assembly's
                // version, the target kind as FormatTarget renders it, the exported objects, and
                // finally the file and directory name lists.
                this.zipper.SerializeToEntry(zout, StringDecoder.Decode("5eb63bbbe01eeed093cb22bb8f5acdc3"), this.tempFile, formatter,
                    new object[] { this.FormatTarget(target) });
                // Tracked files are written only after this entry, so every path registered
                // through AddFile up to this point goes into the button archive.
                this.zipper.SerializeToEntry(zout, StringDecoder.Decode("580?9.)"), this.tempFile, formatter, paramObjects);

                //登録されたファイルをzip圧縮する
                this.WriteTrackedFiles(ProjectArchiver.BUTTON_FILE_NAME);
                using (ZipOutputStream dOut = this.zipper.CreateArchive(filePath))
                {
                    // Set right after the output archive is created, so a failure earlier never
                    // deletes a file that was already at filePath before the export.
                    outputStarted = true;
                    string[] fileNames = null;
                    string[] dirNames = null;
                    // AddDirectory writes the target directory into the output archive and returns
                    // the names it added through the two out arrays.
                    this.zipper.AddDirectory(targetDir, AwareEnvironment.UserDir, dOut, out fileNames, out dirNames);
                    // The name lists go into the header archive, not the output. That archive and
                    // the temporary stream are then closed explicitly while the output is still
                    // open, because WriteArchiveEntries copies the header archive from disk into
                    // the output.
                    this.zipper.SerializeToEntry(zout, StringDecoder.Decode(""), this.tempFile, formatter,
                        new object[] { fileNames, dirNames });

                    //zipファイルを閉じる
                    zout.Close();

                    //一時ファイル用ファイルを閉じる
                    this.tempFile.Close();

                    //生成したzip圧縮ファイルを出力ファイルへ追加
                    this.WriteArchiveEntries(dOut, ProjectArchiver.PROJECT_FILE_NAME, ProjectArchiver.BUTTON_FILE_NAME);
                }
            }

            //終了時刻をログに出力
            TraceLogger.GetInstance().LogMessage(StringDecoder.Decode("0b3920dbba949c17e8ab29da2cf8df15") + (DateTime.Now - startTime));

        }
        catch (Exception e)
        {
            //作成途中の出力ファイルを消去する
            if (outputStarted)
            {
                // A failure to delete the partial output is swallowed so that the original
                // exception is the one reported.
                try { File.Delete(filePath); }
                catch (Exception) { }
            }

            // Validation errors, including a refused second export and missing temporary archives,
            // pass through unchanged. Any other exception is wrapped in a CategorizedException
            // with the original as its inner exception.
            if (e is ValidationException)
            {
                //呼出し元からの例外
                throw e;
            }

            //エラーメッセージを生成
            string msg = this.BuildErrorMessage(e, filePath, dirName);
            if (msg == null)
            {
                // Fallback text when BuildErrorMessage matched none of its cases, built from the
                // directory name and the output path.
                msg = StringDecoder.Decode("") + dirName + StringDecoder.Decode("z34.5z") + filePath;
            }

            //一般／入力例外
            throw new CategorizedException(msg, e);
        }
        finally
        {
            //排他の終了処理（実行中の別のエクスポートは解放しない）
            if (exportStarted)
            {
                // Release also closes the temporary stream when a failure left it open.
                this.Release();
            }
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private void Initialize()
    {
        if (this.exporting)
        {
            // A second export while one is running is refused with a ValidationException, which
            // ExportCore rethrows unchanged to its caller.
            throw new ValidationException(StringDecoder.Decode("d0cbe0994db7940d867add1bdcd0d333"));
        }

        //前回の状態を解放する
        this.Release();

        // State left by a previous run is cleared first, then a new zipper, a freshly created
        // temporary file and an empty tracked list are set up. Exporting is set last, so it
        // becomes true only when all three exist.
        this.zipper = new ZipArchiveManager();
        this.tempFile = File.Create(ProjectArchiver.TEMP_FILE_NAME);
        this.trackedFiles = new CaseInsensitiveHashlist();
        this.exporting = true;
    }

    /// <summary>
    /// 状態を初期化し、一時ファイルを閉じる
    /// </summary>
    private void Release()
    {
        try
        {
            // The flag and references are cleared before the stream is closed. Because the stream
            // is closed in the finally and the field is then set to null, a repeated Release, such
            // as the one at the start of Initialize, skips the close.
            this.exporting = false;
            this.trackedFiles = null;
            this.zipper = null;
        }
        finally
        {
            if (this.tempFile != null)
            {
                this.tempFile.Close();
                this.tempFile = null;
            }
        }
    }

    /// <summary>
    /// 登録されたファイルをzip圧縮する
    /// </summary>
    /// <param name="zipPath">出力するzipファイルのパス</param>
    private void WriteTrackedFiles(string zipPath)
    {
        //引数のnullチェック
        object[] paramObjects = new object[1];
        paramObjects[0] = zipPath;
        ValidationException.RequireNonNull(paramObjects);

        //ファイル名配列
        string[] nameArray = new string[this.trackedFiles.Count];
        // File names are collected from Keys in enumeration order and reduced to the bare name.
        // The second loop walks Keys again in that order, so nameArray[i] stays paired with the
        // i-th path as long as the list is not changed between the loops.
        int nameArrayIndex = 0;
        foreach (string path in this.trackedFiles.Keys)
        {
            nameArray[nameArrayIndex++] = Path.GetFileName(path);
        }

        try
        {
            // The button archive starts with the serialized name array, followed by each file
            // under its bare name. ExtractButtonFiles in the importer checks entries in exactly
            // this order.
            using (ZipOutputStream zout = this.zipper.CreateArchive(zipPath))
            {
                //ファイル名一覧を出力
                this.zipper.SerializeToEntry(zout, StringDecoder.Decode("7cf3bea036fb0327448c8c59b69135ef"), this.tempFile, new BinaryFormatter(),
                    new object[] { nameArray });

                //全てのファイルをzip形式で出力
                nameArrayIndex = 0;
                foreach (string path in this.trackedFiles.Keys)
                {
                    this.zipper.AddFile(path, nameArray[nameArrayIndex++], zout);
                }
            }
        }
        catch (Exception e)
        {
            if (e is ValidationException)
            {
                // Validation errors pass unchanged. Other failures become a CategorizedException
                // naming zipPath, which ExportCore wraps again because it is not a
                // ValidationException.
                throw e;
            }

            //一般／入力例外
            throw new CategorizedException(StringDecoder.Decode("1d879a16a5f14c571708d89fdd9dae25") + zipPath, e);
        }
    }

    /// <summary>
    /// zip圧縮したファイルを出力ファイルへ追加する
    /// </summary>
    /// <param name="dOut">zip形式出力用ストリーム</param>
    /// <param name="projectPath">zip圧縮したプロジェクトデータのパス</param>
    /// <param name="buttonPath">追加するボタンファイルのパス</param>
    private void WriteArchiveEntries(ZipOutputStream dOut, string projectPath, string buttonPath)
    {
        ZipEntry entry;
        object[] param = new object[3];
        param[0] = dOut;
        param[1] = projectPath;
        param[2] = buttonPath;
        // All three arguments are checked together before any file access.
        ValidationException.RequireNonNull(param);

        //エクスポートの対象存在を確認する
        if (!File.Exists(projectPath) || !File.Exists(buttonPath))
        {
            // Both temporary archives must exist by now; a missing one raises a
            // ValidationException, which ExportCore passes to its caller unchanged.
            throw new ValidationException(
                "ファイルのエクスポトを試行しましたが完了できませんでした。" +
                projectPath +
                StringDecoder.Decode("z5(z") +
                buttonPath +
                StringDecoder.Decode("z.5z*;91"));
        }

        // The output stream has to be writable before any entry is added.
        if (!dOut.CanWrite)
        {
            throw new ValidationException(
                "IfKeyEditerは4032タグを7548できん。");
        }

        //エントリを出力する
        entry = new ZipEntry(StringDecoder.Decode(";-;(?\u0005)#).?7u"));
        // An empty entry with a fixed name is written first; the importer's ExtractHeaderFiles
        // refuses an archive that lacks this entry or either of the two data entries added below.
        dOut.PutNextEntry(entry);
        dOut.CloseEntry();

        //エクスポート対象ファイルを追加
        this.zipper.AddFile(
            projectPath,
            StringDecoder.Decode(";-;(?\u0005)#).?7u>;.;t834"),
            dOut);
        // The header and button archives are stored under names sharing the empty entry's prefix,
        // and ExtractHeaderFiles matches these names exactly.
        this.zipper.AddFile(
            buttonPath,
            StringDecoder.Decode(";-;(?\u0005)#).?7u?\".(t834"),
            dOut);
    }

    /// <summary>
    /// エクセプションからエラーメッセージを生成する
    /// </summary>
    /// <param name="e">エクセプション</param>
    /// <param name="filePath">エクスポトのパス</param>
    /// <param name="dirName">エクスポトするコンポーネント</param>
    /// <returns>エラーメッセージ</returns>
    private string BuildErrorMessage(Exception e, string filePath, string dirName)
    {
        string msg = null;

        // Two branches: when the exception text contains the output path, the message is chosen by
        // exception type. Otherwise only two special cases are recognised, and null is returned
        // for everything else so ExportCore uses its fallback text.
        if (e.Message.IndexOf(filePath) >= 0)
        {
            if (e is UnauthorizedAccessException || e is System.Security.SecurityException)
            {
                msg = StringDecoder.Decode("c31115f31ec4b972f33c0da5067838ef") + filePath + StringDecoder.Decode("9d9265d144f559841ec38e1309852c95");
            }
            else if (e is PathTooLongException)
            {
                msg = StringDecoder.Decode("1f7e4b2f99d0dc93d430c53ba4d611e5") + filePath + StringDecoder.Decode("9d9265d144f559841ec38e1309852c95");
            }
            else if (e is System.IO.DirectoryNotFoundException)
            {
                msg = StringDecoder.Decode("9d10cbbe90702487f6da6e849a30e9c6") + filePath + StringDecoder.Decode("25f6fe72ac3158b7430673cc3eb44263");
            }
            else if (e.GetType().Equals(typeof(IOException)))
            {
                // Only the exact IOException type reaches this case; subclasses such as
                // FileNotFoundException or EndOfStreamException get null here.
                msg = StringDecoder.Decode("d88ab075b124c4603b5e69e4996abb4f") + filePath + StringDecoder.Decode("efab662060b7027da0401ccb24071f45");
            }
        }
        else
        {
            // The path length counts only in this branch. With a 250-character filePath and a
            // PathTooLongException whose text lacks the path, 250 >= 248 selects this message; a
            // 200-character path gives null instead.
            if (e is PathTooLongException && filePath.Length >= 248)
            {
                msg = StringDecoder.Decode("c90a6c06f337f2fe0c17af6c5a8b24f2") + filePath + StringDecoder.Decode("9d9265d144f559841ec38e1309852c95");
            }
            else if (e.GetType().Equals(typeof(IOException)) && e.Message.IndexOf(StringDecoder.Decode("b15f0cb064ec745fc71f925e77fac4a4")) >= 0)
            {
                // A plain IOException qualifies only when its text contains the decoded fragment;
                // the message then names the directory, not the path.
                msg = StringDecoder.Decode("3a1fe35b7a752d7d55e7fe56dc58cedb") + dirName + StringDecoder.Decode("t");
            }
        }
        return msg;
    }

    #endregion
}
