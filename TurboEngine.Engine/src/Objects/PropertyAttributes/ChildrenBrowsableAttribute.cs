/*
 * Attribute carrying one flag, IsChildrenBrowsable, which its constructor sets.
 */
using System;

namespace TurboEngine.Engine.Objects.PropertyAttributes
{
    public class ChildrenBrowsableAttribute : Attribute
    {
        public bool IsChildrenBrowsable { get; set; }

        public ChildrenBrowsableAttribute(bool isChildrenBrowsable)
        {
            this.IsChildrenBrowsable = isChildrenBrowsable;
        }
    }
}
