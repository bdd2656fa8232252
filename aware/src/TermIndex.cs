/*
 * Keeps a set of WordPair terms ordered by their TermScore and maps each score to a level through
 * an IndexRange built from the unflagged terms. Lookups by text go through a hashtable of
 * TermEntry records that must be kept in step with the sorted list, so every add and remove
 * touches both collections. Queries report levels and ratings; a rating is the term's own rank
 * when it has one and otherwise its level. The nested undoable commands change terms, flags, ranks
 * and scores, and each change raises a TermChanged event with the new and old values. On
 * deserialization the hashtable is not stored, so OnDeserialization must rebuild it before any
 * lookup runs.
 */
using com.renbeNor.aware.domain;
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

[Serializable()]
public partial class  TermIndex: IdentifiedObject {
	/// <summary>
	/// Sorted by TermScore through TermScoreComparer, which never reports two distinct score
	/// objects as equal, so terms with the same score can coexist.
	/// </summary>
	private SortedList terms;
	/// <summary>
	/// Maps each term to its TermEntry so its score key is found without a linear search of the
	/// sorted list; it is rebuilt, not serialized.
	/// </summary>
	private Hashtable entriesByTerm;
	/// <summary>
	/// Maps a score to a level; it is rebuilt only where the code assigns a new IndexRange, not
	/// when a term is added, removed or reflagged.
	/// </summary>
	private IndexRange ranking;
	private TermIndex2 documents;
	private EventHandler changingHandler;
	private EventHandler refreshedHandler;
	/// <summary>
	/// Raised through FireTermChangedEvent by the index's own edits and by the nested commands.
	/// </summary>
	private TermChangedHandler termChanged;

	/// <summary>
	/// Lower ends for InterpolateRating, indexed by level; its length must equal LevelCount.
	/// </summary>
	private static readonly int[] levelOffsets = new int[]{-6, -1, 0, 1, 6};
	/// <summary>
	/// Upper ends for InterpolateRating, indexed by level; its length must equal LevelCount.
	/// </summary>
	private static readonly int[] ratingOffsets = new int[]{-20, -4, 0, 4, 20};

	public TermIndex(TermIndex2 docCollection) 
		: base(){

		// A null collection throws here, before any field is set.
		ValidationException.RequireNonNull(new object[]{docCollection});

		this.SetLabel(StringDecoder.Decode("\u000E?(7)"));

		// The comparer must be shared with every other list of scores so ties are ordered the same
		// way.
		terms = new SortedList(new TermScore.TermScoreComparer());
		entriesByTerm = new Hashtable();
		documents = docCollection;
		// The terms list is still empty at this point, so the ranking is built from an empty list.
		ranking = new IndexRange(this.DisabledTerms());
	}

	/// <summary>
	/// since we don't support ISerializationSurrogate interface, you can only add serializable object as the deserialization constructor
	/// 
	/// Note: unlike the default constructor, custructor with serialization info won't initialize anything(same as FxCop suggests), this is how .net deserializatoin process work.
	/// </summary>
	/// <param name="info"></param>
	/// <param name="context"></param>
	protected TermIndex( SerializationInfo info, StreamingContext context )
		:base(info, context){
		this.terms =  (SortedList)info.GetValue(StringDecoder.Decode("\u000E?(7\u0019566?9.354\u0005)95(?)\u000E5\u000E?(7)"), typeof(SortedList));
		this.ranking = (IndexRange)info.GetValue(StringDecoder.Decode("\u000E?(7\u0019566?9.354\u0005>3).(38/.354"), typeof(IndexRange));
		// Data written at or after END_BATCH_FILE_VERSION carries the document collection itself;
		// older data carries only an id.
		Version myver = AwareEnvironment.LoadedVersion;
		if (myver >= new Version(Constants.END_BATCH_FILE_VERSION)){
			this.documents = (TermIndex2)info.GetValue(StringDecoder.Decode("\u000E?(7\u0019566?9.354\u0005>59\u0019566?9.354"),typeof(TermIndex2));
		}
		else{
			object id = info.GetValue(StringDecoder.Decode("\u000E?(7\u0019566?9.354\u0005>59\t3=)"),typeof(object));
			// Only the id is parked in the store here; OnDeserialization reads the collection back
			// from the store once the graph is complete.
			KeyedValueStore.Instance.Add(this, KeyedValueStore.DocumentFolderIdToken, id);
		}
	}
	/// <summary>
	///  Note: default constructor never get called while serializing an object to output file
	/// </summary>
	protected TermIndex()
		: base(){
	}

	/// <summary>
	/// reconstruct dictionary use some other data structure, which is not serializable
	/// </summary>
	/// <param name="sender"></param>
	public override void OnDeserialization(object sender){
		base.OnDeserialization(sender);
		// Rebuilt from the deserialized sorted list; until this runs every lookup by term fails.
		entriesByTerm = new Hashtable();
		foreach (DictionaryEntry de in terms){
			TermScore sk = (TermScore)de.Key;
			WordPair t = (WordPair)de.Value;
			entriesByTerm.Add(t, new TermEntry(t, sk));
		}
		Version dataVersion = AwareEnvironment.LoadedVersion;
		// Same version rule as the deserialization constructor, so older data gets its collection
		// from the store.
		if (dataVersion < new Version(Constants.END_BATCH_FILE_VERSION)){
			this.documents = (TermIndex2)KeyedValueStore.Instance.Get(this, KeyedValueStore.DocumentFolderToken);
		}
	}

	/// <summary>
	/// Exposed as public for serializer
	/// </summary>
	/// <param name="info"></param>
	/// <param name="context"></param>
	public override void GetObjectData( SerializationInfo info, StreamingContext context ){
		base.GetObjectData(info, context);
		info.AddValue(StringDecoder.Decode("\u000E?(7\u0019566?9.354\u0005)95(?)\u000E5\u000E?(7)"), terms);
		info.AddValue(StringDecoder.Decode("\u000E?(7\u0019566?9.354\u0005>3).(38/.354"), ranking);
		// The collection is always written, so data saved again takes the newer version's path
		// when read.
		info.AddValue(StringDecoder.Decode("\u000E?(7\u0019566?9.354\u0005>59\u0019566?9.354"), documents);
	}

	public int RankAt(int position){
//			Precondition: termmanager has at least one rating
//			Precondition: position must in system level range
		try{
			// GetKey throws ArgumentOutOfRangeException for a position outside 0..TermCount-1,
			// which is turned into a ValidationException.
			return this.ranking.LevelOf((TermScore)this.terms.GetKey(position));
		}
		catch (ArgumentOutOfRangeException ex){
			throw new ValidationException(StringDecoder.Decode("㜢袨퉢䧤聤関㜨袼퉨䧪聪閘㜮袤퉮䧰耰阘㜲袶퉲䧴聴閶㜺袼퉼䧾聾間㜀袲퉀䧂耂阶㜆袴"), ex);
		}
	}

