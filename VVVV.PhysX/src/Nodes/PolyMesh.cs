/*
 * Builds a Direct3D 9 mesh from per-vertex input spreads. From the same vertices and indices it
 * also cooks a PhysX triangle mesh and creates one actor per input transform in the connected
 * scene. The host calls CreateMesh with a device: CreateDXMesh fills the vertex and index buffers,
 * then CreatePh cooks the collision mesh and calls CreateActors. Evaluate watches the flip
 * toggles, vertex changes and transform count, then calls the base class's Reinitialize or
 * rebuilds actors. Scene pin events set and clear the scene field, and PhysX work is skipped while
 * it is null.
 */
#region usings
using System;
using System.ComponentModel.Composition;
using System.Linq;
using SlimDX;
using SlimDX.Direct3D9;

using VVVV.PluginInterfaces.V1;
using VVVV.PluginInterfaces.V2;
using VVVV.PluginInterfaces.V2.EX9;
using VVVV.Utils.VMath;
using VVVV.Utils.VColor;
using VVVV.Core.Logging;
using VVVV.PhysX;

using GalreNia.PhysX;
using VVVV.PhysX.Utils;
using System.Collections.Generic;
using System.IO;


#endregion usings

namespace VVVV.PhysX.Nodes
{
	#region PluginInfo
	[PluginInfo(Name = "PolyMesh", Category = "PhysX", Shortcut = "", Author = "Example Studio", Help = "", AutoEvaluate = false)]
	#endregion PluginInfo
	public class PolyMesh : DXMeshOutPluginBase, IPluginEvaluate
	{
		#region fields & pins
		private IPluginHost2 host;
		
		/// <summary>
		/// Single scene input; its events, not Evaluate, maintain the scene field.
		/// </summary>
		private Pin<Scene> inScene;
		
		/// <summary>
		/// Scene this node registered itself with in inScene_Updated; null before the first update
		/// with a value and after a disconnect.
		/// </summary>
		internal Scene scene;
		

		// Holds mesh data
		private Mesh mesh = null;
		private VertexElement[] meshVertDec = null;
		/// <summary>
		/// Shape holding the cooked triangle mesh, shared by every actor in phActors; CreatePh
		/// disposes and replaces it on each rebuild.
		/// </summary>
		internal TriangleMeshShapeDescription triMeshShapeDesc = null;
		/// <summary>
		/// One actor per transform slice, in transform order, so phActors[i] pairs with
		/// inTransform[i].
		/// </summary>
		internal IList<Actor> phActors = new List<Actor>();


		/// <summary>
		/// A DiffPin, so Evaluate can detect vertex changes through IsChanged.
		/// </summary>
		[Input("Mesh Position", BinSize=1, Order=2)]
		protected internal DiffPin<Vector3> inVertices;

		[Input("Mesh Normal", AllowDefault = false, Order=3)]
		protected internal Pin<Vector3> inNormals;
		
		[Input("Mesh Tangent", AllowDefault = false, Order=4)]
		protected internal Pin<Vector3> inTangents;
		
		[Input("Mesh Binormal", AllowDefault = false, Order=5)]
		protected internal Pin<Vector3> inBinorms;
		
		[Input("Mesh UV", AllowDefault = false, Order=6)]
		protected internal Pin<Vector2> inTexCoords;
		
		[Input("Mesh Diffuse", Order=7, Name = "Mesh Diffuse")]
		protected internal Pin<RGBAColor> inVertCols;

		/// <summary>
		/// Read as flat triples, so the face count is slice count / 3 and a remainder is dropped;
		/// for example, 10 indices give 3 triangles.
		/// </summary>
		[Input("Mesh Indices", AllowDefault = false, AsInt = true, Order=8)]
		protected internal Pin<int> inIndices;

		[Input("FlipNormals", IsSingle = true, DefaultValue=0)]
		Pin<bool> inFlipNormals;
		
