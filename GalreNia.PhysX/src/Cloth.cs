/*
 * Wraps the native cloth objects: a cooked cloth mesh, a cloth descriptor and a live cloth.
 * ClothDescription owns the native descriptor, and its MeshData writes buffer pointers straight
 * into the mesh-data block embedded in that descriptor. The descriptor is passed to
 * Scene.CreateCloth through UnmanagedPointer. The resulting Cloth keeps its scene so that Dispose
 * can release it through the scene. MeshData and the native descriptor share memory, so MeshData
 * must not be used after the description is disposed.
 */
using System;
using System.Runtime.InteropServices;
using GalreNia.PhysX.MathPrimitives;

namespace GalreNia.PhysX
{
	[Flags]
	public enum ClothFlag
	{
		Pressure = 1,
		Static = 2,
		DisableCollision = 4,
		SelfCollision = 8,
		Visualization = 16,
		Gravity = 32,
		Bending = 64,
		BendingOrthogonal = 128,
		Damping = 256,
		CollisionTwoway = 512,
		TriangleCollision = 2048,
		Tearable = 4096
	}

	[Flags]
	public enum ClothAttachmentFlag
	{
		None = 0,
		TwoWay = 1,
		Tearable = 2
	}

	/// <summary>
	/// The points and triangles of a cloth mesh to cook.
	/// </summary>
	public class ClothMeshDescription : SimpleTriangleMeshDescription
	{
		public unsafe ClothMeshDescription() : this(NativeMethods.NxClothMeshDesc_New())
		{
		}

		/// <summary>
		/// The base gets both the whole descriptor and the address of its embedded mesh field, and
		/// UnmanagedPointer casts Description back to the cloth descriptor type.
		/// </summary>
		private unsafe ClothMeshDescription(NxClothMeshDesc* desc) : base(desc, &desc->mesh)
		{
		}

		internal unsafe NxClothMeshDesc* UnmanagedPointer
		{
			get { return (NxClothMeshDesc*)Description; }
		}
	}

	/// <summary>
	/// A cooked cloth mesh, made by Core.CreateClothMesh.
	/// </summary>
	public class ClothMesh : CookedMesh
	{
		internal unsafe ClothMesh(Core core, NxClothMesh* mesh) : base(core, mesh)
		{
		}

		internal unsafe NxClothMesh* UnmanagedPointer
		{
			get { return (NxClothMesh*)Mesh; }
		}
	}

	/// <summary>
	/// The buffers that a cloth's simulated mesh is written to.
	/// </summary>
	public class MeshData
	{
		/// <summary>
		/// Points inside memory owned by another native descriptor, such as ClothDescription's
		/// _desc, so it is valid only while that descriptor lives.
		/// </summary>
		private readonly unsafe NxMeshData* _data;

		internal unsafe MeshData(NxMeshData* data)
		{
			_data = data;
		}

		public PhysXStream NormalsStream { get; private set; }

		/// <summary>
		/// The byte size is count times the marshalled size of T; for example, 100 vertices of a
		/// 12-byte struct give 1200 bytes. Only the native pointer is stored here, and the stream
		/// is not kept, unlike normals.
		/// </summary>
		public unsafe PhysXStream AllocatePositions<T>(int count) where T : struct
		{
			PhysXStream positions = new PhysXStream(count * Marshal.SizeOf(typeof(T)));
			_data->verticesPosBegin = positions.Pointer;
			return positions;
		}

		public unsafe PhysXStream AllocateNormals<T>(int count) where T : struct
		{
			// A second call replaces NormalsStream and repoints the native field at the new
			// buffer.
			NormalsStream = new PhysXStream(count * Marshal.SizeOf(typeof(T)));
			_data->verticesNormalBegin = NormalsStream.Pointer;
			return NormalsStream;
		}

		public unsafe PhysXStream AllocateIndices<T>(int count) where T : struct
		{
			PhysXStream indices = new PhysXStream(count * Marshal.SizeOf(typeof(T)));
			_data->indicesBegin = indices.Pointer;
			return indices;
		}