	public WordPair TermAt(int position){
//			Precondition: termmanager has at least one rating
		try{
			// Positions follow the score order of the sorted list, so position 0 holds the lowest
			// score.
			return (WordPair)this.terms.GetByIndex(position);
		}
		catch (ArgumentOutOfRangeException ex){
			throw new ValidationException(StringDecoder.Decode("㜈裴흈踶﷈㟺赼姾ᇸ곺౼牾ᄀ뗂Ᵹ㜌裨흌踨﷌㟮赨姬ᇮ곮@牬ᄂ뗆ᴭ㟻赽姿᛻㜿肾䃻茷ﹻ㡼赺姼ᄼ냸ⅺ㜀裼"), ex);
		}
	}

	public int RatingAt(int position){
//			Precondition: termmanager has at least one rating
		try{
			// The term's own rank wins when it has one; otherwise the level of its score under the
			// current ranking is returned.
			return this.EffectiveRating(this.TermAt(position), this.RankAt(position));
		}
		catch (ArgumentOutOfRangeException ex){
			throw new ValidationException(StringDecoder.Decode(""), ex);
		}
	}

	/// <summary>
	/// Returns every level from MinLevel to MaxLevel except CenterLevel; with levels 0 to 4 and
	/// center 2 the result is 0, 1, 3, 4.
	/// </summary>
	public System.Collections.ArrayList NonNeutralLevels(){
//			Precondition: termmanager has at least one rating
		System.Collections.ArrayList retList = new System.Collections.ArrayList();
		for (int i=this.MinLevel; i <= this.MaxLevel ; i++){
			if (i != this.CenterLevel){
				retList.Add(i);
			}
		}
		return retList;
	}

	/// <summary>
	/// Returns the levels of the same range that NonNeutralLevels leaves out, which is only
	/// CenterLevel when it lies in the range.
	/// </summary>
	public System.Collections.ArrayList NeutralLevels(){
//			Precondition: termmanager has at least one rating
		System.Collections.ArrayList retEqualList = new System.Collections.ArrayList();
		System.Collections.ArrayList diffRatingList = this.NonNeutralLevels();
		for (int i=this.MinLevel; i<=this.MaxLevel; i++){
			if (!diffRatingList.Contains(i))
				retEqualList.Add(i);
		}
		return retEqualList;
	}

	/// <summary>
	/// Each phrase must match exactly one term; the map is keyed by the matched term's hash code,
	/// so it comes back ordered by hash code.
	/// </summary>
	public System.Collections.SortedList BuildTermMap(System.Collections.ArrayList phraseList){
		ValidationException.RequireNonNull(new object[]{phraseList});
		ValidationException.RequireElementsOfType(phraseList, typeof(string));
		System.Collections.SortedList retMap = new System.Collections.SortedList();
		// An empty phrase list returns an empty map without building a matcher.
		if (phraseList.Count > 0){
			QueryMatcher termsSorter = new QueryMatcher(this.Terms, 1);
			int phraseCount = phraseList.Count;
			IEnumerator enumerator = null;
			string phrase = null;
			System.Collections.ArrayList sortedTerms = null;

			try{
				for(enumerator = phraseList.GetEnumerator(); enumerator.MoveNext();){
					phrase = (string)enumerator.Current;
					sortedTerms = termsSorter.Match(phrase);
					if (sortedTerms.Count != 1){
						// A phrase matching no term or more than one term stops the whole call.
						throw new ValidationException(StringDecoder.Decode("㜈装赊톴植찀킡ธ剤播ᴰ袤㟦赼방ᐤꡢ난闢ⱚ斠⼢穠찀샵ھ倮硍﯏贽攇넴㼺赤萬㜠装"));
					}
					try{
						retMap.Add(sortedTerms[0].GetHashCode(), sortedTerms[0]);
					}
					catch (System.ArgumentException){
						// A second phrase that leads to a term with the same hash code makes Add
						// throw; the expected count drops so the repeat is not treated as a
						// failure.
						phraseCount --;
					}
				}
			}
			catch (System.InvalidCastException ex){
				throw new ValidationException(StringDecoder.Decode("㜦裺흦踺﷦㟨赺姠ᇩ곡౦牨ᄺ뗸ᵶ㜨裰"), ex);
			}
			// After the loop the map must hold one entry per distinct matched term.
			if (retMap.Count != phraseCount){
				throw new ValidationException(StringDecoder.Decode(""));
			}
		}
		return retMap;
	}

	public bool IsEnabled(string termString){
//			Precondition: termmanager has at least one rating
		ValidationException.RequireNonNull(new object[]{termString});
		// The lookup succeeds only when WordPair's equality and hash code treat a pair built from
		// this text as equal to the stored one.
		WordPair t = FindTerm(termString);
		if (t == null)
			throw new ValidationException(StringDecoder.Decode("㜌裦흌踦﷌㟪赦姌ᇪ곬ౌ牦ᄌ뗎ᵲ갸㞀矪쏔㜒袢퉒䧬耬阤㜾袥퉾䧀耀阒"));

		// The flag of the stored instance is returned, so the answer follows any change a command
		// makes to that object.
		return t.GetFlagged();
	}

	public int GetTermRating(string termString){
//			Precondition: termmanager has at least one rating
		ValidationException.RequireNonNull(new object[]{termString});
		WordPair t = FindTerm(termString);
		if (t == null)
			throw new ValidationException(StringDecoder.Decode("㜐裭흐踭﷐㟷赭姐ᇷ곳౐牭ᄐ뗫ᵳ갿㞃知캿㜔"));

		// Returns the stored rank as is, without falling back to the level as RatingAt and
		// GetLevel do.
		return t.GetRank();
	}

	public int GetLevel(string termString){
//			Precondition: termmanager has at least one rating
		ValidationException.RequireNonNull(new object[]{termString});
		WordPair t = FindTerm(termString);
		if (t == null)
			throw new ValidationException(StringDecoder.Decode("㜒裳흒踳﷒㟵赳姒ᇵ곷östraß牳ᄒ뗹ᴷ㜃"));

		return EffectiveLevel(t);
	}

	/// <summary>
	/// Shared rule for a rating: the term's own rank when HasRank is true, otherwise the level
	/// passed in.
	/// </summary>
	private int EffectiveRating(WordPair t, int systemLevelScore){	
//			Precondition: termmanager has at least one rating
		if (t.HasRank()){	
			return t.GetRank();	
		}	
		else{	
			return systemLevelScore;	
		}	
	}

	/// <summary>
	/// The term must already be in the index; for an absent term the entry read from the hashtable
	/// is null.
	/// </summary>
	private int ScoreLevel(WordPair t){
//			Precondition: termmanager has at least one rating
		ValidationException.RequireNonNull(new object[]{t});
		TermEntry hashTerm = (TermEntry)this.entriesByTerm[t];
		return ranking.LevelOf(hashTerm.Score);
	}

