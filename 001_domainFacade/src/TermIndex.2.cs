using System;
using System.Security.Cryptography;


public partial class TermIndex : IdentifiedObject {
  public partial class AddTermCommand : UndoableCommand {
    public AddTermCommand(TermIndex receiver, string newTerm, WordPair.PairKind source, int lockedLevel, UndoableCommand.LogBlock logInfo)
    : base( logInfo ) {
      object [] objs={receiver, newTerm};
      ValidationException.RequireNonNull(objs);

      if(-1 != lockedLevel) {
        if(lockedLevel < receiver.MinLevel() || lockedLevel > receiver.MaxLevel() ) throw new ValidationException("IllegalLockLevel");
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

          abj.FireTermChangedEvent( 3, this.c, index, abj.EffectiveRating(this.c, index), oldState, index, rating );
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
