using System;
using System.Collections;

/// <summary>
/// Abstract base for search query tree nodes
/// </summary>
public abstract class QueryNode : System.MarshalByRefObject
{
	private QueryNode _parent;	//parent node in query tree

	/// <summary>
	/// Create query search string using arbitrary builder class
	/// </summary>
	/// <param name="builder">Query string builder class</param>
	public abstract void Construct(IQueryBuilder builder);

	/// <summary>
	/// Retrieve query term lists from tree
	/// </summary>
	/// <param name="mustTerms">'Must' term list</param>
	/// <param name="goodTerms">'Good' term list</param>
	/// <param name="badTerms">'Must not' term list</param>
	public abstract void Extract
	(
		ref IList mustTerms,
		ref IList goodTerms,
		ref IList badTerms
	);

	/// <summary>
	/// Add child to node's child collection
	/// </summary>
	/// <param name="child">QueryNode child to add</param>
	public virtual void Add(QueryNode child)
	{
		throw new QueryException("Operation not supported by this query node");
	}

	/// <summary>
	/// Check for tree validity
	/// </summary>
	/// <param name="invalidReason">Reason why tree is invalid, if it is</param>
	/// <returns>True if tree valid, false otherwise</returns>
	public virtual bool IsValid(ref string invalidReason)
	{
		return true;
	}

	/// <summary>
	/// Get node's child at specified index
	/// </summary>
	public virtual QueryNode this[int index]
	{
		get
		{
			throw new QueryException("Operation not supported by this query node");
		}
	}

	/// <summary>
	/// Child node count
	/// </summary>
	public virtual int ChildCount
	{
		get
		{
			throw new QueryException("Operation not supported by this query node");
		}
	}

	/// <summary>
	/// Gets this node's parent
	/// </summary>
	protected internal QueryNode Parent
	{
		get
		{
			return _parent;
		}
	}

	/// <summary>
	/// Set this node's parent
	/// </summary>
	protected internal void SetParent(QueryNode parent)
	{
		if(_parent != null)
		{
			//cannot re-parent node.
			throw new QueryException("Operation not supported by this query node");
		}

		_parent = parent;
	}
}


/// <summary>
/// Query tree node that can have children
/// </summary>
public abstract class CompositeQueryNode : QueryNode
{
	protected IList children;		//child node list
	private int _maxChildren;		//maximum number of allowable child nodes.
										// 0 = no limit

	/// <summary>
	/// Construct query tree node
	/// </summary>
	public CompositeQueryNode() : this(0)
	{
	}

	/// <summary>
	/// Construct query tree node
	/// </summary>
	/// <param name="maxChildren">
	/// Maximum number of children node can have.  
	/// 0 = no limit
	/// </param>
	public CompositeQueryNode(int maxChildren)
	{
		this.children = new ArrayList();
		_maxChildren = maxChildren;
	}

	/// <summary>
	/// Append child node to end of node list
	/// </summary>
	/// <param name="child">QueryNode to add as child</param>
	public override void Add(QueryNode child)
	{
		//validate child parameter
		if(child == null)
		{
			throw new QueryException("Operation not supported by this query node");
		}
		else if((_maxChildren != 0) && (ChildCount == _maxChildren))
		{
			throw new QueryException("Operation not supported by this query node");
		}

		child.SetParent(this);
		children.Add(child);
	}

	/// <summary>
	/// Retrieve query term lists from tree
	/// </summary>
	/// <param name="mustTerms">'Must' term list</param>
	/// <param name="goodTerms">'Good' term list</param>
	/// <param name="badTerms">'Must not' term list</param>
	public override void Extract
	(
		ref IList mustTerms,
		ref IList goodTerms,
		ref IList badTerms
	)
	{
		//Extract terms from child nodes
		foreach(QueryNode child in children)
		{
			child.Extract(ref mustTerms, ref goodTerms, ref badTerms);
		}
	}

	/// <summary>
	/// Check for tree validity
	/// </summary>
	/// <param name="invalidReason">
	/// Reason why tree is invalid, if it is
	/// </param>
	/// <returns>True if tree valid, false otherwise</returns>
	public override bool IsValid(ref string invalidReason)
	{
		//invalid if node has no children
		bool valid = (ChildCount > 0) &&
									((_maxChildren <= 0) || (!(ChildCount > _maxChildren)));

		if(!valid)
		{
			invalidReason = string.Empty;
		}
		else
		{
			foreach(QueryNode child in children)
			{
				valid = child.IsValid(ref invalidReason);
				if(!valid)
				{
					break;
				}
			}
		}

		return valid;
	}

	/// <summary>
	/// Get node's child at specified index
	/// </summary>
	public override QueryNode this[int index]
	{
		get
		{
			if((index < 0) || (index >= ChildCount))
			{
				throw new QueryException("Operation not supported by this query node");
			}

			return (QueryNode) children[index];
		}
	}