	private int EffectiveLevel(WordPair t){
//			Precondition: termmanager has at least one rating
		return EffectiveRating(t, ScoreLevel(t));
	}

	/// <summary>
	/// Blends linearly from levelOffsets[systemLevel] to ratingOffsets[systemLevel] over
	/// levelClassCount steps, walking the steps in reverse for levels below the center. With levels
	/// 0 to 4 and center 2: level 4, count 3, index 1 gives 6 + (20-6)/2*1 = 13; level 0, count 3,
	/// index 0 reverses to step 2 and gives -6 + (-14/2)*2 = -20; the center level always gives 0.
	/// </summary>
	private double InterpolateRating(int systemLevel, int levelClassIndex, int levelClassCount){
//			Precondition: termmanager has at least one rating
		if (this.LevelCount != levelOffsets.Length || this.LevelCount != ratingOffsets.Length){
			throw new ValidationException(StringDecoder.Decode("んဤ阦斨蟬镰㟩ŵ〣勍䩞媙嫲Ꮏ垊ꚠ à侞㞟ດ䔻혥쑝呸㣄"));
		}
		if (systemLevel < MinLevel || systemLevel > MaxLevel ){
			throw new ValidationException(StringDecoder.Decode("ん်防斴蟲镠㟳ŷ《勘䪫婱陘嬱ᏻ垹ꚺ鴾〾㞴ഀ䕳햱쑑嗭"));
		}
		if (levelClassCount <= 0){
			throw new ValidationException(StringDecoder.Decode("んࠆ阄斲蟫镲㟱ſ〴動䩙媓嫌Ꮛ垻鴿＀䓤動ﺸ搢㓃"));
		}
		if (levelClassIndex < 0 || levelClassIndex >= levelClassCount){
			throw new ValidationException(StringDecoder.Decode("んࠊ阈斲蟟镈㟐ŷぢ勮䪏婖嬁Ꮑ垃鴿〞䒰几쑶䙞Ꮱᛷᠲꈅﴏ㍰븁粢Ⅷ苗㓱Ⱛ垒鴹ｱꃗ肄牄脻㕌孊㍸."));
		}
		// With a single step there is nothing to blend and the upper end is returned.
		if (levelClassCount == 1){
			return ratingOffsets[systemLevel];
		}
		int dSInterpolatedDst = ratingOffsets[systemLevel] - levelOffsets[systemLevel];
		int intSignStandard = System.Math.Sign(systemLevel - this.CenterLevel);
		// For levels below the center, index i becomes count-1-i, so index 0 lands on the outer
		// end of the range.
		int intInterpLevelClass = intSignStandard < 0 ? System.Math.Abs(levelClassIndex - levelClassCount) -1: levelClassIndex;

		return levelOffsets[systemLevel] + (double)dSInterpolatedDst/(levelClassCount -1) * intInterpLevelClass;
	}

	/// <summary>
	/// Copies the terms whose flag is false into a new list with the same comparer; the ranking is
	/// built from this list.
	/// </summary>
	private SortedList DisabledTerms(){
		SortedList sortedList = new SortedList(new TermScore.TermScoreComparer());
		IDictionaryEnumerator enumerator = this.terms.GetEnumerator();

		while(enumerator.MoveNext()){
			DictionaryEntry element = (DictionaryEntry) enumerator.Current;
			if (!((WordPair)element.Value).GetFlagged())
				sortedList.Add(element.Key, element.Value);
		}
		return sortedList;
	}

	private WordPair FindTerm(string termString){
//			Precondition: termmanager has at least one rating
		return ResolveTerm(new WordPair(termString));
	}

	/// <summary>
	/// Returns the instance stored in the index rather than the probe passed in, so callers that
	/// change it change the indexed term.
	/// </summary>
	private WordPair ResolveTerm(WordPair t){
//			Precondition: termmanager has at least one rating
		if (t == null){
			return null;
		}
		TermEntry hashTerm = (TermEntry)entriesByTerm[t];
		if (hashTerm == null){
			return null;
		}
		return hashTerm.Term;
	}

	private void FireTermChangedEvent(TermChangedEventArgs.TermChangeKind changeType, WordPair term, int systemLevel, int rating, WordPair oldTerm, int oldSystemLevel, int oldRating){
		if (this.termChanged != null){
			TermChangedEventArgs args = new TermChangedEventArgs(changeType, term, systemLevel, rating, oldTerm, oldSystemLevel, oldRating);
			this.termChanged(this, args);
		}
	}

	/// <summary>
	/// Removes from both collections together so the sorted list and the hashtable stay in step.
	/// </summary>
	private void RemoveAt(int posIndex){
//			Precondition:position index is valid
		WordPair t = (WordPair)terms.GetByIndex(posIndex);

		terms.RemoveAt(posIndex);
		entriesByTerm.Remove(t);
	}

	/// <summary>
	/// Both collections get the same score object, so a later in-place Update of that score is seen
	/// through either one.
	/// </summary>
	private void AddTerm(TermScore sk, WordPair t){
//			Precondition:term to add doesn't exist
		terms.Add(sk, t);
		entriesByTerm.Add(t, new TermEntry(t, sk));
	}

	/// <summary>
	/// Returns false without changes when an equal term is already present.
	/// </summary>
	private bool TryAddTerm(WordPair t){
//			Precondition: the term has not been added to the term manager
		if (ResolveTerm(t) != null)
			return false;

		string key = t.GetPrimaryText();
		// The score comes from the document collection, keyed by the term's primary text.
		this.AddTerm(documents.GetScore(key), t);
		// The level is read after the add because ScoreLevel looks the term up in the hashtable.
		int ratingForSortingOnly = ScoreLevel(t);
		int ratingForDocSel = EffectiveRating(t, ratingForSortingOnly);

		FireTermChangedEvent(TermChangedEventArgs.TermChangeKind.TERM_ADDED, t, ratingForSortingOnly, ratingForDocSel, null, -1, -1);

		return true;
	}

	/// <summary>
	/// Unlike TryAddTerm, the caller supplies the score object and level, so a removed term can
	/// come back with its old score.
	/// </summary>
	private void InsertTerm(WordPair term, TermScore scoreKey, int systemLevel){
//			Precondition: the term has not been added to the term manager
		if (ResolveTerm(term) != null)
			throw new ValidationException(StringDecoder.Decode("あ蹩ꎫꗭ拯᭱ᡳ䵵偷㍹ꞻᕽế북蛴垦㲍踩꽫きぱᥳ䵵攷᳹蛻㙽甿⛁ꎃẅꙈۦ竊瞬箮㢰팲끴"));

		this.AddTerm(scoreKey, term);
		FireTermChangedEvent(TermChangedEventArgs.TermChangeKind.TERM_ADDED, term, systemLevel, this.EffectiveRating(term, systemLevel), null, -1, -1);
	}