		[Input("FlipX", IsSingle = true, DefaultValue=0)]
		Pin<bool> inFlipX;

		/// <summary>
		/// Has no attribute because it is injected through the constructor, where its Updated event
		/// is hooked.
		/// </summary>
		Pin<Matrix> inTransform;

		[Output("Transform")]
		Pin<Matrix> outTransform;

		[Output("Actors")]
		ISpread<PhActor> outActors;


		/// <summary>
		/// Copy of the last transforms seen, compared slice by slice in inTransform_Updated so
		/// unchanged updates are ignored.
		/// </summary>
		private IList<Matrix> inTransformMats = new List<Matrix>();
		/// <summary>
		/// Transform slice count at the previous Evaluate; a difference triggers actor recreation.
		/// </summary>
		private int pInTransCount = 0;
		/// <summary>
		/// Cached pin values, compared with the pins each Evaluate to detect a toggle.
		/// </summary>
		bool flipNormals = false;
		bool flipX = false;
		#endregion fields & pins

		/// <summary>
		/// Hooks the scene connection events and the transform update event; the scene itself is
		/// only taken later, in inScene_Updated.
		/// </summary>
		[ImportingConstructor()]
		public PolyMesh(IPluginHost2 pluginHost, [Input("Scene", IsSingle = true)] Pin<Scene> pinScene, [Input("Transform")] Pin<Matrix> pinTransorm)
			: base(pluginHost)
		{
			host = pluginHost;
			
			inScene = pinScene;
			
			inScene.Connected += OnInSceneConnected;
			inScene.Disconnected += inScene_Disconnected;
			inScene.Updated += inScene_Updated;
			
			inTransform = pinTransorm;
			inTransform.Updated += inTransform_Updated;
		}
		
		
		/// <summary>
		/// Moves existing actors to the current transforms by index without recreating them,
		/// relying on the order CreateActors built.
		/// </summary>
		private void ResetActorsTransform()
		{
			int i = 0;
			foreach(var actor in phActors)
			{
				
				phActors[i].GlobalPose = inTransform[i].SlimDxToPhysXMatrix4x4();
				i++;
			}
		}

		/// <summary>
		/// Disposes every current actor, then builds one actor per transform slice from the shared
		/// triMeshShapeDesc, wraps each as a PhActor output slice and tags it with this node; for
		/// example, 3 transforms give 3 actors and 3 outputs. Callers must ensure scene and
		/// triMeshShapeDesc are set.
		/// </summary>
		internal void CreateActors()
		{
			// Remove existing Actors
			while(phActors.Count > 0) 
			{
				// Always take from the front until the list is empty, so the list is not
				// enumerated while it shrinks.
				var ph = phActors[0];
				phActors.RemoveAt(0);
				ph.Dispose();
			}
			
			// set actors count to number of transforms
			outActors.SliceCount = inTransform.SliceCount;

			// create actor
			int i = 0;
			foreach(var item in inTransform)
			{
				var ph = new ActorDescription();
				ph.Shapes.Add(triMeshShapeDesc);
				var phSphere = scene.phScene.CreateActor(ph);
				phSphere.GlobalPose = item.SlimDxToPhysXMatrix4x4();
				
				// UserData lets code that receives the actor find this node.
				phSphere.UserData = this;
				phActors.Add(phSphere);
				outActors[i] = new PhActor(scene, phSphere, null);
				i++;
				
				scene.Log(LogType.Message, "Actor added...");
			}			
		}

