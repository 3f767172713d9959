using System;
using System.Runtime.InteropServices;

namespace GalreNia.PhysX
{
	[Flags]
	public enum MeshFlag
	{
		FlipNormals = 1,
		Indices16Bit = 2
	}

	public enum ClothMeshFlag
	{
		Tearable = 0x100
	}

	[Flags]
	public enum ConvexFlag
	{
		FlipNormals = 1,
		ComputeConvex = 4
	}

	/// <summary>
	/// A block of unmanaged memory that a description points to; values are written and read as they lie in memory.
	/// </summary>
	public class PhysXStream : IDisposable
	{
		private IntPtr _memory;
		private readonly int _size;
		private int _position;

		internal PhysXStream(int size)
		{
			_size = size;
			_memory = Marshal.AllocHGlobal(Math.Max(size, 1));
		}

		internal unsafe void* Pointer
		{
			get { return (void*)_memory; }
		}

		/// <summary>
		/// Writes value at the current position and moves past it.
		/// </summary>
		public void Write<T>(T value) where T : struct
		{
			int size = Marshal.SizeOf(typeof(T));
			if (_position + size > _size)
				throw new ArgumentOutOfRangeException("value", "The stream is full.");
			Marshal.StructureToPtr(value, _memory + _position, false);
			_position += size;
		}

		/// <summary>
		/// Writes data from the start of the stream, as much of it as the stream holds.
		/// </summary>
		public void SetData<T>(T[] data) where T : struct
		{
			_position = 0;
			foreach (T value in data)
				if (_position + Marshal.SizeOf(typeof(T)) <= _size)
					Write(value);
		}

		/// <summary>
		/// The stream's whole content as values of T.
		/// </summary>
		public T[] GetData<T>() where T : struct
		{
			int size = Marshal.SizeOf(typeof(T));
			T[] data = new T[_size / size];
			for (int i = 0; i < data.Length; i++)
				data[i] = (T)Marshal.PtrToStructure(_memory + i * size, typeof(T));
			return data;
		}

		public void Dispose()
		{
			if (_memory != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(_memory);
				_memory = IntPtr.Zero;
			}
		}
	}

	/// <summary>
	/// The vertices and triangles of a mesh to cook, as triangle and cloth mesh descriptions hold them.
	/// </summary>
	public abstract class SimpleTriangleMeshDescription : IDisposable
	{
		private unsafe void* _desc;
		private readonly unsafe NxSimpleTriangleMesh* _mesh;

		internal unsafe SimpleTriangleMeshDescription(void* desc, NxSimpleTriangleMesh* mesh)
		{
			_desc = desc;
			_mesh = mesh;
		}

		public unsafe int VertexCount
		{
			get { return _mesh->numVertices; }
			set { _mesh->numVertices = value; }
		}

		public unsafe int TriangleCount
		{
			get { return _mesh->numTriangles; }
			set { _mesh->numTriangles = value; }
		}

		public unsafe MeshFlag Flags
		{
			get { return (MeshFlag)_mesh->flags; }
			set { _mesh->flags = (uint)value; }
		}

		public PhysXStream VerticesStream { get; private set; }
		public PhysXStream TriangleStream { get; private set; }

		public unsafe PhysXStream AllocateVertices<T>(int count) where T : struct
		{
			VerticesStream = new PhysXStream(count * Marshal.SizeOf(typeof(T)));
			_mesh->points = VerticesStream.Pointer;
			return VerticesStream;
		}

		/// <summary>
		/// Allocates room for count triangles of three values of T each.
		/// </summary>
		public unsafe PhysXStream AllocateTriangles<T>(int count) where T : struct
		{
			TriangleStream = new PhysXStream(3 * count * Marshal.SizeOf(typeof(T)));
			_mesh->triangles = TriangleStream.Pointer;
			return TriangleStream;
		}

		internal unsafe void* Description
		{
			get { return _desc; }
		}