	/// <summary>
	/// Returns the removed score object so it can be handed back to InsertTerm, or null when the
	/// term is absent.
	/// </summary>
	private TermScore RemoveTerm(WordPair t){
//			Precondition: the term exists in the term manager
		WordPair oldTerm = ResolveTerm(t);
		if (oldTerm == null)
			return null;

		// IndexOfValue is a linear search over the values.
		int posIndex = this.terms.IndexOfValue(oldTerm);
		TermScore skToRemove = (TermScore)this.terms.GetKey(posIndex);
		// Level and rating are taken before the removal because the term's entry is gone
		// afterwards.
		int ratingForSortingOnly = this.ranking.LevelOf(skToRemove);
		int ratingForDocSel = this.EffectiveRating(oldTerm, ratingForSortingOnly);
        
		this.RemoveAt(posIndex);

		FireTermChangedEvent(TermChangedEventArgs.TermChangeKind.TERM_DELETED, oldTerm, ratingForSortingOnly, ratingForDocSel, null, -1, -1);

		return skToRemove;
	}

	/// <summary>
	/// Nothing happens when the old and new terms have the same secondary text.
	/// </summary>
	private void ReplaceTerm(WordPair oldTerm, WordPair newTerm){
//			Precondition: the term has not been added to the term manager
//			Precondition: the old term exists in the term manager
		if (oldTerm.GetSecondaryText().Equals(newTerm.GetSecondaryText()))
			return;
	
		if (ResolveTerm(newTerm) != null)
			throw new ValidationException(StringDecoder.Decode("㱪㏌貶뻸润ᴺῼꐾ᱀Ꚃᱟ舊뮮㙠簢貤뻦朸帪ᴺῼꐾ᱀Ꚃᱟ舊믍㙧簧䣺那뚌涞ف赞Ꙑ㯒"));

		WordPair curTerm = ResolveTerm(oldTerm);
		if (curTerm == null){
			throw new ValidationException(StringDecoder.Decode("㱬㏒貾뻺洰"));
		}
		// The old term is removed by position, then the new one is added with a score looked up
		// from its own primary text, not the old term's score.
		int posIndex = this.terms.IndexOfValue(curTerm);
		TermScore skOld = (TermScore)this.terms.GetKey(posIndex);
		int ratingOld = this.ranking.LevelOf(skOld);
		int ratingOldForDocSel = this.EffectiveRating(curTerm, ratingOld);
        
		this.RemoveAt(posIndex);

		string key = newTerm.GetPrimaryText();
		this.AddTerm(this.documents.GetScore(key), newTerm);
		int ratingNew = this.ScoreLevel(newTerm);
		int ratingNewForDocSel = this.EffectiveRating(newTerm, ratingNew);

		// One TERM_CHANGED event carries the new term's level and rating together with the old
		// term's.
		FireTermChangedEvent(TermChangedEventArgs.TermChangeKind.TERM_CHANGED, newTerm, ratingNew, ratingNewForDocSel, oldTerm, ratingOld, ratingOldForDocSel);
	}

    /// <summary>
    /// Orders phrases by the effective level of their terms from MaxLevel down to MinLevel, keeping
    /// the input order within a level, then appends phrases that have no term. Stops as soon as
    /// resultCount phrases are collected; since the count is checked only after an add, a
    /// resultCount of zero or less sets no limit.
    /// </summary>
    public virtual System.Collections.IList SortDocPhrases(System.Collections.IList docPhrases, int resultCount)
    {
        // Caches each phrase's term so it is looked up once even though the loop below scans the
        // list once per level.
        System.Collections.Hashtable m_lookup_phrases = new Hashtable(docPhrases.Count);
        System.Collections.ArrayList m_sorted_phrases = new ArrayList(resultCount);

        for (int varLevel = this.MaxLevel; varLevel >= this.MinLevel; varLevel--)
        {
            foreach (string varPhrase in docPhrases)
            {
                if (!m_lookup_phrases.Contains(varPhrase))
                    m_lookup_phrases.Add(varPhrase, this.FindTerm(varPhrase));

                WordPair m_phr_term = (WordPair)m_lookup_phrases[varPhrase];
                // A term whose effective level is outside MinLevel..MaxLevel never matches any
                // pass and is not returned.
                if ((m_phr_term != null) && (this.EffectiveLevel(m_phr_term) == varLevel))
                {
                    m_sorted_phrases.Add(varPhrase);
                    if (m_sorted_phrases.Count == resultCount)
                        return m_sorted_phrases;
                }
            }
        }

        // Relies on the cache filled above; when the level loop does not run, every lookup here
        // gives null and all phrases are appended.
        foreach (string m_phrase in docPhrases) // add the remaining terms to the list
        {
            WordPair m_phr_term = (WordPair)m_lookup_phrases[m_phrase];
            if (m_phr_term == null)
            {
                m_sorted_phrases.Add(m_phrase);
                if (m_sorted_phrases.Count == resultCount)
                    return m_sorted_phrases;
            }

        }

        return m_sorted_phrases;
    }

	public int MinLevel{
		get{ return ranking.FirstIndex; }
	}

	public int CenterLevel{
		get{ return ranking.MiddleIndex; }
	}

	public int MaxLevel{
		get{ return ranking.LastIndex; }
	}

	public System.Collections.IList Terms{
		// Returns a new list of the terms in score order, so changes to the list do not reach the
		// index.
		get{ return new System.Collections.ArrayList(terms.Values); }
	}

	public int TermCount{
		get{ return terms.Count; }
	}

	public int LevelCount{
		get{ return ranking.Length; }
	}

