using System;
using System.Collections;
using Microsoft.Xna.Framework.Graphics;

namespace TurboEngine_PhysX
{
    /// <summary>
    /// Typed wrapper over CollectionBase that stores PhysXModel entries.
    /// </summary>
    public class PhysXModelCollection : CollectionBase
    {
	    public PhysXModel this[int index]
	    {
		    get
		    {
			    // Items added through the untyped IList interface can be any object, and the cast
			    // then throws InvalidCastException.
			    PhysXModel Model = (PhysXModel)List[index];
			    return Model;
		    }
		    set
		    {
			    List[index] = value;
		    }
	    }

	    public int Add(PhysXModel value)
	    {
		    // Returns the index where the value was placed.
		    int i = List.Add(value);
		    return i;
	    }

	    public int IndexOf(PhysXModel value)
	    {
		    int i = List.IndexOf(value);
		    return i;
	    }

	    public void Insert(int index, PhysXModel value)
	    {
		    List.Insert(index, value);
	    }

	    public void Remove(PhysXModel value)
	    {
		    // CollectionBase throws ArgumentException when the value is not in the list.
		    List.Remove(value);
	    }

	    public bool Contains(PhysXModel value)
	    {
		    bool b = List.Contains(value);
		    return b;
	    }
    }
}