		/// <summary>
		/// Cooks the vertex and index spreads into an in-memory PhysX triangle mesh and wraps it in
		/// a new shape description. It then recreates the actors and runs a zero-length step. It
		/// returns at once without a scene, leaving the old shape and actors untouched.
		/// </summary>
		private void CreatePh()
		{
			// Don't even try to make something if there is no scene
			if (scene == null) return;
						
			// Release the old description
			if (triMeshShapeDesc != null)
			{
				triMeshShapeDesc.Dispose();
				triMeshShapeDesc = null;
			}

			TriangleMeshDescription triMeshDesc = new TriangleMeshDescription();
			triMeshDesc.VertexCount = inVertices.SliceCount;
			// Integer division; for example, 9 indices give 3 triangles.
			triMeshDesc.TriangleCount = inIndices.SliceCount / 3;
			
			if (flipNormals) triMeshDesc.Flags |= MeshFlag.FlipNormals;
			
			triMeshDesc.AllocateVertices<Vector3>(inVertices.SliceCount);
			triMeshDesc.AllocateTriangles<int>(triMeshDesc.TriangleCount);
			
		    // Every vertex has X negated before cooking, independent of flipX; for example,
		    // (1,2,3) becomes (-1,2,3).
		    Vector3[] verts = new Vector3[inVertices.SliceCount];
		    for (int i = 0; i < verts.Length; i++)
		    {
				Vector3 p = inVertices[i];
				p.X = p.X*-1;
				verts[i] = p;
		    }
		
		    // Both streams were sized by the Allocate calls above to hold exactly these arrays.
		    triMeshDesc.VerticesStream.SetData(verts); 
		    triMeshDesc.TriangleStream.SetData(inIndices.ToArray()); 

			// This stream will hold the resulting mesh
		    MemoryStream stream = new MemoryStream();

			// Initialize the cooking library
		    Cooking.InitializeCooking(new ConsoleOutputStream());
		    
		    // Cook the triangle mesh
		    Cooking.CookTriangleMesh(triMeshDesc, stream);
		
		    // Close the cooking library
		    Cooking.CloseCooking();

			// Important for the resulting stream
			stream.Position = 0L;

			// Create a triangle mesh from the cooked data
			TriangleMesh triangleMesh = scene.phCore.CreateTriangleMesh(stream);
			
			// The old description was disposed above; the actors created next reference this new
			// one.
			triMeshShapeDesc = new TriangleMeshShapeDescription();
			triMeshShapeDesc.TriangleMesh = triangleMesh;
			CreateActors();
		    // Simulates zero time and blocks until rigid-body results are ready, so the scene
		    // takes in the new actors without advancing time.
		    scene.phScene.Simulate(0.0f);
		    scene.phScene.FetchResults(SimulationStatus.RigidBodyFinished, true);
		}
		
		/// <summary>
		/// Writes interleaved vertex data in the same order and under the same conditions
		/// CreateDXMesh used for the declaration: position, normal, tangent, binormal, color, UV.
		/// An optional spread counts only when connected and its slice count equals the vertex
		/// count. Both methods must compute these flags identically or the bytes would not match
		/// the layout.
		/// </summary>
		private void WriteVertices(DataStream vb)
		{
			bool hasNormals = (inNormals.PluginIO.IsConnected && inNormals.SliceCount == inVertices.SliceCount);
			bool hasTangents = (inTangents.PluginIO.IsConnected && inTangents.SliceCount == inVertices.SliceCount);
			bool hasBinormals = (inBinorms.PluginIO.IsConnected && inBinorms.SliceCount == inVertices.SliceCount);
			bool hasCoords = (inTexCoords.PluginIO.IsConnected && inTexCoords.SliceCount == inVertices.SliceCount);
			bool hasColors = (inVertCols.PluginIO.IsConnected && inVertCols.SliceCount == inVertices.SliceCount);
			
			int assumedFaceCount = inIndices.SliceCount/3;
			int assumedVertCount = inVertices.SliceCount;
			
			for(int i = 0; i < assumedVertCount; i++)
			{
				//write default vertex data first
				Vector3 v = inVertices[i];
				
				// Only the rendered position follows flipX; normals and the other attributes are
				// written unchanged.
				if(flipX)
				{
					v.X = v.X*-1;
				}
				
				vb.Write(v);
				
				if(hasNormals)
				{
					vb.Write(inNormals[i]);
				}
				
				if(hasTangents)
				{
					vb.Write(inTangents[i]);
				}
				
				if(hasBinormals)
				{
					vb.Write(inBinorms[i]);
				}
				
				if(hasColors)
				{
					// Written as four floats to match the Float4 color element.
					vb.Write(Conv.RGBAColorToVector4(inVertCols[i]));
				}
				
				if(hasCoords)
				{
					vb.Write(inTexCoords[i]);
				}
			}
		}
		
