namespace GalreNia.PhysX
{
	/// <summary>
	/// Base of the joints; holds the native joint pointer.
	/// </summary>
	public class Joint
	{
		private unsafe NxJoint* _joint;

		internal unsafe Joint(NxJoint* joint)
		{
			_joint = joint;
		}

		internal unsafe NxJoint* UnmanagedPointer
		{
			get { return _joint; }
		}
	}

	/// <summary>
	/// Base of the joint descriptions; holds the native description pointer.
	/// </summary>
	public class JointDescription
	{
		private unsafe NxJointDesc* _desc;

		internal unsafe JointDescription(NxJointDesc* desc)
		{
			_desc = desc;
		}

		public virtual unsafe bool IsValid()
		{
			return NativeMethods.NxJointDesc_isValid(_desc);
		}

		internal unsafe NxJointDesc* UnmanagedPointer
		{
			get { return _desc; }
		}
	}

	/// <summary>
	/// One sample of a height field.
	/// </summary>
	public struct HeightFieldSample
	{
	}
}
