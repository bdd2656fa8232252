/*
 * Keeps distinct IComparable items in a top-down splay tree. Add, Remove and Contains each first
 * splay the item, which brings it or its nearest neighbour to the root, and then act on the root.
 * Equality means CompareTo returns zero, so an item equal to one already present is not added
 * again. ToArray walks the tree in order into a buffer sized by the count, giving the items in
 * ascending order.
 */
using System;

/// <summary>A self-adjusting binary search tree of comparable items.</summary>
public class SplayTree
{
	private Node root;
	private uint count;
	private IComparable[] buffer;
	private uint position;

	public SplayTree()
	{
	}

	/// <summary>Adds an item unless an equal one is already present.</summary>
	/// <returns>True if the item was added; otherwise false.</returns>
	public bool Add(IComparable item)
	{
		Node node = new Node();
		node.value = item;
		if (root == null)
		{
			root = node;
			count++;
			return true;
		}

		// After the splay the root holds the nearest item, so the new node takes over the root's
		// smaller or larger side and the old root becomes its child; an equal root means a
		// duplicate, and nothing changes.
		Splay(item);
		int comparison = item.CompareTo(root.value);
		if (comparison < 0)
		{
			node.left = root.left;
			node.right = root;
			root.left = null;
			root = node;
			count++;
			return true;
		}
		if (comparison > 0)
		{
			node.right = root.right;
			node.left = root;
			root.right = null;
			root = node;
			count++;
			return true;
		}
		return false;
	}

	/// <summary>Removes the item equal to the given one.</summary>
	/// <returns>True if an item was removed; otherwise false.</returns>
	public bool Remove(IComparable item)
	{
		if (root == null)
		{
			return false;
		}

		Splay(item);
		if (item.CompareTo(root.value) == 0)
		{
			Node replacement;
			if (root.left == null)
			{
				replacement = root.right;
			}
			else
			{
				Node removed = root;
				root = root.left;
				// Every item in the left subtree is smaller than the removed one, so splaying for
				// it raises the largest to the root; that root then has an empty right side, which
				// takes the removed node's right subtree.
				Splay(item);
				replacement = root;
				replacement.right = removed.right;
			}
			root = replacement;
			count--;
			return true;
		}
		return false;
	}

	public bool Contains(IComparable item)
	{
		if (root == null)
		{
			return false;
		}

		// Even a lookup reshapes the tree, since it splays first.
		Splay(item);
		return root.value.CompareTo(item) == 0;
	}

	/// <summary>Returns the items in ascending order.</summary>
	public IComparable[] ToArray()
	{
		buffer = new IComparable[count];
		position = 0;
		Collect(root);
		return buffer;
	}

	private void Splay(IComparable item)
	{
		if (root == null)
		{
			return;
		}

		Node rotated;
		// The header's right link collects the chain of smaller nodes and its left link the chain
		// of larger ones; after the loop both chains are hung under the final root.
		Node header = new Node();
		Node leftMax = header;
		Node rightMin = header;

		while (true)
		{
			if (item.CompareTo(root.value) < 0)
			{
				if (root.left == null)
				{
					break;
				}
				if (item.CompareTo(root.left.value) < 0)
				{
					rotated = root.left;
					root.left = rotated.right;
					rotated.right = root;
					root = rotated;
					if (root.left == null)
					{
						break;
					}
				}
				rightMin.left = root;
				rightMin = root;
				root = root.left;
			}
			else
			{
				if (item.CompareTo(root.value) <= 0 || root.right == null)
				{
					break;
				}
				if (item.CompareTo(root.right.value) > 0)
				{
					rotated = root.right;
					root.right = rotated.left;
					rotated.left = root;
					root = rotated;
					if (root.right == null)
					{
						break;
					}
				}
				leftMax.right = root;
				leftMax = root;
				root = root.right;
			}
		}

		leftMax.right = root.left;
		rightMin.left = root.right;
		root.left = header.right;
		root.right = header.left;
	}

	private void Collect(Node node)
	{
		if (node == null)
		{
			return;
		}
		Collect(node.left);
		buffer[position] = node.value;
		position++;
		Collect(node.right);
	}

	[Serializable]
	private class Node
	{
		public IComparable value;
		public Node left;
		public Node right;

		public Node()
		{
		}
	}
}
