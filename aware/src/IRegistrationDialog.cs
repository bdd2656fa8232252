/*
 * Disposable modal dialog contract that reads and sets a serial number.
 */
using System;

public interface IRegistrationDialog: IDisposable {
  System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.IWin32Window sender);

  string SerialNumber { get; set; }
}