		public unsafe int MaximumVertices { get { return _data->maxVertices; } set { _data->maxVertices = value; } }
		public unsafe int MaximumIndices { get { return _data->maxIndices; } set { _data->maxIndices = value; } }
		public unsafe int NumberOfVertices { get { return _data->numVertices; } set { _data->numVertices = value; } }
		public unsafe int NumberOfIndices { get { return _data->numIndices; } set { _data->numIndices = value; } }
	}

	/// <summary>
	/// Describes a cloth: its cooked mesh, flags and the buffers its mesh is written to.
	/// </summary>
	public class ClothDescription : IDisposable
	{
		private unsafe NxClothDesc* _desc;
		private ClothMesh _clothMesh;

		public unsafe ClothDescription()
		{
			_desc = NativeMethods.NxClothDesc_New();
			// Gravity is the only default flag; assigning Flags replaces it rather than adding to
			// it.
			_desc->flags = (uint)ClothFlag.Gravity;
			MeshData = new MeshData(&_desc->meshData);
		}

		public unsafe ClothMesh ClothMesh
		{
			get { return _clothMesh; }
			set
			{
				_clothMesh = value;
				// The managed reference and the native pointer are kept in step, and null clears
				// both.
				_desc->clothMesh = value == null ? null : value.UnmanagedPointer;
			}
		}

		public unsafe ClothFlag Flags
		{
			get { return (ClothFlag)_desc->flags; }
			set { _desc->flags = (uint)value; }
		}

		public unsafe float BendingStiffness
		{
			get { return _desc->bendingStiffness; }
			set { _desc->bendingStiffness = value; }
		}

		public unsafe float TearFactor
		{
			get { return _desc->tearFactor; }
			set { _desc->tearFactor = value; }
		}

		public MeshData MeshData { get; private set; }

		internal unsafe NxClothDesc* UnmanagedPointer
		{
			get { return _desc; }
		}

		public unsafe void Dispose()
		{
			if (_desc != null)
			{
				NxClothDesc* desc = _desc;
				// The field is cleared before the delete, so a second Dispose does nothing.
				_desc = null;
				NativeMethods.delete(desc);
			}
		}
	}

	/// <summary>
	/// A cloth in a scene, made by Scene.CreateCloth.
	/// </summary>
	public class Cloth : IDisposable
	{
		private readonly Scene _scene;
		private unsafe NxCloth* _cloth;

		internal unsafe Cloth(Scene scene, NxCloth* cloth)
		{
			_scene = scene;
			_cloth = cloth;
		}

		/// <summary>
		/// Attaches the cloth's vertices that lie inside the shape to it.
		/// </summary>
		public unsafe void AttachToShape(Shape shape, ClothAttachmentFlag flags)
		{
			NativeMethods.NxCloth_attachToShape(_cloth, shape.UnmanagedPointer, (uint)flags);
		}

		public unsafe void DetachFromShape(Shape shape)
		{
			NativeMethods.NxCloth_detachFromShape(_cloth, shape.UnmanagedPointer);
		}

		internal unsafe NxCloth* UnmanagedPointer
		{
			get { return _cloth; }
		}

		public unsafe Vector3 GetVertexPosition(int vertexIndex)
		{
			// vertexIndex goes to the native call without any range check here.
			return Vector3.FromNative(NativeMethods.NxCloth_getPosition(_cloth, vertexIndex));
		}

		public unsafe void Dispose()
		{
			if (_cloth != null)
			{
				NxCloth* cloth = _cloth;
				_cloth = null;
				// The release is skipped when the scene's native pointer is already null. The
				// cloth pointer is cleared in either case, so repeated calls do nothing.
				if (_scene.UnmanagedPointer != null)
					NativeMethods.NxScene_releaseCloth(_scene.UnmanagedPointer, cloth);
			}
		}
	}
}
