/*
 * Keeps one native PhysX SDK shared across the process and a list of XNA models turned into
 * physics meshes. The constructor creates the SDK through NativeMethods only while the static
 * pointer is still null, so later instances reuse the first one, and it routes SDK error reports
 * into LastErrorMessage. CreateActorFromMesh wraps a Model in a PhysXModel, runs its mesh
 * processing and stores the result in the collection.
 */
using System;											
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using TurboEngine_PhysX;

namespace TurboEngine_PhysX
{
    public unsafe class EnginePhysX : IDisposable
    {
        //physics
        public static NxPhysicsSDK *gPhysicsSDK = null;
        
        private string LastErrorMessage;

        private PhysXModelCollection phModels;
        private NxScene* gScene = null;

        public EnginePhysX()
        {
            LastErrorMessage = "";
            phModels = new PhysXModelCollection();
            // The SDK is made once; its errors become the last error message.
            reportError = (code, message, file, line) => LastErrorMessage = message;
            if (gPhysicsSDK == null)
                gPhysicsSDK = NativeMethods.NxCreatePhysicsSDK(NativeMethods.NxPhysicsSDKDesc_New(), NativeMethods.NxUserOutputStream_New(reportError));
        }

        // Kept so that the callback the SDK's output stream holds stays alive as long as this object.
        private readonly NxReportErrorCallback reportError;

        private void ResetPhysics()
        {
           
        }
        

        /// <summary>
        /// Empty until the SDK reports an error through this instance's callback.
        /// </summary>
        public string GetLastErrorMessage()
        {
            return LastErrorMessage;
        }

        public void CreateActorFromMesh(Model model)
        {
            PhysXModel phModel = new PhysXModel();
            phModel.Model = model;
            // Model must be assigned before this call, because ProcessModel walks Model.Meshes.
            phModel.ProcessModel();
         
            phModels.Add(phModel);
        }

        #region destructors

        protected virtual void Dispose(bool flag)
        {
            if (flag)
            {
                ResetPhysics();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