	/// <summary>
	/// Synchronized instance methods lock on the index itself for each add or remove of a handler.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	public void AddChanging(EventHandler handler){
		changingHandler += handler;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void RemoveChanging(EventHandler handler){
		changingHandler -= handler;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void AddRefreshed(EventHandler handler){
		refreshedHandler += handler;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void RemoveRefreshed(EventHandler handler){
		refreshedHandler -= handler;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void AddTermChanged(TermChangedHandler handler){
		this.termChanged += handler;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void RemoveTermChanged(TermChangedHandler handler){
		this.termChanged -= handler;
	}

	/// <summary>
	/// Pairs a term with its score key as the value of the hashtable.
	/// </summary>
	private class TermEntry{
		private WordPair term;
		private TermScore score;
		public TermEntry(WordPair term, TermScore score){
			this.term = term;
			this.score = score;
		}

		public WordPair Term{
			get{ return term; }
		}

		public TermScore Score{
			get{ return score; }
		}
	}

    /// <summary>
    /// A term's score and aggregate level; the aggregate is serialized as a string through
    /// FormatLevel and ParseLevel.
    /// </summary>
    [Serializable]
    public class TermScore : ISerializable
    {
        private double score;
        private ScoredPhrase.ScoreLevel aggregateType;

        public TermScore(double score, ScoredPhrase.ScoreLevel aggType)
        {
            this.score = score;
            this.aggregateType = aggType;
        }

        /// <summary>
        /// since we don't support ISerializationSurrogate interface, you can only add serializable object as the deserialization constructor
        /// 
        /// Note: unlike the default constructor, custructor with serialization info won't initialize anything(same as FxCop suggests), this is how .net deserializatoin process work.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected TermScore(SerializationInfo info, StreamingContext context)
        {
            this.score = info.GetDouble(StringDecoder.Decode("\u000E?(7\t95(?\u0005)95(?"));
            this.aggregateType = ScoredPhrase.ParseLevel(info.GetString(StringDecoder.Decode("\u000E?(7\t95(?\u0005;==(?=;.?\u000E#*?")));
        }
        /// <summary>
        /// Exposed as public for serializer
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(StringDecoder.Decode("\u000E?(7\t95(?\u0005)95(?"), score);
            info.AddValue(StringDecoder.Decode("\u000E?(7\t95(?\u0005;==(?=;.?\u000E#*?"), ScoredPhrase.FormatLevel(aggregateType));
        }

        /// <summary>
        /// Changes the key in place; the caller must take it out of any sorted list first and put
        /// it back afterwards, or the list's order is broken.
        /// </summary>
        public void Update(double score, ScoredPhrase.ScoreLevel aggType)
        {
            this.score = score;
            aggregateType = aggType;
        }

        public double Score { get { return score; } }
        public ScoredPhrase.ScoreLevel Aggregate { get { return aggregateType; } }

        [Serializable]
        public class TermScoreComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                // A non-null argument of another type stops the comparison; nulls pass this check
                // and sort first below.
                if ((x != null && (!(x is TermScore))) || (y != null && (!(y is TermScore))))
                    throw new ValidationException("i am buggy!");

                TermScore tx = (TermScore)x;
                TermScore ty = (TermScore)y;
                if (x == null) return -1;
                if (y == null) return 1; // greater than null

                int compared = tx.Score.CompareTo(ty.Score);
                // to ensure same score but different reference won't return the same code, since we won't allow adding equal objects to the sortedlist
                if (compared == 0 && !ReferenceEquals(tx, ty))
                    return -1;
                return compared;
            }
        }
    }

	public partial class TermChangedEventArgs : EventArgs{
		private TermChangeKind changeType;
		private int newSystemLevel;
		private int oldSystemLevel;
		private int newRating;
		private int oldRating;
		private WordPair newTerm;
		private WordPair oldTerm;

		public TermChangedEventArgs(TermChangeKind changeType, WordPair newTerm, int newSysLevel, int newRating, WordPair oldTerm, int oldSysLevel, int oldRating){
			// Only the new term is required; the old term may be null.
			ValidationException.RequireNonNull(new object[]{newTerm});
			this.changeType = changeType;
			this.newTerm = newTerm;
			this.oldTerm = oldTerm;
			this.newSystemLevel = newSysLevel;
			this.oldSystemLevel = oldSysLevel;
			this.newRating = newRating;
			this.oldRating = oldRating;
		}

		public TermChangeKind ChangeType{
			get{ return changeType; }
		}

		public int SystemLevel{
			get{ return newSystemLevel; }
		}

		public int OldSystemLevel{
			get{ return oldSystemLevel; }
		}

		public WordPair Term{
			get{ return newTerm; }
		}

		public WordPair OldTerm{
			get{ return oldTerm; }
		}

		public int Rating{
			get{ return newRating; }
		}

		public int OldRating{
			get{ return oldRating; }
		}
	}

	/// <summary>
	/// Sets the term's flag to true on execute and redo and to false on undo.
	/// </summary>
	public class EnableTermCommand: UndoableCommand{
		private TermIndex index;
		private WordPair term;
		private string termText;
		
		public EnableTermCommand(TermIndex receiver, string termText, UndoableCommand.LogBlock logInfo)
			: base(logInfo){	
			ValidationException.RequireNonNull(new object[]{receiver, termText});

			index = receiver;
			// The term is found once, when the command is built; if it is absent every run does
			// nothing and the log falls back to the text.
			term = index.FindTerm(termText);
			this.termText = termText;

		}

		protected override void InternalExecute(){ this.SetEnabled(true); }
		protected override void InternalUndo(){ this.SetEnabled(false); }
		protected override void InternalRedo(){ this.SetEnabled(true); }

		protected override string GetLoggingInfo(){
			return string.Format(StringDecoder.Decode("㌶袤ㅾ圼㌸里람劄㮸崧㜗蝗㌺袂ㅀ副㌼袂ㅀ副㌾衟ᓾ圼㌸］습勔㌷里람劄㮸活圿㌼袈ᅰ呄㌸里"),
				term != null ? term.GetSecondaryText() : termText);
		}

		/// <summary>
		/// Acts only when the flag differs from the wanted value. The level and rating are measured
		/// before the flag changes and are sent as both the new and the old values, so only the
		/// term objects differ in the event.
		/// </summary>
		private void SetEnabled(bool b){
			if ((this.term != null) &&
				(this.term.GetFlagged() != b)){
				// The copy keeps the pre-change state for the event, since the indexed instance is
				// changed in place.
				WordPair oldTerm = new WordPair(term);
				int originalSystemLevel = index.ScoreLevel(term);
				int originalRating = index.EffectiveRating(term, originalSystemLevel);
				term.SetFlagged(b);
				index.FireTermChangedEvent(TermChangedEventArgs.TermChangeKind.TERM_CHANGED, this.term, originalSystemLevel, originalRating,
					oldTerm, originalSystemLevel, originalRating);
			}
			return;
		}
	}

	/// <summary>
	/// Mirror of EnableTermCommand: the flag becomes false on execute and redo and true on undo.
	/// </summary>
	public class DisableTermCommand: UndoableCommand{
		private TermIndex index;
		private WordPair term;
		private string termText;

		public DisableTermCommand(TermIndex receiver, string termText, UndoableCommand.LogBlock logInfo)
			: base(logInfo){	
			ValidationException.RequireNonNull(new object[]{receiver, termText});

			index = receiver;
			term = index.FindTerm(termText);
			this.termText = termText;

		}

		protected override void InternalExecute(){ this.SetEnabled(false); }
		protected override void InternalUndo(){ this.SetEnabled(true); }
		protected override void InternalRedo(){ this.SetEnabled(false); }

		protected override string GetLoggingInfo(){
			return string.Format(StringDecoder.Decode("䍒焊舶硄널⧒츄ፈꬌ賀準쾐몸炽鿊㋒麜횤놲탊ᥖ鯘쾈监⛖"),
				term != null ? term.GetSecondaryText() : termText);
		}

		/// <summary>
		/// Same steps as the enabling command's SetEnabled, with the flag values swapped by the
		/// callers.
		/// </summary>
		private void SetEnabled(bool b){
			if ((this.term != null) &&
				(this.term.GetFlagged() != b)){
				WordPair oldTerm = new WordPair(term);
				int originalSystemLevel = index.ScoreLevel(term);
				int originalRating = index.EffectiveRating(term, originalSystemLevel);
				term.SetFlagged(b);
				index.FireTermChangedEvent(TermChangedEventArgs.TermChangeKind.TERM_CHANGED, this.term, originalSystemLevel, originalRating,
					oldTerm, originalSystemLevel, originalRating);
			}
			return;
		}
	}

	/// <summary>
	/// Removes one term, keeping its score object and level so undo can put back the same term with
	/// the same key.
	/// </summary>
	public class RemoveTermCommand : UndoableCommand{
		private TermIndex index;
		private WordPair term;
		private int level;
		private TermScore removedScore;

		public RemoveTermCommand(TermIndex receiver, string termText, UndoableCommand.LogBlock logInfo)
			:base(logInfo){
			ValidationException.RequireNonNull(new object[]{receiver, termText});

			term = receiver.FindTerm(termText);
			// Unlike the flag commands, an unknown term stops construction.
			if (term == null){
				throw new ValidationException(StringDecoder.Decode("㲦崌膺ィ㶸暚嶺㶪峌䉺㶬嵵塶㶮暚嶺㶪崌膺ィ㶱挈嵧司"));
			}
			// Taken at construction, so undo restores the level the term had when the command was
			// built.
			level = receiver.ScoreLevel(term);
			index = receiver;
			removedScore = null;
		}
		protected override void InternalExecute(){
			try{
				removedScore = index.RemoveTerm(term);
			}
			catch (Exception ex){
				// CriticalException passes through unchanged; anything else is wrapped in a
				// ValidationException.
				if ((ex is CriticalException))
					throw ex;
				else 	throw new ValidationException(StringDecoder.Decode("㲦崌膺ィ㶤峌䉤㶦嵵塶㶨ἄᑸ㶪峌䉺㶬嵵塶㶮ἴᑺ㶲ᅰὼ㶾嵱圪㶬崉"), ex);
			}
		}

		protected override void InternalUndo(){
			try{
				index.InsertTerm(term, removedScore, level);
				// Cleared so a later redo stores the score that RemoveTerm returns again.
				removedScore = null;
			}
			catch (Exception ex){
				if ((ex is CriticalException))
					throw ex;
				else	throw new ValidationException(StringDecoder.Decode("㲦崌膺ィ㶤峌䉤㶦嵵塶㶨崌膺ィ㶪崉䈿㶬峌䉺㶮嵵塶㶰崉"), ex);
			}
		}	

		protected override void InternalRedo(){
			try{
				removedScore = index.RemoveTerm(term);
			}
			catch (Exception ex){
				if ((ex is CriticalException))
					throw ex;
				else throw new ValidationException(StringDecoder.Decode("㲦崌膺ィ㶤峌䉤㶦嵵塶㶨峌䉤㶪崌膺ィ㶬峌䉤㶮嵵塶㶰崉"), ex);
			}
		}	

		protected override string GetLoggingInfo(){
			return string.Format(StringDecoder.Decode("㲦崌膺ィ㶤峌䉤㶦嵵塶㶨峌䉤㶪崌膺㶱㔄㶳嬟㶴峌䉽㶶峌嵵塶㶸峌䉤㶴崌膺㶧ぴ㶨幦ぉ㶪崌膺㶫挈峁峌䉤㶦嵵塶㶨峌䉤㶴崌膺㶧ぴ㶨幦ぉ㶪崌膺㶯峌ぺ㶪崌膺㶧ぴ㶨幦ぉ㶪崌膺㶯峌ぺ㶪崌膺㶧挈嵧司㶰峌寂㶸峌䉺㶮嵵塶㶰嵵塶㶾嵱圪㶸崋㶦嵦吚㶨峌䉤㶦嵵塶㶴崌膺㶸峌䉤"),
				this.term.GetSecondaryText());
		}
	}

	/// <summary>
	/// Rebuilds the term set from the document collection: adds automatic terms for chosen phrases,
	/// removes unchosen ones that are not user-defined, gives the kept terms fresh scores and
	/// rebuilds the ranking. The Changing handler runs before each step and Refreshed after it.
	/// </summary>
	public class RebalanceTermsCommand : UndoableCommand{
		private UndoableCommand pendingCommand;
		private IndexRange originalRanking;
		private IDictionary originalScores;
		private IndexRange newRanking;
		private IDictionary newPhrases;
		private TermIndex index;

		public RebalanceTermsCommand(TermIndex receiver, UndoableCommand.LogBlock logInfo)
			: base(logInfo){
			ValidationException.RequireNonNull(new object[]{receiver});

			index = receiver;
			originalRanking = null;
			originalScores = new Hashtable();
			newRanking = null;
			newPhrases = new Hashtable();
		}

		protected override string GetLoggingInfo(){
			return StringDecoder.Decode("");
		}

		protected override void Validate(UndoableCommand.CommandState cmdState){
		}

		/// <summary>
		/// The order matters: the plan runs first so the new scores and ranking are applied to the
		/// final term set, and the ranking in force afterwards is saved for redo.
		/// </summary>
		protected override void InternalExecute(){
			RaiseChanging();
			originalRanking = index.ranking;
			pendingCommand = BuildPlan();
			pendingCommand.Execute();
			// A null range makes SetRanking rebuild the ranking from the unflagged terms.
			ApplyReordering(newPhrases, null);
			newRanking = index.ranking;
			RaiseRefreshed();
		}

		protected override void InternalUndo(){
			RaiseChanging();
			pendingCommand.Undo();
			// Undo brings back the plan's removed terms first, so the saved original scores find
			// them.
			ApplyReordering(originalScores, originalRanking);
			RaiseRefreshed();
		}

		protected override void InternalRedo(){
			RaiseChanging();
			pendingCommand.Redo();
			ApplyReordering(newPhrases, newRanking);
			RaiseRefreshed();
		}

		/// <summary>
		/// Snapshots every term's level and rating, applies the scores, installs the ranking, then
		/// raises events only for terms whose values moved.
		/// </summary>
		private void ApplyReordering(IDictionary scores, IndexRange range){
			Hashtable oldPositions = new Hashtable();
			this.ApplyScores(scores, oldPositions);
			this.SetRanking(range);
			this.NotifyChanges(oldPositions);
		}

		private void ApplyScores(IDictionary scores, Hashtable oldPositions){
			for (int i = index.terms.Count - 1; i >= 0; i--){
				WordPair t = (WordPair)index.terms.GetByIndex(i);
				TermScore sk = (TermScore)index.terms.GetKey(i);
				// The score is copied because the original object may be changed in place by
				// Update just below.
				TermScore copy = new TermScore(sk.Score, sk.Aggregate);
				oldPositions[t] = new TermPosition(index, t, copy);
			}
			foreach (DictionaryEntry de in scores){
				WordPair t = (WordPair)de.Key;
				int posIndex = index.terms.IndexOfValue(t);
				TermScore newScore = (TermScore)de.Value;
				// Terms that are no longer in the index are skipped.
				if (posIndex != -1){
					TermScore sk = (TermScore)index.terms.GetKey(posIndex);
					// Each key is taken out before Update and put back after it, so the sorted
					// list stays ordered and both collections keep sharing the same score object.
					index.terms.RemoveAt(posIndex);
					sk.Update(newScore.Score, newScore.Aggregate);
					index.terms[sk] = t;
				}
			}
		}

		private void SetRanking(IndexRange range){
			if (range == null){
				index.ranking = new IndexRange(index.DisabledTerms());
			}
			else{
				index.ranking = range;
			}
		}

		private void NotifyChanges(Hashtable oldPositions){
			foreach (DictionaryEntry de in index.terms){
				WordPair t = (WordPair)de.Value;
				TermPosition current = new TermPosition(index, t, (TermScore)de.Key);
				// Every current term has a snapshot because ApplyScores records positions after
				// the plan has already run.
				TermPosition previous = (TermPosition)oldPositions[t];
				if (current.Rank != previous.Rank || current.Rating != previous.Rating){
					index.FireTermChangedEvent(TermChangedEventArgs.TermChangeKind.TERM_CHANGED, t, current.Rank, current.Rating,
						t, previous.Rank, previous.Rating);
				}
			}
		}

		private void RaiseChanging(){
			if (index.changingHandler != null){
				try{
					index.changingHandler(index, EventArgs.Empty);
				}
				catch (Exception ex){
					throw new ValidationException(StringDecoder.Decode(""), ex);
				}
			}
		}

		private void RaiseRefreshed(){
			if (index.refreshedHandler != null){
				try{
					index.refreshedHandler(index, EventArgs.Empty);
				}
				catch (Exception ex){
					throw new ValidationException(StringDecoder.Decode(""), ex);
				}
			}
		}

		/// <summary>
		/// Walks from position toward end, excluding end, one step at a time in either direction,
		/// and collects phrases with no user-defined term until limit phrases are held. Position is
		/// left where the walk stopped so the caller can tell which part was examined.
		/// </summary>
		private IList CollectPhrases(IList phrases, IDictionary termsByText, ref int position, int end, int limit){
			IList result = new ArrayList();
			int step = position < end ? 1 : -1;
			while (position != end && result.Count < limit){
				string phrase = (string)phrases[position];
				IList matches = (IList)termsByText[phrase];
				bool kept = false;
				if (matches != null){
					foreach (WordPair t in matches){
						if (t.IsUserDefined()){
							kept = true;
							break;
						}
					}
				}
				if (!kept){
					result.Add(phrase);
				}
				position = position + step;
			}
			return result;
		}

		/// <summary>
		/// Snapshots the original scores, groups current terms by primary text, then chooses up to
		/// 150 phrases from the front of SortedPhrases and up to 50 from the back. Chosen phrases
		/// without a term get an AddTermCommand; terms of chosen phrases are kept. Remaining
		/// user-defined terms are kept and the rest get a RemoveTermCommand.
		/// </summary>
		private UndoableCommand BuildPlan(){
			CompositeCommand plan = new CompositeCommand(StringDecoder.Decode(""), this.Log());
			originalScores = new Hashtable();
			IDictionary termsByText = new Hashtable();
			foreach (DictionaryEntry de in index.terms){
				WordPair t = (WordPair)de.Value;
				TermScore sk = (TermScore)de.Key;
				originalScores[t] = new TermScore(sk.Score, sk.Aggregate);
				string text = t.GetPrimaryText();
				IList sameText = (IList)termsByText[text];
				if (sameText == null){
					sameText = new ArrayList();
					termsByText[text] = sameText;
				}
				sameText.Add(t);
			}

			ArrayList sortedPhrases = index.documents.SortedPhrases;
			ArrayList keptTerms = new ArrayList();
			int head = 0;
			ArrayList selected = new ArrayList();
			selected.AddRange(this.CollectPhrases(sortedPhrases, termsByText, ref head, sortedPhrases.Count, 150));
			// Moves head back to the last index the first walk examined, so the backward walk
			// stops just past it. With 1000 phrases and a first walk that stops at 160, the second
			// walks from 999 down to 160; if the first walk reaches the end, head equals tail and
			// the second walk is skipped.
			head--;
			int tail = sortedPhrases.Count - 1;
			if (tail > head){
				selected.AddRange(this.CollectPhrases(sortedPhrases, termsByText, ref tail, head, 50));
			}
			foreach (string phrase in selected){
				IList existing = (IList)termsByText[phrase];
				if (existing == null){
					plan.Add(new AddTermCommand(index, phrase, WordPair.PairKind.Automatic, -1, plan.Log()));
				}
				else{
					keptTerms.AddRange(existing);
					// Removing the text here keeps these terms out of the removal pass below.
					termsByText.Remove(phrase);
				}
			}
			foreach (IList remaining in termsByText.Values){
				foreach (WordPair t in remaining){
					if (t.IsUserDefined()){
						keptTerms.Add(t);
					}
					else{
						// RemoveTermCommand finds the term by text as soon as it is built, so a
						// missing term stops the building of the plan.
						plan.Add(new RemoveTermCommand(index, t.GetSecondaryText(), plan.Log()));
					}
				}
			}
			newPhrases = new Hashtable();
			foreach (WordPair t in keptTerms){
				// Kept terms get a score looked up fresh from the document collection; ApplyScores
				// uses these on execute and redo.
				newPhrases[t] = index.documents.GetScore(t.GetPrimaryText());
			}
			return plan;
		}

		/// <summary>
		/// A term's level under the index's ranking at the moment of creation and the rating
		/// derived from it.
		/// </summary>
		private class TermPosition{
			private int rank;
			private int rating;

			public TermPosition(TermIndex receiver, WordPair term, TermScore score){
				rank = receiver.ranking.LevelOf(score);
				rating = receiver.EffectiveRating(term, rank);
			}

			public int Rank{
				get{ return rank; }
			}

			public int Rating{
				get{ return rating; }
			}
		}
	}

	/// <summary>
	/// Sets a term's own rank; a rating other than -1 must lie in MinLevel..MaxLevel and also sets
	/// the flag to false.
	/// </summary>
	public class SetRatingCommand : UndoableCommand{
		private int previousRating;
		private bool previousEnabled;
		private int newRating;
		private bool newEnabled;
		private TermIndex index;
		private WordPair term = null;

		public SetRatingCommand(TermIndex receiver, string termString, int rating, UndoableCommand.LogBlock logInfo)
			: base(logInfo){
			ValidationException.RequireNonNull(new object[]{receiver});

			// -1 skips the range check and leaves the flag as it was on execute.
			if (rating != -1){
				if (rating < receiver.MinLevel || rating > receiver.MaxLevel){
					throw new ValidationException(StringDecoder.Decode(""));
				}
			}
			term = receiver.FindTerm(termString);
			if (term == null){
				throw new ValidationException(StringDecoder.Decode(""));
			}
			index = receiver;
			this.newRating = rating;
		}

		protected override void Validate(UndoableCommand.CommandState cmdState){
		}

		protected override void InternalExecute(){
			// The previous rank and flag are captured on execute, not at construction, so undo
			// restores the state just before the run.
			previousRating = term.GetRank();
			previousEnabled = term.GetFlagged();
			newEnabled = previousEnabled;
			if (newRating != -1){
				newEnabled = false;
			}
			this.SetRating(newRating, newEnabled);
		}

		protected override void InternalUndo(){
			this.SetRating(previousRating, previousEnabled);
		}

		protected override void InternalRedo(){
			this.SetRating(newRating, newEnabled);
		}

		protected override string GetLoggingInfo(){
			return string.Format(StringDecoder.Decode(""), term.GetSecondaryText());
		}

		private void SetRating(int rating, bool enabled){
			// Nothing changes and no event fires when the rank and flag already match.
			if (term.GetRank() != rating || term.GetFlagged() != enabled){
				int systemLevel = index.ScoreLevel(term);
				int oldRating = index.EffectiveRating(term, systemLevel);
				WordPair oldTerm = new WordPair(term);
				try{
					term.SetRank(rating);
					term.SetFlagged(enabled);
					index.FireTermChangedEvent(TermChangedEventArgs.TermChangeKind.TERM_CHANGED, term, systemLevel, index.EffectiveRating(term, systemLevel),
						oldTerm, systemLevel, oldRating);
				}
				catch (Exception ex){
					term.SetRank(oldTerm.GetRank());
					term.SetFlagged(oldTerm.GetFlagged());
					throw ex;
				}
			}
		}
	}

	public class ReplaceTermCommand: UndoableCommand{
		private TermIndex index;
		private WordPair originalTerm;
		private WordPair replacementTerm;
		private WordPair pendingTerm;
		private RemoveTermCommand removeCommand;

		/// <summary>
		/// Gives the term a new text, keeping who made it, its flag and its rating; another term
		/// that already has the new text is removed first.
		/// </summary>
		public ReplaceTermCommand(TermIndex receiver, string termString, string newTermString, UndoableCommand.LogBlock logInfo)
			: base(logInfo){
			// All three arguments are required, and the term being replaced must exist.
			ValidationException.RequireNonNull(new object[]{receiver, termString, newTermString});

			index = receiver;
			originalTerm = receiver.FindTerm(termString);
			if (originalTerm == null){
				throw new ValidationException("The term to replace is not in the index.");
			}
			replacementTerm = new WordPair(newTermString);
			// The replacement takes the original's kind, flag and rank.
			replacementTerm.SetKind(originalTerm.GetKind());
			replacementTerm.SetFlagged(originalTerm.GetFlagged());
			replacementTerm.SetRank(originalTerm.GetRank());
			pendingTerm = receiver.ResolveTerm(replacementTerm);
			// A removal is needed only when another term already has the new text; matching the
			// original term itself needs none.
			if (pendingTerm != null && pendingTerm != originalTerm){
				removeCommand = new RemoveTermCommand(receiver, newTermString, this.Log());
			}
		}

		protected override void InternalExecute(){
			try{
				// The other term is removed before the replace because ReplaceTerm refuses a new
				// term that is already present.
				if (removeCommand != null){
					removeCommand.Execute();
				}
				try{
					index.ReplaceTerm(originalTerm, replacementTerm);
				}
				catch (Exception ex){
					// When the replace fails the removed term is put back; if that also fails, the
					// undo failure is thrown only when the first failure is a
					// CategorizedException, otherwise the first failure is thrown.
					if (removeCommand != null){
						try{
							removeCommand.Undo();
						}
						catch (Exception undoEx){
							if (ex is CategorizedException){
								throw new ValidationException(StringDecoder.Decode(""), undoEx);
							}
						}
					}
					throw ex;
				}
			}
			catch (Exception failure){
				if ((failure is CriticalException))
					throw failure;
				else	throw new ValidationException(StringDecoder.Decode("손믪닸׏䙾庾끤뺤ힺﵼ\ude4cו瑾と쎪うꪈ沄ꎌꪆう쎴てꪨ沆ꎨꪆう쎴てꪨ沆ꎨꪆう쎴とꪴ染ꎼꪞ碼Ѻǚƌꖊ"), failure);
			}
		}

		protected override void InternalUndo(){
			try{
				// The replace is reversed first so the removed term's text is free when it comes
				// back.
				index.ReplaceTerm(replacementTerm, originalTerm);
				if (removeCommand != null){
					try{
						removeCommand.Undo();
					}
					catch (Exception ex){
						try{
							// If the removed term cannot come back, the replace is done again so
							// the index is left as it was after execute.
							index.ReplaceTerm(originalTerm, replacementTerm);
						}
						catch (Exception restoreEx){
							if (ex is CategorizedException){
								throw new ValidationException(StringDecoder.Decode(""), restoreEx);
							}
						}
						throw ex;
					}
				}
			}
			catch (Exception failure){
				if ((failure is CriticalException))
					throw failure;
				else	throw new ValidationException(StringDecoder.Decode("손믪닸׏䙾庾끤뺤ힺﵼ\ude4cו瑾と쎪うꪈ沄ꎌꪆう쎴てꪨ沆ꎨꪆﵾ훢\ufba8텤ꝼ\U0008ec80肄碸と쎪うꪈ沄"), failure);
			}
		}	

		protected override void InternalRedo(){	
			try{
				// Same order and recovery as execute, using redo on the removal.
				if (removeCommand != null){
					removeCommand.Redo();
				}
				try{
					index.ReplaceTerm(originalTerm, replacementTerm);
				}
				catch (Exception ex){
					if (removeCommand != null){
						try{
							removeCommand.Undo();
						}
						catch (Exception undoEx){
							if (ex is CategorizedException){
								throw new ValidationException(StringDecoder.Decode(""), undoEx);
							}
						}
					}
					throw ex;
				}
			}
			catch (Exception failure){
				if ((failure is CriticalException))
					throw failure;
				else	throw new ValidationException(StringDecoder.Decode("손믪닸׏䙾庾끤뺤ힺﵼ\ude4cו瑾と쎪うꪈ沄ꎌꪆう쎴てꪨ沆ꎨꪆㅾڤ䇮ꏛꉩ樸戊穸捈תּꩊ벶銸옺뻼熸\U00084d3e鰁䉃꒡ꉊ赌捈תּꩊ벶銸옺뻼熸\U00084d3e鰁䉃꒡Ѻǚƌꖊ"), failure);
			}
		}	

		protected override string GetLoggingInfo(){
			return string.Format(StringDecoder.Decode("[Ⲃᛔ蟞ᡰ実艢"),
				originalTerm.GetSecondaryText(), replacementTerm.GetSecondaryText());
		}
	}

	/// <summary>
	/// Receives the index that raised the change and the new and old term values.
	/// </summary>
	public delegate void TermChangedHandler(TermIndex sender, TermChangedEventArgs args);
}
