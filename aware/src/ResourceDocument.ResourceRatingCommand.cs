/*
 * Creates a ResourceDocument's rating command with an empty composite for per-query rating
 * changes, and casts its target back to ResourceDocument.
 */
using System;

[Serializable]
public partial class ResourceDocument : Document2 {
  public partial class ResourceRatingCommand : Document2.RatingFieldEditor {
    public ResourceRatingCommand(ResourceDocument resDocRef, Document2.RatingLevel newRating, UndoableCommand.LogBlock logInfo) : base(resDocRef, newRating, logInfo) {
      queryRatings=new CompositeCommand( logInfo );
    }

    private ResourceDocument GetResourceDocument() {
      return (ResourceDocument)target;
    }
  }
}
