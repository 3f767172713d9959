/*
 * Wraps one native physics collection pointer so scenes, actors, joints, meshes and other physics
 * objects can be registered in it and queried afterwards. Each Add method forwards that pointer
 * with the object's own UnmanagedPointer, and optional user-property and id strings are converted
 * to unmanaged strings first. The query methods turn native unsigned counts and strings back into
 * int and string. Some methods set native options shared by all collections and never use the
 * pointer. Every pointer-based call must happen between construction and Dispose, because Dispose
 * sets the pointer to null and later calls would pass null to native code.
 */
using System;
using System.Collections.Generic;
using SlimDX;
using NXU;

namespace GalreNia.PhysX.Utilities
{
    public partial class PhysicsCollection : IDisposable
    {
        #region Fields

        /// <summary>
        /// Native collection owned by this wrapper and released when it is disposed. The
        /// description lists below are managed-side fields.
        /// </summary>
        unsafe NxuPhysicsCollection* _physicsCollection;

        /// <summary>
        /// There is a single core description but a list for each mesh kind and for scenes, so the
        /// managed side can hold several descriptions of each kind and only one core.
        /// </summary>
        CoreDescription _coreDesc;
        List<ConvexMeshDescription> _convexMeshDesc;
        List<TriangleMeshDescription> _triangleMeshDesc;
        List<HeightFieldDescription> _heightFieldDesc;
        List<ClothMeshDescription> _clothMeshDesc;
        List<SoftBodyMeshDescription> _softBodyMeshDesc;
        List<SceneDescription> _sceneDesc;

        #endregion

        #region Constructors

        /// <summary>
        /// Takes ownership of the given pointer; it is released in FreeUnmanaged.
        /// </summary>
        internal unsafe PhysicsCollection(NxuPhysicsCollection* collection)
        {
            // The pointer is stored without a null check. A null pointer is accepted here and then
            // passed to every later native call.
            this._physicsCollection = collection;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Delegates to the four-argument overload, passing null for the last two arguments.
        /// </summary>
        public bool InstantiateCollection(Core core, Scene scene)
        {
            return this.InstantiateCollection(core, scene, null, null);
        }

        /// <summary>
        /// Passes null for the scene as well as for the last two arguments, so only the core is
        /// given to the four-argument overload.
        /// </summary>
        public bool InstantiateCollection(Core core)
        {
            return this.InstantiateCollection(core, null, null, null);
        }

        /// <summary>
        /// The enum is passed to native code as its unsigned value.
        /// </summary>
        public unsafe bool AddParameter(PhysicsParameter parameter, float value)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddParameter(_physicsCollection, (uint)parameter, value);
        }

        public unsafe bool AddCore(Core core)
        {
            // The Core argument is dereferenced in managed code to read its UnmanagedPointer, so a
            // null core throws NullReferenceException before native code runs. The same holds for
            // the object parameter of every Add method below.
            return NativeMethods.NxuNxuPhysicsCollectionaddCore(_physicsCollection, core.UnmanagedPointer);
        }

        /// <summary>
        /// User properties and id are converted to unmanaged strings. The single-argument overload
        /// passes null for both.
        /// </summary>
        public unsafe bool AddScene(Scene scene, string userProperties, string id)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddScene(_physicsCollection, scene.UnmanagedPointer, Functions.ManagedToUnmanagedString(userProperties), Functions.ManagedToUnmanagedString(id));
        }

        public unsafe bool AddScene(Scene scene)
        {
            // Passes null straight to native code instead of converting null strings, so neither
            // user properties nor an id are recorded for the scene.
            return NativeMethods.NxuNxuPhysicsCollectionaddScene(_physicsCollection, scene.UnmanagedPointer, null, null);
        }

