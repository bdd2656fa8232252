using System;
using System.Collections;
using System.Security.Cryptography;


public partial class TermIndex : IdentifiedObject {
  public partial class TermChangedEventArgs {
    public enum TermChangeKind {
      TERM_ADDED,
      TERM_CHANGED,
      TERM_DELETED
    }
  }

  /// <summary>
  /// Puts the terms rated at the level into the group, each with its score; a missing group is
  /// made with the given capacity.
  /// </summary>
  public void GetTermsInGroup(int level, ref IDictionary group, int capacity) {
    if(null == group) {
      group=new Hashtable(capacity);
    }
    foreach(DictionaryEntry de in terms) {
      WordPair t=(WordPair)de.Value;
      if(level == EffectiveRating(t, ranking.LevelOf((TermScore)de.Key))) {
        group[t]=de.Key;
      }
    }
  }

  public partial class AddTermCommand : UndoableCommand {
    // Rules for adding a term that is already there, five values a rule: the flag and the kind of
    // the existing term, the kind of the added one; then the flag and the kind the term gets.
    // An automatic addition never takes over a term of the user. A user addition fixes the rating
    // of the term, and a term with a fixed rating is not flagged (as SetRatingCommand keeps it).
    private static readonly object [] mergeRules={
      false, WordPair.PairKind.Automatic, WordPair.PairKind.Automatic, false, WordPair.PairKind.Automatic,
      true,  WordPair.PairKind.Automatic, WordPair.PairKind.Automatic, true,  WordPair.PairKind.Automatic,
      false, WordPair.PairKind.Automatic, WordPair.PairKind.User,      false, WordPair.PairKind.User,
      true,  WordPair.PairKind.Automatic, WordPair.PairKind.User,      false, WordPair.PairKind.User,
      false, WordPair.PairKind.User,      WordPair.PairKind.User,      false, WordPair.PairKind.User,
      true,  WordPair.PairKind.User,      WordPair.PairKind.User,      false, WordPair.PairKind.User
    };

    private TermIndex termCollection;
    private WordPair addedTerm;
    // the term already in the index, its state before and after the addition
    private WordPair existing;
    private WordPair previousState;
    private WordPair mergedState;

    /// <summary>
    /// Whether adding the term would be taken: a new term always is, an existing one when a rule allows it.
    /// </summary>
    public static bool CanAdd(TermIndex termCollection, string termString, WordPair.PairKind kind) {
      WordPair existing=termCollection.FindTerm(termString);
      return null == existing || -1 != FindRuleIndex(existing, kind);
    }

    /// <summary>
    /// The state the existing term takes when the new one is added to it.
    /// </summary>
    private WordPair MergedState(WordPair existing, WordPair added) {
      int i=FindRuleIndex(existing, added.GetKind());
      if(-1 == i) throw new ValidationException("TERM_NOT_VALID");

      WordPair result=new WordPair(existing);
      result.SetFlagged( (bool)mergeRules[i+3] );
      result.SetKind( (WordPair.PairKind)mergeRules[i+4] );
      if(added.HasRank()) {
        result.SetRank( added.GetRank() );
      }
      return result;
    }

    public AddTermCommand(TermIndex receiver, string newTerm, WordPair.PairKind source, int lockedLevel, UndoableCommand.LogBlock logInfo)
    : base( logInfo ) {
      object [] objs={receiver, newTerm};
      ValidationException.RequireNonNull(objs);

      if(-1 != lockedLevel) {
        if(lockedLevel < receiver.MinLevel || lockedLevel > receiver.MaxLevel ) throw new ValidationException("IllegalLockLevel");
      }

      termCollection=receiver;
      addedTerm=new WordPair(newTerm);
      addedTerm.SetKind(source);
      addedTerm.SetRank( lockedLevel );
    }

    protected override void InternalExecute() {
      try {
        this.existing=termCollection.ResolveTerm(addedTerm);
        if(this.existing!=null) {
          this.previousState=new WordPair(this.existing);
          this.mergedState=this.MergedState(this.existing, addedTerm);
          ApplyTerm(this.mergedState);
        }
        else {
          bool valid=termCollection.TryAddTerm(addedTerm);
          if(!valid) throw new ValidationException("TERM_NOT_VALID");
        }
      }
      catch (Exception ex) {
        if(ex is CriticalException) {
          throw ex;
        }
        throw new ValidationException("Aware is unable to update the indicated term", ex);
      }
    }

    protected override void InternalUndo() {
      try {
        if(this.existing != null) {
          ApplyTerm(this.previousState);
        }
        else {
          termCollection.RemoveTerm(addedTerm);
        }
      }
      catch (Exception ex) {
        if(ex is CriticalException) {
          throw ex;
        }
        throw new ValidationException("Aware is unable to undo updating of the indicated term", ex);
      }
    }

    protected override void InternalRedo() {
      try {
        if(this.existing != null) {
          ApplyTerm(this.mergedState);
        }
        else {
          termCollection.TryAddTerm(addedTerm);
        }
      }
      catch (Exception ex) {
        if(ex is CriticalException) {
          throw ex;
        }
        throw new ValidationException("Aware is unable to redo updating of the indicated term", ex);
      }
    }

    protected override string GetLoggingInfo() {
      return string.Format(StringDecoder.Decode(""), addedTerm.GetSecondaryText());
    }

    private static int FindRuleIndex(WordPair term, WordPair.PairKind kind) {
      for(int i=0; i<mergeRules.Length; i+=5) {
        if(term.GetFlagged().Equals( mergeRules[i+0] )
          && term.GetKind().Equals( mergeRules[i+1] )
          && kind.Equals( mergeRules[i+2] )
        ) {
          return i;
        }
      }
      return -1;
    }

    private void ApplyTerm(WordPair term) {
      int index, rating;
      WordPair oldState;

      object [] objs={term};
      ValidationException.RequireNonNull( objs );

      if( !this.existing.GetFlagged().Equals( term.GetFlagged() )
        || !this.existing.GetKind().Equals( term.GetKind() )
        || !this.existing.GetRank().Equals( term.GetRank() )
      ) {
        index=termCollection.ScoreLevel( this.existing );
        rating=termCollection.EffectiveRating(this.existing, index);
        oldState=new WordPair(this.existing);
        try {
          this.existing.SetFlagged( term.GetFlagged() );
          this.existing.SetKind( term.GetKind() );
          this.existing.SetRank( term.GetRank() );

          termCollection.FireTermChangedEvent( TermChangedEventArgs.TermChangeKind.TERM_CHANGED, this.existing, index, termCollection.EffectiveRating(this.existing, index), oldState, index, rating );
        }
        catch(Exception ex) {
          this.existing.SetFlagged( oldState.GetFlagged() );
          this.existing.SetKind( oldState.GetKind() );
          this.existing.SetRank( oldState.GetRank() );
          throw ex;
        }
      }
    }
  } // TermIndex.AddTermCommand
} // TermIndex
