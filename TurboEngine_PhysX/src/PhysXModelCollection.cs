/*
 * Typed list of PhysXModel built on CollectionBase, where each member casts to or passes through
 * the inner List.
 */
using System;
using System.Collections;
using Microsoft.Xna.Framework.Graphics;

namespace TurboEngine_PhysX
{
    public class PhysXModelCollection : CollectionBase
    {
	    public PhysXModel this[int index]
	    {
		    get
		    {
			    // Throws InvalidCastException if something other than a PhysXModel was stored
			    // through the untyped IList view.
			    return (PhysXModel)List[index];
		    }
		    set
		    {
			    List[index] = value;
		    }
	    }

	    /// <summary>
	    /// Returns the new item's index; duplicates are allowed, and Remove takes out only the
	    /// first match.
	    /// </summary>
	    public int Add(PhysXModel value)
	    {
		    return List.Add(value);
	    }

	    public int IndexOf(PhysXModel value)
	    {
		    return List.IndexOf(value);
	    }

	    public void Insert(int index, PhysXModel value)
	    {
		    List.Insert(index, value);
	    }

	    public void Remove(PhysXModel value)
	    {
		    List.Remove(value);
	    }

	    public bool Contains(PhysXModel value)
	    {
		    return List.Contains(value);
	    }
    }
}