        /// <summary>
        /// Like AddScene, but it goes through the native add-entire-scene call. Its last native
        /// argument is always null here.
        /// </summary>
        public unsafe bool AddEntireScene(Scene scene, string userProperties, string id)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddEntireScene(_physicsCollection, scene.UnmanagedPointer, Functions.ManagedToUnmanagedString(userProperties), Functions.ManagedToUnmanagedString(id), null);
        }

        public unsafe bool AddEntireScene(Scene scene)
        {
            // All three optional native arguments are null here: no user properties, no id and no
            // final argument.
            return NativeMethods.NxuNxuPhysicsCollectionaddEntireScene(_physicsCollection, scene.UnmanagedPointer, null, null, null);
        }

        public unsafe bool AddActor(Actor actor, string userProperties, string id)
        {
            // Follows the same pattern as AddScene: the collection pointer, the actor's native
            // pointer, then the two converted strings in the order user properties first and id
            // second. Swapping the two strings would store each value under the other meaning.
            return NativeMethods.NxuNxuPhysicsCollectionaddActor(_physicsCollection, actor.UnmanagedPointer, Functions.ManagedToUnmanagedString(userProperties), Functions.ManagedToUnmanagedString(id));
        }

        public unsafe bool AddActor(Actor actor)
        {
            // Gives the actor no user properties and no id.
            return NativeMethods.NxuNxuPhysicsCollectionaddActor(_physicsCollection, actor.UnmanagedPointer, null, null);
        }

        public unsafe bool AddJoint(Joint joint, string userProperties, string id)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddJoint(_physicsCollection, joint.UnmanagedPointer, Functions.ManagedToUnmanagedString(userProperties), Functions.ManagedToUnmanagedString(id));
        }

        public unsafe bool AddJoint(Joint joint)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddJoint(_physicsCollection, joint.UnmanagedPointer, null, null);
        }

        public unsafe bool AddCloth(Cloth cloth, string userProperties, string id)
        {
            // Cloth, soft bodies, fluids, materials, convex and triangle meshes, height fields,
            // CCD skeletons and force fields below each take the same argument order as AddActor.
            return NativeMethods.NxuNxuPhysicsCollectionaddCloth(_physicsCollection, cloth.UnmanagedPointer, Functions.ManagedToUnmanagedString(userProperties), Functions.ManagedToUnmanagedString(id));
        }

        public unsafe bool AddCloth(Cloth cloth)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddCloth(_physicsCollection, cloth.UnmanagedPointer, null, null);
        }

        public unsafe bool AddSoftBody(SoftBody softBody, string userProperties, string id)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddSoftBody(_physicsCollection, softBody.UnmanagedPointer, Functions.ManagedToUnmanagedString(userProperties), Functions.ManagedToUnmanagedString(id));
        }

        public unsafe bool AddSoftBody(SoftBody softBody)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddSoftBody(_physicsCollection, softBody.UnmanagedPointer, null, null);
        }

        public unsafe bool AddFluid(Fluid fluid, string userProperties, string id)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddFluid(_physicsCollection, fluid.UnmanagedPointer, Functions.ManagedToUnmanagedString(userProperties), Functions.ManagedToUnmanagedString(id));
        }

        public unsafe bool AddFluid(Fluid fluid)
        {
            // The native bool result is returned unchanged, so false is the only sign that the
            // native add did not succeed.
            return NativeMethods.NxuNxuPhysicsCollectionaddFluid(_physicsCollection, fluid.UnmanagedPointer, null, null);
        }

        public unsafe bool AddMaterial(Material material, string userProperties, string id)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddMaterial(_physicsCollection, material.UnmanagedPointer, Functions.ManagedToUnmanagedString(userProperties), Functions.ManagedToUnmanagedString(id));
        }

        public unsafe bool AddMaterial(Material material)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddMaterial(_physicsCollection, material.UnmanagedPointer, null, null);
        }

        public unsafe bool AddConvexMesh(ConvexMesh convexMesh, string userProperties, string id)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddConvexMesh(_physicsCollection, convexMesh.UnmanagedPointer, Functions.ManagedToUnmanagedString(userProperties), Functions.ManagedToUnmanagedString(id));
        }

        public unsafe bool AddConvexMesh(ConvexMesh convexMesh)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddConvexMesh(_physicsCollection, convexMesh.UnmanagedPointer, null, null);
        }

        public unsafe bool AddTriangleMesh(TriangleMesh triangleMesh, string userProperties, string id)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddTriangleMesh(_physicsCollection, triangleMesh.UnmanagedPointer, Functions.ManagedToUnmanagedString(userProperties), Functions.ManagedToUnmanagedString(id));
        }

        public unsafe bool AddTriangleMesh(TriangleMesh triangleMesh)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddTriangleMesh(_physicsCollection, triangleMesh.UnmanagedPointer, null, null);
        }

        public unsafe bool AddHeightField(HeightField heightField, string userProperties, string id)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddHeightField(_physicsCollection, heightField.UnmanagedPointer, Functions.ManagedToUnmanagedString(userProperties), Functions.ManagedToUnmanagedString(id));
        }

        public unsafe bool AddHeightField(HeightField heightField)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddHeightField(_physicsCollection, heightField.UnmanagedPointer, null, null);
        }

        public unsafe bool AddCCDSkeleton(CCDSkeleton skeleton, string userProperties, string id)
        {
            // Registers the skeleton object itself. CreateCCDSkeletons further down produces
            // skeletons from the collection instead of taking one from the caller.
            return NativeMethods.NxuNxuPhysicsCollectionaddCCDSkeleton(_physicsCollection, skeleton.UnmanagedPointer, Functions.ManagedToUnmanagedString(userProperties), Functions.ManagedToUnmanagedString(id));
        }

        public unsafe bool AddCCDSkeleton(CCDSkeleton skeleton)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddCCDSkeleton(_physicsCollection, skeleton.UnmanagedPointer, null, null);
        }

        public unsafe bool AddForceField(ForceField forceField, string userProperties, string id)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddForceField(_physicsCollection, forceField.UnmanagedPointer, Functions.ManagedToUnmanagedString(userProperties), Functions.ManagedToUnmanagedString(id));
        }

        public unsafe bool AddForceField(ForceField forceField)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddForceField(_physicsCollection, forceField.UnmanagedPointer, null, null);
        }

        /// <summary>
        /// Group numbers are cast to uint, so a negative group becomes a very large unsigned value,
        /// for example -1 becomes 4294967295.
        /// </summary>
        public unsafe bool AddGroupCollisionFlag(int group1, int group2, bool enabled)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddGroupCollisionFlag(_physicsCollection, (uint)group1, (uint)group2, enabled);
        }

        /// <summary>
        /// The contact pair flag is passed as its raw unsigned value.
        /// </summary>
        public unsafe bool AddActorGroupFlag(int group1, int group2, ContactPairFlag flag)
        {
            // Both group numbers are cast to uint in the same way as in AddGroupCollisionFlag, so
            // -1 for either group becomes 4294967295.
            return NativeMethods.NxuNxuPhysicsCollectionaddActorGroupFlag(_physicsCollection, (uint)group1, (uint)group2, (uint)flag);
        }

        /// <summary>
        /// Compartments and the meshes below take only an id, not user properties.
        /// </summary>
        public unsafe bool AddCompartment(Compartment compartment, string id)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddCompartment(_physicsCollection, compartment.UnmanagedPointer, Functions.ManagedToUnmanagedString(id));
        }

        public unsafe bool AddCompartment(Compartment compartment)
        {
            // The null id is passed directly, matching the other single-argument overloads.
            return NativeMethods.NxuNxuPhysicsCollectionaddCompartment(_physicsCollection, compartment.UnmanagedPointer, null);
        }

        public unsafe bool AddClothMesh(ClothMesh clothMesh, string id)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddClothMesh(_physicsCollection, clothMesh.UnmanagedPointer, Functions.ManagedToUnmanagedString(id));
        }

        public unsafe bool AddClothMesh(ClothMesh clothMesh)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddClothMesh(_physicsCollection, clothMesh.UnmanagedPointer, null);
        }

        public unsafe bool AddSoftBodyMesh(SoftBodyMesh softBodyMesh, string id)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddSoftBodyMesh(_physicsCollection, softBodyMesh.UnmanagedPointer, Functions.ManagedToUnmanagedString(id));
        }

        public unsafe bool AddSoftBodyMesh(SoftBodyMesh softBodyMesh)
        {
            return NativeMethods.NxuNxuPhysicsCollectionaddSoftBodyMesh(_physicsCollection, softBodyMesh.UnmanagedPointer, null);
        }

        public unsafe bool CloseCurrentSceneInstance()
        {
            // The native bool result is returned as it is.
            return NativeMethods.NxuNxuPhysicsCollectioncloseCurrentSceneInstance(_physicsCollection);
        }

        /// <summary>
        /// sceneNumber is cast to uint, so a negative index becomes a very large unsigned value.
        /// </summary>
        public unsafe string GetSceneName(int sceneNumber)
        {
            return Functions.UnmanagedToManagedString(NativeMethods.NxuNxuPhysicsCollectiongetSceneName(_physicsCollection, (uint)sceneNumber));
        }

        public unsafe int GetSceneCount()
        {
            // The native unsigned count is cast to int. In an unchecked context a count above
            // int.MaxValue wraps to a negative number, for example 2147483648 becomes -2147483648.
            return (int)NativeMethods.NxuNxuPhysicsCollectiongetSceneCount(_physicsCollection);
        }

        public unsafe int GetSceneInstanceCount()
        {
            // Uses the same uint-to-int cast as GetSceneCount, so the same wrap-around applies to
            // very large counts.
            return (int)NativeMethods.NxuNxuPhysicsCollectiongetSceneInstanceCount(_physicsCollection);
        }

        public unsafe string GetSceneInstanceName(int sceneNumber)
        {
            // The index selects a scene instance rather than a scene, so it should lie in the
            // range from 0 to GetSceneInstanceCount() minus 1. A negative index is cast to a very
            // large uint, for example -1 becomes 4294967295.
            return Functions.UnmanagedToManagedString(NativeMethods.NxuNxuPhysicsCollectiongetSceneInstanceName(_physicsCollection, (uint)sceneNumber));
        }

        public unsafe string GetSceneInstanceSceneName(int sceneNumber)
        {
            // Returns the name of the scene that the given instance refers to. The index is cast
            // in the same way as in GetSceneInstanceName.
            return Functions.UnmanagedToManagedString(NativeMethods.NxuNxuPhysicsCollectiongetSceneInstanceSceneName(_physicsCollection, (uint)sceneNumber));
        }

        /// <summary>
        /// Acts on native state that is not tied to this collection's pointer.
        /// </summary>
        public unsafe void ReleasePersistentMemory()
        {
            NativeMethods.NxuNxuPhysicsCollectionreleasePersistentMemory();
        }

        /// <summary>
        /// Sets a native setting that is not tied to this collection's pointer.
        /// </summary>
        public unsafe void SetUseClothActiveState(bool state)
        {
            NativeMethods.NxuNxuPhysicsCollectionsetUseClothActiveState(state);
        }

        public unsafe void SetUseSoftBodyActiveState(bool state)
        {
            // Like SetUseClothActiveState, this sets a native option without the collection
            // pointer, so it applies to soft bodies for all collections rather than only this one.
            NativeMethods.NxuNxuPhysicsCollectionsetUseSoftBodyActiveState(state);
        }

        /// <summary>
        /// Sets native auto-generation state for all collections rather than for this one. maxV is
        /// cast to uint.
        /// </summary>
        public void SetAutoGenerateCCDSkeletons(bool state, float shrink, int maxV)
        {
            // shrink is passed through unchanged. The method is not marked unsafe because it
            // passes no pointer to native code.
            NativeMethods.NxuNxuPhysicsCollectionsetAutoGenerateCCDSkeletons(state, shrink, (uint)maxV);
        }

        /// <summary>
        /// Returns the native count cast to int.
        /// </summary>
        public unsafe int CreateCCDSkeletons(float shrink, int maxV)
        {
            // A negative maxV is cast to uint before the call, so -1 becomes 4294967295 as the
            // native vertex limit.
            return (int)NativeMethods.NxuNxuPhysicsCollectioncreateCCDSkeletons(_physicsCollection, shrink, (uint)maxV);
        }

        /// <summary>
        /// Uses the defaults shrink 0.9 and maxV 16, the same values as the parameterless
        /// AutoGenerateCCDSkeletons.
        /// </summary>
        public unsafe int CreateCCDSkeletons()
        {
            return (int)NativeMethods.NxuNxuPhysicsCollectioncreateCCDSkeletons(_physicsCollection, 0.9f, 16u);
        }

        /// <summary>
        /// Works on a single actor only and never touches this collection's pointer.
        /// </summary>
        public unsafe bool AutoGenerateCCDSkeletons(Actor actor, float shrink, int maxV)
        {
            return NativeMethods.NxuNxuPhysicsCollectionautoGenerateCCDSkeletons(actor.UnmanagedPointer, shrink, (uint)maxV);
        }

        public unsafe bool AutoGenerateCCDSkeletons(Actor actor)
        {
            // Passes the same defaults as the parameterless CreateCCDSkeletons, shrink 0.9 and
            // maxV 16, but builds a skeleton for the given actor only.
            return NativeMethods.NxuNxuPhysicsCollectionautoGenerateCCDSkeletons(actor.UnmanagedPointer, 0.9f, 16u);
        }

        /// <summary>
        /// Looks up a key inside a user-properties string. The result is converted back to a
        /// managed string.
        /// </summary>
        public unsafe string GetKeyValue(string userProperties, string key)
        {
            // Both inputs are converted before the call and the native result is converted back
            // with UnmanagedToManagedString. Nothing here touches this collection's pointer, so
            // the lookup works on any user-properties string.
            return Functions.UnmanagedToManagedString(NativeMethods.NxuNxuPhysicsCollection_getKeyValue(Functions.ManagedToUnmanagedString(userProperties),
                Functions.ManagedToUnmanagedString(key)));
        }

        public unsafe void SetEndianMode(bool processorEndian, bool endianSave)
        {
            // Sets a native endian option without the collection pointer, so the setting applies
            // to all collections rather than only this one.
            NativeMethods.NxuNxuPhysicsCollectionsetEndianMode(processorEndian, endianSave);
        }

        /// <summary>
        /// Same as the two-argument form with endianSave set to false.
        /// </summary>
        public unsafe void SetEndianMode(bool processorEndian)
        {
            NativeMethods.NxuNxuPhysicsCollectionsetEndianMode(processorEndian, false);
        }

        #endregion

        #region Interop

        internal unsafe NxuPhysicsCollection* UnmanagedPointer
        {
            // Returns the live pointer while the object is in use, but after Dispose it returns
            // null, because FreeUnmanaged clears the field.
            get { return _physicsCollection; }
        }

        #endregion

        #region IDisposable

        private void OnDispose()
        {
            // The managed disposal path has no managed work of its own, so it only releases the
            // native collection.
            FreeUnmanaged();
        }

        /// <summary>
        /// The field is cleared before release so a repeated Dispose is a no-op. The 1 is passed to
        /// the native release as given.
        /// </summary>
        private unsafe void FreeUnmanaged()
        {
            if (_physicsCollection != null)
            {
                NxuPhysicsCollection* collection = _physicsCollection;
                _physicsCollection = null;
                NativeMethods.NxuNxuPhysicsCollectionrelease(collection, 1u);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Both branches reach FreeUnmanaged, so the native collection is released whether
            // Dispose or a finalizing call starts the process.
            if (disposing)
            {
                OnDispose();
            }
            else
            {
                FreeUnmanaged();
            }
        }

        /// <summary>
        /// Suppressing finalization is valid because the native collection has already been
        /// released here.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion


    }
}
