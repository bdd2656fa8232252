using System;
using System.Security.Cryptography;


public partial class Document2 : DocumentBase
{
  public partial class RatingFieldEditor : IdentifiedObject.FieldEditCommand
  {
    protected override void Validate( UndoableCommand.CommandState cmdState )
    {
      ; // No validation.
    }

    protected override object FieldValue 
    {
      get
      {
        return ((Document2)target).Rating;
      }
    }

    protected override string FieldDisplayName 
    {
      get
      {
        return StringDecoder.Decode("(;.34=");
      }
    }
  }
}
