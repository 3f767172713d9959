/*
 * Static helpers that save, load, extract and dump physics collections through native NxuStream
 * calls. Each method passes the wrapped object's unmanaged pointer and the path converted by
 * Functions.ManagedToUnmanagedString. It also casts UtilitiesFileType numerically to
 * NXU.NXU_FileType, so the two enums' values must line up. The ErrorReport property stores the
 * managed reporter in a static field and registers its pointer with the native side.
 */
using System;

namespace GalreNia.PhysX.Utilities
{
    public class Utilities
    {
        public static bool SaveCollection(PhysicsCollection physicsCollection, string path, UtilitiesFileType fileType, bool saveDefaults, bool saveCookedData)
        {
            // Arguments are checked before any unmanaged call, so bad input raises a managed
            // exception instead of reaching native code.
            if (physicsCollection == null) throw new ArgumentNullException("physicsCollection");
            if (string.IsNullOrEmpty(path)) throw new ArgumentException("Invalid path", "path");

            unsafe
            {
                return NxuStream.NxuStream_SaveCollection(physicsCollection.UnmanagedPointer, Functions.ManagedToUnmanagedString(path), (NXU.NXU_FileType)fileType, saveDefaults, saveCookedData);
            }
        }
        public static bool SaveCollection(PhysicsCollection physicsCollection, string path, UtilitiesFileType fileType)
        {
            // Defaults to saving default values and leaving cooked data out.
            return SaveCollection(physicsCollection, path, fileType, true, false);
        }

        public static PhysicsCollection LoadCollection(string file, UtilitiesFileType fileType)
        {
            // A null or empty path also fails File.Exists, so it raises this exception too.
            if (System.IO.File.Exists(file) == false) throw new System.IO.FileNotFoundException("Could not find Physics Collection file", file);

            unsafe
            {
                NXU.NxuPhysicsCollection* collection = NxuStream.NxuStream_LoadCollection(Functions.ManagedToUnmanagedString(file), (NXU.NXU_FileType)fileType, 0, 0);
                // A null native result is turned into a PhysXException.
                if (collection == null) throw new PhysXException("Failed to create a Physics Collection");

                PhysicsCollection physicsCollection = new PhysicsCollection(collection);

                return physicsCollection;
            }
        }

        public static PhysicsCollection ExtractCollectionFromScene(Scene scene)
        {
            unsafe
            {
                // The scene's pointer is read directly, so a null scene throws
                // NullReferenceException.
                return new PhysicsCollection(NxuStream.NxuStream_ExtractCollectionFromScene(scene.UnmanagedPointer, 0, 0));
            }
        }

        public static bool CoreDump(Core core, string file, UtilitiesFileType fileType)
        {
            unsafe
            {
                return NxuStream.NxuStream_CoreDump(core.UnmanagedPointer, Functions.ManagedToUnmanagedString(file), (NXU.NXU_FileType)fileType);
            }
        }

        static ErrorReport _errorReport;
        public static ErrorReport ErrorReport
        {
            get
            {
                return _errorReport;
            }
            set
            {
                // The static field keeps the reporter referenced for as long as native code holds
                // its pointer.
                _errorReport = value;

                unsafe
                {
                    // Assigning null clears the native registration.
                    if (value == null)
                        NxuStream.NxuStream_SetUserErrorReport(null);
                    else
                        NxuStream.NxuStream_SetUserErrorReport(value.UnmanagedPointer);
                }
            }
        }
    }
}