		public unsafe void Dispose()
		{
			if (_desc != null)
			{
				void* desc = _desc;
				_desc = null;
				NativeMethods.delete(desc);
				if (VerticesStream != null) VerticesStream.Dispose();
				if (TriangleStream != null) TriangleStream.Dispose();
			}
		}
	}

	/// <summary>
	/// The points and triangles of a triangle mesh to cook.
	/// </summary>
	public class TriangleMeshDescription : SimpleTriangleMeshDescription
	{
		public unsafe TriangleMeshDescription() : this(NativeMethods.NxTriangleMeshDesc_New())
		{
		}

		private unsafe TriangleMeshDescription(NxTriangleMeshDesc* desc) : base(desc, &desc->mesh)
		{
		}

		internal unsafe NxTriangleMeshDesc* UnmanagedPointer
		{
			get { return (NxTriangleMeshDesc*)Description; }
		}
	}

	/// <summary>
	/// The points, and optionally triangles, of a convex mesh to cook.
	/// </summary>
	public class ConvexMeshDescription : IDisposable
	{
		private unsafe NxConvexMeshDesc* _desc;

		public unsafe ConvexMeshDescription()
		{
			_desc = NativeMethods.NxConvexMeshDesc_New();
		}

		public unsafe int PointCount
		{
			get { return _desc->mesh.numVertices; }
			set { _desc->mesh.numVertices = value; }
		}

		public unsafe int TriangleCount
		{
			get { return _desc->mesh.numTriangles; }
			set { _desc->mesh.numTriangles = value; }
		}

		public unsafe ConvexFlag Flags
		{
			get { return (ConvexFlag)_desc->mesh.flags; }
			set { _desc->mesh.flags = (uint)value; }
		}

		public PhysXStream PointsStream { get; private set; }
		public PhysXStream TriangleStream { get; private set; }

		public unsafe PhysXStream AllocatePoints<T>(int count) where T : struct
		{
			PointsStream = new PhysXStream(count * Marshal.SizeOf(typeof(T)));
			_desc->mesh.points = PointsStream.Pointer;
			return PointsStream;
		}

		public unsafe PhysXStream AllocateTriangles<T>(int count) where T : struct
		{
			TriangleStream = new PhysXStream(3 * count * Marshal.SizeOf(typeof(T)));
			_desc->mesh.triangles = TriangleStream.Pointer;
			return TriangleStream;
		}

		internal unsafe NxConvexMeshDesc* UnmanagedPointer
		{
			get { return _desc; }
		}

		public unsafe void Dispose()
		{
			if (_desc != null)
			{
				NxConvexMeshDesc* desc = _desc;
				_desc = null;
				NativeMethods.delete(desc);
				if (PointsStream != null) PointsStream.Dispose();
				if (TriangleStream != null) TriangleStream.Dispose();
			}
		}
	}

	/// <summary>
	/// Turns mesh descriptions into the streams that Core creates meshes from.
	/// </summary>
	public static class Cooking
	{
		/// <summary>
		/// Starts cooking; its errors go to outputStream.
		/// </summary>
		public static unsafe bool InitializeCooking(UserOutputStream outputStream)
		{
			return NativeMethods.NxInitCooking(outputStream.UnmanagedPointer);
		}

		/// <summary>
		/// Starts cooking without an output stream of its own.
		/// </summary>
		public static unsafe bool InitializeCooking()
		{
			return NativeMethods.NxInitCooking(null);
		}

		public static unsafe bool CookClothMesh(ClothMeshDescription description, System.IO.Stream stream)
		{
			return NativeMethods.NxCookClothMesh(description.UnmanagedPointer, stream);
		}

		public static unsafe bool CookTriangleMesh(TriangleMeshDescription description, System.IO.Stream stream)
		{
			return NativeMethods.NxCookTriangleMesh(description.UnmanagedPointer, stream);
		}

		public static unsafe bool CookConvexMesh(ConvexMeshDescription description, System.IO.Stream stream)
		{
			return NativeMethods.NxCookConvexMesh(description.UnmanagedPointer, stream);
		}

		public static void CloseCooking()
		{
			NativeMethods.NxCloseCooking();
		}
	}
}