	/// <summary>
	/// Child node count
	/// </summary>
	public override int ChildCount
	{
		get
		{
			return children.Count;
		}
	}
}


/// <summary>
/// Query node for AND operator
/// </summary>
public class AndNode : CompositeQueryNode
{
	/// <summary>
	/// Construct AND node
	/// </summary>
	public AndNode()
	{
	}

	/// <summary>
	/// Create query search string using arbitrary builder class
	/// </summary>
	/// <param name="builder">Query string builder class</param>
	public override void Construct(IQueryBuilder builder)
	{
		int childCount = ChildCount;
		if(childCount < 2)
		{
			throw new QueryException("Query node cannot be constructed");
		}

		if(Parent != null)
		{
			builder.BuildGroupStart();
		}
		for(int i=0; i<childCount; i++)
		{
			this[i].Construct(builder);
			if((i+1) < childCount)
			{
				builder.BuildAnd();
			}
		}
		if(Parent != null)
		{
			builder.BuildGroupEnd();
		}
	}

	/// <summary>
	/// Check for tree validity
	/// </summary>
	/// <param name="invalidReason">
	/// Reason why tree is invalid, if it is
	/// </param>
	/// <returns>True if tree valid, false otherwise</returns>
	public override bool IsValid(ref string invalidReason)
	{
		//invalid if node has fewer than two children
		bool valid = (ChildCount >= 2);

		if(!valid)
		{
			invalidReason = string.Empty;
		}
		else
		{
			valid = base.IsValid(ref invalidReason);
		}

		return valid;
	}
}

/// <summary>
/// Query node that represents search text literal
/// </summary>
public partial class TermNode : QueryNode
{
	private string _literalText;	//text to search on

	/// <summary>
	/// Construct literal node
	/// </summary>
	/// <param name="text">Literal search term</param>
	public TermNode(string text) : this(text, 2)
	{
	}

	/// <summary>
	/// Gets literal search term
	/// </summary>
	public string Text
	{
		get
		{
			return _literalText;
		}
	}
}

/// <summary>
/// Node for NOT query operator
/// </summary>
public class NotNode : CompositeQueryNode
{
	/// <summary>
	/// Construct NOT node
	/// </summary>
	/// <param name="child">query child node in NOT expression</param>
	public NotNode(QueryNode child) : base(1)
	{
		if(child is NotNode)
		{
			throw new QueryException("Operation not supported by this query node");
		}

		Add(child);
	}

	/// <summary>
	/// Retrieve query term lists from tree
	/// </summary>
	/// <param name="mustTerms">'Must' term list</param>
	/// <param name="goodTerms">'Good' term list</param>
	/// <param name="badTerms">'Must not' term list</param>
	public override void Extract
	(
		ref IList mustTerms,
		ref IList goodTerms,
		ref IList badTerms
	)
	{
		//Extract terms from child nodes
		foreach(QueryNode child in children)
		{
			child.Extract(ref mustTerms, ref badTerms, ref goodTerms);
		}

	}

	/// <summary>
	/// Create query search string using arbitrary builder class
	/// </summary>
	/// <param name="builder">Query string builder class</param>
	public override void Construct(IQueryBuilder builder)
	{
		if(ChildCount != 1)
		{
			throw new QueryException("Query node cannot be constructed");
		}

		builder.BuildNot();

		this[0].Construct(builder);
	}
}


/// <summary>
/// Query node for OR operator
/// </summary>
public class OrNode : CompositeQueryNode
{
	/// <summary>
	/// Construct OR node
	/// </summary>
	public OrNode()
	{
	}

	/// <summary>
	/// Create query search string using arbitrary builder class
	/// </summary>
	/// <param name="builder">Query string builder class</param>
	public override void Construct(IQueryBuilder builder)
	{
		int childCount = ChildCount;
		if(childCount < 2)
		{
			throw new QueryException("Query node cannot be constructed");
		}

		if(Parent != null)
		{
			builder.BuildGroupStart();
		}
		for(int i=0; i<childCount; i++)
		{
			this[i].Construct(builder);
			if((i+1) < childCount)
			{
				builder.BuildOr();
			}
		}
		if(Parent != null)
		{
			builder.BuildGroupEnd();
		}
	}

	/// <summary>
	/// Check for tree validity
	/// </summary>
	/// <param name="invalidReason">
	/// Reason why tree is invalid, if it is
	/// </param>
	/// <returns>True if tree valid, false otherwise</returns>
	public override bool IsValid(ref string invalidReason)
	{
		//invalid if node has fewer than two children
		bool valid = (ChildCount >= 2);

		if(!valid)
		{
			invalidReason = string.Empty;
		}
		else
		{
			valid = base.IsValid(ref invalidReason);
		}

		return valid;
	}
}
