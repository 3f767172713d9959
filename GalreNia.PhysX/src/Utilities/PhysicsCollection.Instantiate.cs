using GalreNia.PhysX.MathPrimitives;

namespace GalreNia.PhysX.Utilities
{
    public partial class PhysicsCollection
    {
        /// <summary>
        /// Creates the collection's actors in scene, or, without a scene, each of its scenes in the core. A root node
        /// pose moves everything it creates; userNotify hears of what is created.
        /// </summary>
        public unsafe bool InstantiateCollection(Core core, Scene scene, Matrix? rootNode, UserNotify userNotify)
        {
            NxMat34 root = rootNode.HasValue ? rootNode.Value.ToNative() : new NxMat34();
            return NativeMethods.NxuNxuPhysicsCollectioninstantiateCollection(_physicsCollection, core.UnmanagedPointer,
                scene == null ? null : scene.UnmanagedPointer, rootNode.HasValue ? &root : null, userNotify == null ? null : userNotify.UnmanagedPointer);
        }
    }

    public enum UtilitiesFileType
    {
        Binary = 0,
        Xml = 1,
        Collada = 2
    }

    /// <summary>
    /// Told of the errors that saving and loading collections meet.
    /// </summary>
    public abstract class ErrorReport
    {
        private unsafe NXU.NxuErrorReport* _errorReport;
        // Kept so that the callback the native report holds stays alive as long as this object.
        private readonly NxuErrorCallback _onError;

        protected unsafe ErrorReport()
        {
            _onError = (isError, message) => ErrorMessage(isError, message);
            _errorReport = NxuStream.NxuErrorReport_New(_onError);
        }

        public abstract void ErrorMessage(bool isError, string message);

        internal unsafe NXU.NxuErrorReport* UnmanagedPointer
        {
            get { return _errorReport; }
        }
    }
}
