using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;

/**
 * provides static instances of System.Windows.Forms.OpenFileDialog
 * and System.Windows.Forms.SaveFileDialog
 * initial directory will always be the directory where the user
 * last selected a file.
 */
public class FileDialogs {

	private static string lastDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
    private static OpenFileDialog openFileDialog1;
    private static SaveFileDialog saveFileDialog1;

    /**
     * Our custom SaveFileDialog to give additional exception support.
     */
    public static String PromptSaveFileName(SaveFileDialog dialog) {
        string path = null;

        if (dialog.ShowDialog() == DialogResult.OK){
            try {
                path = dialog.FileName;
            }
            catch (Exception e) {
                String msg = null;
                if (e is PathTooLongException) {
                    msg = StringDecoder.Decode("");
                }
                else {
                    msg = StringDecoder.Decode("");
                }
                throw new CategorizedException(msg, e);
            }
        }
        return path;
    }
	
    /**
     * Asks for a file to open; null when the user cancels.
     */
    public static String PromptOpenFileName(OpenFileDialog dialog) {
        string path = null;

        if (dialog.ShowDialog() == DialogResult.OK) {
            path = dialog.FileName;
        }
        return path;
    }

	private static void onlyRemeberPath(Object sender, CancelEventArgs e){
		if(!e.Cancel){
			lastDir = Directory.GetCurrentDirectory();
		}
	}
	
	/**
	 * An instance of the OpenFileDialog with initial directory
	 * ending in the dir where the last file was opened.
	 */
	public static OpenFileDialog OpenFileDialog{
		get {
            if (openFileDialog1 == null) {
                openFileDialog1 = new OpenFileDialog();
                openFileDialog1.FileOk += new CancelEventHandler(onlyRemeberPath);
            }
            openFileDialog1.Reset();
			openFileDialog1.InitialDirectory = lastDir;
			return openFileDialog1;
		}
	}
	
	/**
	 * An instance of the SaveFileDialog with initial directory
	 * ending in the dir where the last file was opened or saved.
	 */
	public static SaveFileDialog SaveFileDialog{
		get {
            if (saveFileDialog1 == null) {
                saveFileDialog1 = new SaveFileDialog();
                saveFileDialog1.FileOk += new CancelEventHandler(onlyRemeberPath);
            }
			saveFileDialog1.Reset();
			saveFileDialog1.InitialDirectory = lastDir;
			return saveFileDialog1;
		}
	}
}