		/// <summary>
		/// Builds the vertex declaration from whichever optional spreads are present, creates a
		/// dynamic mesh with 32-bit indices and fills it, then rebuilds the PhysX mesh. When
		/// vertices or indices are missing or empty it does nothing, and mesh keeps its previous
		/// value.
		/// </summary>
		private void CreateDXMesh(Device dev)
		{
			bool hasVertices = inVertices.PluginIO.IsConnected && inVertices.SliceCount > 0;
			bool hasIndices = inIndices.PluginIO.IsConnected && inIndices.SliceCount > 0;
			bool hasNormals = (inNormals.PluginIO.IsConnected && inNormals.SliceCount == inVertices.SliceCount);
			bool hasTangents = (inTangents.PluginIO.IsConnected && inTangents.SliceCount == inVertices.SliceCount);
			bool hasBinormals = (inBinorms.PluginIO.IsConnected && inBinorms.SliceCount == inVertices.SliceCount);
			bool hasCoords = (inTexCoords.PluginIO.IsConnected && inTexCoords.SliceCount == inVertices.SliceCount);
			bool hasColors = (inVertCols.PluginIO.IsConnected && inVertCols.SliceCount == inVertices.SliceCount);
		
			if (hasVertices && hasIndices)
			{
				IList<VertexElement> decls = new System.Collections.Generic.List<VertexElement>();
				// Running byte offset of the next element; for example, position plus normal plus
				// color places color at offset 24.
				short elementSize = 0;
				
				decls.Add(new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0));
				elementSize += 4*3;
				
				if(hasNormals) //assume same count as verts
				{
					decls.Add(new VertexElement(0, elementSize, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Normal, 0));
					elementSize += 4*3;
				}
				
				if(hasTangents) //assume same count as verts
				{
					decls.Add(new VertexElement(0, elementSize, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Tangent, 0));
					elementSize += 4*3;
				}
				
				if(hasBinormals) //assume same count as verts
				{
					decls.Add(new VertexElement(0, elementSize, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Binormal, 0));
					elementSize += 4*3;
				}
				
				if(hasColors) //assume same count as verts
				{
					decls.Add(new VertexElement(0, elementSize, DeclarationType.Float4, DeclarationMethod.Default, DeclarationUsage.Color, 0));
					elementSize += 4*4;
				}
				
				if(hasCoords) //assume same count as verts
				{
					decls.Add(new VertexElement(0, elementSize, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.TextureCoordinate, 0));
					elementSize += 4*4;
				}
				
				if(scene != null) scene.Log(LogType.Message, "Update Mesh Data...");
				
				// Direct3D requires this end marker to terminate the declaration array.
				decls.Add(VertexElement.VertexDeclarationEnd);
				meshVertDec = decls.ToArray();
				
				int FaceCount = inIndices.SliceCount / 3;
				int VertexCount = inVertices.SliceCount;
				// Use32Bit matches the Int32 indices written below.
				mesh = new Mesh(dev, FaceCount, VertexCount, MeshFlags.Dynamic | MeshFlags.Use32Bit, meshVertDec);

				// Discard is used because both buffers are filled completely.
				var vb = mesh.LockVertexBuffer(LockFlags.Discard);
				var ib = mesh.LockIndexBuffer(LockFlags.Discard);

				WriteVertices(vb);

				ib.WriteRange<Int32>(inIndices.ToArray());
				
				mesh.UnlockVertexBuffer();
				mesh.UnlockIndexBuffer();

				// The PhysX mesh is rebuilt from the same spreads each time the Direct3D mesh is
				// created.
				CreatePh();
				
			}
		}
		
