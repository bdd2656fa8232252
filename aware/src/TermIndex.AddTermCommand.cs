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
    private static readonly object [] abi={
      false, WordPair.PairKind.Automatic, WordPair.PairKind.Automatic, false, WordPair.PairKind.Automatic,
      true,  WordPair.PairKind.Automatic, WordPair.PairKind.Automatic, true,  WordPair.PairKind.Automatic,
      false, WordPair.PairKind.Automatic, WordPair.PairKind.User,      false, WordPair.PairKind.User,
      true,  WordPair.PairKind.Automatic, WordPair.PairKind.User,      false, WordPair.PairKind.User,
      false, WordPair.PairKind.User,      WordPair.PairKind.User,      false, WordPair.PairKind.User,
      true,  WordPair.PairKind.User,      WordPair.PairKind.User,      false, WordPair.PairKind.User
    };

    private TermIndex abj;
    private WordPair abk;
    // the term already in the index, its state before and after the addition
    private WordPair c;
    private WordPair d;
    private WordPair b;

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
    private WordPair a(WordPair c, WordPair abk) {
      int i=FindRuleIndex(c, abk.GetKind());
      if(-1 == i) throw new ValidationException("TERM_NOT_VALID");

      WordPair result=new WordPair(c);
      result.SetFlagged( (bool)abi[i+3] );
      result.j( (WordPair.PairKind)abi[i+4] );
      if(abk.HasRank()) {
        result.SetRank( abk.GetRank() );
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

      abj=receiver;
      abk=new WordPair(newTerm);
      abk.j(source);
      abk.SetRank( lockedLevel );
    }

    protected override void InternalExecute() {
      try {
        this.c=abj.ResolveTerm(abk);
        if(this.c!=null) {
          this.d=new WordPair(this.c);
          this.b=this.a(this.c, abk);
          ApplyTerm(this.b);
        }
        else {
          bool valid=abj.TryAddTerm(abk);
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
        if(this.c != null) {
          ApplyTerm(this.d);
        }
        else {
          abj.RemoveTerm(abk);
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
        if(this.c != null) {
          ApplyTerm(this.b);
        }
        else {
          abj.TryAddTerm(abk);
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
      return string.Format(StringDecoder.Decode(""), abk.GetSecondaryText());
    }

    private static int FindRuleIndex(WordPair term, WordPair.PairKind kind) {
      for(int i=0; i<abi.Length; i+=5) {
        if(term.GetFlagged().Equals( abi[i+0] )
          && term.GetKind().Equals( abi[i+1] )
          && kind.Equals( abi[i+2] )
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

      if( !this.c.GetFlagged().Equals( term.GetFlagged() )
        || !this.c.GetKind().Equals( term.GetKind() )
        || !this.c.GetRank().Equals( term.GetRank() )
      ) {
        index=abj.ScoreLevel( this.c );
        rating=abj.EffectiveRating(this.c, index);
        oldState=new WordPair(this.c);
        try {
          this.c.SetFlagged( term.GetFlagged() );
          this.c.j( term.GetKind() );
          this.c.SetRank( term.GetRank() );

          abj.FireTermChangedEvent( TermChangedEventArgs.TermChangeKind.TERM_CHANGED, this.c, index, abj.EffectiveRating(this.c, index), oldState, index, rating );
        }
        catch(Exception ex) {
          this.c.SetFlagged( oldState.GetFlagged() );
          this.c.j( oldState.GetKind() );
          this.c.SetRank( oldState.GetRank() );
          throw ex;
        }
      }
    }
  } // TermIndex.AddTermCommand
} // TermIndex
