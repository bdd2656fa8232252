/*
 * Holds a document's rating and the undoable command that edits it. RatingLevel maps each level
 * onto a DocumentRatingConsts value. ParseRating and FormatRating convert levels to and from their
 * enum names. RatingFieldEditor fits into IdentifiedObject.FieldEditCommand by reading the Rating
 * property and writing the private rating field.
 */
using System;
using com.renbeNor.aware.domainFacade;
using System.Security.Cryptography;


public partial class Document2 : DocumentBase
{
  /// <summary>
  /// How the user rated a document; the values are those of DocumentRatingConsts.
  /// </summary>
  public enum RatingLevel
  {
    Invalid = DocumentRatingConsts.INVALID_RATING,
    Unrated = DocumentRatingConsts.UNRATED_RATING,
    Positive = DocumentRatingConsts.POSITIVE_RATING,
    Negative = DocumentRatingConsts.NEGATIVE_RATING,
    Ignored = DocumentRatingConsts.IGNORED_RATING
  }

  private RatingLevel rating;

  public partial class DocumentEventArgs
  {
    private EventKind kind;

    public DocumentEventArgs( EventKind kind )
    {
      this.kind=kind;
    }
  }

  private static RatingLevel ParseRating( string text )
  {
    // Enum.Parse is case sensitive here and throws ArgumentException for a name that is not a
    // member. A numeric string parses to that number even when it is undefined.
    return (RatingLevel)Enum.Parse( typeof(RatingLevel), text );
  }

  private static string FormatRating( RatingLevel level )
  {
    // Gives the member name, or the number as text for a value outside the enum.
    return level.ToString();
  }

  /// <summary>
  /// The path of the local copy, or null when there is none.
  /// </summary>
  public string getRecallFilePath()
  {
    return FullPath();
  }

  public partial class RatingFieldEditor : IdentifiedObject.FieldEditCommand
  {
    public RatingFieldEditor( Document2 doc, Document2.RatingLevel newRating, UndoableCommand.LogBlock logInfo )
    : base( doc, newRating, logInfo )
    {
    }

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
      set
      {
        ((Document2)target).rating=(RatingLevel)value;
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