		//called each frame by vvvv
		public void Evaluate(int SpreadMax)
		{	
			// Each flag change is cached even without a scene, but Reinitialize is only called
			// when a scene is set.
			if (flipNormals != inFlipNormals[0])
			{
				flipNormals = inFlipNormals[0];
				if (scene != null) 
				{
					scene.Log(LogType.Message, "Flip Normals Changed");
					Reinitialize();
				}
			}
			
			if (flipX != inFlipX[0])
			{
				flipX = inFlipX[0];
				if (scene != null) 
				{
					scene.Log(LogType.Message, "Flip Normals Changed");
					Reinitialize();
				}
			}
			
			if (inVertices.IsChanged)
			{
				if (scene != null)
				{
					scene.Log(LogType.Message, "Vert Changed");
					Reinitialize();
				}
			}
			
			// A change in transform count recreates all actors; changed values at the same count
			// are handled by inTransform_Updated, which moves existing actors.
			if(pInTransCount != inTransform.SliceCount)
			{
				pInTransCount = inTransform.SliceCount;
				if (triMeshShapeDesc != null && scene != null) CreateActors();
				
			}
			
			

		}

		
		/// <summary>
		/// Returns the field, which keeps its previous value when CreateDXMesh found no usable
		/// input.
		/// </summary>
		protected override Mesh CreateMesh(Device device)
		{
			CreateDXMesh(device);
			return mesh;
		}

		/// <summary>
		/// Left empty; mesh content changes only through CreateMesh.
		/// </summary>
		protected override void UpdateMesh(Mesh mesh)
		{
			
		}
		
		
		/// <summary>
		/// Unregisters from the scene and disposes all actors; triMeshShapeDesc is kept.
		/// </summary>
		void inScene_Disconnected(object sender, PinConnectionEventArgs args)
		{
			if (scene != null) scene.PolyMeshes.Remove(this);
			scene = null;
			while(phActors.Count > 0) 
			{
				var ph = phActors[0];
				phActors.RemoveAt(0);
				ph.Dispose();
			}
		}
		
		/// <summary>
		/// Only when the count or any matrix differs from the cached copy are the transforms copied
		/// to the output and cache and the actors moved.
		/// </summary>
		void inTransform_Updated(object sender, System.EventArgs args)
		{
			bool hasChanged = false;
			if(inTransform.SliceCount != inTransformMats.Count)
			{
				hasChanged = true;
			}
			else
			{
				for(int i = 0; i < inTransform.SliceCount; i++)
				{
					if(!inTransformMats[i].Equals(inTransform[i]))
					{
						hasChanged = true;
						break;
					}
				}

			}
			if(hasChanged)
			{
				outTransform.SliceCount = inTransform.SliceCount;
				inTransformMats.Clear();
				for(int i = 0; i < inTransform.SliceCount; i++)
				{
					outTransform[i] = inTransform[i];
					inTransformMats.Add(inTransform[i]);
				}
				ResetActorsTransform();
			}
		}
		
		/// <summary>
		/// Connecting only clears the scene; the next Updated event with a value sets it again.
		/// </summary>
		void OnInSceneConnected(object sender, PinConnectionEventArgs e)
		{
			scene = null;
		}

		/// <summary>
		/// Registers once per connection: while scene is set, later updates do not replace it.
		/// </summary>
		void inScene_Updated(object sender, System.EventArgs args)
		{
			if (inScene[0] != null) 
			{
				if (scene == null) 
				{
					scene = inScene[0];
					scene.PolyMeshes.Add(this);

				}
			}
		}
	}
}
